// Stand-in (037): the members of IAccountService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Interface
{
    public partial interface IAccountService
    {
        bool IsDechRds();
        dynamic DeleteRestoreErrorAccount(params object[] args);
        dynamic CreateCloudAuthInfo(params object[] args);
        dynamic AccountProcessor(params object[] args);
        dynamic ActivateCloudAuthentication(params object[] args);
        dynamic UpdateUnOpenBCRetail(params object[] args);
        bool IsDalrevikType(string cardNo);
        dynamic CheckAndSyncCloudEnterprise(params object[] args);
        dynamic CheckCardUsed(params object[] args);
        dynamic CreateCloudOrg(params object[] args);
        dynamic UpdateMSPLog(params object[] args);
        (int, int, int, int) GetAccountHasData(string cardNo, string cardKey);
        dynamic DeleteAccountInfo(params object[] args);
        dynamic DechVerifyCode(params object[] args);
        dynamic CreateCloudUser(params object[] args);
        dynamic ActivateAccount(params object[] args);
        dynamic DeleteAccount(params object[] args);
        bool IsAccountExcessive(bool hasCheckCard = true);
        dynamic CreateCloudAuthInfoByDsName(params object[] args);
        dynamic DeleteCloudAccount(params object[] args);
        dynamic SendCustomEmailVerifyCode(params object[] args);
        dynamic SendCustomMobileVerifyCode(params object[] args);
        dynamic ValidVerifyCode(params object[] args);
        int IsMailOrPhoneNum(string identify);
        dynamic DechRdsCreateBaseDB(params object[] args);
        dynamic AutoCreateBackupPlan(params object[] args);
        IList<Ufida.T.EAP.ErrorInfo.BusinessException> CreateAccount(params object[] args);
        dynamic CheckAccountPackage(params object[] args);
        dynamic SendMailForFail(params object[] args);
    }
}
