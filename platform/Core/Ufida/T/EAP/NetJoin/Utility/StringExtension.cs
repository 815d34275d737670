using System;
using System.Text;

namespace Ufida.T.EAP.NetJoin.Utility
{
    /// <summary>A string's text from its Base64 form (UTF-8).</summary>
    public static class StringExtension
    {
        public static string DecodeBase64(this string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
