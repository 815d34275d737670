/*
 * Supplies only the DI25 voucher code and the StockSalesReportVoucher name; all function-enable
 * hooks come unchanged from AbstractDIFunctionEnable.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
    public class StockSalesReportDIEnable : AbstractDIFunctionEnable
    {
        //送货上报单
        public override string VoucherTypeCode
        {
            get
            {
                return "DI25";
            }
        }

        public override string VoucherName
        {
            get
            {
                return "StockSalesReportVoucher";
            }
        }
    }
}
