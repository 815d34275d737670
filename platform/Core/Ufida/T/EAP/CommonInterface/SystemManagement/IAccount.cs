/*
 * Declares the account lookups and state queries of IAccount; AccountManage answers them from
 * EAP_Account. The other part of this partial interface adds the rest of its members.
 */
using System.Collections.Generic;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    /// <summary>
    /// 账套服务；实现 AccountManage 读系统数据源的 EAP_Account
    /// </summary>
    public partial interface IAccount
    {
        AccountStruct GetAccountByAccNum(string accNum);
        AccountStruct GetAccountByDSName(string dsName);
        string GetDsName(int accNum);
        List<Dictionary<string, object>> GetAccountsByCardNo(string cardNo, string cdKey);

        /// <summary>账套状态：0 过期，2 试用到期</summary>
        int GetAccountCurrentState(string dsName);
        /// <summary>
        /// AccountManage returns 0 when no account has this data source name.
        /// </summary>
        int GetAccountNumByDsName(string dsName);
        void DeleteEncryptionPOSByAccountNum(string accNum);

        /// <summary>账套是否已结转</summary>
        bool IsCarryPerioded(string dsName);
    }
}
