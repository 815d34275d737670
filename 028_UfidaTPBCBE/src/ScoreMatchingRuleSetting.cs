/*
 * Declares a generic subclass of BusinessVoucherTemplate<M> for any DTO type M with a
 * parameterless constructor, adding no members of its own.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.BAP.BusinessApplication.Voucher;

namespace Ufida.T.PBC.BE
{
    public class ScoreMatchingRuleSetting<M> : BusinessVoucherTemplate<M> where M : EAP.Domains.DTO, new()
    {
    }
}
