/*
 * Reads accounts from the EAP_Account table in the system data source and maps them into
 * AccountStruct objects. Find runs one select over a fixed column list, appends the given where
 * clause and orders by cAcc_Num. First binds a single value as @v and maps the first row it gets
 * back. Each lookup by number, data source name or AccountID goes through First. The remaining
 * members return a fixed answer, write a log line or list every row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    /// <summary>
    /// 账套服务（plainest form）: the accounts are the rows of EAP_Account in the system data source;
    /// this install serves one card, so every account is on the user's card.
    /// </summary>
    public partial class AccountManage : IAccount
    {
        private static DataTable Find(string where, params SqlParameter[] paras)
        {
            // close in the finally ends the session and releases its connection, whether the query
            // returns or throws.
            DBSession session = DBSessionFactory.getUserCtrlTranSession(DBSessionFactory.SystemDataSource);
            try
            {
                return session.findDataTable("select cAcc_Num,cAcc_Name,DsName,CompanyTax,OpenCloudAppState,AccountID,version,cState,IDDBInstance,CloudOrganizationID,VersionNo,cAcc_MasterName,CompanyName,CompanyTaxCatelog from EAP_Account" + where + " order by cAcc_Num", paras);
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// Returns null when no row matches. If several rows match, the ordering in Find makes the
        /// row with the lowest cAcc_Num win.
        /// </summary>
        private static AccountStruct First(string where, object value)
        {
            DataTable dt = Find(where, new SqlParameter("@v", value));
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            DataRow dr = dt.Rows[0];
            // NULL cells map differently by column. OpenCloudAppState, cState and
            // CompanyTaxCatelog become 0. AccountID and CompanyName become null through "as
            // string". The other string columns become an empty string through Convert.ToString.
            return new AccountStruct { AccountNum = Convert.ToInt32(dr["cAcc_Num"]), AccountName = Convert.ToString(dr["cAcc_Name"]), DsName = Convert.ToString(dr["DsName"]),
                TaxNum = Convert.ToString(dr["CompanyTax"]), OpenCloudAppState = dr["OpenCloudAppState"] == DBNull.Value ? 0 : Convert.ToInt32(dr["OpenCloudAppState"]),
                AccountID = dr["AccountID"] as string, Version = Convert.ToString(dr["version"]), CState = (Ufida.T.EAP.Aop.AccountState)(dr.IsNull("cState") ? 0 : Convert.ToInt32(dr["cState"])),
                IDDBInstance = Convert.ToString(dr["IDDBInstance"]), CloudOrganizationID = Convert.ToString(dr["CloudOrganizationID"]),
                VersionNum = Convert.ToString(dr["VersionNo"]), AccountAdminName = Convert.ToString(dr["cAcc_MasterName"]), CompanyName = dr["CompanyName"] as string,
                TaxCate = dr.IsNull("CompanyTaxCatelog") ? 0 : Convert.ToInt32(dr["CompanyTaxCatelog"]) };
        }

        public int GetAccountNumByDsName(string dsName)
        {
            AccountStruct acc = GetAccountByDSName(dsName);
            // 0 stands for "no account has this data source name", so callers cannot tell that
            // case apart from an account numbered 0.
            return acc == null ? 0 : acc.AccountNum;
        }

        /// <summary>加密 POS 的授权记录归授权服务：这里只记日志</summary>
        public void DeleteEncryptionPOSByAccountNum(string accNum)
        {
            // Nothing is deleted and no table is touched; the account number is only written to
            // the "Account" log.
            Ufida.T.EAP.Logging.LogManager.GetLogger("Account").Info("DeleteEncryptionPOSByAccountNum " + accNum);
        }

        public AccountStruct GetAccountByAccNum(string accNum)
        {
            return First(" where cAcc_Num=@v", accNum);
        }

        public AccountStruct GetAccountByDSName(string dsName)
        {
            return First(" where DsName=@v", dsName);
        }

        public AccountStruct GetAccountById(string accountId)
        {
            return First(" where AccountID=@v", accountId);
        }

        public bool CheckIfExistAccount(string accNum, string version)
        {
            // version is not used: the answer is true whenever any row has this account number.
            return First(" where cAcc_Num=@v", accNum) != null;
        }

        public string GetDsName(int accNum)
        {
            // The int is bound as @v against cAcc_Num. An empty string comes back when no account
            // has that number.
            AccountStruct acc = First(" where cAcc_Num=@v", accNum);
            return acc == null ? string.Empty : acc.DsName;
        }

        /// <summary>账套的到期状态是授权检查，在此答“过期”(0)</summary>
        public int GetAccountCurrentState(string dsName)
        {
            return 0;
        }

        public List<Dictionary<string, object>> GetAccountsByCardNo(string cardNo, string cdKey)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            // cardNo and cdKey are not used, so every account in EAP_Account is returned in
            // cAcc_Num order. Each row becomes a dictionary with the lower-case keys "cacc_num"
            // and "dsname", holding the raw cell values.
            foreach (DataRow dr in Find(string.Empty).Rows)
            {
                list.Add(new Dictionary<string, object> { { "cacc_num", dr["cAcc_Num"] }, { "dsname", dr["DsName"] } });
            }
            return list;
        }

        /// <summary>No account's year is carried forward here.</summary>
        public bool IsCarryPerioded(string dsName)
        {
            return false;
        }
    }
}
