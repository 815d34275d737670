/*
 * Serves page methods, registered with AjaxPro on load, that return service-term details, patch
 * descriptions and an upgrade-eligibility flag to the client. Each method fetches its data from a
 * service through ServiceFactory and returns JSON text or a bool.
 */
using System;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Client;
using Ufida.T.EAP.Aop.BackService;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Interface;
using Ufida.T.SM.UIP.Base;
using AjaxPro;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.SM.Upgrade.Interface;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.SM.UIP
{
    [AjaxNamespace("TServiceControler")]
    public class TServiceControler : BasePage
    {
        private static ILog log = LogManager.GetLogger(typeof(TServiceControler));
        /// <summary>
        /// Registering the type on every load lets the client call the AjaxMethod members of this
        /// page.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            InitAjax();
        }

        public void InitAjax()
        {
            AjaxPro.Utility.RegisterTypeForAjax(typeof(TServiceControler));
        }
        /// <summary>
        /// 获取产品服务期限验证信息
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public string GetServiceInfo()
        {
            IDogWrapper iDogWrapper = ServiceFactory.getService<IDogWrapper>();
            string sn = iDogWrapper.GetMyDogBarcodeString();
            CustomerInfo customer = iDogWrapper.GetCustomer();
            DateTime ExpiryDate = iDogWrapper.MyServiceTime();
            int serviceType = iDogWrapper.MyServiceType();
            return "{\"ExpiryDate\": "
                + "\"" + ExpiryDate.ToString() + "\","
                + "\"serviceType\": "
                + serviceType.ToString()
                + "}";
        }

        [AjaxPro.AjaxMethod()]
        public string GetAppInfo()
        {
            TAPPInfo info = ServiceFactory.getService<ISystemRunTime>().GetLatestPatchInfo();
            // Parses publishdate and writes it back in TPDateTime's string format.
            info.publishdate = TPDateTime.ToString(TPDateTime.ToDateTime(info.publishdate));
            // Each '#'-separated part becomes a numbered list item. For example, "a#b" becomes
            // "<li>1. a</li><li>2. b</li><li></li>", ending with an empty item.
            string[] description = info.description.Split(new char[] { '#' });
            
            int index = 1;
            string result = "<li>";
            foreach (string d in description)
            {
                result += index.ToString() + ". " + d + "</li><li>";
                index++;
            }
            result += "</li>";
            info.description = result;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            return ser.Serialize(info);
        }

        private static string GetHostAndPort()
        {
            return ClientConstants.nowUseHost + ":" + ClientConstants.FENRERENPort.ToString(); 
        }

        [AjaxPro.AjaxMethod()]
        public string GetTAppInfoByAppNo(string appno)
        {

            ITAPPService service = ServiceFactory.getService<ITAPPService>();
            
            TAPPInfo info = service.GetTAppInfoByAppno(appno);
            if(info.publishdate.Length > 0)
            {
                info.publishdate = TPDateTime.ToString(TPDateTime.ToDateTime(info.publishdate));
            }
            string[] description = info.description.Split(new char[] { '#' });

            int index = 1;
            string result = "<li>";
            foreach (string d in description)
            {
                result += index.ToString() + ". " + d + "</li><li>";
                index++;
            }
            result += "</li>";
            info.description = result;
            JavaScriptSerializer ser = new JavaScriptSerializer();
            return ser.Serialize(info);
        }
        [AjaxPro.AjaxMethod()]
        public void StartUpgrade(string tapp)
        {
        }


        /// <summary>
        /// Returns true only when CompareTimeRes returns 0; any other result gives false.
        /// </summary>
        [AjaxPro.AjaxMethod()]
        public bool CanUpgrade()
        {
            IDogWrapper service = ServiceFactory.getService<IDogWrapper>();

            int hasExpiry = service.CompareTimeRes();

            if (0 == hasExpiry)
                return true;
            return false;
        }

    }
}
