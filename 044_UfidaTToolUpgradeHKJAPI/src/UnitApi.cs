/*
 * Collects the measuring units of stock items. It pages through the same type 005 request as
 * InventoryApi, keeps only each page's uomList, and merges those units into one list without
 * repeats.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询存货计量单位列表
    /// </summary>
    public class UnitApi : CustomAsistantApi
    {
        public UnitApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            // Same code as InventoryApi, because the units are read from the uomList of the stock
            // pages.
            m_type = "005";
        }
        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> list = new List<object>();
            HashSet<string> seen = new HashSet<string>();
            m_bookid = arr[0];
            m_page = 1;
            CustomAsistantReusltObj<InventoryListObj> relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<InventoryListObj>>(GetResultString());
            if (relsultList != null && relsultList.resultObj != null)
            {
                // Units are taken from uomList; a unit listed on several stock pages is added
                // only once.
                foreach (var item in relsultList.resultObj.uomList)
                {
                    // Two units count as the same only when their serialized JSON text is equal,
                    // so units that differ in any field are both kept. HashSet.Add returns false
                    // for a repeat, which skips it.
                    if (seen.Add(JsonConvert.SerializeObject(item)))
                        list.Add(item);
                }
                // Paging follows the stock total, not the number of units. With m_size 100 and
                // total 250, pages 2 and 3 are read even if they add no new unit.
                while ((m_page * m_size) < relsultList.total)
                {
                    m_page++;
                    CustomAsistantReusltObj<InventoryListObj> _listObjs = JsonConvert.DeserializeObject<CustomAsistantReusltObj<InventoryListObj>>(GetResultString());
                    if (_listObjs != null && _listObjs.resultObj != null)
                    {
                        foreach (var item in _listObjs.resultObj.uomList)
                        {
                            if (seen.Add(JsonConvert.SerializeObject(item)))
                                list.Add(item);
                        }
                    }
                }
            }

            return list;
        }

    }
    
}
