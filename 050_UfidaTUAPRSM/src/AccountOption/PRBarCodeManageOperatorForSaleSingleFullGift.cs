/*
 * Its constructor adds one entry for menu PR0510 and BarcodeEntryTool to the
 * ToolBarButtonVisibility of the operator passed in; the new instance stays unchanged.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperatorForSaleSingleFullGift : AbstractOperator
    {
        public PRBarCodeManageOperatorForSaleSingleFullGift(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("PR0510:2:BarcodeEntryTool;");
        }
    }
}
