/*
 * Gathers every stock item of an account book through the shared CustomAsistantApi request with
 * type code 005. It requests page after page and merges each page's ResultList into one list of
 * objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询存货列表
    /// </summary>
    public class InventoryApi : CustomAsistantApi
    {
        public InventoryApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_type = "005";
        }
        public override IList<object> GetResultList(params string[] arr)
        {
            // arr[0] must be the book id. The book id and the page counter are fields read by
            // GetResultString, so they are set before the first request, and each call starts
            // again at page 1.
            m_bookid = arr[0];
            m_page = 1;
            IList<object> list = new List<object>();
            CustomAsistantReusltObj<InventoryListObj> relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<InventoryListObj>>(GetResultString());
            if (relsultList != null && relsultList.resultObj != null)
            {
                foreach (var item in relsultList.resultObj.ResultList)
                {
                    list.Add(item);
                }
                // The total comes from the first page. If m_size is 200 and total is 450, the test
                // passes at 200 and 400 and fails at 600, so pages 2 and 3 are requested. A null
                // page is skipped, not retried.
                while ((m_page * m_size) < relsultList.total)
                {
                    m_page++;
                    CustomAsistantReusltObj<InventoryListObj> _listObjs = JsonConvert.DeserializeObject<CustomAsistantReusltObj<InventoryListObj>>(GetResultString());
                    if (_listObjs != null && _listObjs.resultObj != null)
                    {
                        foreach (var item in _listObjs.resultObj.ResultList)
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
