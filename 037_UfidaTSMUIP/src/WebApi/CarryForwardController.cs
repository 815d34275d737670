/*
 * Exposes the period carry-forward workflow over HTTP: saving a carry-forward request, reading the
 * data needed to build one, listing and counting requests and their log, and cancelling,
 * recovering or closing them. Each action resolves its services by name from ServiceFactory per
 * call and wraps the outcome in a ReturnValueInfo, with Code 0 and message Type 1 on success and
 * Code 1 and Type 3 when an exception is caught. GetCarryForwardInfo stores a reserved new account
 * number in a per-session memory cache that CarryForwardClose later reads, clears and uses to
 * update that account's state. Several helpers temporarily point the current user's DataSource at
 * an account's data source and then set it back to the fixed system data source name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Http;
using Lanmeria.TP.SM.Cluster.DTO;
using Lanmeria.TP.SM.Cluster.Interface;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.DI.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.CommonDTO.SecurityQuest;
using Ufida.T.EAP.CommonInterface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FileProvider;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.TPTask.DTO;
using Ufida.T.EAP.TPTask.Interface;
using Ufida.T.EAP.Voucher.WebController;
using Ufida.T.EAP.VoucherExt.DTO;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.EAP.Net;
using Ufida.T.EAP.Update.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountTool.Interface;
using Ufida.T.SM.Auth;
using Ufida.T.SM.AuxiliaryAccBook.Interface;
using Ufida.T.SM.CarryForward.Interface;
using Ufida.T.SM.CertificateSelfTemplate.Interface;
using Ufida.T.SM.CloudInterface.DTO;
using Ufida.T.SM.CloudInterface.Interface;
using Ufida.T.SM.CommonDTO;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.DataInitializing.Interface;
using Ufida.T.SM.Extension.DTO;
using Ufida.T.SM.Extension.Interface;
using Ufida.T.SM.FeatureParameters.DTO;
using Ufida.T.SM.FeatureParameters.Interface;
using Ufida.T.SM.FunctionEnableSetting.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.Permission.Interface;
using Ufida.T.SM.ReferenceCodeConfig.Interface;
using Ufida.T.SM.SelectSubjectType.Interface;
using Ufida.T.SM.Update.Interface;
using Lanmeria.TP.EAP.Cloud.DTO;
using Lanmeria.TP.EAP.Cloud.Interface;
using Ufida.T.EAP.RedisTool.Interface;
using Ufida.T.SM.Utility;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.NetJoin.Utility.BASE;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.NetJoin.Utility;
using Ufida.T.EAP.VoucherExt.WebCder;
using Ufida.T.SM.DTO.Context;
using Ufida.T.SM.Interface.DTO;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.Query.Interface;
using Ufida.T.SM.SubjectTypeSetting.Interface;
using Ufida.T.SM.VoucherSelfTemplate.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.Tool.InjectAttribute;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Cluster.Interface.DTO;
using Ufida.T.SM.Upgrade.Interface;
using Ufida.T.SM.Upgrade.Interface.DTO;
using Lanmeria.TP.Web.Http;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.ST.Interface.DTO;
using Ufida.T.EAP.Mutex.Interface;
using difDateTime = Ufida.T.EAP.DataStruct.TPDateTime;
using static Ufida.T.EAP.Excel.ExcelLibrary;
using Aspose.Cells;
using Ufida.T.EAP.AppBase;
using Voucher_Service = Ufida.T.EAP.VoucherExt.DTO.Voucher_Service;
using Ufida.T.SM.Lock.Interface;
using Ufida.T.EAP.VCache;
using System.Net.Http;
using Ufida.T.SM.Login;
using Ufida.T.EAP.DALREVIK.Interface;
using Newtonsoft.Json;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.DTO.CarryForward;
using Ufida.T.SM.UIP.WebApi.Models;



namespace Ufida.T.SM.UIP.WebApi
{
    /// <summary>
    /// Requires a session-authorized caller; every action reads the current user or session through
    /// TPContext.
    /// </summary>
    [SessionAuthorizeAttribute]
    public class CarryForwardController : TApiControllerBase
    {
        /// <summary>
        /// One shared static logger for every request; all failures caught by the actions are
        /// written to it as warnings, usually with message and stack trace.
        /// </summary>
        private static ILog log = LogManager.GetLogger("CloudCarryForward.log", "期间结转服务");
        /// <summary>
        /// 保存期间结转信息
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public ReturnValueInfo SaveCarryForward([FromBody]CarryForwardDTO carryForward)
        {
            // The response envelope: Code 0 with message Type 1 means saved, Code 1 with Type 3
            // means a validation or runtime failure.
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                // Taken from the current context; the cast yields null if the principal is not a
                // UserInfo, and the later CardNo read would then throw and land in the catch.
                UserInfo userInfo = TPContext.Current.User as UserInfo;

                ICarryForward carryForwardService = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                IAccount accountService = ServiceFactory.getService("Account_Service") as IAccount;

                // The account is looked up by number and then again by its ID, and the second,
                // ID-based result supplies every field copied onto the request below.
                AccountStruct acconut = accountService.GetAccountByAccNum(carryForward.accnum.ToString());
                AccountStruct accountInfo = accountService.GetAccountById(acconut.AccountID.ToString());

                carryForward.accid = accountInfo.AccountID.ToString();
                carryForward.datasource = accountInfo.DsName;
                carryForward.versiontype = accountInfo.Version;
                carryForward.cstate = (int)accountInfo.CState;
                carryForward.orgid = accountInfo.CloudOrganizationID;
                // int.Parse throws on a non-numeric IDDBInstance; the catch block turns that into
                // a Code 1 "save failed" response.
                carryForward.iddbinstance = int.Parse(accountInfo.IDDBInstance);
                carryForward.backupaddress = string.Empty;

                // carryforwardtype 0 is an immediate carry-forward, so the scheduled start is set
                // to now; type 1 keeps the client-supplied order window, which CheckCarryForward
                // then validates.
                if (carryForward.carryforwardtype == 0)//请求时，此时是点击结转时保存，需要将结转时间对应为预约结转时间
                {
                    carryForward.orderStartTime = DateTime.Now;
                }

                // Every new request starts as status 2 with a waiting progress text;
                // CancelCarryForward accepts only this status, and ConvertDTOToList blanks the end
                // time for it.
                carryForward.applytime = DateTime.Now;
                carryForward.starttime = DateTime.Now;
                carryForward.endtime = DateTime.Now;
                carryForward.status = 2;
                carryForward.progress = "等待结转";
                carryForward.message = "结转未开始";

                carryForward.cardno = userInfo.CardNo;
                // Prefers the CD key on the logged-in user; when it is blank the key is read from
                // the SaaS authentication data for the account's data source, which may give an
                // empty string.
                if (!string.IsNullOrWhiteSpace(userInfo.CDKey))
                {
                    carryForward.cdkey = userInfo.CDKey;
                }
                else
                {
                    carryForward.cdkey = GetCDKeyByDsName(accountInfo.DsName);
                }
                carryForward.username = userInfo.UserName;
                carryForward.password = userInfo.Password;
                carryForward.clouduserid = userInfo.CloudUserId;
                // Null or whitespace values for the new account number and source period are
                // stored as empty strings, so the service receives no null here.
                carryForward.newaccnum = string.IsNullOrWhiteSpace(carryForward.newaccnum) ? string.Empty : carryForward.newaccnum;
                carryForward.sourcePeriod = string.IsNullOrWhiteSpace(carryForward.sourcePeriod) ? string.Empty : carryForward.sourcePeriod;

                // Validation runs only after every server-side field has been filled in, because
                // the service's CheckSave receives the completed DTO.
                string checkStr = CheckCarryForward(carryForward);
                if (!string.IsNullOrWhiteSpace(checkStr))
                {
                    // A non-empty check result means a rejection; it is returned as a failure
                    // without saving, and the reason is appended to the message text.
                    msg.Type = 3;
                    msg.Text = "保存失败：" + checkStr;
                    retValue.Code = 1;
                    retValue.Msg = msg;
                    log.Warn("期间结转保存失败：" + checkStr);
                    return retValue;
                }

                // Reached only when CheckCarryForward returned an empty or whitespace string.
                carryForwardService.SaveCarryForward(carryForward);
                msg.Type = 1;
                msg.Text = "保存成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                
                return retValue;

            }
            catch (Exception ex)
            {
                // Any exception, from account lookup, parsing or the service save, is reported the
                // same way as a validation failure, with the exception message shown to the
                // caller.
                msg.Type = 3;
                msg.Text = "保存失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                log.Warn("期间结转保存失败：" + ex.Message + ex.StackTrace);
                return retValue;
            }
        }

        /// <summary>
        /// Reads the CD key from the first row's "cdkey" column of the SaaS authentication table
        /// for the data source; returns an empty string when the table is null or has no rows, and
        /// null when that cell is null.
        /// </summary>
        private string GetCDKeyByDsName(string dsName)
        {
            string cdkey = string.Empty;
            ISaasAuthentication saasService = ServiceFactory.getService("SaasAuthentication_Service") as ISaasAuthentication;
            DataTable dtSaasInfo = saasService.GetSaasAuthenticationInfo(dsName);
            if (dtSaasInfo != null && dtSaasInfo.Rows.Count > 0)
            {
                cdkey = dtSaasInfo.Rows[0]["cdkey"]?.ToString();
            }
            return cdkey;
        }

        /// <summary>
        /// 检测与资源锁的互斥情况
        /// </summary>
        /// <param name="url"></param>
        /// <param name="accNum"></param>
        /// <param name="functionTag"></param>
        /// <returns></returns>
        private string CheckMutex(string url, string accNum, string functionTag)
        {
            IMutex mutex = ServiceFactory.getService("Mutex_Service") as IMutex;
            try
            {
                mutex.RegisterFunction(url, accNum, functionTag);
            }
            catch (MutexException me)
            {
                return me.MutexMessage;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// 校验期间结转信息，校验通过返回空，否则返回错误信息
        /// </summary>
        private string CheckCarryForward(CarryForwardDTO carryForward)
        {
            //预约结转时，结转时间需在当天20:00和第二天08:00之间
            if (carryForward.carryforwardtype == 1)
            {
                bool isSameDate = false;
                int starttime = carryForward.orderStartTime.Hour;
                int endtime = carryForward.orderEndTime.Hour;

                // A start at or after 20:00 must end on the next calendar day; a start before
                // 20:00 (after midnight) must end on the same day, so a 01:00 to 06:00 window on
                // one date passes.
                if (starttime >= 20)
                {
                    isSameDate = carryForward.orderStartTime.AddDays(1).ToString("yyyy-MM-dd") == carryForward.orderEndTime.ToString("yyyy-MM-dd");
                }
                else
                {
                    isSameDate = carryForward.orderStartTime.ToString("yyyy-MM-dd") == carryForward.orderEndTime.ToString("yyyy-MM-dd");
                }

                // Rejects a start hour from 8 to 19, an end hour from 9 to 20, or a date mismatch.
                // For example, 21:00 to 23:00 on one date fails because the end is not on the next
                // day, and a 19:00 start fails on its hour.
                if ((starttime >= 8 && starttime < 20) || ((endtime > 8 && endtime <= 20)) || !isSameDate)
                {
                    return "预约结转时间要在当天20:00和第二天08:00之间！";
                }

            }

            // The service check runs only after the time window passes, and for immediate requests
            // it is the only check; its string is returned as is, with empty meaning valid.
            ICarryForward carryForwardService = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
            return carryForwardService.CheckSave(carryForward);
        }

        /// <summary>
        /// 获取期间结转所需的信息
        /// </summary>
        /// <param name="accNum"></param>
        /// <returns></returns>
        [HttpGet]
        public ReturnValueInfo GetCarryForwardInfo(int accNum)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardService = ServiceFactory.getService("CarryForward_Service") as ICarryForward;

                // Asks the service for a reserved new account number for this account; a blank
                // result is normalised to an empty string and nothing is cached.
                string newAccountNum = carryForwardService.GetMinReserveCloudAccounts(accNum);
                if (string.IsNullOrWhiteSpace(newAccountNum))
                {
                    newAccountNum = string.Empty;
                }
                else
                {
                    // The cache name is built from the session ID plus "_ReserveCloudAccounts",
                    // under the key "carryforward"; CarryForwardClose rebuilds the same name to
                    // find this value.
                    ICache cache = CacheManager.getMemoryCache(TPContext.Current.User.SessionID + "_" + "ReserveCloudAccounts");
                    cache.Add("carryforward", newAccountNum);
                }

                // A second lookup by account number gives the number, name and data source used
                // for the period and module queries below.
                AccountStruct account = GetAccountInfo(accNum);

                int caccount = account.AccountNum;
                string caname = account.AccountName;
                // Filled by BindAccountCarryForwardPeriod with the ID of the last period it
                // returned, and then used as the base period for GetNewAccountPeriod.
                string lastPeroid = string.Empty;

                //账套期间
                EnumItem[] periods = BindAccountCarryForwardPeriod(account, out lastPeroid);
                //新账套期间
                EnumItem newPeriod = GetNewAccountPeriod(caccount, lastPeroid.ToString());

                //是否启用应收应付模块
                bool isarap = GetCarryForwardArap(account);
                //是否启用总账模块
                bool isgl = GetCarryForwardGL(account);

                // The module flags go to the client as 1 or 0 rather than booleans.
                CarryForwardInfo data = new CarryForwardInfo();
                data.accountNum = caccount;
                data.accountName = caname;
                data.newAccountNum = newAccountNum;
                data.periodList = periods;
                data.newAccountPeriod = newPeriod;
                data.IsArap = isarap ? 1 : 0;
                data.IsGL = isgl ? 1 : 0;
                msg.Type = 1;
                msg.Text = "数据获取成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                retValue.Data = data;
                return retValue;

            }
            catch (Exception ex)
            {
                // Both the message and the stack trace are logged, but only the message goes back
                // to the caller.
                log.Warn("CarryForwardController:GetCarryForwardInfo:发生错误：" + ex.Message);
                log.Warn("CarryForwardController:GetCarryForwardInfo:发生错误：" + ex.StackTrace);
                msg.Type = 3;
                msg.Text = "数据获取失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                return retValue;
            }
        }

        /// <summary>
        /// 根据结转ID获取结转信息
        /// </summary>
        [HttpGet]
        public ReturnValueInfo GetCarryForwardInfoByID(int id)
        {
            // Returns the stored DTO as is; it is not reshaped through ConvertDTOToList.
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardService = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                // Whatever the service returns for the ID, including null, is placed in Data with
                // a success code.
                CarryForwardDTO carryForwardData = carryForwardService.GetCarryForwardById(id);

                msg.Type = 1;
                msg.Text = "数据获取成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                retValue.Data = carryForwardData;

                return retValue;

            }
            catch (Exception ex)
            {
                // The log text carries the GetCarryForwardInfo tag although this is the by-ID
                // action.
                log.Warn("CarryForwardController:GetCarryForwardInfo:发生错误：" + ex.Message);
                log.Warn("CarryForwardController:GetCarryForwardInfo:发生错误：" + ex.StackTrace);
                msg.Type = 3;
                msg.Text = "数据获取失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                return retValue;
            }
        }

        /// <summary>
        /// Wraps the account service's lookup by account number, passing the number as a string.
        /// </summary>
        private AccountStruct GetAccountInfo(int accNum)
        {
            IAccount accountsvr = (IAccount)ServiceFactory.getService("Account_Service");
            AccountStruct struAccount = accountsvr.GetAccountByAccNum(accNum.ToString());

            return struAccount;
        }

        private string AddZero(int Num)
        {
            string item = Num.ToString();
            if (Num >= 0 && Num <= 9)
            {
                item = "00" + Num.ToString();
            }
            else if (Num >= 10 && Num <= 99)
            {
                item = "0" + Num.ToString();
            }
            return item;
        }

        /// <summary>
        /// 绑定可结转期间，及最小期间作为新账套的期间
        /// </summary>
        /// <returns></returns>
        private EnumItem[] BindAccountCarryForwardPeriod(AccountStruct account, out string lastId)
        {
            // Turns the terminal-processed periods of the account into id/name items for the
            // client and reports the last item's ID through lastId.
            List<EnumItem> periodItems = new List<EnumItem>();
            string accountName = account.DsName;
            lastId = string.Empty;
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // With no UserInfo on the context, nothing is queried and an empty array is returned
            // with lastId empty.
            if (userInfo != null)
            {
                try
                {
                    // Points the user's data source at the account while the period service and
                    // GetPeriodType run, and the finally block switches it back even when the
                    // query throws.
                    userInfo.DataSource = accountName;

                    IPeriodService periodService = ServiceFactory.getService("PeriodSetting_Service") as IPeriodService;
                    // The period type is "FI" or "Biz", chosen by GetPeriodType under the
                    // account's data source set just above.
                    List<PeriodDTO> periodList = periodService.GetTerminalProcessedPeriods(accountName, GetPeriodType());

                    foreach (PeriodDTO periodInfo in periodList)
                    {
                        EnumItem item = new EnumItem();

                        // The display name is the year, a dot, and the period number padded to two
                        // digits, so period 3 of year Y shows as "Y.03".
                        string periodID = periodInfo.CurrentYear + "." + periodInfo.CurrentPeriod.ToString().PadLeft(2, '0');
                        item.Name = periodID;
                        item.Id = periodInfo.ID.ToString();
                        // Overwritten on each pass, so after the loop it holds the ID of the last
                        // period in the order the service returned them, or stays empty if there
                        // were none.
                        lastId = periodInfo.ID.ToString();
                        periodItems.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    log.Warn("获取会计期间出错" + ex.Message + ex.StackTrace);
                    // Rethrows after logging, so GetCarryForwardInfo's catch reports the failure
                    // to the client.
                    throw;
                }
                finally
                {
                    userInfo.DataSource = "CALVERIXSystem";
                }
            }



            return periodItems.ToArray();

        }

        /// <summary>
        /// 检查账套是否可以结转应收应付模块
        /// </summary>
        /// <returns></returns>
        private bool GetCarryForwardArap(AccountStruct account)
        {
            // Returns true when "PS" or "StdIERP" is enabled while the user's data source points
            // at the account; with no UserInfo it returns false.
            bool result = false;
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                userInfo.DataSource = account.DsName;
                IFunctionEnable functionSvr = ServiceFactory.getService("FunctionEnable_Service") as IFunctionEnable;
                IAccountOptionService opertionsvr = ServiceFactory.getService("AccountOption_Service") as IAccountOptionService;
                opertionsvr.FindRowForAdmin(account.DsName, "CarryForward_ArapMode");
                result = functionSvr.IsEnable("PS") || functionSvr.IsEnable("StdIERP");
                // Restores the system data source only on the normal path; there is no finally
                // here.
                userInfo.DataSource = "CALVERIXSystem";
            }
            return result;
        }

        /// <summary>
        /// 检查账套是否可以结转总账模块
        /// </summary>
        /// <returns></returns>
        private bool GetCarryForwardGL(AccountStruct account)
        {
            // Returns true when "StdAccount" or "Ledger" is enabled while the data source points
            // at the account, and false when there is no UserInfo.
            bool result = false;
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                userInfo.DataSource = account.DsName;
                IFunctionEnable functionSvr = ServiceFactory.getService("FunctionEnable_Service") as IFunctionEnable;
                result = functionSvr.IsEnable("StdAccount") || functionSvr.IsEnable("Ledger");
                userInfo.DataSource = "CALVERIXSystem";
            }
            return result;
        }

        /// <summary>
        /// 检查账套是否可以结转批量建账模块
        /// </summary>
        /// <returns></returns>
        private bool GetCarryForwardLM(AccountStruct account)
        {
            bool result = false;
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {

                IAccountOptionService opertionsvr = ServiceFactory.getService("AccountOption_Service") as IAccountOptionService;
                AccInformationDTO operationinfo = opertionsvr.FindRowForAdmin(account.DsName, "LM");
                if (operationinfo != null && operationinfo.Value == "1")
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns "FI" when any of StdAccount, Ledger, CS, Asset or Wages is enabled, and "Biz"
        /// otherwise; the answer depends on the user's DataSource at the time of the call.
        /// </summary>
        private string GetPeriodType()
        {
            IFunctionEnable functionSvr = ServiceFactory.getService("FunctionEnable_Service") as IFunctionEnable;
            if (functionSvr.IsEnable("StdAccount") || functionSvr.IsEnable("Ledger") || functionSvr.IsEnable("CS")
                    || functionSvr.IsEnable("Asset") || functionSvr.IsEnable("Wages"))
            {
                return "FI";
            }
            else
            {
                return "Biz";
            }
        }

        /// <summary>
        /// 获得新建账套期间
        /// </summary>
        /// <param name="accNum"></param>
        /// <param name="periodId"></param>
        /// <returns></returns>
        [HttpGet]
        public EnumItem GetNewAccountPeriod(int accNum, string periodId)
        {
            // Also exposed as its own GET action; it has no try/catch, so a missing account or
            // period surfaces as an unhandled error instead of a ReturnValueInfo.
            EnumItem item = new EnumItem();

            IAccount accountsvr = ServiceFactory.getService("Account_Service") as IAccount;
            AccountStruct struAccount = accountsvr.GetAccountByAccNum(accNum.ToString());


            IPeriodService periodSvr = (IPeriodService)ServiceFactory.getService("PeriodSetting_Service");
            // Finds the base period by ID in the account's data source and asks the period service
            // for the period that follows it, which is returned as the new account's starting
            // period.
            PeriodDTO period = periodSvr.GetNextPeriodInfo(struAccount.DsName, periodSvr.FindDTOByID(struAccount.DsName, periodId));

            // Same "year.two-digit period" naming as the period list, so the client can show both
            // in one format.
            string periodID = period.CurrentYear + "." + period.CurrentPeriod.ToString().PadLeft(2, '0');
            item.Name = periodID;
            item.Id = period.ID.ToString();

            return item;
        }

        /// <summary>
        /// 关闭结转状态
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValueInfo CarryForwardClose()
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                IAccount accountsvr = ServiceFactory.getService("Account_Service") as IAccount;
                UserInfo userInfo = TPContext.Current.User as UserInfo;
                string sessionKey = string.Empty;
                // Without a session, the session key comes from the call context value "c_u_i_d";
                // if that value is missing, the ToString call throws and the catch reports a
                // failure.
                if (TPContext.Current.Session == null)
                {
                    sessionKey = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                }
                else
                {
                    sessionKey = TPContext.Current.User.SessionID;
                }

                // Same cache name that GetCarryForwardInfo builds from the session ID, so a number
                // reserved there is found here.
                ICache cache = CacheManager.getMemoryCache(sessionKey + "_" + "ReserveCloudAccounts");
                string carryforwardIsntConnect = cache["carryforward"]?.ToString();
                // Acts only when a reserved number is still cached; otherwise the call succeeds
                // without doing anything.
                if (!string.IsNullOrWhiteSpace(carryforwardIsntConnect))
                {
                    AccountStruct account = accountsvr.GetAccountByAccNum(carryforwardIsntConnect);
                    // The cache entry is cleared before the state update, so a repeat call finds
                    // nothing to do even if the update then throws.
                    cache["carryforward"] = string.Empty;
                    // Sets the reserved account's state to 100 through the account service.
                    accountsvr.UpdateAccountState(account.AccountID.ToString(), 100);
                }

                msg.Type = 1;
                msg.Text = "操作成功！";
                retValue.Code = 0;
                retValue.Msg = msg;

                return retValue;
            }
            catch (Exception ex)
            {
                msg.Type = 3;
                msg.Text = "操作失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                log.Warn("期间结转操作失败：" + ex.Message + ex.StackTrace);
                return retValue;
            }
        }

        /// <summary>
        /// 获取正在结转中的信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ReturnValueInfo GetCurrentCarryForward()
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardSvr = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                // The service list is flattened by ConvertDTOToList into the anonymous shape the
                // client shows.
                List<CarryForwardDTO> currentList = carryForwardSvr.GetCurrentCarryForward();
                List<object> list = ConvertDTOToList(currentList);

                msg.Type = 1;
                msg.Text = "数据获取成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                retValue.Data = list;

                return retValue;

            }
            catch (Exception ex)
            {
                log.Warn("CarryForwardController:GetCurrentCarryForward:发生错误：" + ex.Message);
                log.Warn("CarryForwardController:GetCurrentCarryForward:发生错误：" + ex.StackTrace);
                msg.Type = 3;
                msg.Text = "数据获取失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                return retValue;

            }



        }
        [HttpGet]
        public ReturnValueInfo GetCarryForwardLog(int pageIndex, int pageSize, string accnum, string newnum, string startdate, string enddate)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardSvr = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                // The query passes the filters through as received; the date filters stay strings
                // and are not parsed here.
                QueryParameters queryParameters = new QueryParameters();
                queryParameters.caccnum = accnum;
                queryParameters.newnum = newnum;
                queryParameters.startdate = startdate;
                queryParameters.enddate = enddate;
                queryParameters.pageIndex = pageIndex;
                queryParameters.pageSize = pageSize;

                // Returns one page of log rows chosen by pageIndex and pageSize, in the same shape
                // as the current list.
                List<CarryForwardDTO> currentList = carryForwardSvr.GetCarryForwardLog(queryParameters);
                List<object> list = ConvertDTOToList(currentList);

                msg.Type = 1;
                msg.Text = "数据获取成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                retValue.Data = list;

                return retValue;

            }
            catch (Exception ex)
            {
                log.Warn("CarryForwardController:GetCurrentCarryForward:发生错误：" + ex.Message);
                log.Warn("CarryForwardController:GetCurrentCarryForward:发生错误：" + ex.StackTrace);
                msg.Type = 3;
                msg.Text = "数据获取失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                return retValue;

            }
        }

        [HttpGet]
        public ReturnValueInfo GetCarryForwardLogCount(int pageIndex, int pageSize, string accnum, string newnum, string startdate, string enddate)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardSvr = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                QueryParameters queryParameters = new QueryParameters();
                queryParameters.caccnum = accnum;
                queryParameters.newnum = newnum;
                queryParameters.startdate = startdate;
                queryParameters.enddate = enddate;
                queryParameters.pageIndex = pageIndex;
                queryParameters.pageSize = pageSize;

                // Takes the same filters as GetCarryForwardLog, so the client can page through the
                // total count this returns.
                int count = carryForwardSvr.GetCarryForwardLogCount(queryParameters);

                msg.Type = 1;
                msg.Text = "数据获取成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                retValue.Data = count;

                return retValue;

            }
            catch (Exception ex)
            {
                log.Warn("CarryForwardController:GetCurrentCarryForward:发生错误：" + ex.Message);
                log.Warn("CarryForwardController:GetCurrentCarryForward:发生错误：" + ex.StackTrace);
                msg.Type = 3;
                msg.Text = "数据获取失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                return retValue;

            }



        }

        [HttpGet]
        public ReturnValueInfo GetCarryForwardCount(int pageIndex, int pageSize, string accnum, string newnum, string startdate, string enddate)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardSvr = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                // None of the request parameters are used; the service is always called with an
                // empty string.
                int count = carryForwardSvr.GetCarryForwardCount(string.Empty);

                msg.Type = 1;
                msg.Text = "数据获取成功！";
                retValue.Code = 0;
                retValue.Msg = msg;
                retValue.Data = count;

                return retValue;

            }
            catch (Exception ex)
            {
                log.Warn("CarryForwardController:GetCarryForwardCount:发生错误：" + ex.Message);
                log.Warn("CarryForwardController:GetCarryForwardCount:发生错误：" + ex.StackTrace);
                msg.Type = 3;
                msg.Text = "数据获取失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                return retValue;

            }

        }

        /// <summary>
        /// Builds anonymous objects with a fixed set of fields and formats the order start time and
        /// end time as display strings.
        /// </summary>
        private List<object> ConvertDTOToList(List<CarryForwardDTO> carryForwardList)
        {
            List<object> list = new List<object>();

            foreach (var item in carryForwardList)
            {
                // The end time is blank for status 2 or 3; since == binds tighter than ||, the
                // test reads as status 2, or status equal to 3. Other statuses show the formatted
                // end time.
                list.Add(new { item.id, item.accnum, item.accname, item.newaccnum, item.newaccname, item.status, item.progress, item.message, orderStartTime = difDateTime.ToString(item.orderStartTime, difDateTime.ToStringStyle.Default)
                    , endtime = item.status == 2 || item.status == 3 == true ? "" : difDateTime.ToString(item.endtime, difDateTime.ToStringStyle.Default) });
            }

            return list;
        }

        [HttpGet]
        public ReturnValueInfo CancelCarryForward(int id)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                string reStr = string.Empty;
                UserInfo userInfo = TPContext.Current.User as UserInfo;
                ICarryForward carryForwardSvr = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                CarryForwardDTO carryForwardInfo = carryForwardSvr.GetCarryForwardById(id);
                // Cancellation is allowed only while the request is still at status 2, the waiting
                // state set on save, and an operation log entry is written after the service
                // cancels it.
                if (carryForwardInfo.status == 2)
                {
                    carryForwardSvr.CancelCarryForward(id);
                    ServiceFactory.getService<IOperationLogService>().AddLogInf(BringType.BizDoman, "SYS", "SYS100020", "期间结转",
                          Ufida.T.EAP.CommonDTO.Status.Successful, string.Empty, string.Format("取消期间结转，账套编码:{0}，账套名称:{1}:", carryForwardInfo.accnum, carryForwardInfo.accname));

                    reStr = "期间结转取消完成！";
                }
                else
                {
                    // An already started request is not an error: the reply still has Code 0 and
                    // Type 1, and only the text explains that it was not cancelled.
                    reStr = "期间结转已经开始，不能取消！";
                }

                msg.Type = 1;
                msg.Text = reStr;
                retValue.Code = 0;
                retValue.Msg = msg;

                return retValue;
            }
            catch (Exception ex)
            {
                msg.Type = 3;
                msg.Text = "取消失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                log.Warn("期间结转取消失败：" + ex.Message + ex.StackTrace);
                return retValue;
            }
        }

        [HttpGet]
        public ReturnValueInfo RecoverFailedAccount(int id)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage msg = new ReturnMessage();
            try
            {
                UserInfo userInfo = TPContext.Current.User as UserInfo;
                // Recovery is started through the asynchronous service proxy, so this action
                // answers that recovery has begun rather than that it has finished.
                ICarryForward asyncCarryForwardSvr = ServiceFactory.getAyncService(null, "CarryForward_Service") as ICarryForward;
                asyncCarryForwardSvr.RecoverFailedAccount(id);
                //记录日志
                CarryForwardDTO carryForwardInfo = (ServiceFactory.getService("CarryForward_Service") as ICarryForward).GetCarryForwardById(id);
                ServiceFactory.getService<IOperationLogService>().AddLogInf(BringType.BizDoman, "SYS", "SYS100020", "期间结转",
                      Ufida.T.EAP.CommonDTO.Status.Successful, string.Empty, string.Format("重新恢复账套，账套编码:{0}，账套名称:{1}:", carryForwardInfo.accnum, carryForwardInfo.accname));
                msg.Type = 1;
                msg.Text = "开始重新恢复账套！";
                retValue.Code = 0;
                retValue.Msg = msg;

                return retValue;
            }
            catch (Exception ex)
            {
                msg.Type = 3;
                msg.Text = "重新恢复账套失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = msg;
                log.Warn("重新恢复账套失败：" + ex.Message + ex.StackTrace);
                return retValue;
            }
        }

        #region 邮件发送
        [HttpPost]
        public object SendMail([FromBody]dynamic msg)
        {
            ReturnValueInfo retValue = new ReturnValueInfo();
            ReturnMessage retMsg = new ReturnMessage();
            try
            {
                ICarryForward carryForwardSvr = ServiceFactory.getService("CarryForward_Service") as ICarryForward;
                // Reads the "msg" property from the dynamic JSON body and URL-decodes it before
                // passing it to the service; a body without that property throws and is reported
                // as a send failure.
                string decodeStr = HttpUtility.UrlDecode(msg["msg"]);
                carryForwardSvr.SendErrorMail(decodeStr);
                retMsg.Type = 1;
                retMsg.Text = "发送成功！";
                retValue.Code = 0;
                retValue.Msg = retMsg;
                return retValue;
            }
            catch (Exception ex)
            {
                retMsg.Type = 3;
                retMsg.Text = "发送失败：" + ex.Message;
                retValue.Code = 1;
                retValue.Msg = retMsg;
                log.Warn("期间结转发送邮件失败：" + ex.Message+ex.StackTrace);
                return retValue;
            }
        }
        #endregion
    }
}
