/*
 * Reads all vendors of an account book through CustomAsistantApi with type code 002. The first
 * page supplies the total, and later pages are requested by raising the shared page counter and
 * added to the same list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询供应商列表
    /// </summary>
    public class PartnerForVendorApi : CustomAsistantApi
    {
        public PartnerForVendorApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_type = "002";
        }
        public override IList<object> GetResultList(params string[] arr)
        {
            // arr[0] must hold the book id; an empty array throws IndexOutOfRangeException.
            m_bookid = arr[0];
            m_page = 1;
            IList<object> list = new List<object>();
            CustomAsistantReusltObj<PartnerForVendorListObj> relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<PartnerForVendorListObj>>(GetResultString());
            if (relsultList != null && relsultList.resultObj != null)
            {
                foreach (var item in relsultList.resultObj.PartnerList)
                {
                    list.Add(item);
                }
                // The limit comes from the first reply's total. Pages whose reply is null or lacks
                // resultObj are passed over, so the list can be shorter than total without any
                // error being raised.
                while ((m_page * m_size) < relsultList.total)
                {
                    // m_page is set back to 1 at the start of each call, so reusing this instance
                    // starts again from the first page.
                    m_page++;
                    CustomAsistantReusltObj<PartnerForVendorListObj> _listObjs = JsonConvert.DeserializeObject<CustomAsistantReusltObj<PartnerForVendorListObj>>(GetResultString());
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
