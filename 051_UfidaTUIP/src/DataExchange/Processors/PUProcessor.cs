using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange.Processors
{
    /// <summary>
    /// 采购对应的交换处理类
    /// </summary>
    public class PUProcessor : BaseDataExchange
    {
        /// <summary>
        /// 数据交换
        /// </summary>
        /// <param name="targetAccoutDBInfo"></param>
        /// <param name="srcAccoutDBInfo"></param>
        /// <param name="voucherName"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        public override OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName, Dictionary<string, object> options)
        {
            return null;
        }
    }
}
