/*
 * Base for accounting API requests. It builds the host from the cached cloud domain, keeps the
 * organization account, the book code and the bearer token, and forms URLs as
 * host/org/book/method. Subclasses set m_methodUrl and override GetResultList, whose base version
 * returns an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 第三方链接公共类
    /// </summary>
    public class HKJApiBase : ApiBase
    {
        /// <summary>
        /// 帐套
        /// </summary>
        protected string m_orgAccount;
        /// <summary>
        /// 账套代码(主账套0)
        /// </summary>
        protected string m_bookCode;
        /// <summary>
        /// TOken
        /// </summary>
        protected string m_nodeToken;
        /// <summary>
        /// 第三方链接公共类构造函数(构造函数)
        /// </summary>
        /// <param name="orgAccount">帐套</param>
        /// <param name="nodeToken">TOken</param>
        /// <param name="bookCode">账套代码</param>
        public HKJApiBase(string orgAccount, string nodeToken, string bookCode)
        {
            // The host is read only once, here, so CloudDomainApi.GetResult must have stored a
            // domain before construction. Otherwise m_url stays null and the built URL has no host
            // between the protocol and the organization.
            if (!string.IsNullOrWhiteSpace(CloudDomainApi.CloudDomainName))
            {
                m_url = CloudDomainApi.CloudDomainName + "/accounting";
            }
            m_methodUrl = string.Empty;
            m_orgAccount = orgAccount;
            m_bookCode = bookCode;
            if (!string.IsNullOrEmpty(nodeToken))
            {
                // The prefix is added only once: "abc" becomes "Bearer abc", while "Bearer abc" is
                // kept as it is.
                if (!nodeToken.StartsWith("Bearer "))
                {
                    m_nodeToken = string.Format("Bearer {0}", nodeToken);
                }
                else
                {
                    m_nodeToken = nodeToken;
                }
                // The header is set here and is updated again whenever NodeToken is set.
                HeaderDic.Add("Authorization", m_nodeToken);
            }
            // A timestamp in yyyyMMddHHmmss form is taken at construction and sent unchanged with
            // every request from this instance.
            ParamDic.Add("_dc", DateTime.Now.ToString("yyyyMMddHHmmss"));
        }
        /// <summary>
        /// TOken不允许为NULL
        /// </summary>
        public string NodeToken
        {
            set
            {
                // m_nodeToken keeps the raw value, so the getter may return it without the Bearer
                // prefix even though the header has the prefix.
                m_nodeToken = value;
                if (string.IsNullOrEmpty(value))
                {
                    // Remove on a missing key does nothing, so clearing a token that was never set
                    // raises no error.
                    HeaderDic.Remove("Authorization");
                }
                else
                {
                    HeaderDic["Authorization"] = value.StartsWith("Bearer ") ? value : string.Format("Bearer {0}", value);
                }
            }
            get
            {
                return m_nodeToken;
            }
        }
        /// <summary>
        /// 获取完整链接地址
        /// </summary>
        /// <returns>(先用URL或用直接用接口)</returns>
        protected override string GetFullUrl()
        {
            return string.Format("{0}{1}/{2}/{3}/{4}", m_protocol, m_url, m_orgAccount, m_bookCode, m_methodUrl);
        }
        /// <summary>
        /// 获取结果列表值
        /// </summary>
        /// <param name="arr">依次传参数</param>
        /// <returns>无IList<object></returns>
        public virtual IList<object> GetResultList(params string[] arr)
        {
            return new List<object>();
        }
    }
}
