/*
 * Reads the user-defined articles of an account book through CustomAsistantApi with type code 006,
 * gathering the ResultList of every page into one list of objects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询存货自定义档案
    /// </summary>
    public class UserDefineArticleApi : CustomAsistantApi
    {
        public UserDefineArticleApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_type = "006";
        }

        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> list = new List<object>();
            // arr[0] is the book id. It is stored in a field because GetResultString builds each
            // request from the fields, and the page resets to 1 so a reused instance starts from
            // the first page.
            m_bookid = arr[0];
            m_page = 1;
            CustomAsistantReusltObj<UserDefineArticleListObj> relsultList = JsonConvert.DeserializeObject<CustomAsistantReusltObj<UserDefineArticleListObj>>(GetResultString());
            if (relsultList != null && relsultList.resultObj != null)
            {
                foreach (var item in relsultList.resultObj.ResultList)
                {
                    list.Add(item);
                }
                // More pages are requested while m_page times m_size is below the first page's
                // total. With m_size 200 and total 200 the test is false at once, so only one
                // request is made.
                while ((m_page * m_size) < relsultList.total)
                {
                    m_page++;
                    CustomAsistantReusltObj<UserDefineArticleListObj> _listObjs = JsonConvert.DeserializeObject<CustomAsistantReusltObj<UserDefineArticleListObj>>(GetResultString());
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
