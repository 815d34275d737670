/*
 * Page precondition that treats code ME05, compared without regard to case, as AA1060 before the
 * usual voucher check; every other code passes through unchanged.
 */
using Ufida.T.BAP.BusinessApplication.PagePreCondition;

namespace Ufida.T.UA.AA.DR.SM.PagePreCondition
{
    public class AADRPreConditionForStore : VoucherPreCondition
    {
        public override void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
            if (code.Equals("ME05", System.StringComparison.OrdinalIgnoreCase))
                code = "AA1060";
            base.Validate(url, code, functionCodes, pars);

        }

    }
}
