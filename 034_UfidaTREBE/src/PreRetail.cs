using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 零售实体
    /// </summary>
    public class PreRetail : BusinessVoucherTemplate<PreRetailDTO>
    {
    }
}
