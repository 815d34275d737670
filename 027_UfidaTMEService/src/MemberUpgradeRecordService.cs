/*
 * Member upgrade record service that declares no members. All its behaviour comes from the voucher
 * service base, typed with MemberUpgradeRecordBP and MemberUpgradeRecordDTO.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;


namespace Ufida.T.ME.Service
{
    public class MemberUpgradeRecordService : BusinessVoucherServiceBase<MemberUpgradeRecordBP, MemberUpgradeRecordDTO>, IMemberUpgradeRecord
    {
    }
}
