/*
 * Posts a form query to the CIA host for the valid subscriptions of the given organizations under
 * one fixed application id. The reply is deserialized into FindOrgSubAppObj.
 */
using System;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 第三方链接公共类
    /// </summary>
    public class FindOrgSubAppDetailInfoListApi : CiaApiBase
    {
        /// <summary>
        /// Api链接公共类构造函数
        /// </summary>
        public FindOrgSubAppDetailInfoListApi(string token,string orgids)
        {
            m_methodUrl = "/api/v1/subscribe/findOrgSubAppDetailInfoList";

            m_httpMethod = ApiMethod.POST;

            // The constructor adds every parameter once with Add, so one instance serves one token
            // and one organization list.
            ParamDic.Add("appKey", appKey_hkj);
            ParamDic.Add("access_token", token);
            ParamDic.Add("isValid", "1"); //只返回生效订阅

            ParamDic.Add("orgIds", orgids);
            ParamDic.Add("appIds", "59"); //固定59 财务云gl注册ID
            
           
        }
        /// <summary>
        /// 返回FindOrgSubAppObj值
        /// </summary>
        /// <returns>FindOrgSubAppObj</returns>
        public FindOrgSubAppObj GetResult()
        {
            // Any failure in the request or in parsing is swallowed and returned as null, without
            // logging.
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<FindOrgSubAppObj>(GetResultString());
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
