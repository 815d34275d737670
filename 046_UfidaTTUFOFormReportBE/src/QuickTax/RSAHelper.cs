/*
 * Encrypts a string with an RSA public key given in XML: UTF-8 bytes, PKCS#1 v1.5 padding because
 * fOAEP is false, returned as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Ufida.T.TUFO.FormReport.BE.QuickTax
{
    public class RSAHelper
    {
        public static string RSAEncrypt(string data, string publicJavaKey)
        {
            using (var csp = new RSACryptoServiceProvider())
            {
                //用公钥加密
                csp.FromXmlString(publicJavaKey);
                return Convert.ToBase64String(csp.Encrypt(Encoding.UTF8.GetBytes(data), false));
            }
        }
    }
}
