using Ufida.T.RCHK.BE;
using Ufida.T.RCHK.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Data;

namespace Ufida.T.RCHK.BP
{
    //指标维度
    public class RCHKMemberDimensionBP : BusinessVoucherBpBase<RCHKMemberDimensionBE, RCHKMemberDimensionDTO>
    {
    }
}
