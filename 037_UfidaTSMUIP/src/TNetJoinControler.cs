/*
 * Page that registers itself with AjaxPro on load so client script can call GetCustomerNetInfo.
 * That method queries the dog wrapper service and builds the JSON reply by hand.
 */
using System;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Client;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.UIP.Base;

namespace Ufida.T.SM.UIP
{
    [AjaxNamespace("TNetJoinControler")]
    public class TNetJoinControler : BasePage
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.InitAjax();
        }
        public void InitAjax()
        {
            AjaxPro.Utility
                   .RegisterTypeForAjax(typeof(TNetJoinControler));
        }
        [AjaxMethod]
        public string GetCustomerNetInfo()
        {
            var service = ServiceFactory.getService<IDogWrapper>();
            service.GetMyDogBarcodeString();
            service.GetCustomer();
            DateTime serviceTime = service.MyServiceTime();
            int serviceType = service.MyServiceType();
            // serviceTime.ToString() uses the current culture's format, and serviceType goes in as
            // an unquoted number.
            return "{\"ExpiryDate\": \"" + serviceTime.ToString() + "\",\"serviceType\": " + serviceType.ToString() + "}";

        }

        /// <summary>
        /// Combines the current host and upgrade port as "host:port".
        /// </summary>
        private static string GetUpgradeHostAndPort()
        {
            return ClientConstants.nowUseHost + ":" + ClientConstants.UpgradePort.ToString();
        }
    }
}
