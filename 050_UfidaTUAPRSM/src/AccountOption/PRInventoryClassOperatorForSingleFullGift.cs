/*
 * For SingleFullGift, adds inventory-class fields to three lists of the given operator: the
 * Details fields of the voucher, the VoucherList columns and one VoucherList filter field.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
   public class PRInventoryClassOperatorForSingleFullGift : AbstractOperator
    {
        public PRInventoryClassOperatorForSingleFullGift(AbstractOperator o) : base(o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SingleFullGift:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_SingleFullGift_VoucherList:InventoryClass.Code;InventoryClass.Name;");
            // The filter entry is a dotted path from each list row through SalesPromotion.Details
            // to the inventory class ID.
            o.FilterConditionVisibilityByFieldName.Add("PR_SingleFullGift_VoucherList:SalesPromotion.Details.InventoryClass.ID");
        }
    }

}
