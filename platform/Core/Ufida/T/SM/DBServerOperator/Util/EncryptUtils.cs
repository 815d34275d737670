/*
 * Exposes the platform's Base64 decoder as an instance method for the DB server agent.
 */
namespace Ufida.T.SM.DBServerOperator.Util
{
    public class EncryptUtils
    {
        /// <summary>Base64 解码（只有 035 的未被调用的 GetDBAdministratorPassword 用它）</summary>
        public string Decrypto(string text)
        {
            return Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(text);
        }
    }
}
