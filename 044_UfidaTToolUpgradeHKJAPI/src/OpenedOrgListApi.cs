/*
 * Fetches, for an access token, the list of organizations that have been deployed, from a fixed
 * host set in the constructor, and returns the orgList part of the reply.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 获取已部署的账套列表
    /// </summary>
    public class OpenedOrgListApi: ApiBase
    {
        public OpenedOrgListApi(string token) 
        {
            m_url = "h.bookservice.example";
            m_methodUrl = "/api/v1/hkj/openedOrgList";
            ParamDic.Add("access_token", token);
            ParamDic.Add("datatype", "json");
        }

        public IList<OrgListObj> GetOrgLists()
        {
            try
            {
               // Any exception, including a reply that parses to null so that orgList cannot be
               // read, is caught and returned as null.
               return JsonConvert.DeserializeObject<OpenedOrgListObj>(GetResultString()).orgList;
            }
            catch (Exception e)
            {
                return null;
            }
        }
    }
}
