/*
 * Collects vouchers for a range of accounting periods by posting a JSON query page by page.
 * GetResultList stores the account book and the period range in fields and resets the page.
 * GetResultString builds the request body from those fields into postJson. The base class posts it
 * to a URL that carries the account book id as a query parameter.
 */
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 凭证数据
    /// </summary>
    public class DocApi : HKJApiBase
    {
        /// <summary>
        /// 凭证数据的构造函数
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public DocApi(string orgAccount, string nodeToken = "", string bookCode = "0") 
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "custom/voucher/getVoucherList";
            m_httpMethod = ApiMethod.PostByJson;
            pageSize = 200;
            pageCount = 1;
        }

        /// <summary>
        /// 会计期间结束时间
        /// </summary>
        protected string endPeriod;
        /// <summary>
        /// 页码
        /// </summary>
        protected int pageCount;
        /// <summary>
        /// 每页大小
        /// </summary>
        protected int pageSize;
        /// <summary>
        /// 会计期间
        /// </summary>
        protected string startPeriod;
        /// <summary>
        /// 账套ID
        /// </summary>
        protected string m_bookid;
        /// <summary>
        /// 获取完整的URL地址
        /// </summary>
        /// <returns></returns>
        protected override string GetFullUrl()
        {
            // Joins the protocol, host, organization, book code and method path with slashes, then
            // appends ?ACCOUNTBOOK= with the id from the latest GetResultList call.
            return string.Format("{0}{1}/{2}/{3}/{4}?ACCOUNTBOOK={5}",m_protocol,m_url,m_orgAccount,m_bookCode,m_methodUrl,m_bookid);
        }
        /// <summary>
        /// 获取凭证数据列表
        /// </summary>
        /// <param name="arr">参数数组,依次是:账套ID,会计开始期间,会计结束期间</param>
        /// <returns>凭证数据列表</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            // pageCount is reset so that a second call on the same instance starts again from page
            // one.
            pageCount = 1;
            m_bookid = arr[0];
            startPeriod = arr[1];
            endPeriod = arr[2];
            List<object> result = new List<object>();
            DocResponseJsonObj jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<DocResponseJsonObj>(GetResultString());
            // A null Doc list throws here. If jsonObj is null, no further pages are requested.
            if (jsonObj != null && jsonObj.Doc.Count > 0)
            {
                result.AddRange(jsonObj.Doc);
            }
            // With totalCount 450 and pageSize 200, the loop fetches pages 2 and 3 and stops at
            // 600. totalCount is read again from each new reply.
            while (jsonObj != null && pageCount * pageSize < jsonObj.totalCount)
            {
                pageCount++;
                jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<DocResponseJsonObj>(GetResultString());
                // A null reply adds nothing and ends the loop at the next check.
                if (jsonObj != null)
                {
                    // A reply whose Doc list is null throws NullReferenceException, which is not
                    // caught here.
                    if (jsonObj.Doc.Count > 0)
                    {
                        result.AddRange(jsonObj.Doc);
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 根据凭证列表获取对应的凭证列表的请求Json
        /// </summary>
        /// <returns>对应的凭证列表请求Json</returns>
        public override string GetResultString()
        {
            DocRequestJsonObj jsonObj = new DocRequestJsonObj();
            jsonObj.assistantId = null;
            jsonObj.assistantType = "";
            jsonObj.endPeriod = endPeriod;
            jsonObj.hasRemark = false;
            jsonObj.maxAmount = null;
            jsonObj.maxVoucherNo = null;
            jsonObj.minAmount = null;
            jsonObj.minVoucherNo = null;
            jsonObj.pageCount = pageCount;
            jsonObj.pageSize = pageSize;
            // Both period and endPeriod carry the end of the range. The filter fields stay null or
            // empty, so only the periods and the paging limit the query.
            jsonObj.period = endPeriod;
            jsonObj.startPeriod = startPeriod;
            jsonObj.subjectNo = null;
            jsonObj.summary = "";
            jsonObj.writtenPerson = "";
            jsonObj._isMoreSearch = true;
            postJson = Newtonsoft.Json.JsonConvert.SerializeObject(jsonObj);
            return base.GetResultString();
        }
    }
}
