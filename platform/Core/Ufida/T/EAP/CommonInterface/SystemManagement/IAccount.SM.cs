// Stand-in (037): the members of IAccount that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public partial interface IAccount
    {
        void SetSession(UserInfo user);
        Ufida.T.EAP.Data.UFTable GetVersionAllAccount(string version);
        Ufida.T.EAP.Data.UFTable GetVersionAllAccount(string versionType, string patchVersion, string tenantId);
        Ufida.T.EAP.Data.UFTable GetCurrentAccount(string accNum, string versionType);
        /// <summary>
        /// Each member declared with params object[] and a dynamic result accepts any number of
        /// arguments of any type. Its result is bound at run time, so a wrong argument or a wrong
        /// use of the result shows up only when the code runs, never at compile time.
        /// </summary>
        dynamic GetRemoteDBDataPath(params object[] args);
        Dictionary<string, int> GetDBInstanceAccount();
        List<AccountStruct> GetAccountList(string where);
        dynamic GetCardNoByUniqId(params object[] args);
        dynamic UpdateAccountEnterpriseUniqId(params object[] args);
        dynamic GetCloudProductVersionNoByMainVersion(params object[] args);
        dynamic IsMaster(params object[] args);
        dynamic GetRegionByDbinstance(params object[] args);
        dynamic IsExistCloudOrganizationID(params object[] args);
        void SyncAccountUserToSysDB(string dsName);
        dynamic UpdateAccountManager(params object[] args);
        dynamic UpdateProductLine(params object[] args);
        dynamic UpdateAccountState(params object[] args);
        dynamic GetUpgradeLowVersion(params object[] args);
        dynamic GetVersionNoAndSIDByCardNo(params object[] args);
        dynamic CheckPartnerByOrgId(params object[] args);
        /// <summary>
        /// AccountManage answers this by looking up the AccountID column. It returns null when no
        /// row matches.
        /// </summary>
        AccountStruct GetAccountById(string accountId);
        Ufida.T.EAP.Data.UFTable GetModifyAccount();
        dynamic GetMinReserveDechAccounts(params object[] args);
        dynamic CreateDsName(params object[] args);
        dynamic SendValidCode(params object[] args);
        void SetSearchAccount(string accountId);
        Ufida.T.EAP.Data.UFTable GetTenantVersionAllAccountPage(string tenantId, string version, int pageIndex, int pageSize);
        string GetDBServerVersion();
        int BuildAccountNumb();
        int GetAccountCodeLength();
        /// <summary>
        /// newTenant is optional and is false when left out. Because the default is written into
        /// each calling site, changing it affects callers only once they are rebuilt.
        /// </summary>
        Ufida.T.EAP.Data.UFTable GetTenantVersionAllAccount(string tenantId, string version, bool newTenant = false);
        dynamic GetAccountIdListByCardNo(params object[] args);
        /// <summary>
        /// cardNo defaults to null, so a call with no argument passes null.
        /// </summary>
        Ufida.T.EAP.Data.UFTable GetAllMultiCompany(string cardNo = null);
        bool UpdateMultiCompany(string accountId, string subCompany);
        List<Ufida.T.EAP.Domains.EnumItem> GetMultiCompanyList(string accountId, bool asSubCompany);
        void SetAccountIsUninstall(string dsName, bool isuninstall);
        dynamic GetCloudAccountsByCardNo(params object[] args);
        float GetAccountCapacity(string dsName);
        dynamic SetAccountCapacity(params object[] args);
        /// <summary>
        /// The two ints come back unnamed, so callers read them by position as Item1 and Item2.
        /// </summary>
        Tuple<int, int> GetBuyCapacityInfo(string orgId);
        dynamic NeedCapacity(params object[] args);
        bool IsOpenVipServer(string orgId);
        dynamic AutoSignCapacity(params object[] args);
        void UpdateAccountDuration(string dsName, int enablePeriod);
        void UpdateAccount(AccountStruct account, string imagePath);
        /// <summary>
        /// AccountManage returns true whenever some row has this account number and does not look
        /// at version.
        /// </summary>
        bool CheckIfExistAccount(string accNum, string version);
        void SetContext(string dsName);
        void SetAccounts(AccountStruct account, string imgUrl = null);
        Ufida.T.EAP.Data.UFTable GetAccount(string accNum);
        IList<string> GetEInvoiceInfo(string dsName);
        void UpdateEInvoiceInfo(string appId, string pin, string certFile);
        dynamic CheckDBDataPath(params object[] args);
        dynamic CheckRemotePath(params object[] args);
        string GetAccountDBPath(string accountNum);
        Lanmeria.TP.EAP.Cloud.DTO.DefaultBackUpPathInfo GetDefaultBackUpPath();
        dynamic UpdateAccountNo(params object[] args);
        dynamic GenerateAccountStatusKey(params object[] args);
        dynamic GetProductFlagAndVersionNo(params object[] args);
        dynamic GetRegionCodeByCard(params object[] args);
        dynamic CheckRecoverDate(params object[] args);
        dynamic GetCloudDownloadDBVersion(params object[] args);
        /// <summary>
        /// Through ref the method can replace the caller's string in place. The variable passed in
        /// must be assigned before the call.
        /// </summary>
        void EncryptPass(ref string password);
        /// <summary>
        /// regionId is an out parameter, so the method must assign it on every normal return,
        /// alongside the AccountStruct it returns.
        /// </summary>
        AccountStruct GetMinReserveRegionAccount(int versionType, string versionNo, string cardNo, out string regionId);
        /// <summary>
        /// The dynamic result comes back with a message through out. ValidDownloadCode below has
        /// the same shape, with the same three inputs.
        /// </summary>
        dynamic ValidDeleteCode(string code, string backupId, string userName, out string message);
        dynamic ValidDownloadCode(string code, string backupId, string userName, out string message);
        /// <summary>
        /// userName goes in and may come back changed, next to the dynamic result.
        /// </summary>
        dynamic GetBuyOrgId(ref string userName);
        /// <summary>
        /// result is passed by ref: the caller's value goes in and may be replaced, while the
        /// success flag is returned separately as a bool.
        /// </summary>
        bool CloudBackUpAndUpload(object backUpInfo, ref string result);
        /// <summary>
        /// zip is typed object, so any value compiles as an argument. The text answer comes back
        /// through the out parameter.
        /// </summary>
        dynamic GetFreeSpaceTips(object zip, out string result);
    }
}
