/*
 * Contract for validating and copying a named voucher between two account databases.
 */
using Ufida.T.EAP.Interface;
using System.Collections.Generic;
using Ufida.T.EAP.DTS.DTO;

namespace Ufida.T.UIP.DataExchange.Facade
{
	public interface IDataExchange
	{
        bool Validate(DBInfo srcAccoutDBInfo, DBInfo targetAccoutDBInfo,string voucherName);

        /// <summary>
        /// Target comes before source here, the reverse of Validate's order.
        /// </summary>
        OperateLogs CopyData(DBInfo targetAccoutDBInfo, DBInfo srcAccoutDBInfo, string voucherName
            , Dictionary<string, object> options);
	}
}
