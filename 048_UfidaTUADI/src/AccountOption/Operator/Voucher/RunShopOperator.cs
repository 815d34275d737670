/*
 * Supplies quantity precision settings for run shop records. It implements IDIAccountOption
 * directly rather than through AbstractVoucherOperator, so every hook except
 * QuantityPrecisionOperator is empty and adds nothing.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.AccountOption.Operator.Voucher
{
    public class RunShopOperator : IDIAccountOption
    {
        public void QuantityPrecisionOperator(AbstractOperator o)
        {
            // Three summed quantity fields of RunShopRecord are registered for decimal precision
            // on the voucher.
            o.VoucherDecimalPropertyByPrecision.Add("RunShopRecord:orderQuantitySum");
            o.VoucherDecimalPropertyByPrecision.Add("RunShopRecord:saleQuantitySum");
            o.VoucherDecimalPropertyByPrecision.Add("RunShopRecord:stockQuantitySum");

            string[] colFileds = new string[]
            {
                "saleQuantitySum",
                "stockQuantitySum",
                "orderQuantitySum"
            };
            // The same three fields are registered again as grid columns of the
            // RunShopRecordSearchList table, so the record and its search list grid are both
            // covered.
            o.EditableTableColumnPrecisionList.Add(new SetGridColumnFieldPrecisionByNamePara().setTableName("RunShopRecordSearchList").SetCodes(colFileds));
        }

        /// <summary>
        /// Left empty, like the other hooks below, to meet the interface.
        /// </summary>
        public void BarCodeOperator(AbstractOperator o)
        {
        }


        public void PurchaseDemandAnalyseOperator(AbstractOperator o)
        {
        }

        public void ChangeRatePrecisionOperator(AbstractOperator o)
        {
        }

        public void ConcreteSAWorkflowControl(AbstractOperator o)
        {
        }

        public void CurrencyOperator(AbstractOperator o)
        {
        }

        public void ExchangRateOperator(AbstractOperator o)
        {
        }

        public void InventoryClassOperator(AbstractOperator o)
        {
        }

        public void MultiMarketingOperator(AbstractOperator o)
        {
        }

        public void MultiUnitOperator(AbstractOperator o)
        {
        }

        public void PartnerClassOperator(AbstractOperator o)
        {
        }

        public void PricePrecisionOperato(AbstractOperator o)
        {

        }

        public void PriceIntegerationOperator(AbstractOperator o)
        {

        }

        public void ProjectClassOperator(AbstractOperator o)
        {
        }
    }
}
