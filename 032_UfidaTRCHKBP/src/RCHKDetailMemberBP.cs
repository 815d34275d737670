using Ufida.T.RCHK.BE;
using Ufida.T.RCHK.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Data;

namespace Ufida.T.RCHK.BP
{
    //明细项审阅表指标
    public class RCHKDetailMemberBP : BusinessVoucherBpBase<RCHKDetailMemberBE, RCHKDetailMemberDTO>
    {
    }
}
