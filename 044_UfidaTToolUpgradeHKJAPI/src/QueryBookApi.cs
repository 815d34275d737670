/*
 * Reads the full details of one account book. GetDetailBookInfo puts the book id into the query
 * under two keys, calls custom/accountBook/queryBook, and returns the resultObj part of the reply.
 */
using Newtonsoft.Json;
using System;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 查询详细账套
    /// </summary>
    public class QueryBookApi : HKJApiBase
    {

        public QueryBookApi(string orgAccount, string nodeToken, string bookCode) : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "custom/accountBook/queryBook";
        }
        public DetailBookInfoObj GetDetailBookInfo(string bookid)
        {
            try
            {
                // Assigning by key lets the same instance serve more than one lookup.
                ParamDic["bookID"] = bookid;
                ParamDic["ACCOUNTBOOK"] = bookid;

                QueryBookObj queryBook = JsonConvert.DeserializeObject<QueryBookObj>(GetResultString());
                // A null parse result throws here and, like any request failure, ends with null
                // being returned.
                return queryBook.resultObj;
            }
            catch (Exception e)
            {
                return null;
            }
           
        }

    }
    
   
}
