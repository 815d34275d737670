/*
 * Its constructor adds three SingleDiscount inventory-class entries to the operator passed in: the
 * two Details fields, the code and name columns of the voucher list, and the inventory-class ID
 * filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRInventoryClassOperatorForSingleDiscount : AbstractOperator
    {
        public PRInventoryClassOperatorForSingleDiscount(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SingleDiscount:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_SingleDiscount_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SingleDiscount_VoucherList:SalesPromotion.Details.InventoryClass.ID");
        }
    }
}
