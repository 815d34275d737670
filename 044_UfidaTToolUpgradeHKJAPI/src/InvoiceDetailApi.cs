/*
 * Fetches one invoice by id with a GET request. GetResultList stores the account book id and the
 * invoice id in fields. The overridden GetResultString writes them into ParamDic as ACCOUNTBOOK
 * and id before the base request runs. The reply is returned as a single-item list.
 */
using System.Collections;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 发票详细信息
    /// </summary>
    public class InvoiceDetailApi : HKJApiBase
    {
        /// <summary>
        /// 发票详细信息的构造方法
        /// </summary>
        /// <param name="orgAccount">组织名称</param>
        /// <param name="nodeToken">节点Token</param>
        /// <param name="bookCode">账套编码</param>
        public InvoiceDetailApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "custom/invoice/getInvoiceById";
            m_httpMethod = ApiMethod.GET;
        }
        /// <summary>
        /// 账套ID
        /// </summary>
        protected string m_bookid;
        /// <summary>
        /// 发票ID
        /// </summary>
        protected string invoiceID;

        /// <summary>
        /// 获取发票信息
        /// </summary>
        /// <param name="arr">参数数组 依次为: 账套ID,发票ID</param>
        /// <returns></returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            // arr needs two items, the account book id and then the invoice id. A shorter array
            // throws IndexOutOfRangeException.
            m_bookid = arr[0];
            invoiceID = arr[1];
            List<object> result = new List<object>();
            // Request and deserialization errors are not caught here.
            InvoiceDetailResponseJsonObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<InvoiceDetailResponseJsonObj>(GetResultString());
            // A null reply gives an empty list, so callers get either zero items or one.
            if (jsonObj != null)
            {
                result.Add(jsonObj);
            }
            return result;
        }

        /// <summary>
        /// 根据发票获取对应的请求Json
        /// </summary>
        /// <returns>对应的发票请求Json</returns>
        public override string GetResultString()
        {
            // Set-or-add lets the same instance look up several invoices in turn without a
            // duplicate-key error.
            if (ParamDic.ContainsKey("ACCOUNTBOOK"))
            {
                ParamDic["ACCOUNTBOOK"] = m_bookid;
            }
            else
            {
                ParamDic.Add("ACCOUNTBOOK", m_bookid);
            }
            if (ParamDic.ContainsKey("id"))
            {
                ParamDic["id"] = invoiceID;
            }
            else
            {
                ParamDic.Add("id", invoiceID);
            }
            return base.GetResultString();
        }
    }
}
