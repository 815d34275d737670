/*
 * Answers permission questions for the user stored in session. It checks whether that user may
 * add, edit or read a function, whether a body field or detail row is authorized, and which SQL
 * condition limits their rows. Both constructors read UserInfo from session and keep its user ID.
 * The static Current properties build a temporary manager to reach it. The Add, Edit and Read
 * flags load lazily: the first access to any of them fetches the privilege table for businessCode
 * and caches the result for the life of the instance. The other checks call the authorization
 * services directly each time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.UIP.DI.Services;
using Ufida.T.BAP.PIM.Persistent;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DataStruct.Context;
using System.Data;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Aop;
using AjaxPro;
using System.Web;

namespace Ufida.T.UIP.Privilege
{
    /// <summary>
    /// 权限管理
    /// </summary>
    [AjaxNamespace("PrivilegeManager")]
    public class PrivilegeManager
    {
        /// <summary>
        /// 功能编码
        /// </summary>
        private string businessCode;

        /// <summary>
        /// 当前用户对象
        /// </summary>
        private UserInfo userObject;

        /// <summary>
        /// 用户编码
        /// </summary>
        private string userID;

        /// <summary>
        /// 权限表
        /// </summary>
        private UFTable privilege;

        /// <summary>
        /// 是否存在新增权限
        /// </summary>
        private bool hasNewPrivilege;

        /// <summary>
        /// 是否存在编辑权限
        /// </summary>
        private bool hasEditPrivilege;

        /// <summary>
        /// 是否存在浏览权限
        /// </summary>
        private bool hasReadPrivilege;

        /// <summary>
        /// 当前功能的权限表
        /// </summary>
        private UFTable currentPrivilegeTable;
        //***********************类属性***********************
        /// <summary>
        /// 返回当前用户对象的用户编码
        /// </summary>
        public string UserID
        {
            get { return userID; }
        }

        /// <summary>
        /// 返回当前用户对象的用户登录名
        /// </summary>
        public string UserName
        {
            // Read through the session user object on each access, unlike UserID, which was copied
            // at construction.
            get { return userObject.UserName; }
        }

        /// <summary>
        /// 返回当前用户对象的职员姓名
        /// </summary>
        public string PersonName
        {
            get { return userObject.PersonName; }
        }

        /// <summary>
        /// 返回当前用户对象的登录日期
        /// </summary>
        public DateTime LoginDate
        {
            get { return userObject.LoginDate; }
        }

        /// <summary>
        /// 根据功能编码构造一个权限管理器
        /// </summary>
        /// <param name="bizCode"></param>
        public PrivilegeManager(string bizCode)
            : this()
        {
            // The default constructor runs first, so the session user is read before businessCode
            // is set. HasNewPrivilege, HasEditPrivilege, HasReadPrivilege and GetPrivilege with an
            // empty code use this code.
            this.businessCode = bizCode;
        }

        /// <summary>
        /// 默认构造器。仅当权限管理器只作为获取【用户信息】使用时可用。
        /// </summary>
        public PrivilegeManager()
        {
            //得到用户对象
            userObject = SessionStateManager.GetSession<UserInfo>("UserInfo");
            // The user ID is copied once. A later change to the session user is not seen by UserID
            // on this instance, while UserName, PersonName and LoginDate still read through
            // userObject.
            userID = userObject.UserID;
        }

        /// <summary>
        /// 当前登录用户的编码
        /// </summary>
        public static string CurrentUserID
        {
            get
            {
                // Each access builds a new manager, so the session is read afresh every time.
                PrivilegeManager manager = new PrivilegeManager();
                return manager.UserID;
            }
        }

        /// <summary>
        /// 当前登录用户的名称
        /// </summary>
        public static string CurrentUserName
        {
            get
            {
                PrivilegeManager manager = new PrivilegeManager();
                return manager.UserName;
            }
        }

        /// <summary>
        /// 当前登录用户的职员姓名
        /// </summary>
        public static string CurrentPersonName
        {
            get
            {
                PrivilegeManager manager = new PrivilegeManager();
                return manager.PersonName;
            }
        }

        /// <summary>
        /// 该属性暂时停用，一方面是数据量太大，另一方面，获取方式不对。
        /// </summary>
        public UFTable Privilege
        {
            // Always returns null. Callers that need the table use GetPrivilegeTableByCode.
            get { return null; }
        }

        /// <summary>
        /// 是否具有新增权限
        /// </summary>
        public bool HasNewPrivilege
        {
            get
            {
                // All three flag properties share one load, so the table is fetched on whichever
                // of them is read first.
                EnsureGetPrivilege();

                return hasNewPrivilege;
            }
        }

        /// <summary>
        /// 是否具有编辑权限
        /// </summary>
        public bool HasEditPrivilege
        {
            get
            {
                EnsureGetPrivilege();

                return hasEditPrivilege;
            }
        }

        /// <summary>
        /// 是否具有浏览权限。
        /// </summary>
        public bool HasReadPrivilege
        {
            get
            {
                EnsureGetPrivilege();

                return hasReadPrivilege;
            }
        }

        //***********************类方法***********************
        /// <summary>
        /// 如果权限表为空，则获取权限表记录并作初始化设置
        /// </summary>
        private void EnsureGetPrivilege()
        {
            // The null check doubles as the loaded marker. If the service returns null, the table
            // stays null, so every later access queries the service again and the flags stay
            // false.
            if (currentPrivilegeTable == null)
            {
                currentPrivilegeTable = GetPrivilegeTableByCode(businessCode);
                // The flags are reset before the rows are read, so a table with no matching rows
                // leaves all three false.
                hasReadPrivilege = false;
                hasNewPrivilege = false;
                hasEditPrivilege = false;
                if (currentPrivilegeTable == null)
                {
                    return;
                }
                //遍历当前权限表的每条纪录
                foreach (DataRow row in currentPrivilegeTable.DataTable.Rows)
                {
                    //得到第一列的行为
                    string action = row[0].ToString();

                    //现在提供的属性有：3个 名称规范化，没人填，方便判断权限
                    if (action == "Add")
                        hasNewPrivilege = true;
                    // Each row's first column is compared case-sensitively with Add, Edit and
                    // Read; any other value is ignored. Several rows can set several flags.
                    // Example: rows Read and Edit give read and edit true and new false.
                    if (action == "Edit")
                        hasEditPrivilege = true;
                    if (action == "Read")
                        hasReadPrivilege = true;
                }
            }
        }

        /// <summary>
        /// 通过功能编码直接获得角色的权限表
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public UFTable GetPrivilegeTableByCode(string code)
        {
            // Queries the service on every call; nothing is cached here.
            return ServiceFactory.getService<IOperationAuthService>().GetFunctionPrivilegeByMenuCode(code);
        }

        /// <summary>
        /// 通过功能编码，操作属性来获得某一权限
        /// </summary>
        /// <param name="code"></param>
        /// <param name="privilegeEnum"></param>
        /// <returns></returns>
        public bool GetPrivilegeByFunction(string code, PrivilegeEnum privilegeEnum)
        {
            try
            {
                IOperationAuthService psvc = ServiceFactory.getService<IOperationAuthService>();
                // Maps the enum to the operation names Add, Edit and Read. Any other enum value
                // falls through to false.
                switch (privilegeEnum)
                {
                    case PrivilegeEnum.New:
                        return psvc.IsHasAuth(UserID, code, "Add");
                    case PrivilegeEnum.Edit:
                        return psvc.IsHasAuth(UserID, code, "Edit");
                    case PrivilegeEnum.Read:
                        return psvc.IsHasAuth(UserID, code, "Read");
                }
            }
            catch (Exception)
            {
                // Any error from the service counts as no permission.
                return false;
            }
            return false;
        }

        /// <summary>
        /// 通过功能编码，操作属性来获得某一权限
        /// </summary>
        /// <param name="code"></param>
        /// <param name="operationName"></param>
        /// <returns></returns>
        public bool GetPrivilegeByFunction(string code, string operationName)
        {
            try
            {
                IOperationAuthService psvc = ServiceFactory.getService<IOperationAuthService>();
                // operationName is passed unchanged, so it must match an operation name the
                // service knows. Errors again count as no permission.
                return psvc.IsHasAuth(UserID, code, operationName);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 判断是否具有修改表体行权限
        /// </summary>
        /// <param name="businessCode">表头菜单编码</param>
        /// <param name="fieldCode">表体行名称</param>
        /// <returns></returns>
        public bool IsHaveFieldAuth(string businessCode, string fieldCode)
        {
            //通过当前功能编码得到字段授权
            IFieldAuthService service = ServiceFactory.getService<IFieldAuthService>();
            // The businessCode parameter hides the field of the same name, so the passed code is
            // used, not the one given to the constructor. The user ID is the one copied at
            // construction.
            List<string> authFieldList = service.GetFieldAuth(userID, businessCode);
            
            //判断列表中是否存在，完全匹配字段名称
            foreach (string fieldname in authFieldList)
            {
                // The comparison ignores case and surrounding spaces. Example: an authorized name
                // " Qty " matches fieldCode "qty". The first match returns true; an empty list
                // gives false.
                if (fieldname.Trim().ToLower() == fieldCode.Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 取得授权控制SQL串
        /// </summary>
        /// <param name="archivesId">具体关联业务档案的标识1-业务员 2-往来单位 3-部门 4-库房 5-存货</param>
        /// <returns></returns>
        public string GetRowAuthString(string archivesId)
        {
            //得到用户编码
            string userID = this.userID;

            IHoldRowAuthService holdRowAuthService = ServiceFactory.getService<IHoldRowAuthService>();

            // The archive id is passed through unchanged with the user ID copied at construction.
            return holdRowAuthService.GetRowAuthString(userID, archivesId);
        }

        /// <summary>
        /// 取得授权控制的sql串
        /// </summary>
        /// <param name="dtoName">dto的名字</param>
        /// <returns></returns>
        public string GetRowAuthSql(string dtoName)
        {
            // Returns the row condition the service builds for this user and the named DTO.
            // GetAuthString wraps it in an IN clause.
            return ServiceFactory.getService<IHoldRowAuthService>().GetRowAuthSqlByName(userID, dtoName);
        }

        /// <summary>
        /// 取得授权控制的SQL字符，参数为关联档案，传入表头不同的字段，以增加灵活性 
        /// </summary>
        /// <param name="archivesId"></param>
        /// <returns></returns>
        public string GetAuthString(string archivesId)
        {
            //定义一个sql的构造器，用于构造sql
            StringBuilder sb = new StringBuilder();

            string authCondition = string.Empty;

            //对过滤字段重置--适应同一表中字段名不能相同
            string filterColName = string.Empty;
            // Each archive id picks a DTO name for the service and a column prefix for the result.
            // The maker case uses no prefix, so its condition filters a bare ID column. Example:
            // if the service returns condition S for PartnerDTO, the result is " PartnerDTO.ID in
            // (S)".
            if (archivesId == AuthArchivesEnum.MakerArchiveID)//员工制单人，这个制单人现在不用了。以前是自己写的。
            {
                filterColName = string.Empty;
                authCondition = GetRowAuthSql("UserDTO");
            }
            else if (archivesId == AuthArchivesEnum.CustomerArchiveID)//往来单位
            {
                filterColName = "PartnerDTO.";
                authCondition = GetRowAuthSql("PartnerDTO");
            }
            else if (archivesId == AuthArchivesEnum.ClerkArchiveID)//职员
            {
                filterColName = "PersonDTO.";
                authCondition = GetRowAuthSql("PersonDTO");
            }
            else if (archivesId == AuthArchivesEnum.DepartmentArchiveID)//部门
            {
                filterColName = "DepartmentDTO.";
                authCondition = GetRowAuthSql("DepartmentDTO");
            }
            else if (archivesId == AuthArchivesEnum.WarehourseArchiveID)//仓库
            {
                filterColName = "WarehouseDTO.";
                authCondition = GetRowAuthSql("WarehouseDTO");
            }
            else if (archivesId == AuthArchivesEnum.BankAccountID)//银行账户
            {
                filterColName = "BankAccountDTO.";
                authCondition = GetRowAuthSql("BankAccountDTO");
            }
            else if (archivesId == AuthArchivesEnum.ProjectID)//项目
            {
                filterColName = "ProjectDTO.";
                authCondition = GetRowAuthSql("ProjectDTO");
            }
            else if (archivesId == AuthArchivesEnum.InventoryArchiveID)//存货
            {
                filterColName = "InventoryDTO.";
                authCondition = GetRowAuthSql("InventoryDTO");
            }
            // 库存账单
            else if (archivesId == "80")
            {
                // 这里比较特殊，因为UD跟WarehouseID无法关联起来
                // 这里直接走链接器来获取DTO，以后可能line处理
                authCondition = GetRowAuthSql("WarehouseDTO");
                // For this archive id, the warehouse condition is applied to
                // InvLocationDTO.idwarehouse instead of an ID column. The method returns early, so
                // the shared code below is skipped.
                if (authCondition.Trim() == "1=1")
                {
                    return "1=1";
                }
                return " InvLocationDTO.idwarehouse in (" + authCondition + ")";
            }

            //*************************************************************
            if (authCondition.Trim() == "1=1")
            {
                // A condition of exactly 1=1 after trimming means no restriction. It is returned
                // as is instead of being wrapped in an IN clause.
                return "1=1";
            }

            //构造sql
            sb.Append(" " + filterColName + "ID in (" + authCondition + ")");
            // The fragment starts with a space, so it can be appended directly after other SQL
            // text.
            return sb.ToString();
        }

        /// <summary>
        /// 取得某个权限
        /// </summary>
        /// <param name="code"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        private bool GetPrivilege(string code, string operation)
        {
            // A null or empty code falls back to the code given to the constructor.
            if (string.IsNullOrEmpty(code))
            {
                code = businessCode;
            }
            return ServiceFactory.getService<IOperationAuthService>().IsHasAuth(UserID, code, operation);
        }

        /// <summary>
        /// 判断用户是否可以修改表体行数据
        /// </summary>
        /// <param name="authType">类型（Department 部门，Partner 往来单位，Inventory 存货，Clerk 职员）</param>
        /// <param name="id">业务对象ID（非编码）</param>
        /// <returns>true 是 false 否</returns>
        [AjaxMethod, AjaxPreventInjection(true)]
        public static bool IsHasAuth(string authType, string id)
        {
            string queryFieldName = string.Empty;

            // An authType other than the four listed leaves queryFieldName empty, and that empty
            // name is still passed to the service.
            switch (authType)
            {
                case "Inventory":
                    queryFieldName = AuthArchivesEnum.InventoryArchiveID;
                    break;
                case "Partner":
                    queryFieldName = AuthArchivesEnum.CustomerArchiveID;
                    break;
                case "Department":
                    queryFieldName = AuthArchivesEnum.DepartmentArchiveID;
                    break;
                case "Clerk":
                    queryFieldName = AuthArchivesEnum.ClerkArchiveID;
                    break;
            }

            string userId = string.Empty;

            // Reads the user from the request context, not from session, and throws
            // SessionException when nobody is logged in. Because it is static and marked
            // AjaxMethod, client script can call it without a manager instance.
            if ((TPContext.Current.User as UserInfo).IsLogin)
            {
                userId = TPContext.Current.User.UserID;
            }
            else
            {
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            }
            return ServiceFactory.getService<IHoldRowAuthService>().IsHasDetailRowAuth(userId, queryFieldName, id);
        }
    }
}
