/*
 * Hands the given operator to the base constructor, then adds one colon-separated entry, ending in
 * the BarcodeEntryTool button name and a trailing semicolon, to that operator's
 * ToolBarButtonVisibility list; nothing else is stored or changed.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    /// <summary>
    /// 设置启用条码管理后，相关单据上的条码相关按钮是否可见
    /// </summary>
    public class PRBarCodeManageOperatorForWholeFullSingleDiscount : AbstractOperator
    {
        public PRBarCodeManageOperatorForWholeFullSingleDiscount(AbstractOperator o)
            : base(o)
        {   //按钮可见性
            o.ToolBarButtonVisibility.Add("PR0505:2:BarcodeEntryTool;");

        }
        
    }
}
