/*
 * Hex text of bytes: {0x0A, 0xFF} gives "0AFF", or "0x0AFF" with the prefix; null gives null.
 */
using System;

namespace Ufida.T.SCM.BusinessApplication.Utils
{
    public static class Util
    {
        /// <summary>字节（时间戳）转十六进制文本；withPrefix 时带 0x</summary>
        public static string ConvertBytesToHex(byte[] bytes, bool withPrefix)
        {
            if (bytes == null) return null;
            return (withPrefix ? "0x" : "") + BitConverter.ToString(bytes).Replace("-", "");
        }
    }
}
