using Newtonsoft.Json;
using System;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 获取历史结账期间的Api接口
    /// </summary>
    public class CheckOutPeriodApi : HKJApiBase
    {
        /// <summary>
        /// 获取历史结账期间的Api接口(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账号</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public CheckOutPeriodApi(string orgAccount, string nodeToken,string bookCode) 
            : base(orgAccount, nodeToken, bookCode)
        {
            m_methodUrl = "trans/gl/CheckOut/checkOutPeriod";
        }

        /// <summary>
        ///  获取Api获取结果数据
        /// </summary>
        /// <param name="bookID">参数数组依次为：账套ID</param>
        /// <returns>CheckOutPeriodObj</returns>
        public CheckOutPeriodObj GetResult(string bookID)
        {
            // The indexer replaces a repeated key, so GetResult may be called again on one
            // instance.
            ParamDic["bookID"] = bookID;
            ParamDic["ACCOUNTBOOK"] = bookID;
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<CheckOutPeriodObj>(GetResultString());
            }
            catch(Exception)
            {
                return null;
            }
        }
    }
}
