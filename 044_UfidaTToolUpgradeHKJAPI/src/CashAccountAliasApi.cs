/*
 * Fetches account entries by alias with a GET request. GetResultList stores the account book id,
 * the leaf flag and the alias names from its arguments in fields. The overridden GetResultString
 * copies them into ParamDic before the base class sends the request, so each request carries the
 * values from the latest GetResultList arguments.
 */
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{/// <summary>
    /// 现金账户流水 expenditure出款流水（支出）,income 进款流水（收入）
    /// </summary>
    public class CashAccountAliasApi : HKJApiBase
    {
        /// <summary>
        /// 现金账户流水(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public CashAccountAliasApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/gl/glaccount/getAccountByAlias";
            m_httpMethod = ApiMethod.GET;
        }
        /// <summary>
        /// 获取货币资金科目列表，账套ID
        /// </summary>
        protected string m_bookid;
        /// <summary>
        /// 是否末级
        /// </summary>
        protected string isLeafNode;
        /// <summary>
        /// 别名类型
        /// </summary>
        protected string aliasNames;

        public override IList<object> GetResultList(params string[] arr)
        {
            // arr must hold at least three items: the account book id, the leaf flag and the alias
            // names, in that order. A shorter array throws IndexOutOfRangeException.
            m_bookid = arr[0];
            isLeafNode = arr[1];
            aliasNames = arr[2];
            List<object> result = new List<object>();
            List<CashAccountAliasResponseJsonObj> jsonArr = Newtonsoft.Json.JsonConvert.DeserializeObject<List<CashAccountAliasResponseJsonObj>>(GetResultString());
            // A null deserialized list leaves the result empty instead of throwing.
            if (jsonArr != null)
            {
                result.AddRange(jsonArr);
            }
            return result;
        }
        public override string GetResultString()
        {
            // Check-then-set-or-add gives the same effect as the indexer setter. Either way, a
            // repeated call replaces the earlier value instead of throwing on a duplicate key.
            if (ParamDic.ContainsKey("ACCOUNTBOOK"))
            {
                ParamDic["ACCOUNTBOOK"] = m_bookid;
            }
            else
            {
                ParamDic.Add("ACCOUNTBOOK", m_bookid);
            }
            if (ParamDic.ContainsKey("isLeafNode"))
            {
                ParamDic["isLeafNode"] = isLeafNode;
            }
            else
            {
                // On the first request isLeafNode is sent as given in arr[1].
                // arr[1] is also used once the key already exists.
                ParamDic.Add("isLeafNode", isLeafNode);
            }
            if (ParamDic.ContainsKey("aliasNames"))
            {
                ParamDic["aliasNames"] = aliasNames;
            }
            else
            {
                ParamDic.Add("aliasNames", aliasNames);
            }
            return base.GetResultString();
        }
    }
}
