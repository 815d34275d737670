/*
 * For SaleSingleFullGift, adds inventory-class fields to three lists of the given operator: the
 * voucher's Details fields, the VoucherList column setting and a VoucherList filter field.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRInventoryClassOperatorForSaleSingleFullGift : AbstractOperator
    {
        public PRInventoryClassOperatorForSaleSingleFullGift(AbstractOperator o)
            : base(o)
        {
            // Entry format is voucher, part and fields joined by colons, with fields separated by
            // semicolons; here InventoryClass_Code and InventoryClass.
            o.VoucherDetailsPropertyByVisibility.Add("SaleSingleFullGift:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_SaleSingleFullGift_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SaleSingleFullGift_VoucherList:SalesPromotion.Details.InventoryClass.ID");
        }
    }

}
