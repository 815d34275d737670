using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 账套服务（plainest form）: an account is its data-source file (the SQLite file of the SQL stand-in, made with the
    /// schema) and its row of EAP_Account in the system data source (IAccount.SetAccounts). Cloud registration,
    /// activation and verify codes are the cloud's: they answer nothing here. Licence questions answer "over the limit"
    /// / "not bought".
    /// </summary>
    public class AccountService : IAccountService
    {
        /// <summary>Makes the account's data source anew (empty but for the schema): its periods (SM_Period), start (EnableYear/EnablePeriod), the functions
        /// enabled (value 1, from the period beginning on the date given), the other functions the wizard offers (value 0, no period),
        /// the options chosen (eap_accInformation), its base currency (its native AA_Currency), the tax rate given as the default of its TaxRate items, and
        /// its administrator as a user of the account (isAdmin as given; the id the system data source holds for his name, else a new one), which the wizard's SyncAccountUserToSysDB then brings to the system.</summary>
        public IList<BusinessException> CreateAccount(AccountStruct account, Dictionary<string, string> functionEnable, IList<AccInformationDTO> options, CurrencyStruct money,
            Ufida.T.EAP.Privilege.UserDTO admin, VersionTypeEnum versionType, IList<PeriodDTO> periods, Ufida.T.SM.DTO.BusinessInfo busiInfo)
        {
            Ufida.T.Stubs.SqlStandIn.Create(account.DsName);
            DBSession session = DBSessionFactory.getDBSession(account.DsName);
            Ufida.T.SM.PeriodSetting.Service.PeriodService.Creates(session, periods);
            string insert = "insert into eap_accInformation(name,SysID,OptionType) select @name,@sys,@type where not exists (select 1 from eap_accInformation where name=@name);update eap_accInformation set value=@value,idEnablePeriod=@period,SysID=ifnull(@sys,SysID),OptionType=ifnull(OptionType,@type) where name=@name"; // the value (and the SysID offered) in the account's preset row of the name (its type, caption, parent ... kept), else in a new row
            session.executeNonQuery(insert, new SqlParameter("@name", "EnableYear"), new SqlParameter("@value", Convert.ToString(account.Year)), new SqlParameter("@sys", "SM"), new SqlParameter("@type", (object)0), new SqlParameter("@period", DBNull.Value));
            session.executeNonQuery(insert, new SqlParameter("@name", "EnablePeriod"), new SqlParameter("@value", Convert.ToString(account.Duration ?? 1)), new SqlParameter("@sys", "SM"), new SqlParameter("@type", (object)0), new SqlParameter("@period", DBNull.Value));
            // each function keeps the SysID the wizard offered it under (IFunctionEnable.GetAccountInfo("SM", name) finds it by that)
            IList<AccInformationDTO> offered = new Ufida.T.SM.AccountOption.AccountOptionService().FindListForCreateAccount();
            Func<string, object> sysOf = name => offered.Where(d => d.Name == name && !string.IsNullOrEmpty(d.SysId)).Select(d => (object)d.SysId).FirstOrDefault() ?? DBNull.Value;
            foreach (KeyValuePair<string, string> f in functionEnable)
            {
                PeriodDTO begin = periods.FirstOrDefault(p => p.BeginDate.Date == Convert.ToDateTime(f.Value).Date);
                session.executeNonQuery(insert, new SqlParameter("@name", f.Key), new SqlParameter("@value", "1"), new SqlParameter("@sys", sysOf(f.Key)), new SqlParameter("@type", 1), new SqlParameter("@period", begin == null ? DBNull.Value : begin.ID));
            }
            foreach (AccInformationDTO f in offered.Where(d => !functionEnable.ContainsKey(d.Name)))
                session.executeNonQuery(insert, new SqlParameter("@name", f.Name), new SqlParameter("@value", "0"), new SqlParameter("@sys", sysOf(f.Name)), new SqlParameter("@type", 1), new SqlParameter("@period", DBNull.Value));
            foreach (AccInformationDTO o in options)
                session.executeNonQuery(insert, new SqlParameter("@name", o.Name), new SqlParameter("@value", o.Value), new SqlParameter("@sys", o.SysId ?? o.SysID), new SqlParameter("@type", (object)0), new SqlParameter("@period", DBNull.Value));
            session.executeNonQuery("insert into AA_Currency(id,code,name,IsNative) values(1,@code,@name,1)", new SqlParameter("@code", (object)money.Code), new SqlParameter("@name", (object)money.Name));
            if (account.TaxRate != null) Ufida.T.EAP.Interface.EnumService.UpdateTaxRateEnum(session, account.TaxRate);
            object id = SystemSession.Run(s => s.executeScalar("select ifnull((select id from eap_user where name=@name),(select ifnull(max(cast(id as integer)),0)+1 from eap_user))", new SqlParameter("@name", admin.Name)));
            session.executeNonQuery("insert into eap_user(id,code,name,password,mobile,email,isAdmin) values(@id,@code,@name,@pw,@mobile,@email,@admin)", new SqlParameter("@id", id),
                new SqlParameter("@code", admin.Code), new SqlParameter("@name", admin.Name), new SqlParameter("@pw", admin.Password), new SqlParameter("@mobile", admin.Mobile), new SqlParameter("@email", admin.Email), new SqlParameter("@admin", admin.IsAdmin ? 1 : 0));
            return new List<BusinessException>();
        }

        /// <summary>Deletes the account: its row of EAP_Account, its backup plan places (a plan left with no account goes too), its sub-company
        /// rows (as parent or sub company), its company-class places, its OSS backup time, its carry-forward rows, its function locks, its voucher-message subscriptions,
        /// its e-invoice connection, its portal logo, and its data source (dropped).</summary>
        public bool DeleteAccount(string accountId)
        {
            AccountStruct account = new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().GetAccountById(accountId);
            if (account == null) return false;
            SystemSession.Run(s => s.executeNonQuery("delete from EAP_Account where AccountID=@id", new SqlParameter("@id", accountId))
                + s.executeNonQuery("delete from EAP_BackupPlan where plan_ID in (select plan_ID from EAP_BackupPlanAccount where cAcc_Num=@num) and plan_ID not in (select plan_ID from EAP_BackupPlanAccount where cAcc_Num<>@num)", new SqlParameter("@num", account.AccountNum))
                + s.executeNonQuery("delete from EAP_BackupPlanAccount where cAcc_Num=@num", new SqlParameter("@num", account.AccountNum))
                + s.executeNonQuery("delete from EAP_MultiCompany where ParentAccId=@id or AccId=@id", new SqlParameter("@id", accountId))
                + s.executeNonQuery("delete from EAP_MultiCompanyClassMap where AccId=@id", new SqlParameter("@id", accountId))
                + s.executeNonQuery("delete from SM_Backup2OssAccSet where DsName=@ds", new SqlParameter("@ds", account.DsName))
                + s.executeNonQuery("delete from SM_CarryForward where accnum=@num", new SqlParameter("@num", account.AccountNum))
                + s.executeNonQuery("delete from eap_mutex where Acaa_Num=@num", new SqlParameter("@num", account.AccountNum))
                + s.executeNonQuery("delete from SM_DevVoucherMessageSet where DsName=@ds", new SqlParameter("@ds", account.DsName))
                + s.executeNonQuery("delete from EAP_AccountEInvoice where DsName=@ds", new SqlParameter("@ds", account.DsName))
                + s.executeNonQuery("delete from eap_CustomLogo where cAcc_Num=@num", new SqlParameter("@num", Convert.ToString(account.AccountNum))));
            Ufida.T.Stubs.SqlStandIn.Drop(account.DsName);
            return true;
        }

        /// <summary>A mail address 2, a mobile number 1, else 0.</summary>
        public int IsMailOrPhoneNum(string identify)
        {
            if (string.IsNullOrEmpty(identify)) return 0;
            if (identify.Contains("@")) return 2;
            return identify.Length == 11 && identify.All(char.IsDigit) ? 1 : 0;
        }

        /// <summary>Bought accounts (none: no licence is here), accounts made, bought and used query accounts.</summary>
        public (int, int, int, int) GetAccountHasData(string cardNo, string cardKey)
        {
            return (0, new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().GetAccountsByCardNo(cardNo, cardKey).Count, 0, 0);
        }

        /// <summary>The account licence: no licence is here, so the account count is over it.</summary>
        public bool IsAccountExcessive(bool hasCheckCard = true) { return true; }

        /// <summary>The current account keeps several accounting organs (option MultiAccountingOrgan).</summary>
        public bool IsMultiOrgan()
        {
            return "1".Equals(Convert.ToString(DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='MultiAccountingOrgan'")));
        }

        /// <summary>Not a cloud RDS install.</summary>
        public bool IsDechRds() { return false; }

        /// <summary>No card of the special edition is bought here.</summary>
        public bool IsDalrevikType(string cardNo) { return false; }

        public dynamic DeleteRestoreErrorAccount(params object[] args) { return null; }
        public dynamic CreateCloudAuthInfo(params object[] args) { return null; }
        public dynamic AccountProcessor(params object[] args) { return null; }
        public dynamic ActivateCloudAuthentication(params object[] args) { return null; }
        public dynamic UpdateUnOpenBCRetail(params object[] args) { return null; }
        public dynamic CheckAndSyncCloudEnterprise(params object[] args) { return null; }
        public dynamic CheckCardUsed(params object[] args) { return null; }
        public dynamic CreateCloudOrg(params object[] args) { return null; }
        public dynamic UpdateMSPLog(params object[] args) { return null; }
        public dynamic DeleteAccountInfo(params object[] args) { return null; }
        public dynamic DechVerifyCode(params object[] args) { return null; }
        public dynamic CreateCloudUser(params object[] args) { return null; }
        public dynamic ActivateAccount(params object[] args) { return null; }
        public dynamic CreateCloudAuthInfoByDsName(params object[] args) { return null; }
        public dynamic DeleteCloudAccount(params object[] args) { return null; }
        public dynamic SendCustomEmailVerifyCode(params object[] args) { return null; }
        public dynamic SendCustomMobileVerifyCode(params object[] args) { return null; }
        public dynamic ValidVerifyCode(params object[] args) { return null; }
        public dynamic DechRdsCreateBaseDB(params object[] args) { return null; }
        /// <summary>Gives the account a backup plan of its own (EAP_BackupPlan): repeated every day at 00:00 from today, as the plan list reads it.</summary>
        public void AutoCreateBackupPlan(int accountNum, string accountName)
        {
            string id = Guid.NewGuid().ToString();
            SystemSession.Run(s => s.executeNonQuery("insert into EAP_BackupPlan(plan_ID,ShowIndex,plan_Name,scheduleType,planPeriod,occursDays,startday,starttime,state,isAdmin) select @id,ifnull(max(ShowIndex),0)+1,@name,@type,@period,'',@day,@day,1,1 from EAP_BackupPlan",
                new SqlParameter("@id", id), new SqlParameter("@name", accountNum + accountName), new SqlParameter("@type", ResourceHelper.GetResourceValue("Account", "Account1057")),
                new SqlParameter("@period", ResourceHelper.GetResourceValue("Account", "Account1058")), new SqlParameter("@day", DateTime.Today))
                + s.executeNonQuery("insert into EAP_BackupPlanAccount(plan_ID,cAcc_Num) values(@id,@num)", new SqlParameter("@id", id), new SqlParameter("@num", accountNum)));
        }
        public dynamic CheckAccountPackage(params object[] args) { return null; }
        public dynamic SendMailForFail(params object[] args) { return null; }
    }
}
