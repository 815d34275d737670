using Ufida.T.EAP.Data;

namespace Ufida.T.UA.ME
{
    /// <summary>Stand-in: the member points found by their source voucher (the UA member facade is not here): none.</summary>
    public class FindMemberIntegralFacade
    {
        public UFTable FindByRelation(string sourceVoucherID, string sourceVoucherCode, string selectFields, string orderField, int relationPosition, string beginValue, string endValue)
        {
            return new UFTable();
        }
    }
}
