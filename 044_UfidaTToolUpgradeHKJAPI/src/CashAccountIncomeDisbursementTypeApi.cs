/*
 * Fetches the list of income and disbursement types for a cash journal with a GET request.
 * GetResultList keeps the account book id and the accounting system id in fields. The overridden
 * GetResultString writes them into ParamDic under ACCOUNTBOOK and acctgSystemId before the base
 * request runs.
 */
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 现金账户-收付款类型
    /// </summary>
    public class CashAccountIncomeDisbursementTypeApi : HKJApiBase
    {
        /// <summary>
        /// 现金账户收付款类型(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public CashAccountIncomeDisbursementTypeApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/acctgplt/CashJournal/incomeDisbursementTypeList";
            m_httpMethod = ApiMethod.GET;
        }

        /// <summary>
        /// 获取银行账户科目列表，账套ID
        /// </summary>
        protected string m_bookid;
        /// <summary>
        /// 会计体系
        /// </summary>
        protected string acctgSystemId;

        public override IList<object> GetResultList(params string[] arr)
        {
            // arr[0] is the account book id and arr[1] is the accounting system id. A shorter
            // array throws IndexOutOfRangeException.
            m_bookid = arr[0];
            acctgSystemId = arr[1];
            List<object> result = new List<object>();
            CashAccountIncomeDisbursementTypeResponseJsonObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CashAccountIncomeDisbursementTypeResponseJsonObj>(GetResultString());
            // Only a null response is guarded. A response whose list is null makes AddRange throw
            // ArgumentNullException.
            if (jsonObj != null)
            {
                result.AddRange(jsonObj.list);
            }
            return result;
        }
        public override string GetResultString()
        {
            // Set-or-add keeps a second call on the same instance from failing on a duplicate key.
            if (ParamDic.ContainsKey("ACCOUNTBOOK"))
            {
                ParamDic["ACCOUNTBOOK"] = m_bookid;
            }
            else
            {
                ParamDic.Add("ACCOUNTBOOK", m_bookid);
            }
            if (ParamDic.ContainsKey("acctgSystemId"))
            {
                ParamDic["acctgSystemId"] = acctgSystemId;
            }
            else
            {
                ParamDic.Add("acctgSystemId", acctgSystemId);
            }
            return base.GetResultString();
        }
    }
}
