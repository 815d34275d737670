using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 科目期初余额接口
    /// </summary>
    public class AccountPeriodBeginApi : HKJApiBase
    {
        /// <summary>
        /// 科目期初余额接口（构造函数）
        /// </summary>
        /// <param name="orgAccount">组织账号</param>
        /// <param name="nodeToken">节点Token</param>
        /// <param name="bookCode">账套代码</param>
        public AccountPeriodBeginApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/gl/glsubaccount/getInitBalanceList";
        }

        /// <summary>
        /// Api获取结果值
        /// </summary>
        /// <param name="arr">为启动时 参数数组依次为：ACCOUNTBOOK，accountId</param>
        /// <returns>泛型AccountPeriodBeginObj</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> result = new List<object>();
            try
            {
                // Parameters are set by key, so repeated calls on one instance overwrite the
                // earlier values. ACCOUNTBOOK and bookId both carry arr[0].
                ParamDic["ACCOUNTBOOK"] = arr[0];
                ParamDic["accountId"] = arr[1];
                ParamDic["bookId"] = arr[0];
                // A null response or a null AccountPeriodBeginList throws in the loop below, and
                // the catch rethrows it.
                AccountPeriodBeginListObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<AccountPeriodBeginListObj>(GetResultString());
                foreach (AccountPeriodBeginObj item in jsonObj.AccountPeriodBeginList)
                {
                    result.Add(item);
                }
            }
            catch (Exception ep)
            {
                // Rethrowing the caught variable resets the exception's stack trace to this line.
                throw ep;
            }
            return result;
        }
    }
}
