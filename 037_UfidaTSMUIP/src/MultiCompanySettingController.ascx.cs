/*
 * Serves the multi-company settings dialog through AjaxPro. Load validates the current account id
 * and collects the other accounts that can be linked to it. Those accounts share the version and
 * version number but have a different id and data source, and in a cloud deployment they are
 * limited to the user's card. Load also returns the existing links as one text. Save passes the
 * chosen links to the account service and reports success or the error message. Both methods use
 * the shared accountSvc field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanmeria.TP.SM.UIP;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.UIP.Base;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Data;
using System.Data;
using Ufida.T.EAP.Aop.Server;
using AjaxPro;

namespace Ufida.T.SM.UIP
{
    [AjaxNamespace("MultiCompanySettingController")]
    public class MultiCompanySettingController
    {
        #region Ajax方法
        /// <summary>
        ///获取可设置的子账套数据
        /// </summary>
        [AjaxMethod]
        public object Load(string currentAccId, string currentAcc, string currentDsName, string currentVersion, string currentVersionNo)
        {
            // A non-GUID id returns null before any service call.
            if (!IsGuidByParse(currentAccId))
                return null;
            List<AccountStruct> models = new List<AccountStruct>();
            UserInfo info = TPContext.Current.User as UserInfo;
            string versionType = Convert.ToString(info.VersionType);
            string tenantId = info.TenantId;
            string cardNumber = info.CardNo;
            string cacNum = info.CDKey;
            TPDeployment.DeploymentType type = ServerConstants.GetDeploymentType();
            var data = accountSvc.GetTenantVersionAllAccount(tenantId, versionType).DataTable;
            List<string> accIdList = new List<string>();
            // 直接获取
            if (type == TPDeployment.DeploymentType.Cloud && !string.IsNullOrEmpty(cardNumber))
            {
                accIdList = accountSvc.GetAccountIdListByCardNo(cardNumber);
            }

            if (data != null)
            {

                foreach (DataRow dr in data.Rows)
                {
                    var accountId = dr["ID"].ToString();
                    var dsName = dr["DsName"].ToString();
                    var version = dr["Version"].ToString();
                    var versionNo = dr["VersionNo"].ToString();
                    // A candidate must differ from the current account in both id and data source,
                    // and match its version and version number exactly.
                    if (accountId != currentAccId && dsName != currentDsName && version == currentVersion && versionNo == currentVersionNo)
                    {
                        //账套ID
                        AccountStruct model = new AccountStruct();
                        model.AccountID = dr["ID"];
                        model.Memo = dr["cAcc_Num"].ToString().PadLeft(6, '0');
                        model.DsName = dsName;
                        model.AccountName = dr["cAcc_Name"].ToString();
                        model.VersionNum = dr["VersionNo"].ToString();
                        model.AccountAdminName = dr["cAcc_MasterName"].ToString();
                        // Convert.ToInt32 throws on a DBNull year, which fails the whole Load
                        // call.
                        model.Year = Convert.ToInt32(dr["iYear"]);
                        if (type == TPDeployment.DeploymentType.Cloud)
                        {
                            if (accIdList.Contains(dr["ID"].ToString()))
                                models.Add(model);
                        }
                        else
                            models.Add(model);
                    }
                }
            }

            string temp = String.Empty;
            //获取被设置账套账套关系
            foreach (var item in accountSvc.GetMultiCompanyList(currentAccId, false))
            {
                temp += string.Format("[{0}]{1},", item.Code, item.Name);
            }

            //去最后一个逗号
            temp = temp.TrimEnd(',');

            // The client reads the anonymous object's property names appDataList, type and
            // bingArray as written.
            return new { appDataList = models, type = type.ToString(), bingArray = temp };
        }

        private bool IsGuidByParse(string strSrc)
        {
            Guid result = Guid.Empty;
            // TryParse returns false for null or any text that is not a GUID in a standard format.
            bool isSuccess = Guid.TryParse(strSrc, out result);
            return isSuccess;
        }


        /// <summary>
        /// 保存当前账套
        /// </summary>
        [AjaxMethod]
        public object Save(string curAccId, string subCompany)
        {
            bool saved = true;
            string strMessage = "success";
            try
            {
                // The flag carries UpdateMultiCompany's result; on an exception it is false,
                // Message holds the error text, and the exception handler is also run.
                saved = accountSvc.UpdateMultiCompany(curAccId, subCompany);
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
                saved = false;
                Ufida.T.UIP.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }
            return new { flag = saved, Message = strMessage };
        }

        /// <summary>
        /// 获取账套服务
        /// </summary>
        private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount accountSvc = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();

        #endregion

    }
}
