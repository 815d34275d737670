/*
 * Reads all staff of an account book through CustomAsistantApi with type code 004, paging with the
 * shared page counter and page size until the total is covered.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询职员列表
    /// </summary>
    public class PersonApi : CustomAsistantApi
    {
        public PersonApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount,nodeToken, bookCode)
        {
            m_type = "004";
        }
        public override IList<object> GetResultList(params string[] arr)
        {
            // The book id and the page number are fields that GetResultString reads, so they are
            // set before any request.
            m_bookid = arr[0];
            m_page = 1;
            IList<object> list = new List<object>();
            CustomAsistantReusltObj<PersonListObj> relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<PersonListObj>>(GetResultString());
            if (relsultList != null&& relsultList.resultObj != null)
            {
                foreach (var item in relsultList.resultObj.PersonList )
                {
                    list.Add(item);
                }
                // Unlike the other list APIs, this loop reuses relsultList, so each new page's own
                // total decides the next test. A page that parses but lacks resultObj still has a
                // total, so the loop goes on.
                while (relsultList != null && (m_page * m_size) < relsultList.total)
                {
                    m_page++;
                    // If this reply is null, the next loop test ends paging and keeps
                    // the staff already gathered.
                    relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<PersonListObj>>(GetResultString());
                    if (relsultList != null && relsultList.resultObj != null)
                    {
                        foreach (var item in relsultList.resultObj.PersonList)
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
