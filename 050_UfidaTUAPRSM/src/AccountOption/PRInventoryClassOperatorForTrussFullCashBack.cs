/*
 * For TrussFullCashBack, after base(o) runs, adds InventoryClass_Code and InventoryClass of the
 * voucher's Details part, and InventoryClass.Code and InventoryClass.Name of its VoucherList, to
 * two lists of the given operator.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRInventoryClassOperatorForTrussFullCashBack : AbstractOperator
    {
        public PRInventoryClassOperatorForTrussFullCashBack(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("TrussFullCashBack:Details:InventoryClass_Code;InventoryClass;");
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR_TrussFullCashBack_VoucherList:InventoryClass.Code;InventoryClass.Name;");

        }
    }
}
