/*
 * Hands the given operator to the base constructor, then adds one entry naming the
 * BarcodeEntryTool button to that same operator's ToolBarButtonVisibility list; the constructor
 * has no other effect.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRBarCodeManageOperatorForTrussFullGift : AbstractOperator
    {
        public PRBarCodeManageOperatorForTrussFullGift(AbstractOperator o)
            : base(o)
        {   //按钮可见性
            o.ToolBarButtonVisibility.Add("PR0508:2:BarcodeEntryTool;");

        }
        
    }
}
