/*
 * Answers function-permission questions by handing them to a new HoldFunctionAuthService on each
 * call, and lists a menu's operation codes by reading EAP_FunctionList directly.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.EAP.Privilege.Service
{
    /// <summary>功能（操作）权限：同已授功能权限（EAP_HoldFunctionAuth）；功能的操作编码是 EAP_FunctionList 中该菜单的功能编码（互斥用）。</summary>
    public class OperationAuthService : IOperationAuthService
    {
        public bool IsHasAuth(string userId, string businessCode, string operationName)
        {
            return new HoldFunctionAuthService().IsHasHoldFunctionAuth(userId, businessCode, operationName);
        }

        /// <summary>当前用户在该功能上的权限，第一列是权限名（Add、Edit、Read ...）</summary>
        public UFTable GetFunctionPrivilegeByMenuCode(string menuCode)
        {
            // An empty user ID and a one-element menu list are passed, so the table covers only
            // that single menu.
            return new HoldFunctionAuthService().GetFunctionAuthInfo(string.Empty, new List<string> { menuCode });
        }

        public List<string> GetOperationCodes(string menuCode)
        {
            // Each row's first column is read as a string, and a DB null becomes an empty string.
            // A menu with no rows gives an empty list.
            return DBSessionFactory.getDBSession().findDataTable("select FunctionCode from EAP_FunctionList where MenuCode=@m", new SqlParameter("@m", menuCode))
                .Rows.Cast<DataRow>().Select(r => System.Convert.ToString(r[0])).ToList();
        }
    }
}
