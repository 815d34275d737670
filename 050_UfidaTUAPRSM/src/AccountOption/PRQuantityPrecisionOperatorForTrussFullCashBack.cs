/*
 * After base(o) runs, adds TrussFullCashBack quantity fields to the given operator: SubsDetails
 * QuantityMeet and Details TrussQuantity go to VoucherDetailsDecimalByPrecision as two entries.
 * One entry with both VoucherList columns goes to ColumnDecimalPropertyByPrecision.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForTrussFullCashBack : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForTrussFullCashBack(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("TrussFullCashBack:SubsDetails:QuantityMeet");
            o.VoucherDetailsDecimalByPrecision.Add("TrussFullCashBack:Details:TrussQuantity");
            o.ColumnDecimalPropertyByPrecision.Add("PR_TrussFullCashBack_VoucherList:QuantityMeet;TrussQuantity");
        }
    }
}
