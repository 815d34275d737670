using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.RCHK.DTO;

namespace Ufida.T.RCHK.BE
{
    // The RCHK BEs store their DTOs as the voucher template does; the BPs call nothing of their own.
    public class RCHKReportBE : BusinessVoucherTemplate<RCHKReportDTO> { }
    public class RCHKReportModelBE : BusinessVoucherTemplate<RCHKReportModelDTO> { }
    public class RCHKMemberBE : BusinessVoucherTemplate<RCHKMemberDTO> { }
    public class RCHKDimensionBE : BusinessVoucherTemplate<RCHKDimensionDTO> { }
    public class RCHKDetailDimensionBE : BusinessVoucherTemplate<RCHKDetailDimensionDTO> { }
    public class RCHKDetailMemberBE : BusinessVoucherTemplate<RCHKDetailMemberDTO> { }
    public class RCHKMemberDimensionBE : BusinessVoucherTemplate<RCHKMemberDimensionDTO> { }
}
