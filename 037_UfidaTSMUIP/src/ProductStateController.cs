/*
 * Reports the SaaS subscription state of the current user's data source to the client through an
 * AjaxPro method. Product, user count, validity and dates come from the first row of the table
 * returned by the authentication service. isSuccess is always false and type is always 1. An empty
 * table makes Rows[0] throw.
 */
using System;
using System.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.EAP.CloudAuthentication.Interface;

namespace Ufida.T.SM.UIP
{
    public class ProductStateController
    {
        [AjaxPro.AjaxMethod()]
        public object GetProductState()
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            var saas = ServiceFactory.getService<ISaasAuthentication>();
            DataTable datatable = saas.GetSaasAuthenticationInfo(userInfo.DataSource);

            bool isSuccess = false;
            string message = string.Empty;

            // The state compares the expiry with today at midnight, so an expiry dated today still
            // gives the first state text.
            return new
            {
                isSuccess = isSuccess,
                type = 1,
                message = message,
                productInfo = new
                {
                    Productname = datatable.Rows[0]["Productname"].ToString(),
                    Usercount = datatable.Rows[0]["Users"].ToString(),
                    Validity = datatable.Rows[0]["ValidityLength"].ToString(),
                    Startdate = Convert.ToDateTime(datatable.Rows[0]["Startdate"].ToString()).ToShortDateString(),
                    Enddate = Convert.ToDateTime(datatable.Rows[0]["Expirydate"].ToString()).ToShortDateString(),
                    State = Convert.ToDateTime(datatable.Rows[0]["Expirydate"]) >= Convert.ToDateTime(DateTime.Now.ToShortDateString()) ? "正常" : "已过期"
                }
            };
        }
    }
}
