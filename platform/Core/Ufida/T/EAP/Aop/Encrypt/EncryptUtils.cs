using System;
using System.Text;

namespace Ufida.T.EAP.Aop.Encrypt
{
    public static class EncryptUtils
    {
        /// <summary>
        /// UTF-8 文本编码为 Base64
        /// </summary>
        public static string EncodeBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Base64 解码为 UTF-8 文本
        /// </summary>
        public static string DecodeBase64(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
