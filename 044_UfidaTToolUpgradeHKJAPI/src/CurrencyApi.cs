using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 币别查询
    /// </summary>
    public class CurrencyApi : HKJApiBase
    {
        /// <summary>
        /// 币别查询
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public CurrencyApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "gql/currency/list";
        }

        /// <summary>
        /// 获取币别列表（外币名称，外币代号，是否本位币，本币汇率）
        /// </summary>
        /// <param name="arr">参数数组：账套ID</param>
        /// <returns></returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> result = new List<object>();
            try
            {
                ParamDic["ACCOUNTBOOK"] = arr[0];
                CurrencyListObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CurrencyListObj>(GetResultString());
                // A null response or a null data list throws and is rethrown.
                foreach (CurrencyObj item in jsonObj.data)
                {
                    result.Add(item);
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
