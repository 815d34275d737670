/*
 * Answers whether a user holds a function permission, and which permissions a user holds on given
 * menus, from EAP_HoldFunctionAuth, switching to the full EAP_FunctionAuth list when the current
 * admin asks about himself. The static UserOf and IsAdmin helpers map an empty user id to the
 * current TPContext user; HoldRowAuthService calls them too, so both services share one admin
 * rule.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.EAP.Privilege.Service
{
    /// <summary>
    /// 已授功能权限（plainest form）: 账套库 EAP_HoldFunctionAuth 的行（idactor 用户, menucode 功能, name 权限名）。
    /// 系统管理员（当前用户 IsAdmin）拥有全部权限；其他用户只有为他存下的权限。userId 为空指当前用户。
    /// </summary>
    public class HoldFunctionAuthService : IHoldFunctionAuthService
    {
        public void DelAuthByCode(string menuCode)
        {
            // Clears the menu's granted permissions for every user at once.
            DBSessionFactory.getDBSession().executeNonQuery("delete from EAP_HoldFunctionAuth where menucode=@m", new SqlParameter("@m", menuCode));
        }

        public bool IsHasAuth(string userId, string functionCode, string authType)
        {
            return IsHasHoldFunctionAuth(userId, functionCode, authType);
        }

        public bool IsHasHoldFunctionAuth(string userID, string functionCode, string authName)
        {
            // The admin needs no stored rows, so the query is skipped.
            if (IsAdmin(userID)) return true;
            // Menu code and permission name compare case-insensitively through lower(), so 'Add'
            // on 'SA01' matches a row stored as 'add' and 'sa01'; idactor has no lower().
            return System.Convert.ToInt32(DBSessionFactory.getDBSession().executeScalar("select count(*) from EAP_HoldFunctionAuth where idactor=@u and lower(menucode)=lower(@m) and lower(name)=lower(@n)",
                new SqlParameter("@u", UserOf(userID)), new SqlParameter("@m", functionCode), new SqlParameter("@n", authName))) > 0;
        }

        /// <summary>用户在各功能上的权限：name, menucode（管理员：功能的全部权限 EAP_FunctionAuth）</summary>
        public UFTable GetFunctionAuthInfo(string userId, List<string> menuCodes)
        {
            UFTable table = new UFTable();
            foreach (string menuCode in menuCodes)
            {
                // The admin check runs for each menu code. Each menu's name and menucode rows are
                // merged into one table, so two menus with 3 and 2 rows give 5, and an empty
                // menuCodes list returns the table with no rows merged.
                table.DataTable.Merge(IsAdmin(userId)
                    ? DBSessionFactory.getDBSession().findDataTable("select name, menucode from EAP_FunctionAuth where menucode=@m", new SqlParameter("@m", menuCode))
                    : DBSessionFactory.getDBSession().findDataTable("select name, menucode from EAP_HoldFunctionAuth where idactor=@u and menucode=@m", new SqlParameter("@u", UserOf(userId)), new SqlParameter("@m", menuCode)));
            }
            return table;
        }

        /// <summary>userId 为空时是当前用户</summary>
        internal static string UserOf(string userId)
        {
            UserInfo user = TPContext.Current.User;
            // Null or empty ids resolve to the current user's UserID; with no current user the
            // input comes back unchanged.
            return string.IsNullOrEmpty(userId) && user != null ? user.UserID : userId;
        }

        /// <summary>当前用户是系统管理员，且问的正是他</summary>
        internal static bool IsAdmin(string userId)
        {
            UserInfo user = TPContext.Current.User;
            // True only when the current user is admin and the id resolves to that same user, so
            // an admin asking about another user's id gets false and that user's stored rows are
            // used.
            return user != null && user.IsAdmin && UserOf(userId) == user.UserID;
        }
    }
}
