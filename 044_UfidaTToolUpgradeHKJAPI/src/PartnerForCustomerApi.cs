/*
 * Reads all customers of an account book through CustomAsistantApi with type code 001. It requests
 * pages until the reported total is covered and appends each page's PartnerList to one list of
 * objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询客户列表
    /// </summary>
    public class PartnerForCustomerApi : CustomAsistantApi
    {
        public PartnerForCustomerApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_type = "001";
        }
        public override IList<object> GetResultList(params string[] arr)
        {
            // arr[0] is the book id. The book id and the page number live in fields that
            // GetResultString reads, so both are set before the first request, and each call
            // starts again at page 1.
            m_bookid = arr[0];
            m_page = 1;
            IList<object> list = new List<object>();
            CustomAsistantReusltObj<PartnerForCustomerListObj> relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<PartnerForCustomerListObj>>(GetResultString());
            if (relsultList != null&&relsultList.resultObj!=null)
            {
                foreach (var item in relsultList.resultObj.PartnerList)
                {
                    list.Add(item);
                }
                // The total comes from the first page only. With m_size 50 and total 120, the test
                // passes at 50 and 100 and fails at 150, so pages 2 and 3 are read. A null page is
                // skipped and the loop goes on.
                while ((m_page * m_size) < relsultList.total)
                {
                    m_page++;
                    CustomAsistantReusltObj<PartnerForCustomerListObj> _listObjs = JsonConvert.DeserializeObject<CustomAsistantReusltObj<PartnerForCustomerListObj>>(GetResultString());
                    if (_listObjs != null && _listObjs.resultObj != null)
                    {
                        foreach (var item in _listObjs.resultObj.PartnerList)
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
