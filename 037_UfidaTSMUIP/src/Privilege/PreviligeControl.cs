/*
 * Serves privilege checks and user-administration calls for pages, with AjaxPro exposing the
 * [AjaxMethod] members to the browser. The static helpers read the current user from
 * TPContext.Current.User and ask IOperationAuthService whether that user may perform an operation
 * on a business code. The instance Ajax methods first pass through ChecksLoginAndAdmin, which
 * throws SessionException unless the caller is a logged-in administrator. They then fetch services
 * from ServiceFactory to list accounts and users, report purchase counts, stop or start users,
 * grant or revoke enterprise admin, and rebind the activator. User lists from GetDecAllUsers carry
 * a pipe-joined key that StopOrStartAccountUser later splits apart.
 */
using AjaxPro;
using Lanmeria.TP.EAP.Cloud.DTO;
using Lanmeria.TP.EAP.Cloud.Interface;
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Interface.CloudHost;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.MessageCenter.Interface;

namespace Ufida.T.SM.UIP.Privilege
{
    /// <summary>
    /// 权限控制
    /// </summary>
    [AjaxNamespace("PreviligeControl")]
    public class PreviligeControl
    {
        #region 控制
        /// <summary>
        /// 检查权限
        /// </summary>
        /// <param name="businessCode">业务代码</param>
        /// <param name="operationName">操作名</param>
        /// <returns></returns>
        public static bool HavePrevilige(string businessCode, string operationName)
        {
            // The auth service is resolved before the user check, so it is fetched even when the
            // method ends up returning false.
            IOperationAuthService service = ServiceFactory.getService<IOperationAuthService>();

            string UserID = GetUserID();

            // With no current user id the check denies outright and the auth service is never
            // consulted.
            if (string.IsNullOrEmpty(UserID))
                return false;
            return service.IsHasAuth(UserID, businessCode, operationName);
        }

