using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the call: the current user.</summary>
    public class BusinessContext
    {
        public static BusinessContext Current { get { return new BusinessContext(); } }

        /// <summary>Whether a voucher type goes through an approval flow: none is set up here.</summary>
        public static AuditProcessFlags AuditProcessTable { get; } = new AuditProcessFlags();

        /// <summary>The account's settings (precisions).</summary>
        public AccountInfo AccountInfo { get { return new AccountInfo(); } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }
    }

    public class AccountInfo
    {
        public int QuantityPrecision { get; set; } = 2;
    }

    public class AuditProcessFlags
    {
        public bool this[string voucherTypeCode] { get { return false; } }
    }
}
