/*
 * Configures the DI0510 RunShopLineCard voucher. VoucherDetailsOperator registers the reporting
 * flags and the quantity and amount sums for visibility handling on the operator. When
 * Distribution is off, it also clears the reporting and ordering flags on route lines and targets
 * that have a partner. The menu and search hooks are empty overrides.
 */
namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
    using Ufida.T.BAP.BusinessApplication.AccountOption;
    using Ufida.T.BAP.Base;
    using System.Text;


    /// <summary>
    /// 门店路线跟踪单-门店路线记录卡_DI
    /// </summary>
    public class RunShopLineCardDIEnable : AbstractDIFunctionEnable
    {
        public override string VoucherTypeCode
        {
            get
            {
                return "DI0510";
            }
        }

        public override string VoucherName
        {
            get
            {
                return "RunShopLineCard";
            }
        }


        /// <summary>
        /// This hook is empty and has no base call, so base menu handling is skipped.
        /// </summary>
        public override void MenuOperator(AbstractOperator o)
        {

        }

        public override void VoucherDetailsOperator(AbstractOperator o)
        {
            //属性可见性管理
            o.VouchersAndPropertyByVisibility.Add("RunShopLineNodeCard:isReportSalesQuantity");
            o.VouchersAndPropertyByVisibility.Add("RunShopLineNodeCard:isReportStockQuantity");

            o.VouchersAndPropertyByVisibility.Add("RunShopRecord:saleQuantitySum");    
            o.VouchersAndPropertyByVisibility.Add("RunShopRecord:stockQuantitySum");  

            o.VouchersAndPropertyByVisibility.Add("RunShopRecord:saleAmountSum");  
            o.VouchersAndPropertyByVisibility.Add("RunShopRecord:stockAmountSum");

            // Entries follow voucher:collection:properties, with each property followed by a
            // semicolon.
            o.VoucherDetailsPropertyByVisibility.Add("RunShopLineCard:RunShopLineDetailDTOs:isReportSalesQuantity;isReportStockQuantity;");

            // Editable-table entries use semicolons throughout: list id, then column, then a
            // trailing semicolon.
            o.EditableTableColumnVisibilityByID.Add("RunShopRecordSearchList;saleQuantitySum;");
            o.EditableTableColumnVisibilityByID.Add("RunShopRecordSearchList;stockQuantitySum;");

            if (!BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution"))
            {
                //修改上报数量、返销数量为0，订货必查必报字段
                StringBuilder sb = new StringBuilder();
                // The trailing space keeps the two UPDATE statements apart once they are joined
                // into one batch, and rows with a null idPartner are left alone.
                sb.Append("UPDATE dbo.DI_RunShopLine_b SET isReportSalesQuantity=0,isReportStockQuantity=0,isOrderedDirect=0 WHERE idPartner IS NOT NULL ");
                sb.Append("UPDATE dbo.DI_RunShopTarget SET isReportSalesQuantity=0,isReportStockQuantity=0,isOrderedDirect=0 WHERE idPartner IS NOT NULL");
                o.SetOptionOperatorSql(sb.ToString());
            }
        }

        public override void SearchOperator(AbstractOperator o)
        {
        }
    }
}