        /// <summary>
        /// Resolves the current user's id, or an empty string when the context user is not an
        /// IUser; HavePrevilige treats that empty string as "no permission".
        /// </summary>
        public static string GetUserID()
        {
            // The "as" cast yields null instead of throwing when the context user is absent or of
            // another type, which is what allows the empty-string fallback.
            IUser user = TPContext.Current.User as IUser;
            if (user != null)
            {
                return user.UserID;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike GetUserID, this does not fall back to a default: a user who is not logged in
        /// raises SessionException.
        /// </summary>
        private static string GetUserName()
        {
            IUser user = TPContext.Current.User;
            // A null context user would raise NullReferenceException here, because nothing tests
            // for null before IsLogin is read.
            if (user.IsLogin)
                return user.UserName;
            else
                throw new SessionException();
        }

        /// <summary>
        /// Returns the current user as the concrete UserInfo type and raises SessionException when
        /// not logged in.
        /// </summary>
        private static UserInfo GetUserInfo()
        {
            IUser user = TPContext.Current.User;
            // This is a direct cast, so a logged-in user whose type is not UserInfo raises
            // InvalidCastException rather than SessionException.
            if (user.IsLogin)
                return (UserInfo)user;
            else
                throw new SessionException();
        }

        /// <summary>
        /// Reads the account type from the logged-in UserInfo, and throws SessionException when
        /// there is no login.
        /// </summary>
        public static int GetAccountType()
        {
            // GetUserInfo has already thrown for a user who is not logged in, so the IsLogin test
            // on the next line only repeats that check.
            UserInfo user = GetUserInfo();
            if (user.IsLogin)
                return user.AccountType;
            else
                throw new SessionException();
        }

        /// <summary>
        /// Decides whether a list toolbar button is shown: a missing business code means no
        /// restriction, and otherwise the result comes from HavePrevilige.
        /// </summary>
        public static bool ListTollbarControl(string businessCode, string OperationName)
        {
            bool b = true;
            // An empty operation name is treated as "Add", so older configuration entries that
            // omit the operation are still checked against the Add permission.
            if (string.IsNullOrEmpty(OperationName))//兼容旧配置项
            {
                OperationName = "Add";
            }
            // This test runs after the operation name has been defaulted, and an empty business
            // code allows the button without any service call.
            if (string.IsNullOrEmpty(businessCode))
                return true;
            b = HavePrevilige(businessCode, OperationName);
            return b;
        }
        #endregion

        #region 功能处理
        /// <summary>
        /// 根据单据ID, 判断删除工具条是否应当禁用
        /// </summary>
        /// <param name="BaseRecordID"></param>
        /// <param name="BussinessCode"></param>
        /// <returns></returns>
        [AjaxMethod]
        public static bool CheckDeleteData(string BaseRecordID, string BussinessCode)
        {
            // The id is expected to look like a GUID, with five dash-separated groups; an empty id
            // or one with fewer groups returns true at once, so delete stays disabled.
            if (string.IsNullOrEmpty(BaseRecordID) || BaseRecordID.Split('-').Length < 5)
                return true;
            try
            {
                // Each known business code looks the record up in its own rule service, and true,
                // meaning disable delete, comes back when the lookup finds nothing. A code not
                // listed here drops through to the final return true.
                switch (BussinessCode)
                {
                    case "SYS2504":
                        return ServiceFactory.getService<IVoucherMessageRule>().FindByIDNoDetail(BaseRecordID) == null;
                    case "SYS2511":
                        return ServiceFactory.getService<IWarningMessageRule>().FindById(BaseRecordID) == null;
                    case "SYS2507":
                        return ServiceFactory.getService<ISearchMessageRule>().FindById(BaseRecordID) == null;
                }
            }
            catch (Exception ex)
            {
                // Only SessionException is passed on to the caller. Any other failure is swallowed
                // and the method falls through to return true.
                if (ex is SessionException)
                {
                    throw ex;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取数据库中已经添加的用户的已存在的卡号（存在重复卡号）
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public object GetUsedUserTableWithSameCardNo()
        {
            // Every instance Ajax method begins with this gate, so a caller who is not a logged-in
            // administrator gets SessionException and no data.
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            IUserService userService = ServiceFactory.getService<IUserService>();

            // The service's result goes straight to the client without being shaped into another
            // form.
            return userService.GetUsedUserTableWithSameCardNo();
        }

        /// <summary>
        /// 获取系统中所有账套
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public object GetAccountList()
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            // The list starts empty, so a missing user or an empty table still yields an empty
            // array on the client.
            List<object> data = new List<object>();

            IUser curUser = TPContext.Current.User;
            if (curUser == null)
                return data;
            IUserService userService = ServiceFactory.getService<IUserService>();
            // Accounts are looked up by the current user's CDKey, so only accounts tied to that
            // key are listed.
            DataTable dt = userService.GetAccountsByCDKey(curUser.CDKey);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes an object with only accNum and accName, taken from the
                    // cAcc_Num and cAcc_Name columns.
                    data.Add(new
                    {
                        accNum = Convert.ToString(dr["cAcc_Num"]),
                        accName = Convert.ToString(dr["cAcc_Name"])
                    });
                }
            }
            return data;
        }

        /// <summary>
        /// 返回当前账套实施的所有账套
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public object GetDecAccountList()
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            List<object> data = new List<object>();

            // Public deployments always get an empty list, and none of the services below is
            // called for them.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Public)
            {
                return data;
            }
            //获取当前渠道的版本type
            string versionType = Convert.ToString((TPContext.Current.User as UserInfo).VersionType);
            string remoteversionNo = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo().PatchVersion;
            // The filter keeps accounts whose versionNo matches the current patch version, whose
            // Version matches the user's version type, and whose cState is below 100. Each value
            // has its single quotes doubled before being placed inside the N'...' literal, and a
            // null value becomes an empty literal through "?." and concatenation.
            List<AccountStruct> collection = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>().GetAccountList(
                " versionNo = N'" + remoteversionNo?.Replace("'", "''") + "' and Version=N'" + versionType?.Replace("'", "''") + "' and cState<100 ");
            if (data != null && collection.Count > 0)
            {
                foreach (AccountStruct ds in collection)
                {
                    // Only the account number and name are copied from each AccountStruct into the
                    // result.
                    data.Add(new { accNum = Convert.ToString(ds.AccountNum), accName = Convert.ToString(ds.AccountName) });
                }
            }
            return data;
        }

        /// <summary>
        /// 获取云账套用户购买信息：购买账套数，已获取账套数，购买用户数，已激活用户数
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public object GetBuyingInfo()
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            IUserService userService = ServiceFactory.getService<IUserService>();

            IUser curUser = TPContext.Current.User;
            // Without a user or a CDKey, the method returns every field as an empty string, in the
            // same shape as the normal result, so the client can bind it either way.
            if (curUser == null || string.IsNullOrWhiteSpace(curUser.CDKey))
                return new { buyAccountNum = "", hadAccountNum = "", buyUserNum = "", activeUser = "", hadUserNum = "", curUserName = "" };

            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic = userService.GetBuyInfo(curUser.CDKey);

            // A key missing from the service's dictionary becomes an empty string instead of
            // throwing KeyNotFoundException. curUserName always comes from the context user, not
            // from the dictionary.
            return new
            {
                buyAccountNum = dic.ContainsKey("BuyAccountNum") ? dic["BuyAccountNum"] : string.Empty,
                hadAccountNum = dic.ContainsKey("HadAccountNum") ? dic["HadAccountNum"] : string.Empty,
                buyUserNum = dic.ContainsKey("BuyUserNum") ? dic["BuyUserNum"] : string.Empty,
                activeUser = dic.ContainsKey("ActiveUser") ? dic["ActiveUser"] : string.Empty,
                hadUserNum = dic.ContainsKey("HadUserNum") ? dic["HadUserNum"] : string.Empty,
                curUserName = curUser.UserName
            };
        }

