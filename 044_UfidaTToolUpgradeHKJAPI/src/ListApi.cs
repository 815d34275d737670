/*
 * Lists the account books of an organization by calling trans/accounting/accountBook/list with
 * book code 0, and parses the reply as a list of BookInfoObj.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    public class ListApi : HKJApiBase
    {
        public ListApi(string orgAccount, string nodetToken) : base(orgAccount, nodetToken, "0")
        {
            m_methodUrl = "trans/accounting/accountBook/list";
        }
        public IList<BookInfoObj> GetBookList()
        {
            try
            {
                return JsonConvert.DeserializeObject<List<BookInfoObj>>(GetResultString());
            }
            catch (Exception e)
            {
                // A failed request or an unparsable reply gives null rather than an empty list.
                return null;
            }
        }
    }
}
