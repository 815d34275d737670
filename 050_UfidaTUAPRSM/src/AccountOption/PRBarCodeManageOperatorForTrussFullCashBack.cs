/*
 * Passes the given operator to the base constructor, then adds one colon-separated entry naming
 * the BarcodeEntryTool button to that operator's ToolBarButtonVisibility list, so the entry lands
 * on the argument rather than on a separate list.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperatorForTrussFullCashBack : AbstractOperator
    {
        public PRBarCodeManageOperatorForTrussFullCashBack(AbstractOperator o)
            : base(o)
        {
           
            //按钮可见性
            o.ToolBarButtonVisibility.Add("PR0504:2:BarcodeEntryTool;");

        }
        
    }
}
