using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the call: the current user.</summary>
    public class BusinessContext
    {
        public static BusinessContext Current { get { return new BusinessContext(); } }

        /// <summary>Whether a voucher type goes through an approval flow: none is set up here.</summary>
        public static AuditProcessFlags AuditProcessTable { get; } = new AuditProcessFlags();

        public AccountStruct AccountInfo
        {
            get
            {
                int precision;
                int.TryParse(ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "QuantityPrecision").Value, out precision);
                return new AccountStruct { QuantityPrecision = precision };
            }
        }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }
    }

    public class AuditProcessFlags
    {
        public bool this[string voucherTypeCode] { get { return false; } }
    }
}
