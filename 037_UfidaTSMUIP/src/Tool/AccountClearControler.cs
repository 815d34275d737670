/*
 * Backs an AjaxPro page that clears an account's data. On load, the page registers itself for AJAX
 * calls and hands off to session-exception handling when the context has no UserInfo. ExecClear
 * checks for admin rights, optionally backs the account up, and resolves the data source name. It
 * then turns a comma-terminated type string into the items to clear and calls the clearing
 * service, while a background task keeps refreshing a mutex task time. ExecClear reports its
 * outcome as "True", "False" or an error message. The other AJAX methods tell the page the default
 * backup path and whether the deployment is local, SaaS, GalvoRioCloud or RDS-based.
 */
using AjaxPro;
using Ufida.T.SM.UIP.Base;
using Ufida.T.EAP.Data;
using System;
using Ufida.T.EAP.DataStruct.Context;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.Interface;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Utility;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Account.Interface;
using System.Threading.Tasks;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.DTO.System;
using System.Linq;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.SM.UIP.Tool
{
    [AjaxNamespace("AccountClear")]
    public class AccountClearControler : AccountBase
    {
        #region 变量定义
        private HtmlControl container;
        /// <summary>
        /// Both services are fetched once per page instance through field initializers and shared
        /// by the methods below.
        /// </summary>
        IAccountClear clearService = ServiceFactory.getService<IAccountClear>();
        Ufida.T.EAP.CommonInterface.SystemManagement.IAccount account = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
        #endregion

        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
           
            AjaxPro.Utility_RWS.RegisterTypeForAjax(typeof(AccountClearControler));
            this.Page.Title = ResourceHelper.GetResourceValue("Account", "Account4009");
            if (currentUserInfo == null)
            {
                Ufida.T.UIP.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(this.Page);
            }
        }

        #region 属性变量定义

        /// <summary>
        /// 当前用户信息
        /// </summary>
        private UserInfo currentUserInfo
        {
            // Yields null when the context user is missing or is not a UserInfo; OnLoad relies on
            // that null.
            get
            {
                if (TPContext.Current.User is UserInfo)
                    return TPContext.Current.User as UserInfo;
                else
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// 账套清理
        /// </summary>
        /// <param name="accNumb">帐套号</param>
        /// <param name="accountName">帐套名称</param>
        /// <param name="backPath">账套备份成功后路径</param>
        /// <param name="dsName">数据源名称</param>
        /// <param name="isBackAccount">是否备份账套</param>
        [AjaxMethod]
        public string ExecClear(string accNumb, string accountName, string backPath, string dsName, bool isBackAccount,string type = "BeginAmount,Business,Price,")
        {
            // Starts true so clearing proceeds when no backup is requested; with a backup,
            // BackAccount's result decides.
            bool isCanBack = true;
          
            
            string message = string.Empty;
            // Only administrators may clear an account; anyone else gets an exception instead of a
            // result string.
            if (!(TPContext.Current.User as UserInfo).IsAdmin)
            {
                throw new Exception("没有调用此接口的权限！");
            }
            UFTable ufTable = new UFTable();
           
            try
            {
                if (isBackAccount)
                {
                    isCanBack = BackAccount(accNumb, accountName, backPath);
                }
                if (string.IsNullOrEmpty(dsName))
                {
                    // When dsName is passed in, ufTable stays the empty new UFTable and the passed
                    // dsName is used as is.
                    ufTable = account.GetAccount(accNumb);
                }
                // When the account lookup returns a row, its stored DsName replaces whatever was
                // passed in.
                if (ufTable != null && ufTable.DataTable != null && ufTable.DataTable.Rows.Count > 0)
                {
                    dsName = ufTable.DataTable.Rows[0]["DsName"].ToString();
                }
                else if (string.IsNullOrEmpty(dsName))
                {
                    // Neither an account record nor a data source name was found, so nothing is
                    // cleared.
                    return false.ToString();
                }
                if (isCanBack)
                {
                    List<EnumItem> clearItemTypeList = new List<EnumItem>();
                    EnumItem enumitemTmp = new EnumItem();
                    
                    // Tokens are matched with Contains including the trailing comma, so every
                    // token needs one, the last included. With the default
                    // "BeginAmount,Business,Price," the list gets Ids 1743, 1745 and 1744 in that
                    // order. If no token matches, an empty list is sent to the service.
                    if (type.Contains("Base,"))
                    {
                        enumitemTmp = new EnumItem();
                        enumitemTmp.Id = "1742";
                        clearItemTypeList.Add(enumitemTmp);
                    }
                    if (type.Contains("BeginAmount,"))
                    {
                        enumitemTmp = new EnumItem();
                        enumitemTmp.Id = "1743";
                        clearItemTypeList.Add(enumitemTmp);
                    }
                    if (type.Contains("Business,"))
                    {
                        enumitemTmp = new EnumItem();
                        enumitemTmp.Id = "1745";
                        clearItemTypeList.Add(enumitemTmp);
                    }
                    if (type.Contains("Price,"))
                    {
                        enumitemTmp = new EnumItem();
                        enumitemTmp.Id = "1744";
                        clearItemTypeList.Add(enumitemTmp);
                    }
                    try
                    {
                        // The user is read on the request thread and captured, so the background
                        // task uses this user's account number, ID and version.
                        UserInfo user = TPContext.Current.User as UserInfo;
                        // 18 refreshes at 600000 ms (10 minutes) each cover about 3 hours. The
                        // loop has no exit tied to ClearAccount, so it runs for the full period
                        // either way.
                        Task.Run(() =>
                        {
                            //账套清理时间不确定，增加防死锁定时器
                            for (var i = 0; i < 18; i++)
                            {
                                //间隔10分钟，执行一次
                                System.Threading.Thread.Sleep(600000);
                                ServiceFactory.getService<IMutex>().RefreshTaskTime(user.AccountNum, user.UserID, user.VersionType);
                            }

                        });
                        // On success this message is not returned; the method falls through to
                        // return "True".
                        message = clearService.ClearAccount(clearItemTypeList, dsName);
                    }
                    catch (Exception ex)
                    {
                        // A PlatformException's own message is shown first. Otherwise a non-empty
                        // message two InnerException levels down is preferred, and the outer
                        // message is the last resort.
                        if (ex is PlatformException)
                        {
                            message = ex.Message.ToString();
                        }
                        else
                        if (ex.InnerException != null && ex.InnerException.InnerException != null && ex.InnerException.InnerException.Message.Length>0)
                        {
                            if (message == string.Empty)
                                message = ex.InnerException.InnerException.Message;
                        }
                        else if (message == string.Empty)
                        {
                            message = ex.Message.ToString();
                        }
                        return message;
                    }
                    
                }
                else
                {
                    // The requested backup did not succeed, so the account is left uncleared.
                    return false.ToString();
                }
            }
            catch (Exception exc)
            {           
                // An exception from the backup or the account lookup lands here, so the page
                // receives its message.
                message = exc.Message;
                return message;
            }
           
            return true.ToString();
        }

        [AjaxMethod]
        public string GetDefaultBackPath()
        {
            // The default backup path offered to the page is the backup service's data root.
            IBack back = ServiceFactory.getService<IBack>();
            return back.GetDataRoot();
        }

        [AjaxMethod]
        public bool IsLocal()
        {
            bool bRet=true;
            // A non-empty TenantId means a tenant deployment, which is reported as not local
            // without asking the backup service.
            if (!string.IsNullOrEmpty(currentUserInfo.TenantId))
            {
                bRet=false;
            }
            else
            {
                IBack back = ServiceFactory.getService<IBack>();
                bRet = back.IsLocal();
            }
        
            return bRet;
        }
        
        [AjaxMethod]
        public bool IsCloud()
        {
            bool bRet = false;

            // Only a SaaS deployment counts as cloud here.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.SaaS)
            {
                bRet = true;
            }

            return bRet;
        }
        [AjaxMethod]
        public bool IsGalvoRioCloud()
        {
            if (ServerConstants.GetProductlineType()== TPDeployment.ProductLine.GalvoRioCloud)
            {
                return true;
            }

            return false;
            
           
        }
        [AjaxMethod]
        public bool IsDechRds()
        {

            return ServiceFactory.getService<IAccountService>().IsDechRds();
           
        }
        [AjaxMethod]
        public bool GetisInitBCRetail(string accNum)
        {
            // True only when the account exists and the retail service reports the CC app as open
            // for its data source.
            UFTable ufTable = account.GetAccount(accNum);
            if (ufTable != null && ufTable.DataTable != null && ufTable.DataTable.Rows.Count > 0)
            {
                string dsname = ufTable.DataTable.Rows[0]["DsName"].ToString();
                if (ServiceFactory.getService<ISMRetailService>().IsOpenCCApp(dsname))
                {
                    return true;
                }
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
      
    }
  
}
