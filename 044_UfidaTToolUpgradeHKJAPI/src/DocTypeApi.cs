using System;
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 凭证字
    /// </summary>
    public class DocTypeApi : HKJApiBase
    {
        /// <summary>
        /// 凭证字(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public DocTypeApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/gl/acctgTransCategory";
        }

        /// <summary>
        /// Api获取结果列表值
        /// </summary>
        /// <param name="arr">参数数组依次为：账套ID</param>
        /// <returns>DocTypeObj泛型</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            IList<object> result = new List<object>();
            try
            {
                // A second call replaces the account book value. A null array throws in
                // the loop and is rethrown.
                ParamDic["ACCOUNTBOOK"] = arr[0];
                IList<DocTypeObj> jsonArr = Newtonsoft.Json.JsonConvert.DeserializeObject<List<DocTypeObj>>(GetResultString());
                foreach (DocTypeObj item in jsonArr)
                {
                    result.Add(item);
                }
            }
            catch (Exception ep)
            {
                throw ep;
            }
            return result;
        }
    }
}
