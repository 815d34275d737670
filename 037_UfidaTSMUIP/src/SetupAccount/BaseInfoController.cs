/*
 * Backs the base-information step of account setup, which is called from browser script through
 * AjaxPro. LoadBaseInfoData builds the first screen in one round trip: each loader runs through
 * callMethod, so one failure is stored under its key and does not stop the rest. There are two
 * branches, one for editing an existing account from the portal and one for creating a new
 * account. NextStepMethod gives a new account its identity and stores it in AccountValue under
 * BaseModel, which GetCloudAppState reads later. Save writes changes to an existing account and
 * then refreshes the dependent services and caches. Most paths differ by deployment type (SWS,
 * Dech RDS, or a plain install).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.UIP;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.SM;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.Tool.InjectAttribute;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.Login.Interface;
namespace Ufida.T.SM.UIP.SetupAccount
{
    /// <summary>
    /// Exposed to client script under the namespace BaseInfoController; only members marked
    /// AjaxMethod can be called remotely.
    /// </summary>
    [AjaxPro.AjaxNamespace("BaseInfoController")]
    public class BaseInfoController
    {
        /// <summary>
        /// Shared by every instance; each step of NextStepMethod writes a numbered Warn entry so a
        /// failed setup can be traced in the CreateAccount log.
        /// </summary>
        private static ILog log = LogManager.GetLogger("CreateAccount.log", "BaseInfoController");
        /// <summary>
        /// Resolved when the instance is built; several methods resolve it again if it is null
        /// before they use it.
        /// </summary>
        private IAccount accountService = ServiceFactory.getService<IAccount>();
        /// <summary>
        /// GetAccountCodeLength returns this only when it is positive; at -1 it asks accountService
        /// every time.
        /// </summary>
        private int accountCodeLength = -1;
        /// <summary>
        /// Filled lazily by GetAllAccountByVersion and then replaced by GetExistAccounts with a
        /// copy sorted in descending order, so later calls on the same instance reuse it.
        /// </summary>
        private DataTable accountTable;

        [AjaxPro.AjaxMethod]
        public Dictionary<string, object> LoadBaseInfoData(bool isFromPortal)
        {
            // Every key is added with Dictionary.Add, so each name may appear only once per call;
            // a repeated name would throw inside callMethod's catch.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            this.callMethod("GetTaxes", dic, () =>
            {
                return GetTaxes();
            });

            callMethod("GetDeplymentType", dic, () =>
            {
                return OptionsPage.GetDeplymentType();
            });

            callMethod("GetSpecialEdition", dic, () =>
            {
                return OptionsPage.GetSpecialEditionType();
            });

            // When isFromPortal is true, an existing account is being edited and its stored number
            // is shown. Otherwise a new account is being created, so the screen gets the maximum
            // number, the existing accounts, a suggested number and the database location.
            if (isFromPortal)
            {
                // Called outside callMethod because the result is used again below, so an
                // exception here ends the whole request instead of being stored under a key.
                var accData = this.GetAccountInfo();

                this.callMethod("GetAccountInfo", dic, () =>
                {
                    return accData;
                });

                // On the Dazh product line the stored number is used only when the account has
                // both a positive number and an AccountID; otherwise a fresh number is suggested
                // as for a new account.
                if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Dazh) // 解决9.0_8账套号问题
                {
                    // Example: AccountNum 0 or a null AccountID falls to GetCurrentAccountNum;
                    // AccountNum 8 with an ID gives "008" for a code length of 3.
                    if (accData.AccountNum > 0 && accData.AccountID != null)
                    {
                        this.callMethod("GetCurrentAccountNum", dic, () =>
                        {
                            return this.AddPrefixZero(accData.AccountNum);
                        });
                    }
                    else
                    {
                        this.callMethod("GetCurrentAccountNum", dic, () =>
                        {
                            return this.GetCurrentAccountNum();
                        });
                    }
                }
                else
                {
                    this.callMethod("GetCurrentAccountNum", dic, () =>
                    {
                        return this.AddPrefixZero(accData.AccountNum);
                    });
                }

                this.callMethod("GetImageUrl", dic, () =>
                {
                    return this.GetImageUrl();
                });

                this.callMethod("GetMustCloud", dic, () =>
                {
                    return this.GetMustCloud();
                });
            }
            else
            {
                this.callMethod("GetAccountInfo", dic, () =>
                {
                    // A new account starts from an empty structure, so the client form opens
                    // blank.
                    return new AccountStruct();

                });
                this.callMethod("GetAccountMaxNum", dic, () =>
                {
                    return this.GetAccountMaxNum();
                });
                this.callMethod("GetExistAccounts", dic, () =>
                {
                    return this.GetExistAccounts();
                });
                this.callMethod("GetCurrentAccountNum", dic, () =>
                {
                    return this.GetCurrentAccountNum();
                });

                this.callMethod("GetMustCloud", dic, () =>
                {
                    return this.GetMustCloud();
                });

                // Captured by both lambdas below. callMethod runs each lambda at once, so
                // GetDataBasePath writes through the ref before the IsLocal entry reads it. The
                // two calls must stay in this order.
                var isLocal = true;
                this.callMethod("GetDataBasePath", dic, () =>
                {
                    // If GetDataBasePath returns early or throws, isLocal keeps whatever value it
                    // held at that point.
                    return this.GetDataBasePath(ref isLocal);
                });
                this.callMethod("IsLocal", dic, () =>
                {
                    return isLocal;
                });
                this.callMethod("GetNetJionState", dic, () =>
                {
                    return this.GetNetJionState();
                });
                // On SWS the entry is still added with a null value, so the client always finds
                // the key.
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.SWS)//市场版是利用token判断权限不使用dog
                {
                    this.callMethod("GetDogInfo", dic, () =>
                    {
                        return null;
                    });
                }
                else
                {
                    this.callMethod("GetDogInfo", dic, () =>
                    {
                        return this.GetDogInfo();
                    });
                }

                this.callMethod("GetTaxRate", dic, () =>
                {
                    // Code 1 selects the general VAT option; GetTaxRate also understands 2 for the
                    // small-scale option.
                    return this.GetTaxRate(1);
                });
            }
            return dic;
        }

        [AjaxPro.AjaxMethod]
        public string GetMustCloud()
        {
            // Only the GrowUp special edition uses the stored MustCloud option; every other
            // edition is forced to "1".
            string mustCloud = ServiceFactory.getService<ISystemOptionService>().GetValue("MustCloud");
            if (ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().SpecialEdition != SpecialEditionType.GrowUp)
            {
                mustCloud = "1";
            }
            return mustCloud;
        }

        private object GetDogInfo()
        {
            try
            {
                // The cloud info is read through dynamic, so a missing member fails only at run
                // time and ends in the catch, which returns null.
                dynamic ret = ServiceFactory.getService<IDogWrapper>().GetCloudInfo();
                log.Warn(ret);
                // Uses the sub-industry when it has a value and falls back to the top industry;
                // province likewise prefers district over city.
                string info = string.IsNullOrEmpty(ret.value.customerInfo.companySubIndustry)
                    ? ret.value.customerInfo.companyIndustry
                    : ret.value.customerInfo.companySubIndustry;
                string province = string.IsNullOrEmpty(ret.value.customerInfo.companyDistrict)
                    ? ret.value.customerInfo.companyCity
                    : ret.value.customerInfo.companyDistrict;

                // An anonymous object; the client reads it by these property names, so renaming
                // any of them changes the client contract.
                return new
                {
                    industry = ret.value.customerInfo.companyIndustry,
                    info,
                    province,
                    timeOfIndustryRoot = ret.value.customerInfo.productCategory
                };
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("获取加密狗失败, error message:{0}, stacktrace:{1}", ex.Message, ex.StackTrace));
                return null;
            }
        }

        private AccountStruct GetAccountInfo()
        {
            UserInfo user = TPContext.Current.User as UserInfo;
            // Filters the account list by the current user's account number and takes the first
            // match. If there is no match, an empty AccountStruct comes back instead of null.
            string filterStr = " cacc_num=" + user.AccountNum;
            List<AccountStruct> accountInfo = accountService.GetAccountList(filterStr);
            if (accountInfo.Count > 0)
            {
                return accountInfo[0];
            }
            else
            {
                return new AccountStruct();
            }
        }

        /// <summary>
        /// 获取账套设置-授权企业的logo
        /// </summary>
        /// <returns></returns>
        private string GetImageUrl()
        {
            UserInfo user = TPContext.Current.User as UserInfo;
            string imgUrl = "../images/index.jpg";
            if (user != null)
            {
                // Element 1 of the attachment info is taken to be a physical file path. Removing
                // the site's physical root and turning backslashes into slashes makes it a URL
                // under the application's virtual path.
                imgUrl = new AccountHandler().GetAttachInfo()[1] as string;
                if (!string.IsNullOrEmpty(imgUrl))
                {
                    imgUrl = HttpRuntime.AppDomainAppVirtualPath
                        + imgUrl.Replace(HttpContext.Current.Server.MapPath("~"), "").Replace("\\", "/");
                }
            }
            // Covers both a missing user and an empty attachment path by falling back to the
            // default image.
            if (!string.IsNullOrEmpty(imgUrl))
            {
                return imgUrl;
            }
            return "../images/index.jpg";
        }

        /// <summary>
        /// 获取账套账网通状态
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool GetNetJionState()
        {
            return ServiceFactory.getService<Ufida.T.EAP.NetJoin.Interface.INetJoinIPReporter>().CheckNetWork();
        }

        [AjaxPro.AjaxMethod]
        public int GetTaxRate(int val)
        {
            // Which system option is read depends on val: 1 reads generaltax, 2 reads smalltax,
            // and any other value keeps generaltax.
            int returnValue = 13;
            string taxctlName = "generaltax"; //增值税率
            ISystemOptionService servie = ServiceFactory.getService<ISystemOptionService>();
            if (val == 1)
            {
                taxctlName = "generaltax";
                returnValue = 13;
            }
            if (val == 2)
            {
                taxctlName = "smalltax";
                returnValue = 3;
            }

            // The returned number is whatever TryParse writes from the option text, so the stored
            // option decides the result.
            int.TryParse(servie.GetValue(taxctlName).ToString(), out returnValue);
            return returnValue;
        }

        [AjaxPro.AjaxMethod]
        public List<EnumItem> GetTaxes()
        {
            List<EnumItem> list = new List<EnumItem>();
            EnumItem eiGeneral = new EnumItem();
            eiGeneral = new EnumItem();
            eiGeneral.Name = ResourceHelper.GetResourceValue("Account", "Account1220");
            // These Ids are 0 for general and 1 for small-scale, which differ from the 1 and 2
            // codes that GetTaxRate accepts.
            eiGeneral.Id = "0";
            list.Add(eiGeneral);

            EnumItem eiSmall = new EnumItem();
            eiSmall.Name = ResourceHelper.GetResourceValue("Account", "Account1221");
            eiSmall.Id = "1";
            list.Add(eiSmall);
            return list;
        }

        #region 账套号
        [AjaxPro.AjaxMethod]
        public string GetAccountMaxNum()
        {
            int length = this.GetAccountCodeLength();
            string num = "9";
            // Gives the largest number that fits the account code length, for example 3 gives
            // "999"; a length of 1 or less leaves "9".
            string maxNum = num.PadLeft(length, '9');
            return maxNum;
        }

        [AjaxPro.AjaxMethod]
        public List<EnumItem> GetExistAccounts()
        {
            try
            {
                List<EnumItem> items = new List<EnumItem>();
                // SWS returns an empty list without the placeholder item that is added further
                // down.
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.SWS)
                {
                    return items;
                }
                GetAllAccountByVersion();
                int accLenth = this.GetAccountCodeLength();
                UserInfo curUser = TPContext.Current.User as UserInfo;
                string tenantId = string.Empty;
                if (curUser != null)
                {
                    tenantId = curUser.TenantId;
                }
                if (accountTable.Rows.Count > 0)
                {
                    DataView dvCurorders = new DataView(accountTable);
                    dvCurorders.Sort = "cAcc_Num desc";
                    // The table field is replaced by the sorted copy, so the highest account
                    // numbers come first in the list and in later reads of the table.
                    accountTable = dvCurorders.ToTable();

                    foreach (DataRow row in accountTable.Rows)
                    {

                        EnumItem item = new EnumItem();
                        // Pads the number to the code length, for example 7 with length 3 gives
                        // "007", and uses that as both the Id and the bracketed part of the
                        // display name.
                        string accNum = row["cAcc_Num"].ToString().PadLeft(accLenth, '0');
                        item.Name = "[" + accNum + "] " + row["cAcc_Name"];
                        item.Id = accNum;
                        // With no tenant in the context, every account is listed; otherwise only
                        // rows whose idTenant equals the user's tenant are listed.
                        if (string.IsNullOrEmpty(tenantId) || tenantId == row["idTenant"].ToString())
                        {
                            items.Add(item);
                        }
                    }
                }

                if (items.Count == 0)
                {
                    // A single placeholder with a resource name and no Id keeps the client list
                    // from being empty.
                    EnumItem item1 = new EnumItem();
                    item1.Name = ResourceHelper.GetResourceValue("Account", "Account1320");
                    items.Add(item1);
                }
                return items;
            }
            catch (Exception ex)
            {
                // Rethrown as a plain Exception whose message carries the original message and
                // stack trace, so the text reaches the Ajax caller.
                throw new Exception(ex.Message + ex.StackTrace);
            }
        }

        public bool IsDechRds()
        {
            return ServiceFactory.getService<IAccountService>().IsDechRds();
        }

        [AjaxPro.AjaxMethod]
        public string GetCurrentAccountNum()
        {
            // Picks the number in order. SWS reads the account registered for this session, and
            // Dech RDS reads the account reserved for this session. If neither applies, or the
            // cached data is missing, a new number is built.
            if (accountService == null)
            {
                accountService = ServiceFactory.getService<IAccount>();
            }

            int accountNum = 0;
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.SWS)
            {
                string sessionId = string.Empty;
                if (TPContext.Current.Session == null)
                {
                    // Without a web session, the session id comes from the remoting call context
                    // under c_u_i_d.
                    sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                }
                else
                {
                    sessionId = TPContext.Current.User.SessionID;
                }

                // Same cache key that NextStepMethod uses to recover BusinessInfo after the
                // session has been cleared.
                EAP.VCache.ICache cache = CacheManager.getMemoryCache(sessionId + "_BusiInfo_Key");
                if (cache != null)
                {
                    SM.DTO.BusinessInfo businessInfo = cache[AccountEnum.BusiInfo.ToString()] as SM.DTO.BusinessInfo;
                    // The number is looked up only when a data source name is known; otherwise the
                    // method falls through to building a new number.
                    if (!string.IsNullOrEmpty(businessInfo.DsName))
                    {
                        accountNum = accountService.GetAccountByDSName(businessInfo.DsName).AccountNum;
                        return AddPrefixZero(accountNum);
                    }
                }
            }
            else if (IsDechRds())
            {
                string sessionId = string.Empty;
                if (TPContext.Current.Session == null)
                {
                    sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                }
                else
                {
                    sessionId = TPContext.Current.User.SessionID;
                }
                string sessionKey = sessionId + "_ReserveDechAccounts";

                var cacheSvr = ServiceFactory.getService<EAP.Cache.Interface.ICacheService>();
                if (cacheSvr != null)
                {
                    var dic = cacheSvr.Get(sessionKey, EAP.Cache.Interface.DataType.Json, EAP.VCache.CacheLevel.All) as Dictionary<string, string>;
                    // When the reserve dictionary has an accountId key, the result comes from it.
                    // A non-blank id means the account exists and its number is found by dsName; a
                    // blank id means only the reserved caccNum is used, and text that does not
                    // parse gives 0.
                    if (dic.ContainsKey("accountId"))
                    {
                        var dsName = dic["dsName"];
                        if (!string.IsNullOrWhiteSpace(dic["accountId"]))
                        {
                            accountNum = accountService.GetAccountByDSName(dsName).AccountNum;
                        }
                        else
                        {
                            Int32.TryParse(dic["caccNum"], out accountNum);
                        }

                        return AddPrefixZero(accountNum);
                    }
                }

            }
            // BuildAccountNumb supplies the next number for a new account, padded like every other
            // result of this method.
            accountNum = accountService.BuildAccountNumb();
            return AddPrefixZero(accountNum);
        }

        [AjaxPro.AjaxMethod]
        public string GetDataBasePath(ref bool isLocal)
        {
            try
            {
                // Dech RDS returns an empty path and does not write to isLocal.
                if (this.IsDechRds())
                {
                    return string.Empty;
                }
                EAP.Account.Interface.IBack accountBack = ServiceFactory.getService<EAP.Account.Interface.IBack>();
                DataTable dt = new DataTable();
                dt = accountBack.GetConfigTable();
                // Local is the default, including when the config table has no rows.
                isLocal = true;
                if (dt.Rows.Count > 0)
                {
                    // Only the first row of the config table is read; a remote server means the
                    // data path is asked for on that server.
                    isLocal = Convert.ToBoolean(dt.Rows[0]["IsLocal"]);
                    if (!isLocal)
                    {
                        string _serverName = Convert.ToString(dt.Rows[0]["DatabaseServer"]);
                        if (accountService == null)
                        {
                            accountService = ServiceFactory.getService<IAccount>();
                        }

                        _serverName = GetServerName(_serverName);

                        return accountService.GetRemoteDBDataPath(_serverName);
                    }
                }
                // The local data path, used when the server is local or no config row exists.
                return AccountManager.GPath;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + ex.StackTrace);
            }

        }


        private static string GetServerName(string serverName)
        {
            // Strips any instance name or port so only the host remains, for example "srv\\inst"
            // or "srv,1433" both become "srv".
            if (serverName.IndexOf(',') != -1 || serverName.IndexOf('\\') != -1)
            {
                serverName = serverName.Split(new[] { ',', '\\' })[0];
            }
            return serverName;
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void ClearSessionDelClick()
        {
            // Removes the key and then sets it to null, so the session ends with an ImageName
            // entry holding null.
            TPContext.Current.Session.Remove("ImageName");
            TPContext.Current.Session["ImageName"] = null;
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public int NextStepMethod(AccountStruct accInfo, string logo)
        {
            log.Warn("0:CreateAccount BaseInfo NextStep.");
            try
            {
                if (accountService == null)
                {
                    accountService = ServiceFactory.getService<IAccount>();
                }

                log.Warn("0.1:accInfo is null?" + (accInfo == null));
                TPDeployment.DeploymentType deployment =
                    ServerConstants.GetDeploymentType();
                log.Warn("0.2:deployment Type:" + deployment);
                // BusinessInfo is expected in AccountValue; if the session lost it, the copy in
                // the per-session memory cache is used and stored back so later steps find it
                // again.
                SM.DTO.BusinessInfo busiInfo = AccountValue.GetAccount(AccountEnum.BusiInfo) as SM.DTO.BusinessInfo;
                log.Warn("0.3:busiInfo is null?:" + (busiInfo == null));

                if (busiInfo == null)//session 清理没有又从缓存取回来
                {
                    string sessionId = string.Empty;
                    if (TPContext.Current.Session == null)
                    {
                        sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                    }
                    else
                    {
                        sessionId = TPContext.Current.User.SessionID;
                    }
                    log.Warn("0.3:sessionId:" + sessionId);
                    EAP.VCache.ICache cache = CacheManager.getMemoryCache(sessionId + "_BusiInfo_Key");
                    if (cache != null)
                    {
                        busiInfo = cache[AccountEnum.BusiInfo.ToString()] as SM.DTO.BusinessInfo;
                        if (busiInfo != null)
                        {
                            AccountValue.SaveAccount(AccountEnum.BusiInfo, busiInfo);
                        }
                    }
                    log.Warn("0.3.0:busiInfo is null?:" + (busiInfo == null));
                }

                // Identity comes from one of three sources. SWS uses the registered cloud account,
                // which must have both a DsName and an AccountId or the step fails. Dech RDS uses
                // the account reserved in the shared cache. Any other deployment generates a new
                // GUID and data source name.
                if (deployment == TPDeployment.DeploymentType.SWS)
                {

                    if (busiInfo != null
                        && !string.IsNullOrEmpty(busiInfo.DsName)
                        && !string.IsNullOrEmpty(busiInfo.AccountId.ToString()))
                    {
                        log.Warn("0.3.1:BusinessInfo dsname:" + busiInfo.DsName);
                        log.Warn("0.3.2:BusinessInfo accontid:" + busiInfo.AccountId);
                        log.Warn("0.3.3:BusinessInfo cardNo is null?:" + (busiInfo.CardNo == null));
                        log.Warn("0.3.4:BusinessInfo cdKey is null?:" + (busiInfo.CDKey == null));
                        log.Warn("0.3.5:BusinessInfo username:" + busiInfo.UserName);
                        accInfo.AccountID = busiInfo.AccountId;
                        accInfo.DsName = busiInfo.DsName;
                        //直接开启云业一体
                        accInfo.OpenCloudAppState = (int)OpenCloudAppState.Open;
                    }
                    else
                    {
                        throw new Exception("注册账套出错，请重试");
                    }
                }
                else if (this.IsDechRds())
                {
                    string sessionId = string.Empty;
                    if (TPContext.Current.Session == null)
                    {
                        sessionId = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                    }
                    else
                    {
                        sessionId = TPContext.Current.User.SessionID;
                    }
                    string sessionKey = sessionId + "_ReserveDechAccounts";
                    var dic = ServiceFactory.getService<EAP.Cache.Interface.ICacheService>().Get(sessionKey, EAP.Cache.Interface.DataType.Json, EAP.VCache.CacheLevel.All) as Dictionary<string, string>;
                    // If the reserve dictionary has no accountId key, AccountID and DsName are
                    // left as the client sent them.
                    if (dic.ContainsKey("accountId"))
                    {
                        accInfo.AccountID = dic["accountId"];
                        accInfo.DsName = dic["dsName"];

                        accInfo.OpenCloudAppState = (int)OpenCloudAppState.Open;
                    }
                }
                else
                {
                    if ((deployment != TPDeployment.DeploymentType.SWS) || ((string.IsNullOrEmpty(busiInfo.DsName) && (string.IsNullOrEmpty(busiInfo.AccountId.ToString())))))
                    {
                        // An account number already used in this setup version stops the step with
                        // ExistsAccountInVersion before any identity is assigned.
                        if (CheckAccountNum(accInfo.AccountNum.ToString()))
                        {
                            return (int)CreateAccountResult.ExistsAccountInVersion;
                        }
                    }
                    //是市场版就开启业财一体标识
                    if (deployment == TPDeployment.DeploymentType.SWS)
                    {
                        accInfo.OpenCloudAppState = (int)OpenCloudAppState.Open;
                    }

                    // The data source name is derived from the account number by AccountManager,
                    // and the GUID becomes the new AccountID.
                    string dbName = new AccountManager().GetNewDsName(accInfo.AccountNum.ToString());
                    accInfo.AccountID = Guid.NewGuid();
                    accInfo.DsName = dbName;
                }

                try
                {
                    // The version stored with the account is the installed patch version; if the
                    // build info cannot be read, the fixed version string below is used instead.
                    var patch = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo();
                    accInfo.VersionNum = patch.PatchVersion;
                    log.Warn("0.4:patch version:" + patch.PatchVersion);
                }
                catch
                {
                    accInfo.VersionNum = "12.300.000.0000";
                }
                // Stores the completed structure for the following setup steps; GetCloudAppState
                // reads this same BaseModel entry.
                AccountValue.SaveAccount(AccountEnum.BaseModel, accInfo);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                // Logged here so that the server log keeps the details and the Ajax caller still
                // receives the exception.
                throw ex;
            }
            return (int)CreateAccountResult.Success;
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void Save(AccountStruct accInfo, string logo)
        {
            try
            {
                // Only the last segment of the logo URL is used. It is looked for in the setup
                // images folder, and the default index.jpg is used if that file does not exist.
                string[] imgPath = logo.Split('/');
                string fileName = imgPath[imgPath.GetUpperBound(0)];

                string url = "~/SM/SetupAccount/images/index.jpg";
                if (System.IO.File.Exists(System.Web.HttpContext.Current.Server.MapPath("~/SM/SetupAccount/images/" + fileName)))
                {
                    url = "~/SM/SetupAccount/images/" + fileName;
                }
                // The stored account is read before the update so that the base-info operators
                // below receive both the old and the new values.
                var oldAcc = accountService.GetAccountByAccNum(accInfo.AccountNum.ToString());
                accountService.UpdateAccount(accInfo, System.Web.HttpContext.Current.Server.MapPath(url));

                //更新云企业名称
                ServiceFactory.getService<Ufida.T.SM.Interface.MultiCompany.IMultiCompanyClass>().UpdateAccountName(Convert.ToString(accInfo.AccountID), accInfo.AccountName);

                //更新财务凭证模板
                ServiceFactory.getService<IMBVoucherDesignService>().UpdateMBVoucherTs("AA1003");
                //更新enum纳税设置
                ServiceFactory.getService<IEnumService>().updateTaxRateEnum(accInfo.TaxCate, accInfo.TaxRate);
                // The tax-rate enum was just changed, so the in-memory enum cache is cleared to
                // stop stale tax rates from being served.
                CacheInstance.EnumCache.Clear();

                //记录账套设置日志
                ServiceFactory.getService<IOperationLogService>().AddLog(EAP.CommonDTO.BringType.Normal, "SYS", "SYS0401", ResourceHelper.GetResourceValue("Account", "Account1196"), EAP.CommonDTO.Status.OK, "", "");

                //设置账套设置信息缓存
                ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().ClearAccountInfoCache(accInfo.DsName);
                var ctx = new Ufida.T.SM.DTO.AccountInfo.AccBaseInfoOperatorContext
                {
                    Old = oldAcc,
                    New = accInfo
                };
                // The null-conditional skips the call when no base-info operators are registered;
                // otherwise each one receives the old and new account.
                ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>().BaseInfoOperators()?.Invoke(ctx);
                
                //零售助手
                var service = ServiceFactory.getService<ISMRetailService>();
                // The retail-helper tax number and retail account name are updated only when the
                // retail app is open for this data source.
                if (service.IsOpenCCApp(accInfo.DsName))
                {
                    service.UpdateTaxNo();//更新零售助手税号
                    //更新零售账套
                    ServiceFactory.getService<ISMRetailAccountService>().UpdateCCAccount(accInfo.CloudOrganizationID, accInfo.AccountName);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                throw ex;
            }
        }

        [AjaxPro.AjaxMethod]
        public bool ClearMutexAsClose(string searchCode)
        {
            string funcCode = "SYS0401";
            // The lock node is the BaseInfo page path with searchCode appended directly, so it
            // must match the node used when the lock was taken.
            string node = "SM/SetupAccount/CreateAccount/BaseInfo.html" + searchCode;
            bool ret = true;

            try
            {
                List<string> codelist = new List<string>();
                IMutex lockService = ServiceFactory.getService<IMutex>();
                if (lockService != null)
                {
                    codelist = lockService.GetFunctionCodes(funcCode);
                }
                // The lock is always released for at least SYS0401: it is used when the service
                // returns no codes, or when the first code is blank.
                if (codelist.Count == 0)
                {
                    codelist.Add(funcCode);
                }
                else if (codelist[0] == "")
                {
                    codelist[0] = funcCode;
                }

                ret = lockService.ClearApplyAsFunctions(node, codelist);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
                // Any failure is logged and reported as false, so the page can close without an
                // exception.
                ret = false;
            }

            return ret;
        }

        #endregion
        [AjaxPro.AjaxMethod]
        public bool CheckAccountNum(string AccountNum)
        {
            return CheckIfExistAccount(AccountNum);
        }

        [AjaxPro.AjaxMethod]
        public bool GetCloudAppState()
        {
            // Reads the account stored by NextStepMethod, so this must be called after that step
            // has run in the same session.
            var account = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
            return account.OpenCloudAppState == (int)OpenCloudAppState.Open;
        }

        /// <summary>
        /// Runs the loader at once and stores its result under name. If it throws, the exception
        /// object is stored under the same key so the client can tell which part failed.
        /// </summary>
        private void callMethod(string name, Dictionary<string, object> dic, Func<object> method)
        {
            try
            {
                object s = method.Invoke();
                dic.Add(name, s);
            }
            catch (Exception e)
            {
                dic.Add(name, e);
            }

        }

        //账套号前加0
        private string AddPrefixZero(int Num)
        {
            string strNum = Num.ToString();
            // The padding width comes from the account service on every call. For example, Num 12
            // with a code length of 3 gives "012"; a number longer than the width is left as it
            // is.
            int intLength = accountService.GetAccountCodeLength();
            strNum = Num.ToString().PadLeft(intLength, '0');
            return strNum;
        }

        private DataTable GetAllAccountByVersion()
        {
            // Loaded once per instance; later calls return the table already held, including the
            // sorted copy written by GetExistAccounts.
            if (accountTable != null)
            {
                return accountTable;
            }
            // Only accounts of the current setup version are fetched; CheckIfExistAccount uses the
            // same version when it checks a number.
            string setupVersion = Convert.ToString(AccountManager.GetSetupVersion());
            accountTable = accountService.GetVersionAllAccount(setupVersion).DataTable;
            return accountTable;
        }

        //获取账套号长度
        private int GetAccountCodeLength()
        {
            if (accountService == null)
            {
                accountService = ServiceFactory.getService<IAccount>();
            }
            if (this.accountCodeLength > 0)
            {
                return this.accountCodeLength;
            }
            else
            {
                return accountService.GetAccountCodeLength();
            }
        }

        //判断账套号是否存在
        private bool CheckIfExistAccount(string AccountNum)
        {
            try
            {
                string setupVersion = Convert.ToString(AccountManager.GetSetupVersion());
                // True means the number is already taken in this setup version; NextStepMethod
                // turns that into ExistsAccountInVersion.
                bool bResult = accountService.CheckIfExistAccount(AccountNum, setupVersion);

                return bResult;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message + ex.StackTrace);
            }
        }
    }

}
