/*
 * Exposes tax-rate operations through a service whose two methods forward directly to the
 * TaxRateBP in base.Bp, adding no logic of their own.
 */
using Ufida.T.BAP.Base;
using Ufida.T.WA.DTO;
using Ufida.T.WA.BP;
using Ufida.T.EAP.Domains;
using Ufida.T.WA.Interface;
using Ufida.T.WA.BE;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;

namespace Ufida.T.WA.Service
{
    public class TaxRateService : BusinessVoucherServiceBase<TaxRateBP, TaxRateDTO>, ITaxRate
    {
        /// <summary>
        /// 设置默认税率
        /// </summary>
        public void SetDefaultTaxRate(CloudTaxRateDTO cloudTax)
        {
            base.Bp.SetDefaultTaxRate(cloudTax);
        }

        public void RegisterFunction() 
        {
            base.Bp.RegisterFunction();
        }
    }
}
