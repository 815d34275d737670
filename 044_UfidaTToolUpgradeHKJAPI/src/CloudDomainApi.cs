/*
 * Looks up an organization's front-end domain and caches it in the static CloudDomainName, which
 * HKJApiBase reads to build its host. The constructor builds a signed parameter set through
 * HashString. GetResult sends the request only when no domain is cached or the cached domain
 * belongs to another organization. The cache is shared by every instance in the process.
 */
using System.Security.Cryptography;
using System.Text;
using System;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 云枢域名
    /// </summary>
    public class CloudDomainApi : CloudDomainBase
    {
        /// <summary>
        /// 云枢域名(构造函数)
        /// </summary>
        /// <param name="orgId">组织ID</param>
        public CloudDomainApi(string orgId)
        {
            HashString(orgId);


        }
        /// <summary>
        /// 当前会话是否已经获取云枢域名
        /// </summary>
        public static string CloudDomainName = string.Empty;
        /// <summary>
        /// Organization id that the cached CloudDomainName belongs to. It is set together with the
        /// domain, and only after a successful lookup.
        /// </summary>
        private static string EnterprisegId = string.Empty;
        /// <summary>
        /// 创建云枢参数
        /// </summary>
        /// <param name="orgId"></param>
        public void HashString(string orgId)
        {
            m_methodUrl = "/gw/V2/org_front_domain"; //获取云枢域名的api
            string appkey = "YOUR_DOMAIN_APP_KEY";
            string username = "YOUR_USER_NAME";
            string key = "YOUR_SECRET";
            string t = NextNonce().ToString();
            try
            {
                string strMessage = username + "," + t + ",";
                byte[] bsplainText = Encoding.UTF8.GetBytes(strMessage);
                // The HMAC-SHA1 key is the UTF-8 bytes of "username,t," and the hashed data is the
                // UTF-8 bytes of key. The 20-byte digest is then Base64 encoded.
                HMACSHA1 hmac = new HMACSHA1();
                hmac.Key = bsplainText;
                byte[] bskey = Encoding.UTF8.GetBytes(key);
                string message = Convert.ToBase64String(hmac.ComputeHash(bskey));
                StringBuilder sb = new StringBuilder();
                byte[] bytes = Encoding.UTF8.GetBytes(message);
                // Each byte of the Base64 text becomes "%" plus its lowercase hex value. All
                // Base64 characters lie between 0x2B and 0x7A, so every byte yields two digits;
                // for example, '+' gives "%2b".
                foreach (byte b in bytes)
                {
                    sb.Append("%" + Convert.ToString(b, 16));
                }
                string sign = sb.ToString();
                // Add throws on a repeated key, so a second call to HashString on one instance
                // fails with a wrapped exception.
                ParamDic.Add("appId", "59");
                ParamDic.Add("orgId", orgId);
                ParamDic.Add("AppKey", appkey);
                ParamDic.Add("T", t);
                ParamDic.Add("Sign", sign);


            }
            catch (Exception ex)
            {
                Ufida.T.Tool.Upgrade.Common.CommonHelper.WriteLogs(string.Format("获取域名信息接口加解密异常：{0}", ex.Message));
                throw new Exception(string.Format("获取域名信息接口加解密异常：{0}", ex.Message));
            }
        }

        /// <summary>
        /// 生成签名用的随机数
        /// </summary>
        /// <returns>非负整数</returns>
        private static int NextNonce()
        {
            byte[] buffer = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(buffer);
            }
            // Clearing the sign bit keeps the result between 0 and 2147483647. For example, the
            // bytes FF FF FF FF read as -1 and become 2147483647.
            return BitConverter.ToInt32(buffer, 0) & int.MaxValue;
        }

        /// <summary>
        /// 获取云枢域名
        /// </summary>
        public void GetResult(string orgId)
        {
            try
            {

                if (string.IsNullOrEmpty(CloudDomainName) || !EnterprisegId.Equals(orgId))
                {
                    // EnterprisegId is updated only with the domain it belongs to, so a failed
                    // call for a new org is retried on the next call with that orgId.
                    string str = GetResultString();
                    Ufida.T.Tool.Upgrade.Common.CommonHelper.WriteLogs(string.Format("获取域名信息：{0}", str));
                    CloudDomainModel result = Newtonsoft.Json.JsonConvert.DeserializeObject<CloudDomainModel>(str);
                    // A null reply or a null result throws here; the exception is logged and
                    // rethrown as a new Exception. Any other code or message leaves the cache
                    // unchanged and raises no error.
                    if (result.code.Equals(200) && result.msg.Equals("ok"))
                    {
                        CloudDomainName = result.result.frontUrl;
                        EnterprisegId = orgId;
                    }
                }
            }
            catch (Exception ex)
            {
                Ufida.T.Tool.Upgrade.Common.CommonHelper.WriteLogs(string.Format("获取域名信息接口加解密异常：{0}", ex.Message));
                throw new Exception(string.Format("获取域名信息接口异常：{0}", ex.Message));
            }
        }

        private class CloudDomainModel
        {
            public int code { get; set; }
            public string msg { get; set; }
            public UrlResultModel result { get; set; }
        }

        private class UrlResultModel
        {
            public string frontUrl { get; set; }
            public string wap_frontUrl { get; set; }
        }
    }
}
