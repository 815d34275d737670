/*
 * Converts text to and from Base64, hashes text with MD5, and encrypts or decrypts text with AES.
 * Encrypto and Decrypto both get their cipher from getAes, so a string decrypts only while the
 * EncryptKey setting is unchanged.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Ufida.T.EAP.Aop.Encrypt
{
    /// <summary>加解密：Base64，及以 AES 加密串（密钥取自设置 EncryptKey）</summary>
    public class EncryptUtils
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

        public static string EncodeBase64(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        /// <summary>UTF-8 文本的 MD5 摘要</summary>
        public static byte[] MD5(string text)
        {
            // Returns the 16-byte digest of the text's UTF-8 bytes.
            using (MD5 md5 = System.Security.Cryptography.MD5.Create()) return md5.ComputeHash(Encoding.UTF8.GetBytes(text));
        }

        public string Encrypto(string text)
        {
            using (Aes aes = getAes())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                // The Aes defaults apply (CBC with PKCS7 padding), so the UTF-8 bytes grow to the
                // next multiple of 16 above their length before Base64 encoding; 16 bytes become
                // 32.
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>不是本类加密的串时抛出异常</summary>
        public string Decrypto(string text)
        {
            using (Aes aes = getAes())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes getAes()
        {
            Aes aes = Aes.Create();
            // The key is the SHA-256 hash of the setting, always 32 bytes, so AES runs with a
            // 256-bit key whatever the setting's length.
            byte[] key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(Ufida.T.Platform.Settings.Get("EncryptKey", "Ufida.T.EAP")));
            aes.Key = key;
            byte[] iv = new byte[16];
            // The IV is the key's first 16 bytes, so Decrypto rebuilds it from the setting and
            // only the ciphertext has to be kept.
            Array.Copy(key, iv, 16);
            aes.IV = iv;
            return aes;
        }
    }
}
