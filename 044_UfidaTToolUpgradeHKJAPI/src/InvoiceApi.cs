/*
 * Downloads the invoices of one account book for a range of periods and one in/out type.
 * GetResultList stores the filters in fields. Each GetResultString call serializes those fields,
 * with the current page, into a JSON body that is posted to custom/invoice/getInvoiceList, and the
 * book id goes on the URL as ACCOUNTBOOK. Pages count from 0, and fetching goes on until the
 * server's aggregate count is covered.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    public class InvoiceApi : HKJApiBase
    {
        protected string m_type;
        /// <summary>
        /// Rows asked for per page, sent as limit; the constructor sets it to 200.
        /// </summary>
        protected int m_size;//条数

        /// <summary>
        /// Zero-based page index, sent as pageIndex.
        /// </summary>
        protected int m_page;//起始页
        protected string m_bookid;
        protected string inOutTypeEnum;
        protected string endPeriod;
        protected string startPeriod;

        public InvoiceApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = ("custom/invoice/getInvoiceList");
            m_httpMethod = ApiMethod.PostByJson;
            m_size = 200;
            m_page = 0;
        }
        /// <summary>
        /// Puts the book id from the latest GetResultList call into the query string, so m_bookid
        /// must be set before any request.
        /// </summary>
        protected override string GetFullUrl()
        {
            return string.Format("{0}{1}/{2}/{3}/{4}?ACCOUNTBOOK={5}", m_protocol, m_url, m_orgAccount, m_bookCode, m_methodUrl, m_bookid);
        }
        /// <summary>
        /// arr holds, in order, the book id, the in/out type, the start period and the end period;
        /// fewer than four items throws IndexOutOfRangeException.
        /// </summary>
        public override IList<object> GetResultList(params string[] arr)
        {
            m_bookid = arr[0];
            m_page = 0;
            inOutTypeEnum = arr[1];
            startPeriod = arr[2];
            endPeriod = arr[3];

            List<object> list = new List<object>();
            InvoiceResponseJsonObj responseJsonOjb = JsonConvert.DeserializeObject<InvoiceResponseJsonObj>(GetResultString());
            if (responseJsonOjb != null)
            {
                if (responseJsonOjb.invoices.Count > 0)
                {
                    list.AddRange(responseJsonOjb.invoices);
                }
                // With 200 rows per page and an aggrCount of 450, the test passes at 200 and 400
                // and fails at 600, so pages 1 and 2 follow page 0. A null page ends the loop and
                // keeps the rows already read.
                while (((m_page + 1) * m_size) < responseJsonOjb.aggrT.aggrCount)
                {
                    m_page++;
                    responseJsonOjb = JsonConvert.DeserializeObject<InvoiceResponseJsonObj>(GetResultString());
                    if (responseJsonOjb != null)
                    {
                        if (responseJsonOjb.invoices.Count > 0)
                        {
                            list.AddRange(responseJsonOjb.invoices);
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// Rebuilds the request body from the current fields on every call, so raising m_page
        /// between calls is what moves to the next page. dateFilter is always bizDate.
        /// </summary>
        public override string GetResultString()
        {
            InvoiceRequestJsonObj invoiceRequestJsonObj = new InvoiceRequestJsonObj();
            invoiceRequestJsonObj.dateFilter = ("bizDate");
            invoiceRequestJsonObj.endPeriod = endPeriod;
            invoiceRequestJsonObj.inOutTypeEnum = inOutTypeEnum;
            invoiceRequestJsonObj.limit = m_size;
            invoiceRequestJsonObj.pageIndex = m_page;
            invoiceRequestJsonObj.startPeriod = startPeriod;

            postJson = JsonConvert.SerializeObject(invoiceRequestJsonObj);
            return base.GetResultString();
        }
    }
}
