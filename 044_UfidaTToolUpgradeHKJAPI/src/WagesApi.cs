/*
 * Downloads the salary records of one account book for one accounting period from gql/salary/list.
 * GetResultList stores the book and period in fields and resets the page. Each GetResultString
 * call copies those fields into the query before the request, so paging works by raising the page
 * index between calls.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询工资列表
    /// </summary>
    public class WagesApi : HKJApiBase
    {
        private int m_pagesize;
        private int m_pageindex;
        private string m_bookid;

        private string m_period;
        public WagesApi(string orgAccount, string nodeToken, string bookCode) : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = ("gql/salary/list");
            m_pagesize = 200;
            m_pageindex = 1;
        }
        /// <summary>
        /// Keys that change between calls are overwritten when present and added when not, so the
        /// same instance can request many pages and books.
        /// </summary>
        public override string GetResultString()
        {
            if (ParamDic.ContainsKey("ACCOUNTBOOK"))
            {
                ParamDic["ACCOUNTBOOK"] = m_bookid;
            }
            else
            {
                ParamDic.Add("ACCOUNTBOOK", m_bookid);
            }

            // pageSize and sortField are added only once, so a later change to m_pagesize does not
            // reach the query after the first request.
            if (!ParamDic.ContainsKey("pageSize"))
            {
                ParamDic.Add("pageSize", m_pagesize.ToString());
            }

            if (ParamDic.ContainsKey("pageIndex"))
            {
                ParamDic["pageIndex"] = m_pageindex.ToString();
            }
            else
            {
                ParamDic.Add("pageIndex", m_pageindex.ToString());
            }

            if (ParamDic.ContainsKey("acctgPeriod"))
            {
                ParamDic["acctgPeriod"] = m_period;
            }
            else
            {
                ParamDic.Add("acctgPeriod", m_period);
            }
            if (!ParamDic.ContainsKey("sortField"))
            {
                ParamDic.Add("sortField", "sequenceNum");
            }
            return base.GetResultString();

        }
        /// <summary>
        /// arr must hold the book id and then the period; both are sent again with every page.
        /// </summary>
        public override IList<object> GetResultList(params string[] arr)
        {
            m_bookid = arr[0];
            m_period = arr[1];
            m_pageindex = 1;
            IList<object> list = new List<object>();
            WagesObj result = JsonConvert.DeserializeObject<WagesObj>(GetResultString());
            if (result != null)
            {
                foreach (var item in result.data)
                {
                    list.Add(item);
                }
                // The total comes from the first entry of aggr in the first reply. With 200 rows
                // per page and a total of 401, the test passes at 200 and 400 and fails at 600, so
                // pages 2 and 3 are read. A null page is skipped.
                while ((m_pageindex * m_pagesize) < result.aggr[0].total)
                {
                    m_pageindex++;
                    WagesObj _result = JsonConvert.DeserializeObject<WagesObj>(GetResultString());
                    if (_result != null)
                    {
                        foreach (var item in _result.data)
                        {
                            list.Add(item);
                        }
                    }
                }

            }
            return list;
        }
    }
}
