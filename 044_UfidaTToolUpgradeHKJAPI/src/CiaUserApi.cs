/*
 * Requests the current user's information from the CIA host with a GET call. It sends the access
 * token and fixed option flags, and deserializes the reply into CiaUserInfoObj.
 */
using System;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 获取组织用户的Api接口
    /// </summary>
    public class CiaUserApi : CiaApiBase
    {
        /// <summary>
        /// 获取组织用户的Api接口(构造函数)
        /// </summary>
        /// <param name="token">Token</param>
        public CiaUserApi(string token)
        {
            m_methodUrl = "/api/v1/user";
            // Parameters are added once with Add in the constructor, so this class gives no way to
            // change the token later.
            ParamDic.Add("appKey", appKey_hkj);
            ParamDic.Add("access_token", token);
            ParamDic.Add("validationToken", "0");
            ParamDic.Add("needOrgLists", "1"); //是否返回组织列表（必) 1返回 0不返回
            ParamDic.Add("noNeedUserInfo", "0");
            ParamDic.Add("needTokenInfo", "0");
            ParamDic.Add("needThirdPlatformInfo", "0");
            ParamDic.Add("needOrgManagerTag", "0");
            ParamDic.Add("extendFields", "");
        }
        /// <summary>
        ///  获取Api获取结果数据
        /// </summary>
        /// <returns>CiaUserInfoObj</returns>
        public CiaUserInfoObj GetResult()
        {
            // Any failure, in the network call or in parsing, is logged with its message and
            // turned into a null return, so callers must check for null.
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<CiaUserInfoObj>(GetResultString());
            }
            catch (Exception ex)
            {
                Ufida.T.Tool.Upgrade.Common.CommonHelper.WriteLogs(string.Format("获取用户信息接口异常：{0}", ex.Message));
                return null;
            }
        }
    }
}
