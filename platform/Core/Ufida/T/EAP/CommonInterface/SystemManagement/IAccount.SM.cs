// Stand-in (037): the members of IAccount that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public partial interface IAccount
    {
        void SetSession(UserInfo user);
        dynamic GetVersionAllAccount(params object[] args);
        Ufida.T.EAP.Data.UFTable GetCurrentAccount(string accNum, string versionType);
        dynamic GetRemoteDBDataPath(params object[] args);
        Dictionary<string, int> GetDBInstanceAccount();
        List<AccountStruct> GetAccountList(string where);
        dynamic GetCardNoByUniqId(params object[] args);
        dynamic UpdateAccountEnterpriseUniqId(params object[] args);
        dynamic GetCloudProductVersionNoByMainVersion(params object[] args);
        dynamic IsMaster(params object[] args);
        dynamic GetRegionByDbinstance(params object[] args);
        dynamic IsExistCloudOrganizationID(params object[] args);
        dynamic SyncAccountUserToSysDB(params object[] args);
        dynamic UpdateAccountManager(params object[] args);
        dynamic UpdateProductLine(params object[] args);
        dynamic UpdateAccountState(params object[] args);
        dynamic GetUpgradeLowVersion(params object[] args);
        dynamic GetVersionNoAndSIDByCardNo(params object[] args);
        dynamic CheckPartnerByOrgId(params object[] args);
        AccountStruct GetAccountById(string accountId);
        Ufida.T.EAP.Data.UFTable GetModifyAccount();
        dynamic GetMinReserveDechAccounts(params object[] args);
        dynamic CreateDsName(params object[] args);
        dynamic SendValidCode(params object[] args);
        dynamic SetSearchAccount(params object[] args);
        Ufida.T.EAP.Data.UFTable GetTenantVersionAllAccountPage(string tenantId, string version, int pageIndex, int pageSize);
        dynamic GetDBServerVersion(params object[] args);
        dynamic BuildAccountNumb(params object[] args);
        dynamic GetAccountCodeLength(params object[] args);
        dynamic GetTenantVersionAllAccount(params object[] args);
        dynamic GetAccountIdListByCardNo(params object[] args);
        dynamic GetAllMultiCompany(params object[] args);
        dynamic UpdateMultiCompany(params object[] args);
        dynamic GetMultiCompanyList(params object[] args);
        void SetAccountIsUninstall(string dsName, bool isuninstall);
        dynamic GetCloudAccountsByCardNo(params object[] args);
        dynamic GetAccountCapacity(params object[] args);
        dynamic SetAccountCapacity(params object[] args);
        Tuple<int, int> GetBuyCapacityInfo(string orgId);
        dynamic NeedCapacity(params object[] args);
        bool IsOpenVipServer(string orgId);
        dynamic AutoSignCapacity(params object[] args);
        dynamic UpdateAccountDuration(params object[] args);
        dynamic UpdateAccount(params object[] args);
        bool CheckIfExistAccount(string accNum, string version);
        dynamic SetContext(params object[] args);
        void SetAccounts(AccountStruct account, string imgUrl = null);
        Ufida.T.EAP.Data.UFTable GetAccount(string accNum);
        IList<string> GetEInvoiceInfo(string dsName);
        void UpdateEInvoiceInfo(string appId, string pin, string certFile);
        dynamic CheckDBDataPath(params object[] args);
        dynamic CheckRemotePath(params object[] args);
        dynamic GetAccountDBPath(params object[] args);
        dynamic GetDefaultBackUpPath(params object[] args);
        dynamic UpdateAccountNo(params object[] args);
        dynamic GenerateAccountStatusKey(params object[] args);
        dynamic GetProductFlagAndVersionNo(params object[] args);
        dynamic GetRegionCodeByCard(params object[] args);
        dynamic CheckRecoverDate(params object[] args);
        dynamic GetCloudDownloadDBVersion(params object[] args);
        void EncryptPass(ref string password);
        AccountStruct GetMinReserveRegionAccount(int versionType, string versionNo, string cardNo, out string regionId);
        dynamic ValidDeleteCode(string code, string backupId, string userName, out string message);
        dynamic ValidDownloadCode(string code, string backupId, string userName, out string message);
        dynamic GetBuyOrgId(ref string userName);
        bool CloudBackUpAndUpload(object backUpInfo, ref string result);
        dynamic GetFreeSpaceTips(object zip, out string result);
    }
}
