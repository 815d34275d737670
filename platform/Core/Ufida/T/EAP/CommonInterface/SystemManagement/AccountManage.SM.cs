// Stand-in (037): the members of AccountManage that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public partial class AccountManage
    {
        public dynamic AutoSignCapacity(params object[] args) { return null; }
        public dynamic BuildAccountNumb(params object[] args) { return null; }
        public dynamic CheckDBDataPath(params object[] args) { return null; }
        public dynamic CheckPartnerByOrgId(params object[] args) { return null; }
        public dynamic CheckRecoverDate(params object[] args) { return null; }
        public dynamic CheckRemotePath(params object[] args) { return null; }
        public dynamic CreateDsName(params object[] args) { return null; }
        public dynamic GenerateAccountStatusKey(params object[] args) { return null; }
        /// <summary>The account's row of EAP_Account, by its number.</summary>
        public Ufida.T.EAP.Data.UFTable GetAccount(string accNum) { return new Ufida.T.EAP.Data.UFTable(Find(" where cAcc_Num=@v", new SqlParameter("@v", accNum))); }
        public dynamic GetAccountCapacity(params object[] args) { return null; }
        public dynamic GetAccountCodeLength(params object[] args) { return null; }
        public dynamic GetAccountDBPath(params object[] args) { return null; }
        public dynamic GetAccountIdListByCardNo(params object[] args) { return null; }
        /// <summary>The accounts that the caller's condition (SQL on EAP_Account, without "where") picks.</summary>
        public List<AccountStruct> GetAccountList(string where)
        {
            List<AccountStruct> list = new List<AccountStruct>();
            foreach (DataRow dr in Find(string.IsNullOrWhiteSpace(where) ? string.Empty : " where " + where).Rows)
            {
                list.Add(First(" where cAcc_Num=@v", dr["cAcc_Num"]));
            }
            return list;
        }
        public dynamic GetAllMultiCompany(params object[] args) { return null; }
        /// <summary>Capacity bought for the organisation, and its used part: none is bought here.</summary>
        public Tuple<int, int> GetBuyCapacityInfo(string orgId) { return Tuple.Create(0, 0); }
        public dynamic GetCardNoByUniqId(params object[] args) { return null; }
        public dynamic GetCloudAccountsByCardNo(params object[] args) { return null; }
        public dynamic GetCloudDownloadDBVersion(params object[] args) { return null; }
        public dynamic GetCloudProductVersionNoByMainVersion(params object[] args) { return null; }
        /// <summary>The account's row of EAP_Account, by its number (one edition is installed here).</summary>
        public Ufida.T.EAP.Data.UFTable GetCurrentAccount(string accNum, string versionType) { return GetAccount(accNum); }
        /// <summary>How many accounts each database instance (EAP_Account.IDDBInstance) holds.</summary>
        public Dictionary<string, int> GetDBInstanceAccount()
        {
            Dictionary<string, int> counts = new Dictionary<string, int>();
            foreach (DataRow dr in Find(" where IDDBInstance is not null").Rows)
            {
                string id = Convert.ToString(dr["IDDBInstance"]);
                counts[id] = counts.ContainsKey(id) ? counts[id] + 1 : 1;
            }
            return counts;
        }
        public dynamic GetDBServerVersion(params object[] args) { return null; }
        public dynamic GetDefaultBackUpPath(params object[] args) { return null; }
        /// <summary>The account's e-invoice connection (EAP_AccountEInvoice): app id, certificate file, encrypted PIN; none kept: null. No data source: the current account's.</summary>
        public IList<string> GetEInvoiceInfo(string dsName)
        {
            DataTable dt = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findDataTable("select AppID,CertFile,Pin from EAP_AccountEInvoice where DsName=@ds",
                new SqlParameter("@ds", string.IsNullOrEmpty(dsName) ? TPContext.Current.User.DataSource : dsName));
            return dt.Rows.Count == 0 ? null : new List<string> { Convert.ToString(dt.Rows[0]["AppID"]), Convert.ToString(dt.Rows[0]["CertFile"]), Convert.ToString(dt.Rows[0]["Pin"]) };
        }
        public dynamic GetMinReserveDechAccounts(params object[] args) { return null; }
        /// <summary>The current account's row of EAP_Account.</summary>
        public Ufida.T.EAP.Data.UFTable GetModifyAccount() { return new Ufida.T.EAP.Data.UFTable(Find(" where DsName=@v", new SqlParameter("@v", TPContext.Current.User.DataSource))); }
        public dynamic GetMultiCompanyList(params object[] args) { return null; }
        public dynamic GetProductFlagAndVersionNo(params object[] args) { return null; }
        public dynamic GetRegionByDbinstance(params object[] args) { return null; }
        public dynamic GetRegionCodeByCard(params object[] args) { return null; }
        public dynamic GetRemoteDBDataPath(params object[] args) { return null; }
        public dynamic GetTenantVersionAllAccount(params object[] args) { return null; }
        /// <summary>A page of the install's accounts (one tenant, one version here), with the count of all in rowCount.</summary>
        public Ufida.T.EAP.Data.UFTable GetTenantVersionAllAccountPage(string tenantId, string version, int pageIndex, int pageSize)
        {
            return SystemSession.Run(s => s.findTable("select *,(select count(*) from EAP_Account) rowCount from EAP_Account order by cAcc_Num limit @size offset @skip", new SqlParameter("@size", pageSize), new SqlParameter("@skip", (Math.Max(pageIndex, 1) - 1) * pageSize)));
        }
        public dynamic GetUpgradeLowVersion(params object[] args) { return null; }
        public dynamic GetVersionAllAccount(params object[] args) { return null; }
        public dynamic GetVersionNoAndSIDByCardNo(params object[] args) { return null; }
        public dynamic IsExistCloudOrganizationID(params object[] args) { return null; }
        public dynamic IsMaster(params object[] args) { return null; }
        /// <summary>The VIP server is a purchase: not bought here.</summary>
        public bool IsOpenVipServer(string orgId) { return false; }
        public dynamic NeedCapacity(params object[] args) { return null; }
        public dynamic SendValidCode(params object[] args) { return null; }
        public dynamic SetAccountCapacity(params object[] args) { return null; }
        public void SetAccountIsUninstall(string dsName, bool isuninstall) { }
        /// <summary>Registers a new account: its row of EAP_Account.</summary>
        public void SetAccounts(AccountStruct account, string imgUrl = null)
        {
            SystemSession.Run(s => s.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState,iYear,iDuration,cAcc_MasterName,version,VersionNo,CompanyName,IsUninstall,OpenCloudAppState,CloudOrganizationID,AccountID,IDDBInstance) values(@num,@name,@ds,1,@year,@duration,@master,@version,@versionNo,@company,0,@cloud,@org,@id,@db)",
                    new SqlParameter("@num", account.AccountNum), new SqlParameter("@name", account.AccountName), new SqlParameter("@ds", account.DsName), new SqlParameter("@year", (object)account.Year), new SqlParameter("@duration", (object)account.Duration),
                    new SqlParameter("@master", (object)account.AccountAdminName), new SqlParameter("@version", (object)account.CompileVersion), new SqlParameter("@versionNo", (object)account.VersionNum), new SqlParameter("@company", (object)account.CompanyName),
                    new SqlParameter("@cloud", (object)account.OpenCloudAppState ?? 0), new SqlParameter("@org", (object)account.CloudOrganizationID), new SqlParameter("@id", Convert.ToString(account.AccountID)), new SqlParameter("@db", (object)account.IDDBInstance)));
        }
        public dynamic SetContext(params object[] args) { return null; }
        public dynamic SetSearchAccount(params object[] args) { return null; }
        /// <summary>Makes the user the running call's user (null: none).</summary>
        public void SetSession(UserInfo user) { TPContext.Current.SetUser(user); }
        public dynamic SyncAccountUserToSysDB(params object[] args) { return null; }
        public dynamic UpdateAccount(params object[] args) { return null; }
        public dynamic UpdateAccountDuration(params object[] args) { return null; }
        public dynamic UpdateAccountEnterpriseUniqId(params object[] args) { return null; }
        public dynamic UpdateAccountManager(params object[] args) { return null; }
        public dynamic UpdateAccountNo(params object[] args) { return null; }
        public dynamic UpdateAccountState(params object[] args) { return null; }
        /// <summary>Keeps the current account's e-invoice connection (the PIN as the caller encrypted it).</summary>
        public void UpdateEInvoiceInfo(string appId, string pin, string certFile)
        {
            DBSession session = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            session.executeNonQuery("delete from EAP_AccountEInvoice where DsName=@ds", new SqlParameter("@ds", TPContext.Current.User.DataSource));
            session.executeNonQuery("insert into EAP_AccountEInvoice(DsName,AppID,CertFile,Pin) values(@ds,@app,@cert,@pin)", new SqlParameter("@ds", TPContext.Current.User.DataSource),
                new SqlParameter("@app", appId), new SqlParameter("@cert", certFile), new SqlParameter("@pin", pin));
        }
        public dynamic UpdateMultiCompany(params object[] args) { return null; }
        public dynamic UpdateProductLine(params object[] args) { return null; }
        public void EncryptPass(ref string password) { }
        public AccountStruct GetMinReserveRegionAccount(int versionType, string versionNo, string cardNo, out string regionId) { regionId = null; return null; }
        public dynamic ValidDeleteCode(string code, string backupId, string userName, out string message) { message = null; return false; }
        public dynamic ValidDownloadCode(string code, string backupId, string userName, out string message) { message = null; return false; }
        public dynamic GetBuyOrgId(ref string userName) { return null; }
        public bool CloudBackUpAndUpload(object backUpInfo, ref string result) { return false; }
        public dynamic GetFreeSpaceTips(object zip, out string result) { result = null; return null; }
    }
}
