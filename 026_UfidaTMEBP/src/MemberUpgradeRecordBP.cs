/*
 * Member upgrade record voucher process; all of its behaviour comes from BusinessVoucherBpBase.
 */
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.ME.BP
{
    public class MemberUpgradeRecordBP : BusinessVoucherBpBase<MemberUpgradeRecord, MemberUpgradeRecordDTO>
    {

    }
}
