/*
 * Its constructor adds one entry for menu PR0509 and BarcodeEntryTool to the
 * ToolBarButtonVisibility of the operator passed in; the new instance stays unchanged.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperatorForSaleSingleCashBack : AbstractOperator
    {
        public PRBarCodeManageOperatorForSaleSingleCashBack(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("PR0509:2:BarcodeEntryTool;");
        }
    }
}
