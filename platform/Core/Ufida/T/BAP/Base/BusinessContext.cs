/*
 * Supplies the call's business context: the current user from TPContext, a shared approval-flag
 * table, and account settings read through the account option service and SCMOption. Every read of
 * Current, and of AccountInfo, builds a new object, so AccountInfo queries the quantity precision
 * option again on each access.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the call: the current user and the account's settings.</summary>
    public partial class BusinessContext
    {
        /// <summary>
        /// The instance members shown keep no per-instance state, so a fresh object behaves the
        /// same as a cached one.
        /// </summary>
        public static BusinessContext Current { get { return new BusinessContext(); } }

        /// <summary>Whether a voucher type goes through an approval flow: none is set up here.</summary>
        private static readonly AuditProcessFlags flags = new AuditProcessFlags();

        public AuditProcessFlags AuditProcessTable { get { return flags; } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }

        public BusinessAccountInfo AccountInfo { get { return new BusinessAccountInfo(UserInfo); } }
    }

    /// <summary>当前账套：功能（模块）是否启用（eap_accInformation 的值为 1）、数量精度、登录期间</summary>
    public class BusinessAccountInfo
    {
        public BusinessAccountInfo(UserInfo user)
        {
            int precision;
            // A value that does not parse as an int leaves precision at 0, so QuantityPrecision
            // becomes 0 rather than raising an exception.
            int.TryParse(ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "QuantityPrecision").Value, out precision);
            QuantityPrecision = precision;
            // With no user, LoginPeriod stays null.
            if (user != null) LoginPeriod = new PeriodDTO { CurrentYear = user.AccountantYear, CurrentPeriod = user.AccountantMonth };
        }

        /// <summary>数量精度（选项 UA QuantityPrecision）</summary>
        public int QuantityPrecision { get; private set; }

        /// <summary>登录日期所在期间</summary>
        public PeriodDTO LoginPeriod { get; private set; }

        /// <summary>
        /// Module switches are read from the SM option group by their option name.
        /// </summary>
        public bool IsFunctionEnable(string name) { return Ufida.T.SCM.Base.SCMOption.GetBoolAccValue("SM", name); }

        /// <summary>往来单位分类（选项 IsPartnerClass）</summary>
        public bool HasPartnerClassified { get { return Ufida.T.SCM.Base.SCMOption.GetBoolAccValue("AA", "IsPartnerClass"); } }

        /// <summary>销售流程合并（选项 SAProcessMerge）</summary>
        public bool HasSAProcessMerge { get { return Ufida.T.SCM.Base.SCMOption.GetBoolAccValue("SA", "SAProcessMerge"); } }
    }

    public class AuditProcessFlags
    {
        public bool this[string voucherTypeCode] { get { return false; } }
    }
}
