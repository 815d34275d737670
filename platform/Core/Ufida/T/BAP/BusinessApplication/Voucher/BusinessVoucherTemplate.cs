using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Voucher
{
    /// <summary>The base of a voucher's BE over its DTO (only what its callers use: none of its members yet).</summary>
    public class BusinessVoucherTemplate<T> where T : DTO
    {
    }
}
