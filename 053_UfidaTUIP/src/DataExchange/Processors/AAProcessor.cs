/*
 * AA processor: it keeps BaseDataExchange's Validate, which swaps the user's data source to the
 * source account and back, and overrides CopyData to return null.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange.Processors
{
    /// <summary>
    /// 目前AA的处理器继承了基本处理器的所有处理，后面有需要就重载处理器的方便，先把底层用数据对照起来
    /// </summary>
    public class AAProcessor : BaseDataExchange
    {
        public override OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName, System.Collections.Generic.Dictionary<string, object> options)
        {
            return null;
        }
    }
}
