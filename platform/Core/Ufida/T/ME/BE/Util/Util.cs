/*
 * Turns a hex string into a byte array, two digits per byte, after an optional 0x prefix.
 */
using System;

namespace Ufida.T.ME.BE.Util
{
    public static class Util
    {
        /// <summary>"0x00000000000007D1" (or without 0x) → its bytes; null or empty → null.</summary>
        public static byte[] ConvertHexToBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex)) return null;
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) hex = hex.Substring(2);
            // Length / 2 truncates, so an odd-length string drops its last digit: "ABC" yields one
            // byte from "AB"; a non-hex pair makes Convert.ToByte throw.
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
