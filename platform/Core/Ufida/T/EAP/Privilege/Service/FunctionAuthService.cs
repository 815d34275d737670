/*
 * Adds and removes the permission items a function offers, as rows of EAP_FunctionAuth;
 * HoldFunctionAuthService reads this table when the admin asks what a menu allows. Create only
 * delegates to CreateWithnotFreshCache, and ResetOperationCache is empty because nothing here is
 * cached.
 */
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.EAP.Privilege.Service
{
    /// <summary>
    /// 功能的权限项（plainest form）: 账套库 EAP_FunctionAuth 的行（menucode 功能, name 权限名 ...），即已授功能权限（HoldFunctionAuthService）
    /// 可授的那些、管理员拥有的那些。权限不缓存：刷新缓存无事可做。
    /// </summary>
    public class FunctionAuthService : IFunctionAuthService
    {
        public void Create(FunctionAuthDTO auth)
        {
            CreateWithnotFreshCache(auth);
        }

        /// <summary>id 由表给出</summary>
        public void CreateWithnotFreshCache(FunctionAuthDTO auth)
        {
            // All string fields must be non-null: SqlParameter keeps a null value as null rather
            // than DBNull, and ADO.NET then reports the parameter as not supplied. IsSystem is
            // stored as 1 or 0, and the table supplies the id.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_FunctionAuth (menucode, name, title, tabindex, issystem, functioncode, description, ExpressionName, ControlType, ControlID)"
                + " values (@menucode, @name, @title, @tabindex, @issystem, @functioncode, @description, @ExpressionName, @ControlType, @ControlID)",
                new SqlParameter("@menucode", auth.MenuCode), new SqlParameter("@name", auth.Name), new SqlParameter("@title", auth.Title), new SqlParameter("@tabindex", auth.TabIndex),
                new SqlParameter("@issystem", auth.IsSystem ? 1 : 0), new SqlParameter("@functioncode", auth.FunctionCode), new SqlParameter("@description", auth.Description),
                new SqlParameter("@ExpressionName", auth.ExpressionName), new SqlParameter("@ControlType", auth.ControlType), new SqlParameter("@ControlID", auth.ControlID));
        }

        public void Delete(string menuCode)
        {
            // Removes every permission item of the menu code; rows already granted in
            // EAP_HoldFunctionAuth stay until HoldFunctionAuthService.DelAuthByCode removes them.
            DBSessionFactory.getDBSession().executeNonQuery("delete from EAP_FunctionAuth where menucode=@menucode", new SqlParameter("@menucode", menuCode));
        }

        public void ResetOperationCache()
        {
        }
    }
}
