using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.SCM.Base
{
    /// <summary>Stand-in: the edition/demo questions of the supply chain. The demo of transport distribution counts as over (not bought) unless a test sets DemoOver.</summary>
    public static class SCMSystem
    {
        public static bool DemoOver = true;

        public static bool CheckIsDemoOverForTransportDistribution() { return DemoOver; }

        /// <summary>当前营销机构：这里没有设机构（null）。</summary>
        public static Ufida.T.AA.DTO.MarketingOrganDTO GetCurrentMarketingOrgan() { return null; }

        public static string GetUserName() { return Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserName; }

        public static object GetUserID() { return Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID; }

        /// <summary>制单人：当前用户。</summary>
        public static Ufida.T.EAP.Domains.DTO GetDocumentMaker()
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            return new Ufida.T.EAP.Domains.DTO { ID = user.ID, Name = user.Name ?? user.UserName };
        }
    }

    public static class SCMDate
    {
        /// <summary>登录日期（没有时取今天）。</summary>
        public static System.DateTime GetLoginDate()
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            return user == null || user.LoginDate == default(System.DateTime) ? System.DateTime.Today : user.LoginDate;
        }
    }

    /// <summary>Rights of the current user: function rights are the platform's (an administrator holds all, another user those stored for him).</summary>
    public static class SCMAuth
    {
        public static bool HaveFucAuth(string code, string operation) { return ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService>().IsHasHoldFunctionAuth(null, code, operation); }

        /// <summary>The inventory rows the user may see (no data right is set up here: all).</summary>
        public static string GetInventoryAuth() { return "1=1"; }
    }

    public static class SCMLog
    {
        public static void WriteLog(string name, bool isError, string message) { LogManager.GetLogger("SCM").Info(name + ": " + message); }
    }

    public static class SCMVoucherType
    {
        public static VoucherTypeDTO GetVoucherType(string code) { return ServiceFactory.getService<IVoucherTypeService>().FindByCode(code); }
    }
}
