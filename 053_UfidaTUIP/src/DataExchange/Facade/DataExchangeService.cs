/*
 * Facade that forwards each call to the processor the factory picks for the voucher name, creating
 * a new processor instance on every call. Errors from the lookup, such as an unconfigured voucher
 * name, propagate to the caller.
 */
using System.Collections.Generic;
using Ufida.T.UIP.DataExchange;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange.Facade
{
    /// <summary>
    /// 数据交换服务
    /// </summary>
    public class DataExchangeService : IDataExchange
    {
        #region IDataExchange 成员

        /// <summary>
        /// 校验验是否能进行数据交换
        /// </summary>
        /// <param name="srcAccoutDBInfo">原始数据来源帐套信息</param>
        /// <param name="targetAccoutDBInfo">目标帐套信息</param>
        /// <param name="voucherName">单据名</param>
        /// <returns>是否可以进行数据交换</returns>
        public bool Validate(DBInfo srcAccoutDBInfo, DBInfo targetAccoutDBInfo, string voucherName)
        {
            // Arguments keep the interface's order: Validate takes the source account first, and
            // CopyData takes the target first.
            return DataExchangeProcessorFactory.GetProcessor(voucherName).Validate(srcAccoutDBInfo, targetAccoutDBInfo, voucherName);
        }

        /// <summary>
        /// 拷贝单据
        /// </summary>
        /// <param name="targetAccoutDBInfo">目标帐套信息</param>
        /// <param name="srcAccoutDBInfo">原始数据来源帐套信息</param>
        /// <param name="voucherName">单据名</param>
        /// <param name="options">可选项</param>
        public OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName, System.Collections.Generic.Dictionary<string, object> options)
        {
            // The result is whatever the chosen processor returns; BaseDataExchange and each
            // processor shown return null.
            return DataExchangeProcessorFactory.GetProcessor(voucherName).CopyData(targetAccoutDBInfo, srcAccoutDBInfo, voucherName, options);
        }

        #endregion
    }
}
