/*
 * Its constructor adds three SingleCashBack inventory-class entries to the operator passed in: the
 * two Details fields, the code and name columns of the voucher list, and the inventory-class ID
 * filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRInventoryClassOperatorForSingleCashBack : AbstractOperator
    {
        public PRInventoryClassOperatorForSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SingleCashBack:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_SingleCashBack_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SingleCashBack_VoucherList:SalesPromotion.Details.InventoryClass.ID;");
        }
    }
}
