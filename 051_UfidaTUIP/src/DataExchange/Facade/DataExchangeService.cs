/*
 * Facade that forwards each exchange call to the processor configured for the voucher. It creates
 * a new processor through DataExchangeProcessorFactory on every call, so a configuration or type
 * lookup failure surfaces as an exception from Validate or CopyData. DataExchangeFactory hands out
 * a fresh DataExchangeService each time.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange.Facade
{
    public class DataExchangeService:IDataExchange
    {
        #region IDataExchange 成员

        public bool Validate(DBInfo srcAccoutDBInfo, DBInfo targetAccoutDBInfo, string voucherName)
        {
            IDataExchange processor = DataExchangeProcessorFactory.GetProcessor(voucherName);
            return processor.Validate(srcAccoutDBInfo, targetAccoutDBInfo, voucherName);
        }

        public OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName, Dictionary<string, object> options)
        {
            IDataExchange processor = DataExchangeProcessorFactory.GetProcessor(voucherName);
            return processor.CopyData(targetAccoutDBInfo, srcAccoutDBInfo, voucherName, options);
        }

        #endregion
    }
    public class DataExchangeFactory
    {
        /// <summary>
        /// 获取数据交换服务
        /// </summary>
        /// <returns></returns>
        public static IDataExchange GetDataExchangeService()
        {
            return new DataExchangeService();
        }
    }
}
