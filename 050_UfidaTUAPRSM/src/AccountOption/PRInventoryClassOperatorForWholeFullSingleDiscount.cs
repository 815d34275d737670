/*
 * For WholeFullSingleDiscount, after base(o) runs, adds InventoryClass_Code and InventoryClass to
 * VoucherDetailsPropertyByVisibility and InventoryClass.Code and Name to the VoucherList column
 * setting. The detail entry targets the MultDetails part, not Details.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
   public class PRInventoryClassOperatorForWholeFullSingleDiscount : AbstractOperator
    {
       public PRInventoryClassOperatorForWholeFullSingleDiscount(AbstractOperator o)
            : base(o)
        {   ///可视化
            o.VoucherDetailsPropertyByVisibility.Add("WholeFullSingleDiscount:MultDetails:InventoryClass_Code;InventoryClass;");
            ///列配置业务列过滤
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_WholeFullSingleDiscount_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            
        }
    }

}
