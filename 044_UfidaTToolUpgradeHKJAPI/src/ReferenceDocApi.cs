using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 凭证
    /// </summary>
    public class ReferenceDocApi : HKJApiBase
    {
        /// <summary>
        /// Fetches voucher templates for the Normal category in one request, with no paging.
        /// </summary>
        public ReferenceDocApi(string orgAccount, string nodeToken = "", string bookCode = "0") : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/gl/acctgplt/getAcctgTransTplList";
           
        }
       
        /// <summary>
        /// arr[0] must be the account book id; a second call on the same instance replaces
        /// the values set by the earlier call.
        /// </summary>
        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> list = new List<object>();
            ParamDic["ACCOUNTBOOK"] = arr[0];
            ParamDic["category"] = "Normal";
            try
            {
                IList<ReferenceDocObj> data = JsonConvert.DeserializeObject<List<ReferenceDocObj>>(GetResultString());

                if (data != null)
                {
                    foreach (var item in data)
                    {
                        list.Add(item);
                    }
                }
            }
            catch (Exception e)
            {
                // Rethrowing with throw e resets the exception's stack trace to this point.
                throw e;
            }
            return list;
        }

    }
    
}
