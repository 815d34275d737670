using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    /// <summary>
    /// The constructor body is empty, so building this operator adds nothing to the operator passed
    /// in.
    /// </summary>
    public class PRQuantityPrecisionOperatorForSaleTrussFullGift : AbstractOperator
    {
         public PRQuantityPrecisionOperatorForSaleTrussFullGift(AbstractOperator o)
        {
        }
    }
}
