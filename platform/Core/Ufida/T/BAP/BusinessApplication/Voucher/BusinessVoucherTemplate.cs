using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Voucher
{
    /// <summary>The base of a voucher's BE over its DTO (only what its callers use: the login user).</summary>
    public class BusinessVoucherTemplate<T> where T : DTO
    {
        protected UserInfo UserInfo { get { return TPContext.Current.User; } }
    }
}
