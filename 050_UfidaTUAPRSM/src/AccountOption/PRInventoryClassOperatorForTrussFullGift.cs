/*
 * For TrussFullGift, after base(o) runs, adds InventoryClass_Code and InventoryClass of the
 * voucher's Details part to VoucherDetailsPropertyByVisibility, and Code and Name of
 * InventoryClass to the VoucherList column setting.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRInventoryClassOperatorForTrussFullGift : AbstractOperator
    {
        public PRInventoryClassOperatorForTrussFullGift(AbstractOperator o)
            : base(o)
        {   ///可视化
            o.VoucherDetailsPropertyByVisibility.Add("TrussFullGift:Details:InventoryClass_Code;InventoryClass;");
            ///列配置业务列过滤
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_TrussFullGift_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            
        }
    }
}