        /// <summary>
        /// Purchase info for non-public deployments: the bought user count comes from IDogWrapper,
        /// the used count from IUserService, and the end time only on the two dedicated product
        /// lines.
        /// </summary>
        [AjaxMethod]
        public object GetDecBuyingInfo()
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            IUserService userService = ServiceFactory.getService<IUserService>();

            // The bought user count is read through IDogWrapper, separately from the used-user
            // count that IUserService supplies on the next line.
            int buyUserCount = ServiceFactory.getService<IDogWrapper>().GetUserCount();
            int hadUserNum = userService.GetUsedUsersWithSystem();

            string endTime = string.Empty;
            bool switchCtrl = false;

            // Only the DedicatedCloudHost and DedicatedCloud product lines supply an end time and
            // turn switchCtrl on; on other lines endTime stays empty and switchCtrl stays false.
            if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.DedicatedCloudHost || ServerConstants.GetProductlineType() == TPDeployment.ProductLine.DedicatedCloud)
            {
                // The end time is taken from Item4 of the order organisation tuple returned by
                // IDeCloudHost.
                endTime = ServiceFactory.getService<IDeCloudHost>().GetOrderOrgInfo().Item4;
                switchCtrl = true;
            }


            return
               new
               {
                   buyUserNum = buyUserCount,
                   hadUserNum = hadUserNum,
                   endTime = endTime,
                   switchCtrl = switchCtrl
               };
        }

        /// <summary>
        /// 获取所有共享用户，不含本地用户
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="accNum"></param>
        /// <param name="onlyBuying">只获取购买的用户</param>
        /// <returns></returns>
        [AjaxMethod]
        public object GetAllUsers(string condition, string accNum, bool onlyBuying)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            List<object> data = new List<object>();

            IUserService userService = ServiceFactory.getService<IUserService>();

            IUser curUser = TPContext.Current.User;
            if (curUser == null)
                return data;
            // The condition and accNum values from the client are handed unchanged to the service
            // together with the user's CDKey.
            DataTable dt = userService.GetUsersByCDKey(curUser.CDKey, condition, accNum);

            if (dt == null)
                return data;

            string selectCondition = string.Empty;

            // With onlyBuying set, rows are kept only when they belong to an account (cAcc_Num not
            // 0), have a non-empty CloudUserId, are not stopped, and are web users.
            if (onlyBuying)
            {
                selectCondition = string.Format("cAcc_Num<>0 and CloudUserId is not null and CloudUserId<>'' and isStoped=0 and IsWeb=1");
            }

            // DataTable.Select with an empty filter returns all rows, so when onlyBuying is false
            // nothing is filtered out.
            DataRow[] drs = dt.Select(selectCondition);
            foreach (DataRow dr in drs)
            {
                string userName = Convert.ToString(dr["Name"]);
                string mobile = Convert.ToString(dr["mobile"]);
                string email = Convert.ToString(dr["email"]);
                // Mobile is preferred as the display name; when it is blank, email is used even if
                // it is blank too.
                string displayName = string.IsNullOrWhiteSpace(mobile) ? email : mobile;

                // userName joins five parts with "|": CloudUserId|DsName|UserID|cAcc_Num|Name.
                // Example: "c1|ds01|u7|3|Li".
                data.Add(
                    new
                    {
                        id = Convert.ToString(dr["id"]),
                        userName = Convert.ToString(dr["CloudUserId"]) + "|" + Convert.ToString(dr["DsName"]) + "|" + Convert.ToString(dr["UserID"]) + "|" + Convert.ToString(dr["cAcc_Num"]) + "|" + userName,
                        displayName = displayName,
                        mobile = Convert.ToString(dr["mobile"]),
                        email = Convert.ToString(dr["email"]),
                        name = Convert.ToString(dr["RealName"]),
                        groupName = Convert.ToString(dr["GroupName"]),
                        isWeb = Convert.ToString(dr["IsWeb"]),
                        isMobile = Convert.ToString(dr["IsMobile"]),
                        accNum = Convert.ToString(dr["cAcc_Num"]),
                        accName = Convert.ToString(dr["cAcc_Name"]),
                        isStoped = Convert.ToString(dr["isStoped"]),
                        roleCode = Convert.ToString(dr["RoleCode"]),
                        cloudUserId = Convert.ToString(dr["CloudUserId"])
                    }
                    );
            }

            return data;
        }

        /// <summary>
        /// 获取所有共享用户，不含本地用户
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="accNum"></param>
        /// <param name="onlyBuying">只获取购买的用户</param>
        /// <returns></returns>
        [AjaxMethod]
        public object GetDecAllUsers(string condition, string accNum, bool onlyBuying)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            List<object> data = new List<object>();

            // As in GetDecAccountList, public deployments always receive an empty list.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Public)
            {
                return data;
            }

            IUserService userService = ServiceFactory.getService<IUserService>();

            // Users come from GetDecUsers, which is given no CDKey, unlike the CDKey lookup in
            // GetAllUsers.
            DataTable dt = userService.GetDecUsers(condition, accNum);

            if (dt == null)
                return data;

            string selectCondition = string.Empty;

            // This is the same onlyBuying filter used in GetAllUsers.
            if (onlyBuying)
            {
                selectCondition = string.Format("cAcc_Num<>0 and CloudUserId is not null and CloudUserId<>'' and isStoped=0 and IsWeb=1");
            }

            DataRow[] drs = dt.Select(selectCondition);
            foreach (DataRow dr in drs)
            {
                string userName = Convert.ToString(dr["Name"]);
                string mobile = Convert.ToString(dr["mobile"]);
                string email = Convert.ToString(dr["email"]);
                string displayName = string.IsNullOrWhiteSpace(mobile) ? (string.IsNullOrWhiteSpace(email) ? userName : email) : mobile;

                //弹出保存的文本
                string saveText = Convert.ToString(dr["DsName"]) + "|" + Convert.ToString(dr["UserID"]) + "|" + Convert.ToString(dr["cAcc_Num"]) + "|" + displayName;

                data.Add(
                    new
                    {
                        id = Convert.ToString(dr["id"]),
                        userName = saveText,
                        displayName = displayName,
                        mobile = Convert.ToString(dr["mobile"]),
                        email = Convert.ToString(dr["email"]),
                        name = Convert.ToString(dr["RealName"]),
                        groupName = Convert.ToString(dr["GroupName"]),
                        isWeb = Convert.ToString(dr["IsWeb"]),
                        isMobile = Convert.ToString(dr["IsMobile"]),
                        accNum = Convert.ToString(dr["cAcc_Num"]).PadLeft(6, '0'),
                        accName = Convert.ToString(dr["cAcc_Name"]),
                        isStoped = Convert.ToString(dr["isStoped"]),
                        roleCode = Convert.ToString(dr["RoleCode"]),
                        cloudUserId = Convert.ToString(dr["CloudUserId"])
                    }
                    );
            }

            return data;
        }



        /// <summary>
        /// 启用、停用账套用户
        /// </summary>
        /// <param name="userIds">用户标识，使用,分隔</param>
        /// <param name="isStop"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string StopOrStartAccountUser(string userIds, bool isStop)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            string errMsg = string.Empty;

            // A blank id list performs no updates and returns an empty string, which the client
            // treats as no errors.
            if (string.IsNullOrWhiteSpace(userIds))
                return string.Empty;

            // Entries are comma-separated, and each is processed on its own, so one failing user
            // does not stop the rest; their error texts are concatenated in input order.
            string[] userIdArr = userIds.Split(',');
            foreach (string id in userIdArr)
            {
                errMsg += StopOrStartUsers(id, isStop);
            }
            return errMsg;
        }

        /// <summary>
        /// dsname | userid | 账套号 | 显示名，四部分组成，|分隔
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="isStop"></param>
        /// <returns></returns>
        private string StopOrStartUsers(string ids, bool isStop)
        {
            string errMsg = string.Empty;

            // An entry with fewer than four "|" parts throws IndexOutOfRangeException here, and
            // that exception is not caught inside this method.
            string[] idsArr = ids.Split('|');
            string u9UserId = idsArr[0].ToString();
            string userId = idsArr[1].ToString();
            // The account number is padded to six digits for the error text, so "3" becomes
            // "000003".
            string accNum = idsArr[2].ToString().PadLeft(6, '0');
            // The fourth part is whatever display name the client sent (mobile, email or name in
            // GetDecAllUsers), and it is stored in mobile.
            string mobile = idsArr[3].ToString();

            // An empty dsname means the user is not in any account, so a message is returned and
            // the user is left unchanged.
            if (string.IsNullOrWhiteSpace(u9UserId))
            {
                return $"<br>非账套中用户{mobile}不能停用或启用";
            }

            IUserService userService = ServiceFactory.getService<IUserService>();

            if (isStop)
            {
                //需要校验该账套中至少剩余两个管理员
                string lastuid = string.Empty;
                // IsLastAccountManager sets lastuid to the last counted active manager; stopping
                // is refused only when that id matches the target, compared case-insensitively
                // under the current culture.
                if (IsLastAccountManager(u9UserId, ref lastuid))
                {
                    if (lastuid.Equals(userId, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return "最后一个主管不能停用";
                    }
                }
            }
            else
            {
                //启用时，检验账套的最大用户数是否溢出
                try
                {
                    // Only Mobile is filled in on this DTO before it is passed to the capacity
                    // check together with the dsname.
                    UserDTO dto = new UserDTO();
                    dto.Mobile = mobile;
                    if (userService.IsUsedupUserNum(dto, u9UserId))
                    {
                        return "达到最大用户数，不能再启用用户！";
                    }
                }
                catch (Exception e)
                {
                    // A failure during the capacity check is reported as its message, and the user
                    // is not updated.
                    return e.Message;
                }
            }

            try
            {
                // The user is reloaded without the cache and marked Updated before IsStoped is
                // changed, so that Update persists the new state.
                UserDTO user = userService.FindByIdNoCache(u9UserId, userId);
                user.Status = Ufida.T.EAP.Domains.DTOStatus.Updated;
                user.IsStoped = isStop;
                userService.Update(u9UserId, user);
            }
            catch (Exception vex)
            {
                // An update failure adds a "<br>"-prefixed line naming the padded account number
                // and the user, so several failures can be shown together.
                errMsg += "<br>" + accNum + "账套，" + mobile + "用户停用失败：" + vex.Message;
            }
            return errMsg;
        }

        /// <summary>
        /// The context user is read without a null check, so a null user would throw here instead
        /// of producing false.
        /// </summary>
        private bool ChecksLoginAndAdmin()
        {
            IUser curUser = TPContext.Current.User;

            // Both conditions are required: a logged-in user who is not an admin is rejected the
            // same way as a user who is not logged in.
            if (!curUser.IsLogin || !curUser.IsAdmin)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否是该账套中最后一个管理员
        /// </summary>
        /// <param name="dsName"></param>
        /// <returns></returns>
        private bool IsLastAccountManager(string dsName, ref string lastuid)
        {
            IUserService us = ServiceFactory.getService<IUserService>();
            IGroupService gs = ServiceFactory.getService<IGroupService>();
            lastuid = string.Empty;

            // Fetches the users of the account dsName who belong to group "5"; their rows are
            // counted below.
            UFTable tab = gs.FindUser(dsName, "5");

            int amcount = 0;

            // When the table is null no one is counted, amcount stays 0, and the method returns
            // true with lastuid empty.
            if (tab.DataTable != null)
            {
                // The three deployment flags are read once before the loop instead of once per
                // row.
                bool isPublicCloud = this.isPublicCloud();
                bool isDedicatedCloud = this.isDedicatedCloud();
                bool isDedcatedCloudHost = this.isDedicatedCloudHost();
                foreach (DataRow dr in tab.DataTable.Rows)
                {
                    // Rows with a null or DBNull UserID are skipped and never counted.
                    if (dr["UserID"] != null && dr["UserID"] != DBNull.Value)
                    {
                        string uid = dr["UserID"].ToString();
                        UserDTO user = us.FindById(dsName, uid);

                        // In public, dedicated or dedicated-host cloud setups, a user whose IsWeb
                        // is false does not count; in other setups every user that was found
                        // counts.
                        bool b = user != null && !((isPublicCloud || isDedicatedCloud ||
                            isDedcatedCloudHost) && !user.IsWeb);//公有云或专属云或私有云中，启用的不是可售卖的云用户不计入统计
                        // Each qualifying active user raises the count and overwrites lastuid, so
                        // lastuid ends as the last qualifying row in table order.
                        if (user != null && user.IsStoped == false && b)
                        {
                            amcount++;
                            lastuid = uid;
                        }
                    }
                }
            }

            // Two or fewer counted users give true. Example: three active managers give 3, false,
            // and stopping is allowed; two give true, and lastuid is the second one.
            if (amcount <= 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///判断是否是公有云环境
        /// </summary>
        /// <returns></returns>
        private bool isPublicCloud()
        {
            bool isPublic = false;
            // The deployment type is taken from ISystemRunTime here, while GetDecAccountList and
            // GetDecAllUsers read it through ServerConstants.
            if (ServiceFactory.getService<ISystemRunTime>().GetDeploymentType() == TPDeployment.DeploymentType.Public)
            {
                isPublic = true;
            }

            return isPublic;
        }

        /// <summary>
        ///判断是否是专属云环境
        /// </summary>
        /// <returns></returns>
        private bool isDedicatedCloud()
        {
            // True only on the DedicatedCloud product line; DedicatedCloudHost is tested
            // separately below.
            return ServerConstants.GetProductlineType() == TPDeployment.ProductLine.DedicatedCloud;
        }

        /// <summary>
        ///判断是否是私有云环境
        /// </summary>
        /// <returns></returns>
        private bool isDedicatedCloudHost()
        {
            return ServerConstants.GetProductlineType() == TPDeployment.ProductLine.DedicatedCloudHost;
        }

        /// <summary>
        /// 将指定用户设置为企业管理员
        /// </summary>
        /// <param name="cloudUserIds"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool SetEnterpriseAdmin(string cloudUserIds)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            // A blank id list returns false and saves nothing.
            if (string.IsNullOrWhiteSpace(cloudUserIds))
                return false;

            IUser user = TPContext.Current.User;
            if (user == null)
                return false;
            string cdKey = user.CDKey;

            IUserService userService = ServiceFactory.getService<IUserService>();

            // Each comma-separated cloud user id is saved as enterprise admin under the caller's
            // CDKey, with an empty third argument. An exception stops the loop and propagates, so
            // true means every id was saved.
            string[] cui = cloudUserIds.Split(',');
            foreach (string id in cui)
            {
                userService.SaveEnterpriseAdmin(cdKey, id, string.Empty);
            }
            return true;
        }

        /// <summary>
        /// 取消指定账套用户的企业管理员权限
        /// </summary>
        /// <param name="cloudUserIds"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool CancelEnterpriseAdmin(string cloudUserIds)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            if (string.IsNullOrWhiteSpace(cloudUserIds))
                return false;

            IUser cluser = TPContext.Current.User;
            if (cluser == null)
                return false;
            string cdKey = cluser.CDKey;

            IUserService userService = ServiceFactory.getService<IUserService>();
            // The login service is needed because each revoked admin also has its QR-code login
            // info cancelled.
            ILogin loginService = ServiceFactory.getService<ILogin>();

            string[] cui = cloudUserIds.Split(',');
            try
            {
                // For each id, the admin right is cancelled before the QR-code login info, and the
                // loop stops at the first failure.
                foreach (string id in cui)
                {
                    userService.CancelEnterpriseAdmin(cdKey, id);

                    loginService.CancleAdminQRCodeLoginInfo(id);
                }
                return true;
            }
            catch (PlatformException)
            {
                // PlatformException is passed on unchanged; any other exception becomes false.
                throw;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rebinds the organisation's activator to the current user's mobile or email and answers
        /// with execResult 1 on success or 0 on failure.
        /// </summary>
        [AjaxMethod]
        public object ChangeBinding()
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            // When the context user is not a UserInfo, the method returns execResult 0 with no
            // message.
            UserInfo u = TPContext.Current.User as UserInfo;
            if (u == null)
                return new { execResult = 0 };

            try
            {
                string cardNum = u.CardNo;

                // The activator is read from the user's "_mobileoremail" dynamic field;
                // Convert.ToString turns a null value into an empty string.
                string activator = Convert.ToString(u.GetDynamicFieldValue("_mobileoremail"));//手机或邮箱

                // The current user's CloudUserId and CardNo are passed along with the activator.
                if (ServiceFactory.getService<ISaasAuthentication>().ChangeOrgActivator(activator, u.CloudUserId, cardNum))
                    return new { execResult = 1 };
                return new { execResult = 0 };
            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException bex)//更换激活人绑定失败，展示错误信息
            {
                // A business error code is translated into text through the "SysManage" resource
                // set. Without a code the exception message is used, and without either the result
                // carries no message.
                if (!string.IsNullOrWhiteSpace(bex.ErrorCode))
                {
                    return new { execResult = 0, message = ResourceHelper.GetResourceValue("SysManage", bex.ErrorCode) };
                }
                if (!string.IsNullOrWhiteSpace(bex.Message))
                {
                    return new { execResult = 0, message = bex.Message };
                }
                return new { execResult = 0 };
            }
            catch (Exception)
            {
                // Any other failure is reported as execResult 0 with no message.
                return new { execResult = 0 };
            }
        }

        /// <summary>
        /// Rebinding for dedicated cloud hosts: the new activator's credentials are validated
        /// first, and the cloud user id returned by that validation is then bound.
        /// </summary>
        [AjaxMethod]
        public object ChangeBindingDeCloudHost(string newActivator, string newActivatorPwd)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }

            // A blank activator name or password returns execResult 0 with an empty message, and
            // no validation is attempted.
            if (string.IsNullOrWhiteSpace(newActivator) || string.IsNullOrWhiteSpace(newActivatorPwd))
            {
                return new { execResult = 0, message = "" };
            }
            UserInfo u = TPContext.Current.User as UserInfo;
            if (u == null)
                return new { execResult = 0 };

            try
            {
                ICloudService cloudSvr = ServiceFactory.getService<ICloudService>();
                CloudUserDTO cloudUserDTO = new CloudUserDTO();
                // ValidCloudUser fills cloudUserDTO through the ref parameter; the DTO is checked
                // further down after the status checks.
                CloudUserCheckResultEnum checkResult = cloudSvr.ValidCloudUser(newActivator, newActivatorPwd, ref cloudUserDTO, true);

                if (checkResult == CloudUserCheckResultEnum.PasswordIsError)
                {
                    return new { execResult = 0, message = "密码错误" };
                }
                // A name that does not exist and an inactive user with a disabled email both get
                // the same "does not exist" message.
                if (checkResult == CloudUserCheckResultEnum.UserNameIsNotExist || checkResult == CloudUserCheckResultEnum.UserStatusNotActiveAndHasDisableEmail)
                {
                    return new { execResult = 0, message = "该用户不存在" };
                }
                if (checkResult == CloudUserCheckResultEnum.UserStatusDeleted)
                {
                    return new { execResult = 0, message = "该用户已经注销" };
                }
                // Any other check result reaches this point, and binding goes ahead only when the
                // validation produced a non-empty UserId.
                if (cloudUserDTO == null || string.IsNullOrWhiteSpace(cloudUserDTO.UserId))
                {
                    return new { execResult = 0, message = "" };
                }
                else
                {
                    ISaasAuthentication ent = ServiceFactory.getService<ISaasAuthentication>();
                    // An empty string is passed where ChangeBinding passes the current user's card
                    // number.
                    if (ent.ChangeOrgActivator(newActivator, cloudUserDTO.UserId, string.Empty))
                        return new { execResult = 1 };
                    return new { execResult = 0 };
                }

            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException bex)
            {
                // Business errors are mapped exactly as in ChangeBinding: resource text for an
                // error code, otherwise the message, otherwise a bare execResult 0.
                if (!string.IsNullOrWhiteSpace(bex.ErrorCode))
                {
                    return new { execResult = 0, message = ResourceHelper.GetResourceValue("SysManage", bex.ErrorCode) };
                }
                if (!string.IsNullOrWhiteSpace(bex.Message))
                {
                    return new { execResult = 0, message = bex.Message };
                }
                return new { execResult = 0 };
            }
            catch (Exception)
            {
                // Every other exception is reduced to execResult 0 with no message.
                return new { execResult = 0 };
            }
        }
        #endregion
    }
}
