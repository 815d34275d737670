/*
 * Serves AJAX calls for the electronic-invoice settings of the current account. Load returns the
 * tax number, company name and the three stored values: app id, certificate path and PIN. Save
 * stores the app id, an encrypted PIN and a certificate path under ~/UserFiles named
 * "{appid}_{certfile}", then writes an operation log. TestConnect waits for that certificate file
 * and signs a JSON request with it. It posts the request to the invoice service's test endpoint
 * and returns a resource message or the remote message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Encrypt;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.CommonDTO.SystemManagement;
using Ufida.T.EAP.CommonInterface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Net;
using Ufida.T.SM.CommonInterface;
using Ufida.T.UIP.Base.ExceptionHandler;

namespace Ufida.T.SM.UIP.UA
{
    [AjaxNamespace("EInvoiceSettingController")]
    public class EInvoiceSettingController
    {
        [AjaxMethod]
        public Dictionary<string, object> Load()
        {
            var ret = new Dictionary<string, object>();
            var userInfo = TPContext.Current.User as UserInfo;
            if (userInfo != null)
            {
                IAccount account = ServiceFactory.getService<IAccount>();
                var accountInfo = account.GetAccountByDSName(userInfo.DataSource);
                if (accountInfo != null)
                {
                    // Tax number and company name come from the account tied to the current user's
                    // data source.
                    ret.Add("TaxPlayerId", accountInfo.TaxNum);
                    ret.Add("OrgName", accountInfo.CompanyName);
                }

                var eleConfig = account.GetEInvoiceInfo(userInfo.DataSource);

                // Only a list of exactly three entries is used, in the order app id, certificate,
                // PIN; any other count leaves those keys out of the result.
                if (eleConfig != null && eleConfig.Count == 3)
                {

                    ret.Add("AppID", eleConfig[0]);
                    ret.Add("CertFile", eleConfig[1]);
                    ret.Add("Pin", eleConfig[2]);
                }
            }

            return ret;
        }

        [AjaxMethod]
        public bool Save(string appid, string certfile, string pin)
        {
            bool ret = true;
            var oriAppid = string.Empty;
            var oriCertfile = string.Empty;
            IAccount account = ServiceFactory.getService<IAccount>();
            try
            {
                // Save reads the existing configuration with an empty data-source name, whereas
                // Load passes the user's data source.
                IList<string> eleInvoiceConfig = account.GetEInvoiceInfo(string.Empty);
                if (eleInvoiceConfig != null && eleInvoiceConfig.Count == 3)
                {
                    oriAppid = eleInvoiceConfig[0];
                    oriCertfile = eleInvoiceConfig[1];
                }

                // For example, appid "A1" and certfile "c.pfx" map "~/UserFiles/A1_c.pfx" to a
                // physical path.
                var fileName = string.Format("{0}_{1}", appid, certfile);
                var certPath = HttpContext.Current.Server.MapPath("~/UserFiles/" + fileName);
                // When the certificate name is unchanged but the app id differs, the path keeps
                // the previous app id as prefix, so the file already stored under that name stays
                // referenced.
                if (!string.IsNullOrEmpty(oriCertfile) && oriCertfile == certfile && !string.IsNullOrEmpty(oriAppid) && oriAppid != appid)//appid变化 证书不变化
                {
                    fileName = string.Format("{0}_{1}", oriAppid, certfile);
                    certPath = HttpContext.Current.Server.MapPath("~/UserFiles/" + fileName);
                }

                EncryptUtils util = new EncryptUtils();
                // The PIN is encrypted before storage, and the certificate is stored as a path,
                // not as file content.
                account.UpdateEInvoiceInfo(appid, util.Encrypto(pin), certPath);
                WriteOperationLog();
            }
            catch (Exception)
            {
                ret = false;
                // The exception propagates to the caller, so no false result is returned in that
                // case.
                throw;
            }

            return ret;
        }

        private bool CAExist(string newPath)
        {
            if (File.Exists(newPath))
            {
                return true;
            }
            else
            {
                // Polls once per second, so the call can block the request thread for about ten
                // seconds before giving up.
                var defaultTimeoutSecond = 10;//默认等待10秒
                var second = 0;
                while (second < defaultTimeoutSecond)
                {
                    Thread.Sleep(1000);//睡眠1秒
                    if (File.Exists(newPath))
                    {
                        return true;
                    }
                    second++;
                }
            }

            return false;
        }

        private void WriteOperationLog()
        {
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            IOperationLogService operationLogService = ServiceFactory.getService<IOperationLogService>();
            // The log entry uses the "Change" caption of the "OperationType" enum under code
            // SYS0406.
            string operationCaption = enumService.getEnumValue("OperationType", "Change").Name;
            operationLogService.AddLog(BringType.Bring, "SYS", "SYS0406", operationCaption, Status.Status1, "", "");
        }

        [AjaxMethod]
        public string TestConnect(string appid, string taxpalyerid, string certfile, string pin)
        {
            IAccount accountService = ServiceFactory.getService<IAccount>();

            // This default message remains the result when the service returns an empty response.
            string ret = global::ResourceHelper.GetResourceValue("SM", "SM_EInvoice_001");
            try
            {
                var fileName = String.Format("{0}_{1}", appid, certfile);
                // The path is built from the app id passed in, without the previous-app-id
                // adjustment that Save applies.
                string certPath = HttpContext.Current.Server.MapPath("~/UserFiles/" + fileName);

                //保证要上传的证书，已经上传到服务器上了
                var fileExist = CAExist(certPath);

                //进行连通性测试 ,纳税人识别号优先使用调用者传的，如果没有传从账套信息获取
                if (string.IsNullOrEmpty(taxpalyerid))
                {
                    // If there is no current user, this throws, and the catch below returns the
                    // exception text.
                    var user = TPContext.Current.User as UserInfo;
                    taxpalyerid = accountService.GetAccountByDSName(user.DataSource).TaxNum;
                }

                var client = new TRestClientInvoice();
                ITRestRequest request = new TRestRequest();
                request.Resource = "invoiceclient-web/api/base/testconnection";
                // The body is {"nsrsbh": tax number}, and the app id travels separately as a
                // query-string parameter.
                string jsonData = AjaxPro.JavaScriptSerializer.Serialize(new Dictionary<string, object>() { { "nsrsbh", taxpalyerid } });
                request.AddParameter("application/json", jsonData, TParameterType.RequestBody);
                request.AddParameter("appid", appid, TParameterType.QueryString);
                request.Method = TMethod.POST;
                //签名
                request = client.AddSignHeader(request, "sign", jsonData, certPath, pin);
                var httpret = client.Execute(request);
                if (!string.IsNullOrEmpty(httpret))
                {
                    var invoiceResultObject = JavaScriptDeserializer.DeserializeFromJson<InvoiceResultObject>(httpret);
                    ret = invoiceResultObject.msg;
                    // Only the code "0000" is replaced by the success resource text; otherwise the
                    // service's own msg is returned.
                    if (invoiceResultObject.code == "0000")
                    {
                        ret = global::ResourceHelper.GetResourceValue("SM", "SM_EInvoice_002");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including signing or deserialization, is returned as its exception
                // text in place of a result.
                ret = ex.Message;
            }
            return ret;
        }
    }
}
