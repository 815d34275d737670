// Stand-in (037): the members of AccountManage that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public partial class AccountManage
    {
        public dynamic AutoSignCapacity(params object[] args) { return null; }
        /// <summary>The number proposed for a new account: the one after the highest in use.</summary>
        public int BuildAccountNumb() { return Convert.ToInt32(SystemSession.Run(s => s.executeScalar("select ifnull(max(cAcc_Num),0)+1 from EAP_Account"))); }
        public dynamic CheckDBDataPath(params object[] args) { return null; }
        public dynamic CheckPartnerByOrgId(params object[] args) { return null; }
        public dynamic CheckRecoverDate(params object[] args) { return null; }
        public dynamic CheckRemotePath(params object[] args) { return null; }
        public dynamic CreateDsName(params object[] args) { return null; }
        public dynamic GenerateAccountStatusKey(params object[] args) { return null; }
        /// <summary>The account's row of EAP_Account, by its number.</summary>
        public Ufida.T.EAP.Data.UFTable GetAccount(string accNum) { return new Ufida.T.EAP.Data.UFTable(Find(" where cAcc_Num=@v", new SqlParameter("@v", accNum))); }
        /// <summary>The size the account takes (G): its data file's.</summary>
        public float GetAccountCapacity(string dsName)
        {
            System.IO.FileInfo file = new System.IO.FileInfo(Ufida.T.Stubs.SqlStandIn.FileOf(dsName));
            return file.Exists ? file.Length / 1073741824f : 0f;
        }
        /// <summary>An account number has six digits (its data source's name pads it so).</summary>
        public int GetAccountCodeLength() { return 6; }
        /// <summary>The folder of the account's data file (with its separator).</summary>
        public string GetAccountDBPath(string accountNum) { return System.IO.Path.GetDirectoryName(Ufida.T.Stubs.SqlStandIn.FileOf(GetDsName(Convert.ToInt32(accountNum)))) + System.IO.Path.DirectorySeparatorChar; }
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
        /// <summary>Each account that has sub companies (parentaccid) with them as "[number]name,..." (multicompany); one card is served here.</summary>
        public Ufida.T.EAP.Data.UFTable GetAllMultiCompany(string cardNo = null)
        {
            return SystemSession.Run(s => s.findTable("select m.ParentAccId parentaccid,group_concat('[' || substr('000000' || a.cAcc_Num,-6) || ']' || a.cAcc_Name,',') multicompany from EAP_MultiCompany m join EAP_Account a on a.AccountID=m.AccId group by m.ParentAccId"));
        }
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
        /// <summary>The system database's version (eap_configPath.SysVersionNo), as 040's VersiongOperation.GetDBServerVersion answers it.</summary>
        public string GetDBServerVersion() { return Ufida.T.SM.Upgrade.Service.UpgradeHelper.GetCurrentSysVersion().ToString(); }
        /// <summary>The default backup folder: the data folder.</summary>
        public Lanmeria.TP.EAP.Cloud.DTO.DefaultBackUpPathInfo GetDefaultBackUpPath() { return new Lanmeria.TP.EAP.Cloud.DTO.DefaultBackUpPathInfo { BackUpPath = Ufida.T.EAP.Login.AccountManager.GPath }; }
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
        /// <summary>The sub companies of the account (asSubCompany: the accounts it is a sub company of): id, number and name.</summary>
        public List<Ufida.T.EAP.Domains.EnumItem> GetMultiCompanyList(string accountId, bool asSubCompany)
        {
            string self = asSubCompany ? "AccId" : "ParentAccId", other = asSubCompany ? "ParentAccId" : "AccId";
            List<Ufida.T.EAP.Domains.EnumItem> list = new List<Ufida.T.EAP.Domains.EnumItem>();
            foreach (DataRow dr in SystemSession.Run(s => s.findDataTable("select a.AccountID,a.cAcc_Num,a.cAcc_Name from EAP_MultiCompany m join EAP_Account a on a.AccountID=m." + other + " where m." + self + "=@id order by a.cAcc_Num", new SqlParameter("@id", accountId))).Rows)
                list.Add(new Ufida.T.EAP.Domains.EnumItem { Id = Convert.ToString(dr["AccountID"]), Code = Convert.ToString(dr["cAcc_Num"]).PadLeft(6, '0'), Name = Convert.ToString(dr["cAcc_Name"]) });
            return list;
        }
        public dynamic GetProductFlagAndVersionNo(params object[] args) { return null; }
        public dynamic GetRegionByDbinstance(params object[] args) { return null; }
        public dynamic GetRegionCodeByCard(params object[] args) { return null; }
        public dynamic GetRemoteDBDataPath(params object[] args) { return null; }
        /// <summary>The install's accounts (one tenant, one version here), their AccountID also as ID; the capacity the organisation
        /// gave each (availablecapacity: none is bought here, 0), the size kept for it (actualcapacity: none, the list measures it) and its
        /// period (year.start period).</summary>
        public Ufida.T.EAP.Data.UFTable GetTenantVersionAllAccount(string tenantId, string version, bool newTenant = false)
        {
            return SystemSession.Run(s => s.findTable("select AccountID ID,*,0 availablecapacity,null actualcapacity,iYear || ifnull('.' || substr('0' || iDuration, -2), '') Period from EAP_Account order by cAcc_Num"));
        }
        /// <summary>A page of the install's accounts (one tenant, one version here), with the count of all in rowCount and each one's period (year.start period).</summary>
        public Ufida.T.EAP.Data.UFTable GetTenantVersionAllAccountPage(string tenantId, string version, int pageIndex, int pageSize)
        {
            return SystemSession.Run(s => s.findTable("select *,(select count(*) from EAP_Account) rowCount,iYear || ifnull('.' || substr('0' || iDuration, -2), '') Period from EAP_Account order by cAcc_Num limit @size offset @skip", new SqlParameter("@size", pageSize), new SqlParameter("@skip", (Math.Max(pageIndex, 1) - 1) * pageSize)));
        }
        public dynamic GetUpgradeLowVersion(params object[] args) { return null; }
        /// <summary>The accounts of the version (one is installed here): all of them.</summary>
        public Ufida.T.EAP.Data.UFTable GetVersionAllAccount(string version) { return GetTenantVersionAllAccount(null, version); }
        public Ufida.T.EAP.Data.UFTable GetVersionAllAccount(string versionType, string patchVersion, string tenantId) { return GetTenantVersionAllAccount(tenantId, versionType); }
        public dynamic GetVersionNoAndSIDByCardNo(params object[] args) { return null; }
        public dynamic IsExistCloudOrganizationID(params object[] args) { return null; }
        public dynamic IsMaster(params object[] args) { return null; }
        /// <summary>The VIP server is a purchase: not bought here.</summary>
        public bool IsOpenVipServer(string orgId) { return false; }
        public dynamic NeedCapacity(params object[] args) { return null; }
        public dynamic SendValidCode(params object[] args) { return null; }
        public dynamic SetAccountCapacity(params object[] args) { return null; }
        public void SetAccountIsUninstall(string dsName, bool isuninstall) { }
        /// <summary>Registers a new account: its row of EAP_Account (with its company, tax number and category, and its logo's path).</summary>
        public void SetAccounts(AccountStruct account, string imgUrl = null)
        {
            SystemSession.Run(s => s.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState,iYear,iDuration,cAcc_MasterName,version,VersionNo,CompanyName,CompanyTax,CompanyTaxCatelog,IsUninstall,OpenCloudAppState,CloudOrganizationID,AccountID,IDDBInstance,ImagePath) values(@num,@name,@ds,1,@year,@duration,@master,@version,@versionNo,@company,@tax,@cate,0,@cloud,@org,@id,@db,@img)",
                    new SqlParameter("@num", account.AccountNum), new SqlParameter("@name", account.AccountName), new SqlParameter("@ds", account.DsName), new SqlParameter("@year", (object)account.Year), new SqlParameter("@duration", (object)account.Duration),
                    new SqlParameter("@master", (object)account.AccountAdminName), new SqlParameter("@version", (object)account.Version ?? Ufida.T.EAP.Login.AccountManager.GetSetupVersion().ToString()), new SqlParameter("@versionNo", (object)account.VersionNum), new SqlParameter("@company", (object)account.CompanyName),
                    new SqlParameter("@tax", (object)account.TaxNum), new SqlParameter("@cate", account.TaxCate), new SqlParameter("@cloud", (object)account.OpenCloudAppState ?? 0), new SqlParameter("@org", (object)account.CloudOrganizationID), new SqlParameter("@id", Convert.ToString(account.AccountID)), new SqlParameter("@db", (object)account.IDDBInstance), new SqlParameter("@img", imgUrl)));
        }
        /// <summary>Makes the data source the running call's user works on.</summary>
        public void SetContext(string dsName) { if (TPContext.Current.User != null) TPContext.Current.User.DataSource = dsName; }
        /// <summary>Makes the account a query account (cState 7: it is listed so, as a carried-forward one, 0).</summary>
        public void SetSearchAccount(string accountId) { SystemSession.Run(s => s.executeNonQuery("update EAP_Account set cState=7 where AccountID=@id", new SqlParameter("@id", accountId))); }
        /// <summary>Makes the user the running call's user (null: none).</summary>
        public void SetSession(UserInfo user) { TPContext.Current.SetUser(user); }
        /// <summary>Adds the account's users (its eap_user) that the system data source does not hold by name to it, where the sign-in finds them.</summary>
        public void SyncAccountUserToSysDB(string dsName)
        {
            const string columns = "id,code,name,password,IdPerson,isStoped,email,mobile,isAdmin,CloudUserId";
            DataTable users = DBSessionFactory.getDBSession(dsName).findDataTable("select " + columns + " from eap_user");
            SystemSession.Run(s => users.Rows.Cast<DataRow>().Sum(u => s.executeNonQuery("insert into eap_user(" + columns + ") select @" + columns.Replace(",", ",@") + " where not exists (select 1 from eap_user where name=@name)",
                users.Columns.Cast<DataColumn>().Select(c => new SqlParameter("@" + c.ColumnName, u[c])).ToArray())));
        }
        /// <summary>Keeps the account's base information (name, company, tax number and category) and its logo's path in its row of EAP_Account.</summary>
        public void UpdateAccount(AccountStruct account, string imagePath)
        {
            SystemSession.Run(s => s.executeNonQuery("update EAP_Account set cAcc_Name=@name,CompanyName=@company,CompanyTax=@tax,CompanyTaxCatelog=@cate,ImagePath=@img where cAcc_Num=@num", new SqlParameter("@name", account.AccountName), new SqlParameter("@img", imagePath),
                new SqlParameter("@company", (object)account.CompanyName), new SqlParameter("@tax", (object)account.TaxNum), new SqlParameter("@cate", account.TaxCate), new SqlParameter("@num", account.AccountNum)));
        }
        /// <summary>Keeps the account's start period (iDuration).</summary>
        public void UpdateAccountDuration(string dsName, int enablePeriod) { SystemSession.Run(s => s.executeNonQuery("update EAP_Account set iDuration=@period where DsName=@ds", new SqlParameter("@period", enablePeriod), new SqlParameter("@ds", dsName))); }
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
        /// <summary>Makes the accounts of subCompany (their ids, comma-separated) the sub companies of the account (EAP_MultiCompany).</summary>
        public bool UpdateMultiCompany(string accountId, string subCompany)
        {
            SystemSession.Run(s => s.executeNonQuery("delete from EAP_MultiCompany where ParentAccId=@id", new SqlParameter("@id", accountId)) + (subCompany ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Sum(sub => s.executeNonQuery("insert into EAP_MultiCompany(ParentAccId,AccId) values(@id,@sub)", new SqlParameter("@id", accountId), new SqlParameter("@sub", sub.Trim()))));
            return true;
        }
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
