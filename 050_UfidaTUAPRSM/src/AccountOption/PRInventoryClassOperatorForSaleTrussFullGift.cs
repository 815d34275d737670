/*
 * Its constructor adds three SaleTrussFullGift inventory-class entries to the operator passed in:
 * the two Details fields, the code and name columns of the voucher list, and the inventory-class
 * ID filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRInventoryClassOperatorForSaleTrussFullGift : AbstractOperator
    {
        public PRInventoryClassOperatorForSaleTrussFullGift(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SaleTrussFullGift:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_SaleTrussFullGift_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SaleTrussFullGift_VoucherList:SalesPromotion.Details.InventoryClass.ID");
        }
    }
}
