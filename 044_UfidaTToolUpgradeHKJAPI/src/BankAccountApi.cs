using System.Collections.Generic;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
namespace Ufida.T.Tool.Upgrade.HKJAPI
{
    /// <summary>
    /// 银行账户第三方链接接口
    /// </summary>
    public class BankAccountApi : HKJApiBase
    {
        /// <summary>
        /// 银行账户第三方链接接口(构造函数)
        /// </summary>
        /// <param name="orgAccount">组织账户</param>
        /// <param name="nodeToken">节点ToKen</param>
        /// <param name="bookCode">账套代码</param>
        public BankAccountApi(string orgAccount, string nodeToken = "", string bookCode = "0") 
            : base(orgAccount, nodeToken, bookCode)
        { }

        /// <summary>
        /// 获取银行账户科目列表
        /// </summary>
        /// <param name="arr">参数数组：账套ID</param>
        /// <returns></returns>
        public override IList<object> GetResultList(params string[] arr)
        {
            // Bank accounts come from the same detail-account endpoint. A new AccountApi is built
            // per call, so this instance's ParamDic is never used.
            AccountApi accountApi = new AccountApi(m_orgAccount, m_nodeToken, m_bookCode);
            return accountApi.GetResultList(arr);
        }
    }
}
