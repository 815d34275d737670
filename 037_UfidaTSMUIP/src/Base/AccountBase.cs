/*
 * Server-side page logic for account sets: it backs up one account's database to a file and
 * records that backup, lists the account sets the user may pick, and builds the HTML for a loading
 * indicator. BackAccount and GetAccountInfo both rely on the current context user. BackAccount
 * reads the account's data source name and the backup configuration before it calls the backup
 * service, and it writes the backup record only after that call returns. GetAccountInfo picks its
 * data source by deployment type and keeps only rows whose state is "1" or "2". The service
 * proxies held in fields are shared by these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.UIP;
using AjaxPro;
using System.Data;
using EAP = Ufida.T.EAP;
using BAP = Ufida.T.BAP;
using Ufida.T.Tool;
using Ufida.T.EAP.Lock.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.UIP.Base
{
    /// <summary>
    /// Derives from the module's BasePage, which is where GetAccountInfo gets GetUserInfo.
    /// </summary>
    public class AccountBase : BasePage
    {
        private Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger(typeof(AccountBase));
        /// <summary>
        /// Used to look up one account by number and version type, and to list all accounts in
        /// non-private deployments.
        /// </summary>
        private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount account = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
        private Ufida.T.EAP.Account.Interface.IBack back = ServiceFactory.getService<Ufida.T.EAP.Account.Interface.IBack>();
        private Ufida.T.EAP.Privilege.Interface.IUserService user = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>();
        /// <summary>
        /// Supplies the product version type, the patch version and the DB service name that goes
        /// into error text.
        /// </summary>
        private IBuildInfo buildInfoSvc = Ufida.T.EAP.Aop.ServiceFactory.getService<IBuildInfo>();

        /// <summary>
        /// 备份账套
        /// </summary>
        /// <param name="AccNum">账套号</param>
        /// <param name="AccName">账套名称</param>
        /// <returns></returns>
        public bool BackAccount(string AccNum, string AccName, string backPath)
        {
            var userInfo = TPContext.Current.User;
            // A user who is not logged in gets SessionException before any service is called.
            if (!userInfo.IsLogin)
            {
                throw new EAP.ErrorInfo.SessionException();
            }
            string strDataName = string.Empty;
            ////获取版本类型
            string versionType = Convert.ToString(buildInfoSvc.GetProductBuildInfo().VersionType);
            EAP.Data.UFTable dtcount = account.GetCurrentAccount(AccNum, versionType);
            // When the account is found, its stored data source name and name are used, and the
            // caller's AccName is overwritten. When no row comes back, strDataName stays empty and
            // the caller's AccName goes into the file name.
            if (dtcount.DataTable != null && dtcount.DataTable.Rows.Count > 0)
            {
                strDataName = Convert.ToString(dtcount.DataTable.Rows[0]["DsName"]);
                AccName = Convert.ToString(dtcount.DataTable.Rows[0]["cAcc_Name"]);
            }
            ////读取备份配置路径
            DataTable dtConfig = new DataTable();
            dtConfig = back.GetConfigTable();
            ////路径标识，存储路径、备份日志记录表数据库服务器
            bool isLocal = true;
            // With no configuration row the method returns false and no backup is made.
            if (dtConfig.Rows.Count > 0)
            {
                isLocal = Convert.ToBoolean(dtConfig.Rows[0]["IsLocal"]);
                // A backPath passed by the caller is used as given. Only an empty one is filled
                // from configuration: the local global path when IsLocal is true, otherwise the
                // data path reported for the configured database server.
                if (string.IsNullOrEmpty(backPath))
                {
                    if (isLocal)
                    {
                        backPath = EAP.Login.AccountManager.GPath;
                    }
                    else
                    {
                        EAP.CommonInterface.SystemManagement.IAccount iac = ServiceFactory.getService<EAP.CommonInterface.SystemManagement.IAccount>();
                        ////获取数据库服务器
                        string DataBaseServer = Convert.ToString(dtConfig.Rows[0]["DatabaseServer"]);
                        backPath = iac.GetRemoteDBDataPath(DataBaseServer);
                    }
                }
            }
            else
            {
                return false;
            }

            string dateTimeStr = DateTime.Now.ToString("yyyyMMddHHmmss");//加上日期
            // The parts are joined with no separator, so backPath must already end with a
            // directory separator. For example, AccNum "001" and AccName "Demo" give a file named
            // "001Demo" followed by the 14-digit timestamp. BackBackFileName is the same name
            // without the directory.
            string backFileName = backPath + AccNum + AccName + dateTimeStr;//将数据帐套存入文件
            string BackBackFileName = AccNum + AccName + dateTimeStr;//备份名称

            // This is taken before the backup call, so the recorded time is when the backup
            // started.
            DateTime time = DateTime.Now;//备份时间
            try
            {
                ServiceFactory.getService<EAP.Account.Interface.IBack>().BackupDatabaseWithImpersonation(strDataName, backFileName, BackBackFileName, "");
            }
            catch (EAP.ErrorInfo.PlatformException ex)
            {
                // Platform errors are rethrown as a plain Exception whose message is the localized
                // text for that error code.
                throw new Exception(ResourceHelper.GetResourceValue("Account", ex.ErrorCode));
            }
            catch (Exception ex)
            {
                // Other errors whose message contains the localized AccountServerStr text are
                // rethrown with the DB service name formatted into the AccountServerStart text.
                // Every remaining error becomes the single generic Account1455 message.
                if (ex.Message.Contains(ResourceHelper.GetResourceValue("Account", "AccountServerStr")))
                {
                    string dbServiceName = buildInfoSvc.GetCurrentServiceName("DBService");
                    throw new Exception(string.Format(ResourceHelper.GetResourceValue("Account", "AccountServerStart"), dbServiceName));
                }
                else
                {
                    throw new Exception(ResourceHelper.GetResourceValue("Account", "Account1455"));
                }
            }
            // This is reached only when the backup call did not throw, so a failed backup leaves
            // no record. The directory and the file name are stored separately.
            back.InsertBackup(strDataName, time, AccName, BackBackFileName, backPath, userInfo.PersonName, 1);

            return true;
        }

        /// <summary>
        /// 获取当前数据库实例下账套账套信息
        /// </summary>
        /// <returns>账套信息</returns>
        [AjaxPro.AjaxMethod]
        public List<Item> GetAccountInfo()
        {
            // This is fetched outside the try block, so a failure here is not logged by the catch
            // below.
            PatchBuildInfo info = buildInfoSvc.GetPatchBuildInfo();
            Item couniArray = new Item();
            List<Item> items = new List<Item>();
            UserInfo LoginUserInfo = null;
            try
            {
                // If the context user is not a UserInfo, GetUserInfo returns null and reading
                // TenantId throws; the catch then logs the error and rethrows it.
                LoginUserInfo = GetUserInfo();
                string tenantId = string.Empty;
                tenantId = LoginUserInfo.TenantId;
                EAP.Data.UFTable dt = new EAP.Data.UFTable();

                // Private deployments read accounts from the PosManage service, whose columns are
                // AccountName and AccountNum. Other deployments query by version type, patch
                // version and tenant, and use cAcc_Name and cAcc_Num. Both paths read DsName.
                if (EAP.Aop.Server.ServerConstants.GetDeploymentType() == EAP.DataStruct.Context.TPDeployment.DeploymentType.PRIVATE)
                {
                    dt = ServiceFactory.getService<Ufida.T.SM.PosManage.Interface.IPosManage>().GetAccounts();
                    if (dt != null && dt.DataTable != null)
                    {
                        string status = string.Empty;//账套状态
                        // Rows in any other state are left out. A null table, or one with no
                        // matching rows, gives an empty list.
                        foreach (DataRow dr in dt.DataTable.Rows)
                        {
                            status = Convert.ToString(dr["cState"]);
                            if (status == "1" || status == "2")//账套状态 1正常2使用中
                            {
                                couniArray = new Item();
                                couniArray.cAcc_Name = Convert.ToString(dr["AccountName"]);
                                couniArray.cAcc_Num = Convert.ToString(dr["AccountNum"]);
                                couniArray.dsName = Convert.ToString(dr["DsName"]);
                                items.Add(couniArray);
                            }
                        }
                    }
                }
                else
                {
                    dt = account.GetVersionAllAccount(LoginUserInfo.VersionType.ToString(), info.PatchVersion, tenantId);
                    if (dt != null && dt.DataTable != null)
                    {
                        string status = string.Empty;//账套状态
                        foreach (DataRow dr in dt.DataTable.Rows)
                        {
                            status = Convert.ToString(dr["cState"]);
                            if (status == "1" || status == "2")//账套状态 1正常2使用中
                            {
                                couniArray = new Item();
                                couniArray.cAcc_Name = Convert.ToString(dr["cAcc_Name"]);
                                couniArray.cAcc_Num = Convert.ToString(dr["cAcc_Num"]);
                                couniArray.dsName = Convert.ToString(dr["DsName"]);
                                items.Add(couniArray);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown unchanged, so the Ajax caller still
                // sees the failure.
                log.Error(ex.Message);
                throw;
            }
            return items;
        }

        /// <summary>
        /// 创建滚动图片
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string CreateLoading()
        {
            StringBuilder htm = new StringBuilder();
            // Nested tables center a 91x82 loading image with the localized Account4010 text below
            // it, and the outer table fills 100% of its container's width and height.
            htm.Append("<table align=\"center\" cellpadding=\"0\" cellspacing=\"0\" bgcolor=\"#f9f9f9\" style=\"width: 100%; height: 100%\">")
                .Append("<tr>")
                .Append("<td align=\"center\" valign=\"middle\">")
                .Append(" <table height=\"200\" border=\"0\" align=\"center\" cellpadding=\"0\" cellspacing=\"0\" style=\"width: 88%\">")
                .Append("  <tr>")
                .Append("  <td>")
                .Append("<table width=\"200\" border=\"0\" align=\"center\" cellpadding=\"0\" cellspacing=\"0\" >")
                .Append(" <tr align=\"center\" valign=\"top\">")
                .Append("   <td colspan=\"2\" align=\"center\">")
                .Append("  <table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">")
                .Append("  <tr>")
                .Append("  <td style=\"width: 91px; height: 82px; background: url('../SM/SetupAccount/images/loading_big.gif'); background-repeat: no-repeat; background-position: 100% 0%;\"></td>")
                .Append("  </tr>")
                .Append(" </table>")
                .Append("  </td>")
                .Append("</tr>")
                .Append(" <tr>")
                .Append(" <td colspan=\"2\" height=\"5\"></td>")
                .Append("</tr>")
                .Append(" <tr>")
                .Append(" <td width=\"200\" style=\"width: 10px\"></td>")
                .Append(" <td width=\"250\" height=\"30\" align=\"center\" valign=\"middle\">")
                .Append("  <font size=\"2\">")
                .Append(ResourceHelper.GetResourceValue("Account", "Account4010") + "</font>")
                .Append(" </td>")
                .Append(" </tr>")
                .Append(" </table>")
                .Append(" </td>")
                .Append(" </tr>")
                .Append(" </table>")
                .Append(" </td>")
                .Append(" </tr>")
                .Append(" </table>");

            return htm.ToString();
        }


        /// <summary>
        /// Plain data holder returned by GetAccountInfo; each field starts as an empty string.
        /// </summary>
        public class Item
        {
            //账套号
            public string cAcc_Num = string.Empty;
            //账套名称
            public string cAcc_Name = string.Empty;
            //数据库实例名
            public string dsName = string.Empty;
        }


    }
}
