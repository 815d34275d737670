/*
 * Voucher business entity over MemberDTO that adds no members to BusinessVoucherTemplate.
 */
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.ME.DTO;
using Ufida.T.AA.Interface;

namespace Ufida.T.ME.BE
{
    public class MemberIntegral : BusinessVoucherTemplate<MemberDTO>
    {
    }
}
