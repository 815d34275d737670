/*
 * Its constructor adds one entry for menu PR0506 and BarcodeEntryTool to the
 * ToolBarButtonVisibility of the operator passed in; the new instance stays unchanged.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperatorForSingleFullGift : AbstractOperator
    {
        public PRBarCodeManageOperatorForSingleFullGift(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("PR0506:2:BarcodeEntryTool;");
        }
    }
}
