/*
 * Its constructor registers QuantityMeet of SingleCashBack for decimal precision, in the Details
 * section and in the voucher-list column.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRQuantityPrecisionOperatorForSingleCashBack : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SingleCashBack:Details:QuantityMeet;");//现返数量
            o.ColumnDecimalPropertyByPrecision.Add("PR_SingleCashBack_VoucherList:QuantityMeet;");
        }
    }
}
