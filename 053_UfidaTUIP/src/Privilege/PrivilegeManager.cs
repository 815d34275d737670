/*
 * Answers permission questions for the session's user. The constructor loads UserInfo from session
 * and copies its UserID. The optional business code names the menu whose function privileges
 * HasNewPrivilege, HasEditPrivilege and HasReadPrivilege report; those are loaded on first access
 * and then cached for the instance. The other methods call the operation, field and row
 * authorization services on each call, using the stored user ID, and GetAuthString turns row
 * authorization into a SQL predicate fragment. IsHasAuth is a static Ajax method that takes the
 * user from the request context instead of session and checks one record against row
 * authorization.
 */
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Data;
using System;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.UIP.Privilege
{
    /// <summary>
    /// 权限控制类
    /// </summary>
    [AjaxNamespace("PrivilegeManager")]
    public class PrivilegeManager
    {
        /// <summary>
        /// Copied once in the constructor, so later session changes do not affect this instance.
        /// </summary>
        private string userID;

        public string UserID
        {
            get { return userID; }
        }

        public string UserName
        {
            // Read from the session UserInfo captured at construction.
            get { return userObject.UserName; }
        }

        public string PersonName
        {
            get { return userObject.PersonName; }
        }

        public DateTime LoginDate
        {
            get { return userObject.LoginDate; }
        }

        public PrivilegeManager(string bizCode)
            : this()
        {
            // Runs after the parameterless constructor has loaded the user; the code is used only
            // by the cached privilege flags.
            businessCode = bizCode;
        }

        public PrivilegeManager()
        {
            // If session holds no UserInfo, reading UserID on the next line throws; the static
            // Current properties build an instance here too, so they also need the session user.
            userObject = (UserInfo)(SessionStateManager.GetSession<UserInfo>("UserInfo"));
            userID = userObject.UserID;
        }

        public static string CurrentUserID
        {
            get
            {
                // Each access constructs a new instance and rereads the session.
                return new PrivilegeManager().UserID;
            }
        }

        public static string CurrentUserName
        {
            get
            {
                return new PrivilegeManager().UserName;
            }
        }

        public static string CurrentPersonName
        {
            get
            {
                return new PrivilegeManager().PersonName;
            }

        }
        private string businessCode;
        private UserInfo userObject;
        private UFTable privilege;

        public UFTable Privilege
        {
            get
            {
                return privilege;
            }
        }


        private bool hasNewPrivilege;
        private bool hasEditPrivilege;
        private bool hasReadPrivilege;
        /// <summary>
        /// Null means not yet loaded; EnsureGetPrivilege fills it together with the three flags.
        /// </summary>
        private UFTable currentPrivilegeTable;
        public bool HasNewPrivilege
        {
            get
            {
                EnsureGetPrivilege();
                return hasNewPrivilege;
            }
        }
        public bool HasEditPrivilege
        {
            get
            {
                EnsureGetPrivilege();
                return hasEditPrivilege;
            }
        }
        public bool HasReadPrivilege
        {
            get
            {
                EnsureGetPrivilege();
                return hasReadPrivilege;
            }
        }

        private void EnsureGetPrivilege()
        {
            // Loads once per instance: after a non-null table is cached, later calls return at
            // once. If the service returns null, the table stays null, the flags stay false, and
            // the next access calls the service again.
            if (null == currentPrivilegeTable)
            {
                currentPrivilegeTable = GetPrivilegeTableByCode(businessCode);

                hasReadPrivilege = false;
                hasNewPrivilege = false;
                hasEditPrivilege = false;


                if (null == currentPrivilegeTable)
                {
                    return;
                }
                foreach (System.Data.DataRow dr in currentPrivilegeTable.DataTable.Rows)
                {
                    // Only the first column is read, matched case-sensitively against "Add",
                    // "Edit" and "Read"; other codes are ignored. Example: rows Add and Read set
                    // HasNewPrivilege and HasReadPrivilege and leave HasEditPrivilege false.
                    string operCode = dr[0].ToString();
                    if (operCode == "Add")
                    {
                        hasNewPrivilege = true;
                    }
                    if (operCode == "Edit")
                    {
                        hasEditPrivilege = true;
                    }
                    if (operCode == "Read")
                    {
                        hasReadPrivilege = true;
                    }
                }
            }
        }



        public UFTable GetPrivilegeTableByCode(string code)
        {
            IOperationAuthService service = ServiceFactory.getService<IOperationAuthService>();
            // Only the menu code is passed here, with no user ID, unlike the IsHasAuth calls
            // below.
            return service.GetFunctionPrivilegeByMenuCode(code);
        }

        /// <summary>
        /// 根据功能权限返回是否对某按钮有权限
        /// </summary>
        /// <param name="code"></param>
        /// <param name="privilegeEnum"></param>
        /// <returns></returns>
        public bool GetPrivilegeByFunction(string code, PrivilegeEnum privilegeEnum)
        {
            try
            {
                IOperationAuthService service = ServiceFactory.getService<IOperationAuthService>();
                // PrivilegeEnum.New maps to the operation name "Add"; any other enum value outside
                // the three cases returns false.
                switch (privilegeEnum)
                {
                    case PrivilegeEnum.New:
                        return service.IsHasAuth(UserID, code, "Add");
                    case PrivilegeEnum.Edit:
                        return service.IsHasAuth(UserID, code, "Edit");
                    case PrivilegeEnum.Read:
                        return service.IsHasAuth(UserID, code, "Read");
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                // A failure to get the service or to answer the check is treated as no permission.
                return false;
            }
        }

        /// <summary>
        /// 根据权限名字返回是否有此权限
        /// </summary>
        /// <param name="code"></param>
        /// <param name="operationName"></param>
        /// <returns></returns>
        public bool GetPrivilegeByFunction(string code, string operationName)
        {
            try
            {
                IOperationAuthService service = ServiceFactory.getService<IOperationAuthService>();
                // The operation name is passed through unchanged, so it must match the service's
                // codes exactly as given.
                return service.IsHasAuth(UserID, code, operationName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 是否对某字段有权限
        /// 参数1：菜单或者功能编码
        /// 参数2：属性名
        /// </summary>
        /// <param name="fieldCode"></param>
        public bool IsHaveFieldAuth(string businessCode, string fieldCode)
        {
            IFieldAuthService fieldAuthService = ServiceFactory.getService<IFieldAuthService>();
            // The businessCode parameter hides the field, so this uses the argument rather than
            // the constructor's code. The list the service returns is compared below after
            // trimming and lower-casing both sides, so " Price " matches "price".
            string[] fields = fieldAuthService.GetFieldAuth(userID, businessCode);

            foreach (string str in fields)
            {
                if (str.Trim().ToLower() == fieldCode.Trim().ToLower())
                {
                    return true;
                }
            }
            // An empty field list, or no match, gives false.
            return false;
        }

        /// <summary>
        /// 获取当期用户的某项档案的id集合字符串,参数:档案类型id
        /// </summary>
        /// <param name="archivesId"></param>
        /// <returns></returns>
        public string GetRowAuthString(string archivesId)
        {
            string userID = this.userID;
            IHoldRowAuthService holdAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            // The service's string is returned unchanged.
            string str = holdAuthService.GetRowAuthString(userID, archivesId);
            return str;
        }

        /// <summary>
        /// 获取当前用户某项档案的查询权限
        /// </summary>
        /// <param name="dtoName"></param>
        /// <returns></returns>
        public string GetRowAuthSql(string dtoName)
        {
            string userID = this.userID;
            IHoldRowAuthService holdAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            // GetAuthString embeds this result in SQL and treats the value "1=1" as no
            // restriction.
            string str = holdAuthService.GetRowAuthSqlByName(userID, dtoName);
            return str;
        }

        /// <summary>
        /// 根据传入的档案id获得该类档案的主键
        /// </summary>
        /// <param name="archivesId">传入的档案ID</param>
        /// <returns>传入档案的主键</returns>
        public string GetAuthString(string archivesId)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            string strSql = string.Empty;
            string strAuthKey = string.Empty;
            // Each known archive ID selects the DTO whose row authorization SQL is fetched and the
            // alias prefix placed before ID. Example: for the customer archive with service SQL S,
            // the result is " PartnerDTO.ID in (S)".
            if (archivesId == AuthArchivesEnum.MakerArchiveID)
            {
                // The maker archive uses an empty prefix, giving a bare " ID in (...)".
                strAuthKey = string.Empty;
                strSql = this.GetRowAuthSql("UserDTO");
            }
            else if (archivesId == AuthArchivesEnum.CustomerArchiveID)
            {
                strAuthKey = "PartnerDTO.";
                strSql = this.GetRowAuthSql("PartnerDTO");
            }
            else if (archivesId == AuthArchivesEnum.ClerkArchiveID)
            {
                strAuthKey = "PersonDTO.";
                strSql = this.GetRowAuthSql("PersonDTO");
            }
            else if (archivesId == AuthArchivesEnum.DepartmentArchiveID)
            {
                strAuthKey = "DepartmentDTO.";
                strSql = this.GetRowAuthSql("DepartmentDTO");
            }
            else if (archivesId == AuthArchivesEnum.WarehourseArchiveID)
            {
                strAuthKey = "WarehouseDTO.";
                strSql = this.GetRowAuthSql("WarehouseDTO");
            }
            else if (archivesId == AuthArchivesEnum.BankAccountID)
            {
                strAuthKey = "BankAccountDTO.";
                strSql = this.GetRowAuthSql("BankAccountDTO");
            }
            else if (archivesId == AuthArchivesEnum.ProjectID)
            {
                strAuthKey = "ProjectDTO.";
                strSql = this.GetRowAuthSql("ProjectDTO");
            }
            else if (archivesId == AuthArchivesEnum.InventoryArchiveID)
            {
                strAuthKey = "InventoryDTO.";
                strSql = this.GetRowAuthSql("InventoryDTO");
            }
            else if (archivesId == "80")
            {
                // This archive ID reuses warehouse row authorization but filters on
                // InvLocationDTO.idwarehouse instead of ID, and it returns directly.
                strSql = this.GetRowAuthSql("WarehouseDTO");
                if (strSql.Trim() == "1=1")
                {
                    return "1=1";
                }
                return " InvLocationDTO.idwarehouse in (" + strSql + ")";
            }
            // "1=1" from the service means no restriction and is returned as is, without the IN
            // wrapper.
            if (strSql.Trim() == "1=1")
            {
                return "1=1";
            }
            stringBuilder.Append(" " + strAuthKey + "ID in (" + strSql + ")");
            return stringBuilder.ToString();
        }
        private bool GetPrivilege(string code, string operation)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = this.businessCode;
            }
            IOperationAuthService authService = ServiceFactory.getService<IOperationAuthService>();
            return authService.IsHasAuth(UserID, code, operation);
        }

        /// <summary>
        /// AJAX方法，用于客户端退硬件和行权限校验
        /// </summary>
        /// <param name="authType">权限类型</param>
        /// <param name="id">校验内容ID</param>
        /// <returns>有权限时返回True，没权限是返回False</returns>
        [AjaxMethod]
        [AjaxPreventInjection(true)]
        public static bool IsHasAuth(string authType, string id)
        {
            string archivesID = string.Empty;
            // Only these four auth types map to an archive ID; any other leaves archivesID as it
            // was initialized.
            switch (authType)
            {
                case "Inventory":
                    archivesID = AuthArchivesEnum.InventoryArchiveID;
                    break;
                case "Partner":
                    archivesID = AuthArchivesEnum.CustomerArchiveID;
                    break;
                case "Department":
                    archivesID = AuthArchivesEnum.DepartmentArchiveID;
                    break;
                case "Clerk":
                    archivesID = AuthArchivesEnum.ClerkArchiveID;
                    break;
            }
            string userID = string.Empty;
            // Unlike the instance members, this static method takes the user from the request
            // context rather than session and throws SessionException when the user is not logged
            // in.
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            if (userInfo.IsLogin)
            {
                userID = TPContext.Current.User.UserID;
            }
            else
            {
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            }
            IHoldRowAuthService holdAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            // Asks whether the single record id falls within the user's row authorization for that
            // archive.
            bool isRight = holdAuthService.IsHasDetailRowAuth(userID, archivesID, id);
            return isRight;
        }
    }
}
