/*
 * Holds the parts of one outgoing HTTP request and sends it through HttpHelper: a base host, a
 * method path, a protocol, query or form parameters, headers and an optional JSON body. Subclasses
 * set m_url and m_methodUrl in their constructors and fill ParamDic or postJson. They then call
 * GetResultString, which joins the URL through the virtual GetFullUrl and picks the HttpHelper
 * call from m_httpMethod.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Common;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 第三方链接公共类
    /// </summary>
    public class ApiBase
    {
        /// <summary>
        /// 链接基础地址
        /// </summary>
        protected string m_url;
        /// <summary>
        /// 链接方法所在地址
        /// </summary>
        protected string m_methodUrl;
        /// <summary>
        /// 链接协议，默认是Https
        /// </summary>
        protected string m_protocol;
        /// <summary>
        /// Http方法类型，默认是GET类型
        /// </summary>
        protected ApiMethod m_httpMethod;
        /// <summary>
        /// Api链接的参数列表
        /// </summary>
        protected IDictionary<string, string> ParamDic;
        /// <summary>
        /// Api链接的头部列表
        /// </summary>
        protected IDictionary<string, string> HeaderDic;
        /// <summary>
        /// JSON body, sent only when m_httpMethod is neither GET nor POST. Subclasses set it just
        /// before they call GetResultString.
        /// </summary>
        protected string postJson;

        protected string appKey_hkj = "YOUR_APP_KEY";
        /// <summary>
        /// Api链接公共类构造函数
        /// </summary>
        public ApiBase()
        {
            ParamDic = new Dictionary<string, string>();
            HeaderDic = new Dictionary<string, string>();
            m_httpMethod = ApiMethod.GET;
            m_protocol = "https://";
        }
        /// <summary>
        /// 获取Url完整链接地址
        /// </summary>
        /// <returns></returns>
        protected virtual string GetFullUrl()
        {
            return string.Format("{0}{1}{2}", m_protocol, m_url, m_methodUrl);
        }

        /// <summary>
        /// 获取结果的字符串类型
        /// </summary>
        /// <returns></returns>
        public virtual string GetResultString()
        {
            if (m_httpMethod == ApiMethod.GET)
            {
                return HttpHelper.Get(GetFullUrl(),ParamDic,HeaderDic);
            }
            else if (m_httpMethod == ApiMethod.POST)
            {
                return HttpHelper.Post(GetFullUrl(), ParamDic,HeaderDic);
            }
            else
            {
                return HttpHelper.PostByJson(GetFullUrl(), postJson,HeaderDic);
            }
        }
    }
}
