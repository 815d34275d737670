/*
 * Its constructor adds one entry for menu PR0502 and BarcodeEntryTool to the
 * ToolBarButtonVisibility of the operator passed in; the new instance stays unchanged.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperatorForSingleCashBack : AbstractOperator
    {
        public PRBarCodeManageOperatorForSingleCashBack(AbstractOperator o)
        {
            o.ToolBarButtonVisibility.Add("PR0502:2:BarcodeEntryTool;");
        }
    }
}
