/*
 * Writes and queries the operation log in EAP_OperationLog on the current session's database. The
 * AddLog overloads all end in the timed AddLogInf, which stamps each row with OperateType 1 and
 * the current user's details from TPContext. GetLog builds a parameterized condition chain from
 * whichever filters are given. GetFilterAllCategory gathers the distinct values for a search
 * panel. Both restrict non-administrators to rows carrying their own UserID.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.CommonInterface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 操作日志：用户账套的 EAP_OperationLog。一行是一次操作（OperateType 1）：模块、功能（编码）、操作、结果、单据号、说明，
    /// 谁（当前用户）在哪台机器、何时，业务日期是他的登录日期。查询按页面给的条件；不是管理员的只看到自己的。
    /// </summary>
    public class OperationLogService : IOperationLogService
    {
        public void AddLog(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description)
        {
            // The local clock at the moment of the call becomes the row's time; the untimed
            // AddLogInf overload does the same.
            AddLogInf(bringType, moduleName, funcCode, operationType, status, docNo, description, DateTime.Now);
        }

        public void AddLogInf(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description)
        {
            AddLogInf(bringType, moduleName, funcCode, operationType, status, docNo, description, DateTime.Now);
        }

        public void AddLogInf(BringType bringType, string moduleName, string funcCode, string operationType, Status status, string docNo, string description, DateTime time)
        {
            // A missing current user is replaced by an empty UserInfo, so the insert still runs
            // with that object's default values.
            UserInfo user = TPContext.Current.User ?? new UserInfo();
            // bringType is stored by enum name and status by its numeric value, and null texts go
            // in as DBNull. The machine falls back to WebClientIP when MachineName is null. Time
            // is written as text with milliseconds. The business date is NULL when LoginDate
            // equals DateTime.MinValue and yyyy-MM-dd text otherwise.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_OperationLog(OperateType,BringType,ModuleName,FunctionName,Operate,Status,DocNo,Description,UserID,UserName,MachineName,[Time],FunctionDate)"
                + " values(1,@b,@m,@f,@o,@s,@d,@desc,@u,@un,@mn,@t,@fd)", new SqlParameter("@b", bringType.ToString()), new SqlParameter("@m", (object)moduleName ?? DBNull.Value),
                new SqlParameter("@f", (object)funcCode ?? DBNull.Value), new SqlParameter("@o", (object)operationType ?? DBNull.Value), new SqlParameter("@s", (int)status), new SqlParameter("@d", (object)docNo ?? DBNull.Value),
                new SqlParameter("@desc", (object)description ?? DBNull.Value), new SqlParameter("@u", (object)user.UserID ?? DBNull.Value), new SqlParameter("@un", (object)user.UserName ?? DBNull.Value),
                new SqlParameter("@mn", (object)user.MachineName ?? user.WebClientIP ?? (object)DBNull.Value), new SqlParameter("@t", time.ToString("yyyy-MM-dd HH:mm:ss.fff")),
                new SqlParameter("@fd", user.LoginDate == DateTime.MinValue ? DBNull.Value : user.LoginDate.ToString("yyyy-MM-dd")));
        }

        public UFTable GetLog(bool isExcludeLogicSystemUser, string moduleName, string machineName, string functionName, string userId, DateTime? startTime, DateTime? endTime, string operate, string where, bool isAdmin)
        {
            // Passes null business-date and document-number bounds, which the fuller overload
            // skips.
            return GetLog(isExcludeLogicSystemUser, moduleName, machineName, functionName, userId, startTime, endTime, operate, where, isAdmin, null, null, null, null);
        }

        /// <summary>The log's rows, the latest first: each condition given narrows them (where is the caller's SQL condition)</summary>
        public UFTable GetLog(bool isExcludeLogicSystemUser, string moduleName, string machineName, string functionName, string userId, DateTime? startTime, DateTime? endTime, string operate, string where, bool isAdmin,
            DateTime? functionStartDate, DateTime? functionEndDate, string docNoStart, string docNoEnd)
        {
            // Parameter names come from the list's count (@p0, @p1, ...), so each added condition
            // gets a unique name in order.
            List<SqlParameter> ps = new List<SqlParameter>();
            string sql = "select * from EAP_OperationLog where 1=1";
            // Skips null or empty-string values. DateTime values become millisecond text, the same
            // form AddLogInf writes to [Time]. Example: moduleName "GL" plus only endTime gives
            // "... and ModuleName=@p0 and [Time]<=@p1".
            Action<string, object> and = (condition, value) =>
            {
                if (value == null || value as string == string.Empty) return;
                ps.Add(new SqlParameter("@p" + ps.Count, value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff") : value));
                sql += " and " + condition + "@p" + (ps.Count - 1);
            };
            and("ModuleName=", moduleName);
            and("MachineName=", machineName);
            and("FunctionName=", functionName);
            // A non-administrator is always limited to the current user's ID, whatever userId
            // holds. An administrator passing null or empty sees every user.
            and("UserID=", isAdmin ? userId : TPContext.Current.User.UserID);
            and("[Time]>=", startTime);
            and("[Time]<=", endTime);
            and("Operate=", operate);
            // Business dates are compared as yyyy-MM-dd text, matching how AddLogInf stores them;
            // any time part of the given dates is dropped.
            and("FunctionDate>=", functionStartDate == null ? null : (object)functionStartDate.Value.ToString("yyyy-MM-dd"));
            and("FunctionDate<=", functionEndDate == null ? null : (object)functionEndDate.Value.ToString("yyyy-MM-dd"));
            and("DocNo>=", docNoStart);
            and("DocNo<=", docNoEnd);
            // The caller's condition is appended verbatim, wrapped in parentheses so an "or"
            // inside it cannot widen the conditions before it.
            if (!string.IsNullOrWhiteSpace(where)) sql += " and (" + where + ")";
            // id desc orders rows that share the same [Time] value.
            return DBSessionFactory.getDBSession().findTable(sql + " order by [Time] desc, id desc", ps.ToArray());
        }

        /// <summary>
        /// The values the log's search panel offers, from the log's rows (not an administrator: his own): the users (UserCategory: UserID, UserName),
        /// functions (FunctionCategory: FunctionID, FunctionName, the menu's name), modules (ModuleCategory: ModuleID, ModuleName) and machines (MachineNameCategory: MachineName).
        /// </summary>
        public System.Data.DataSet GetFilterAllCategory(bool isAdmin)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // own is appended to every category query, which is why each query already ends in a
            // where clause; @u is always passed but only referenced when own is non-empty.
            string own = isAdmin ? "" : " and l.UserID=@u";
            string userId = TPContext.Current.User.UserID;
            System.Data.DataSet categories = new System.Data.DataSet();
            Action<string, string> add = (name, sql) =>
            {
                System.Data.DataTable table = session.findDataTable(sql + own, new SqlParameter("@u", userId));
                // Each table is named before it is added, so callers find a category by name
                // rather than by position.
                table.TableName = name;
                categories.Tables.Add(table);
            };
            add("UserCategory", "select distinct l.UserID, l.UserName from EAP_OperationLog l where 1=1");
            // FunctionName holds the function code; where eap_menu has a row with that Code its
            // Name is shown, otherwise the code itself.
            add("FunctionCategory", "select distinct l.FunctionName as FunctionID, ISNULL(m.Name, l.FunctionName) as FunctionName from EAP_OperationLog l left join eap_menu m on m.Code=l.FunctionName where l.FunctionName is not null");
            add("ModuleCategory", "select distinct l.ModuleName as ModuleID, l.ModuleName from EAP_OperationLog l where l.ModuleName is not null");
            add("MachineNameCategory", "select distinct l.MachineName from EAP_OperationLog l where l.MachineName is not null");
            return categories;
        }

        /// <summary>
        /// Accepts any arguments, does nothing and returns null.
        /// </summary>
        public dynamic ResetLogBakPathAuto(params object[] args) { return null; }
    }
}
