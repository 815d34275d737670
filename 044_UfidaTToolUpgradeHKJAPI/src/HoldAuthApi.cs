using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 资源持有人Api
    /// </summary>
    public class HoldAuthApi : HKJApiBase
    {
        /// <summary>
        /// 资源持有人Api 构造函数
        /// </summary>
        /// <param name="orgAccount">组织账号</param>
        /// <param name="nodeToken">节点Token</param>
        /// <param name="bookCode">账套代码</param>
        public HoldAuthApi(string orgAccount, string nodeToken, string bookCode)
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/setup/author/role/tenantUserRoleList";
        }

        /// <summary>
        /// 根据账套ID获取资源持有人列表
        /// </summary>
        /// <param name="arr">参数数组，账套ID</param>
        /// <returns>返回资源持有人列表HoldAuthObj</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            List<object> result = new List<object>();
            try
            {
                // A second call replaces the account book value. A null response throws in the loop
                // and is rethrown.
                ParamDic["ACCOUNTBOOK"] = arr[0];
                List<HoldAuthObj> jsonArr = Newtonsoft.Json.JsonConvert.DeserializeObject<List<HoldAuthObj>>(GetResultString());
                foreach (HoldAuthObj obj in jsonArr)
                {
                    result.Add(obj);
                }
            }
            catch (Exception ep)
            {
                throw ep;
            }
            return result;
        }
    }
}
