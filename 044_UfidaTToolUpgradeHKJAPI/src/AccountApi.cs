using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 明细科目查询
    /// </summary>
    public class AccountApi : HKJApiBase
    {
        /// <summary>
        /// 明细科目查询(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public AccountApi(string orgAccount, string nodeToken = "", string bookCode = "0") 
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/gl/glaccount/getInitBalanceList";
        }
        /// <summary>
        /// 获取明细科目列表
        /// </summary>
        /// <param name="arr">参数数组：账套ID</param>
        /// <returns></returns>
        public override  IList<object> GetResultList(params string[] arr)
        {
            IList<object> result = new List<object>();
            try
            {
                // Parameters are set by key, so repeated calls on one instance overwrite the
                // earlier values. ACCOUNTBOOK and bookId both carry arr[0].
                ParamDic["ACCOUNTBOOK"] = arr[0];
                ParamDic["bookId"] = arr[0];
                IList<AccountObj> jsonArr = JsonConvert.DeserializeObject<List<AccountObj>>(GetResultString());
                // An empty or "null" response body deserializes to null, which yields an empty
                // list here instead of an exception.
                if (jsonArr != null)
                {
                    foreach (AccountObj obj in jsonArr)
                    {
                        result.Add(obj);
                    }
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
