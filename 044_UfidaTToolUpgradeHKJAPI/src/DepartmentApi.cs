/*
 * Lists departments by running the custom assistant query with type "003" and gathering every
 * page. GetResultList reads the first page. It then keeps raising m_page and re-sending through
 * the inherited GetResultString until the fetched pages cover the reported total.
 */
using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Newtonsoft.Json;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 部门接口
    /// </summary>
    public class DepartmentApi : CustomAsistantApi
    {
        /// <summary>
        /// 部门接口(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public DepartmentApi(string orgAccount, string nodeToken = "", string bookCode = "0")
            : base(orgAccount, nodeToken, bookCode)
        {
            m_type = "003";
        }
        /// <summary>
        /// Api获取结果列表
        /// </summary>
        /// <param name="arr">参数数组： 账套ID </param>
        /// <returns>泛型DepartmentObj</returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            m_bookid = arr[0];
            m_page = 1;
            IList<object> result = new List<object>();
            CustomAsistantReusltObj<DepartmentListObj> jsonObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomAsistantReusltObj<DepartmentListObj>>(GetResultString());
            if (jsonObj != null && jsonObj.resultObj != null)
            {
                foreach (DepartmentObj item in jsonObj.resultObj.ResultList)
                {
                    result.Add(item);
                }
                // With total 450 and m_size 200, the checks are 200<450 and 400<450, so pages 2
                // and 3 are fetched, and at 600 the loop stops. total is taken from the first
                // reply only.
                while (m_page * m_size < jsonObj.total)
                {
                    m_page++;
                    CustomAsistantReusltObj<DepartmentListObj> jsonNextObj = Newtonsoft.Json.JsonConvert.DeserializeObject<CustomAsistantReusltObj<DepartmentListObj>>(GetResultString());
                    // A page whose reply or resultObj is null is skipped, but the loop still moves
                    // on, so the result can hold fewer items than total.
                    if (jsonNextObj != null && jsonNextObj.resultObj != null)
                    {
                        foreach (DepartmentObj item in jsonNextObj.resultObj.ResultList)
                        {
                            result.Add(item);
                        }
                    }
                }
            }
            return result;
        }
    }
}
