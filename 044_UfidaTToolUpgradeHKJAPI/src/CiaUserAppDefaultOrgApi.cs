/*
 * Fetches the default organization that the current user created, as a CiaDefaultOrgObj. The
 * constructor puts the app key and the caller's access token into the query before GetResult sends
 * the request.
 */
using System;
using Newtonsoft.Json;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    // 查询当前用户创建的默认账套
    public class CiaUserAppDefaultOrgApi : CiaApiBase
    {
        public CiaUserAppDefaultOrgApi(string token)
        {
            m_methodUrl = "/api/v1/userAppDefaultOrganization/findUserAppDefaultOrganization";
            ParamDic.Add("appKey", appKey_hkj);
            ParamDic.Add("access_token", token);
            ParamDic.Add("applicationKey", appKey_hkj);
        }
        public CiaDefaultOrgObj GetResult()
        {
            try
            {
                return JsonConvert.DeserializeObject<CiaDefaultOrgObj>(GetResultString());
            }
            catch (Exception e)
            {
                // Any failure, in the request or in the JSON parse, ends here, so callers must
                // check for a null result.
                return null;
            }
        }
    }
}
