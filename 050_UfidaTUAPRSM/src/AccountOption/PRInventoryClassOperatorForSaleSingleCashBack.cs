/*
 * Its constructor adds three SaleSingleCashBack inventory-class entries to the operator passed in:
 * the two Details fields, the code and name columns of the voucher list, and the inventory-class
 * ID filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRInventoryClassOperatorForSaleSingleCashBack : AbstractOperator
    {
         public PRInventoryClassOperatorForSaleSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SaleSingleCashBack:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_SaleSingleCashBack_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SaleSingleCashBack_VoucherList:SalesPromotion.Details.InventoryClass.ID;");
        }
    }
}
