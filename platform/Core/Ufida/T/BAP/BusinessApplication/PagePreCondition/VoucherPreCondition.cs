/*
 * PreConditionDispatcher creates an instance of each matching VoucherPreCondition class and calls
 * Validate on each in turn, so the first check that throws stops the rest. The base check requires
 * a logged-in user and, for a menu code listed in EAP_FunctionAuth, a privilege on that code.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.BAP.BusinessApplication.PagePreCondition
{
    /// <summary>
    /// 打开单据页前的检查：不满足时抛异常。会话：当前用户已登录（登录服务）；权限：功能 code 设有权限（EAP_FunctionAuth）时，
    /// 当前用户要在它上面有权限（平台的权限服务）；没设权限的功能（如按别的功能的权限查的页面）不拦。
    /// </summary>
    public abstract class VoucherPreCondition
    {
        public virtual void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
            UserInfo user = TPContext.Current.User;
            // A null user throws SessionException before the login service is asked.
            if (user == null || !ServiceFactory.getService<ILogin>().IsLogined(user.UserName, user.Password, user.AccountNum, user.ClientType, user.SessionID))
                throw new SessionException();
            // Counts the rows in EAP_FunctionAuth for this menu code, passing the code as a
            // parameter.
            int rights = System.Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from EAP_FunctionAuth where menucode=@m", new SqlParameter("@m", code)));
            // With a count of 0 the page opens whatever the user's privileges are; with a count of
            // 2 and no privilege rows, PermissionException is thrown.
            if (rights > 0 && ServiceFactory.getService<IOperationAuthService>().GetFunctionPrivilegeByMenuCode(code).DataTable.Rows.Count == 0)
                throw new PermissionException(string.Format("没有此功能（{0}）的权限", code));
        }
    }

    /// <summary>打开报表页前的检查：不满足时抛异常</summary>
    public abstract class ReportPreCondition : VoucherPreCondition
    {
    }

    /// <summary>打开页面（菜单编码 code）前：每个页面前置检查 Validate（程序里的全部，按类名）</summary>
    public static class PreConditionDispatcher
    {
        public static void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
            // ReportPreCondition subclasses are included because they derive from
            // VoucherPreCondition.
            foreach (VoucherPreCondition p in Plugins.Of<VoucherPreCondition>()) p.Validate(url, code, functionCodes, pars);
        }
    }
}
