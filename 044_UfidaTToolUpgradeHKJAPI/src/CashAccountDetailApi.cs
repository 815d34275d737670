using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 现金账户流水 expenditure出款流水（支出）,income 进款流水（收入）
    /// </summary>
    public class CashAccountDetailApi : HKJApiBase
    {
        /// <summary>
        /// 现金账户流水(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public CashAccountDetailApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/acctgplt/CashJournal/listByPage";
            m_httpMethod = ApiMethod.PostByJson;
            m_size = 200;
            // m_page is reset to the first page at the start of each GetResultList call.
            m_page = 1;
        }
        /// <summary>
        /// 页面大小
        /// </summary>
        protected int m_size;
        /// <summary>
        /// 页码
        /// </summary>
        protected int m_page;
        /// <summary>
        /// 账套ID
        /// </summary>
        protected string m_bookid;
        /// <summary>
        /// 科目ID
        /// </summary>
        protected string glAccountId;
        /// <summary>
        /// 查询条件 expenditure出款流水（支出）,income 进款流水（收入）
        /// </summary>
        protected string otherParam_key;
        /// <summary>
        /// 期间
        /// </summary>
        protected string period;

        protected override string GetFullUrl()
        {
            // ACCOUNTBOOK travels in the query string, because the JSON body carries only the
            // paging and filter fields.
            return string.Format("{0}{1}/{2}/{3}/{4}?ACCOUNTBOOK={5}", m_protocol, m_url, m_orgAccount, m_bookCode, m_methodUrl, m_bookid);
        }

        /// <summary>
        /// 获取API返回的结果列表
        /// </summary>
        /// <param name="arr">参数数组，依次为：账套ID，科目ID，查询条件,period</param>
        /// <returns>返回泛型CashAccountDetailResponseJsonObj</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            // arr must hold book ID, account ID, direction key (expenditure or income) and period,
            // in that order.
            m_bookid = arr[0];
            glAccountId = arr[1];
            otherParam_key = arr[2];
            period = arr[3];
            m_page = 1;
            List<object> result = new List<object>();
            CashAccountDetailResponseJsonObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CashAccountDetailResponseJsonObj>(GetResultString());
            if (jsonObj != null && jsonObj.Item?.Count > 0)
            {
                result.AddRange(jsonObj.Item);
            }
            // Pages are one-based. With TotalCount 450 and size 200, pages 2 and 3 are fetched and
            // the loop stops at 600. A null jsonObj ends the loop.
            while (jsonObj != null && m_page * m_size < jsonObj.TotalCount)
            {
                m_page++;
                jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CashAccountDetailResponseJsonObj>(GetResultString());
                if (jsonObj != null)
                {
                    if (jsonObj.Item?.Count > 0)
                    {
                        result.AddRange(jsonObj.Item);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 根据现金账户流水获取对应的请求Json
        /// </summary>
        /// <returns>对应的现金账户流水的请求Json</returns>
        public override string GetResultString()
        {
            // The body is rebuilt on every call so that it picks up the current m_page. Paging
            // advances only through m_page.
            CashAccountDetailRequestJsonObj requestObj = new CashAccountDetailRequestJsonObj();
            requestObj.glAccountId = glAccountId;
            requestObj.otherParam = new CashAccountDetailRequestJsonObj.OtherParam() { key = otherParam_key };
            requestObj.pageSize = m_size;
            requestObj.pageIndex = m_page;
            requestObj.period = period;
            postJson = Newtonsoft.Json.JsonConvert.SerializeObject(requestObj);
            return base.GetResultString();
        }
    }
}
