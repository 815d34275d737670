// Stand-in (037): the members of IAccountService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Interface
{
    public partial interface IAccountService
    {
        bool IsDechRds();
        /// <summary>
        /// This member and the other dynamic, params object[] members bind at run time, so any call
        /// shape compiles and mistakes appear only when called.
        /// </summary>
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
        /// <summary>
        /// Deletes by account id and reports the outcome as a bool rather than as an error list.
        /// </summary>
        bool DeleteAccount(string accountId);
        /// <summary>
        /// hasCheckCard defaults to true, so a call with no argument takes the true case.
        /// </summary>
        bool IsAccountExcessive(bool hasCheckCard = true);
        dynamic CreateCloudAuthInfoByDsName(params object[] args);
        dynamic DeleteCloudAccount(params object[] args);
        dynamic SendCustomEmailVerifyCode(params object[] args);
        dynamic SendCustomMobileVerifyCode(params object[] args);
        dynamic ValidVerifyCode(params object[] args);
        /// <summary>
        /// Classifies identify as mail or phone number and returns an int rather than a bool, so
        /// more than two outcomes are possible.
        /// </summary>
        int IsMailOrPhoneNum(string identify);
        dynamic DechRdsCreateBaseDB(params object[] args);
        /// <summary>
        /// Returns nothing, so a failure can only reach the caller as an exception.
        /// </summary>
        void AutoCreateBackupPlan(int accountNum, string accountName);
        /// <summary>
        /// Creates an account in one call from its structure, the function-enable map, options,
        /// currency, admin user, version type, periods and business info. It returns business
        /// exceptions as a list.
        /// </summary>
        IList<Ufida.T.EAP.ErrorInfo.BusinessException> CreateAccount(Ufida.T.EAP.DataStruct.Context.AccountStruct account, Dictionary<string, string> functionEnable, IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> options, Ufida.T.EAP.DataStruct.Context.CurrencyStruct money, Ufida.T.EAP.Privilege.UserDTO admin, Ufida.T.EAP.DataStruct.Context.VersionTypeEnum versionType, IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> periods, Ufida.T.SM.DTO.BusinessInfo busiInfo);
        dynamic CheckAccountPackage(params object[] args);
        dynamic SendMailForFail(params object[] args);
    }
}
