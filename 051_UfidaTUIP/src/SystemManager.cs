/*
 * Reads the account's decimal precisions for quantity, unit price, invoice price, exchange rate
 * and discount rate from the AccountInfo service. RegisterDecimalDigit passes them to the browser
 * as global script variables, while the static properties serve server code. Each property read
 * builds a new instance whose constructor queries all five values. Every read therefore makes five
 * service calls and reflects the current settings.
 */
using System.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using System.Text;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 系统全局设置
    /// </summary>
    public class SystemManager
    {
        /// <summary>
        /// 发票单价精度
        /// </summary>
        private int invoicePrecision;

        /// <summary>
        /// 折扣率精度
        /// </summary>
        private int ratePrecision;

        /// <summary>
        /// 汇率精度
        /// </summary>
        private int exchangeRatePrecision;

        /// <summary>
        /// 单价精度
        /// </summary>
        private int pricePrecision;

        /// <summary>
        /// 数量精度
        /// </summary>
        private int quantityPrecision;

        /// <summary>
        /// 注册小数位数
        /// </summary>
        /// <param name="page"></param>
        public static void RegisterDecimalDigit(Page page)
        {
            // Values are fetched directly here rather than through the static properties, so
            // registration costs one round of five calls.
            AccountInfo infoService = ServiceFactory.getService<AccountInfo>();
            int invoicePrecision = infoService.GetInvoiceDecimalDigits("InvoicePricePrecision");
            int ratePrecision = infoService.GetConRateDecimalDigits("ProportionRatePrecision");
            int exchangeRatePrecision = infoService.GetExcRateDecimalDigits("ExchangeRatePrecision");
            int pricePrecision = infoService.GetPriceDecimalDigits("PricePrecision");
            int quantityPrecision = infoService.GetQuantityDecimalDigits("QuantityPrecision");
            StringBuilder scripts = new StringBuilder();
            // With quantity precision 2 and price precision 4, the script begins "var
            // QuantityDecimalDigits=2;var UnitPriceDecimalDigits=4;". The discount rate precision
            // is published as EquationFactorDecimalDigits.
            scripts.Append("var QuantityDecimalDigits=" + quantityPrecision.ToString() + ";");
            scripts.Append("var UnitPriceDecimalDigits=" + pricePrecision.ToString() + ";");
            scripts.Append("var InvoiceDecimalDigits=" + invoicePrecision.ToString() + ";");
            scripts.Append("var ExchangeRateDecimalDigits=" + exchangeRatePrecision.ToString() + ";");
            scripts.Append("var EquationFactorDecimalDigits=" + ratePrecision.ToString() + ";");
            // The key "decimalDigit" makes a second call on the same page add nothing, and the
            // last argument wraps the text in script tags.
            page.ClientScript.RegisterStartupScript(typeof(Page), "decimalDigit", scripts.ToString(), true);
        }

        /// <summary>
        /// Internal, so code outside the assembly reaches the values only through the static
        /// members.
        /// </summary>
        internal SystemManager()
        {
            AccountInfo systemRelatedInfoService = ServiceFactory.getService<AccountInfo>();
            invoicePrecision = systemRelatedInfoService.GetInvoiceDecimalDigits("InvoicePricePrecision");
            ratePrecision = systemRelatedInfoService.GetConRateDecimalDigits("ProportionRatePrecision");
            exchangeRatePrecision = systemRelatedInfoService.GetExcRateDecimalDigits("ExchangeRatePrecision");
            pricePrecision = systemRelatedInfoService.GetPriceDecimalDigits("PricePrecision");
            quantityPrecision = systemRelatedInfoService.GetQuantityDecimalDigits("QuantityPrecision");
        }

        /// <summary>
        /// 数量精度
        /// </summary>
        public static int QuantityPrecision
        {
            get
            {
                // The other four values the constructor fetched are discarded, so code needing
                // several precisions pays five calls per property.
                return new SystemManager().quantityPrecision;
            }
        }

        /// <summary>
        /// 单价精度
        /// </summary>
        public static int PricePrecision
        {
            get
            {
                return new SystemManager().pricePrecision;
            }
        }


        /// <summary>
        /// 发票单价精度
        /// </summary>
        public static int InvoicePricePrecision
        {
            get
            {
                return new SystemManager().invoicePrecision;
            }
        }

        /// <summary>
        /// 汇率精度
        /// </summary>
        public static int ExchangeRatePrecision
        {
            get
            {
                return new SystemManager().exchangeRatePrecision;
            }
        }
        /// <summary>
        /// 折扣率精度
        /// </summary>
        public static int RatePrecision
        {
            get
            {
                return new SystemManager().ratePrecision;
            }
        }
    }
}
