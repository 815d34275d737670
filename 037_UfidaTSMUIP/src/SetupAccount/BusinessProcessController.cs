/*
 * Serves the business-process step of account setup through three methods that client script can
 * call. OnlyCombine reads the stored function-enabled settings and reports whether the entry with
 * InfoID "321" holds "1". NextStepMethod turns the sales and purchase choices into six
 * AccInformationDTO records and stores them in AccountValue under BusinessProcessModel.
 * OnlyCombine reads that same store under a different key. GetDalreVikSpecialEditionType forwards
 * a question to IAccountService, which it resolves on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.SM.UIP.SetupAccount
{
    [AjaxPro.AjaxNamespaceAttribute("BusinessProcessController")]
    public class BusinessProcessController
    {
        /// <summary>
        /// Runs without access to ASP.NET session state. The result stays false unless a matching
        /// entry is found and holds exactly "1".
        /// </summary>
        [AjaxPro.AjaxMethodAttribute(AjaxPro.HttpSessionStateRequirement.None)]
        public  bool OnlyCombine()
        {
            bool result = false;

            // The cast throws InvalidCastException if the stored object is not an
            // IList<AccInformationDTO>, so this key must hold a list of that type.
            IList<AccInformationDTO> list = (IList<AccInformationDTO>)AccountValue.GetAccount(AccountEnum.FunctionEnabledSetModel);

            foreach (AccInformationDTO infoDto in list)
            {
                // Only the first entry whose InfoID equals "321", ignoring case, is examined, and
                // the loop breaks on it whatever its value. Its Value must be exactly "1": "1"
                // gives true, while "0", "true" or " 1" give false. A list with no such entry also
                // gives false.
                if (string.Equals(infoDto.InfoID, "321", StringComparison.OrdinalIgnoreCase))
                {
                    if (!(infoDto.Value == "1"))
                        break;
                    result = true;
                    break;                    
                }
            }
            return result;
        }


        /// <summary>
        /// 业务流程设置 执行时 调用
        /// </summary>
        /// <param name="DropDownListSalesval">销售下拉列表值</param>
        /// <param name="DropDownListBuyval">采购下拉列表值</param>
        /// <param name="cbSalesBusinessMangment">是否销售生成的蓝字出库单必须审核</param>
        /// <param name="cbBuyBusinessMangment">是否采购生成的蓝字入库单必须审核</param>
        [AjaxPro.AjaxMethodAttribute(AjaxPro.HttpSessionStateRequirement.None)]
        public  bool NextStepMethod(string DropDownListSalesval, string DropDownListBuyval, bool cbSalesBusinessMangment, bool cbBuyBusinessMangment,bool cbSales,bool cbBuy,bool rb1241, bool rb1251)
        {
            // One variable is reused for every sales record. Each assignment first creates a new
            // DTO, so records already added to the list are not changed.
            AccInformationDTO salesOption;
            List<AccInformationDTO> list = new List<AccInformationDTO>();
            //SA
            salesOption = new AccInformationDTO();
            salesOption.SysID = "SA";
            salesOption.InfoID = "122";
            salesOption.Name = "SAAccount";
            salesOption.Caption = ResourceHelper.GetResourceValue("Account", "Account2079");
            salesOption.Type = "enum";
            // The mapping is inverted: sales dropdown value "1" stores "0", and any other value,
            // null included, stores "1".
            salesOption.Value = DropDownListSalesval == "1" ? "0" : "1";
            salesOption.Default = "0";
            salesOption.IsVisible = true;
            salesOption.IsEnable = true;
            list.Add(salesOption);

            #region 采购
            {
                AccInformationDTO buyOption = new AccInformationDTO();
                buyOption.SysID = "PU";
                buyOption.InfoID = "123";
                buyOption.Name = "PUAccount";
                buyOption.Caption = ResourceHelper.GetResourceValue("Account", "Account2080");
                buyOption.Type = "enum";
                // Same inverted rule for purchase, keyed on "3": "3" stores "0" and anything else
                // stores "1".
                buyOption.Value = DropDownListBuyval == "3" ? "0" : "1";
                buyOption.Default = "0";
                buyOption.IsVisible = true;
                buyOption.IsEnable = true;
                list.Add(buyOption);

                //不启用销售
                if (DropDownListSalesval == "1")
                {
                    // This branch runs when the sales dropdown is "1". Record 99 takes the audit
                    // checkbox, and record 120 takes cbSales, again inverted (cbSales true stores
                    // "0"). Otherwise record 99 is forced to "1" and record 124 is written from
                    // rb1241. Exactly one of 120 and 124 is saved, and the inputs of the other
                    // branch are ignored.
                    salesOption = new AccInformationDTO();
                    salesOption.SysID = "SA";
                    salesOption.InfoID = "99";
                    salesOption.Name = "SAWorkflow";
                    salesOption.Caption = ResourceHelper.GetResourceValue("Account", "Account1327");
                    salesOption.Type = "enum";
                    salesOption.Value = cbSalesBusinessMangment ? "1" : "0";
                    salesOption.Default = "1";
                    salesOption.IsVisible = true;
                    salesOption.IsEnable = true;
                    list.Add(salesOption);

                    salesOption = new AccInformationDTO();
                    salesOption.SysID = "SA";
                    salesOption.InfoID = "120";
                    salesOption.Name = "SADefaultWorkflow";
                    salesOption.Caption = ResourceHelper.GetResourceValue("Account", "Account1248");
                    salesOption.Type = "enum";
                    salesOption.Value = cbSales ? "0" : "1";
                    salesOption.Default = "1";
                    salesOption.IsVisible = true;
                    salesOption.IsEnable = true;
                    list.Add(salesOption);
                    
                }
                else
                {
                    salesOption = new AccInformationDTO();
                    salesOption.SysID = "SA";
                    salesOption.InfoID = "99";
                    salesOption.Name = "SAWorkflow";
                    salesOption.Caption = ResourceHelper.GetResourceValue("Account", "Account1327");
                    salesOption.Type = "enum";
                    salesOption.Value = "1";
                    salesOption.Default = "1";
                    salesOption.IsVisible = true;
                    salesOption.IsEnable = true;
                    list.Add(salesOption);

                    salesOption = new AccInformationDTO();
                    salesOption.SysID = "SA";
                    salesOption.InfoID = "124";
                    salesOption.Name = "SAAccountDefaultWorkflow";
                    salesOption.Caption = ResourceHelper.GetResourceValue("Account", "Account2081");
                    salesOption.Type = "enum";
                    salesOption.Value = rb1241 ? "0" : "1";
                    salesOption.Default = "1";
                    salesOption.IsVisible = true;
                    salesOption.IsEnable = true;
                    list.Add(salesOption);
                }
                //不启用采购
                if (DropDownListBuyval == "3")
                {
                    // Mirror of the sales branch. Dropdown "3" writes 98 from
                    // cbBuyBusinessMangment and 121 from cbBuy. Any other value forces 98 to "1"
                    // and writes 125 from rb1251.
                    buyOption = new AccInformationDTO();
                    buyOption.SysID = "PU";
                    buyOption.InfoID = "98";
                    buyOption.Name = "PUWorkflow";
                    buyOption.Caption = ResourceHelper.GetResourceValue("Account", "Account1328");
                    buyOption.Type = "enum";
                    buyOption.Value = cbBuyBusinessMangment ? "1" : "0";
                    buyOption.Default = "1";
                    buyOption.IsVisible = true;
                    buyOption.IsEnable = true;
                    list.Add(buyOption);

                    buyOption = new AccInformationDTO();
                    buyOption.SysID = "PU";
                    buyOption.InfoID = "121";
                    buyOption.Name = "PUDefaultWorkflow";
                    buyOption.Caption = ResourceHelper.GetResourceValue("Account", "Account1249");
                    buyOption.Type = "enum";
                    buyOption.Value = cbBuy ? "0" : "1";
                    buyOption.Default = "1";
                    buyOption.IsVisible = true;
                    buyOption.IsEnable = true;
                    list.Add(buyOption);

                }
                else
                {
                    buyOption = new AccInformationDTO();
                    buyOption.SysID = "PU";
                    buyOption.InfoID = "98";
                    buyOption.Name = "PUWorkflow";
                    buyOption.Caption = ResourceHelper.GetResourceValue("Account", "Account1328");
                    buyOption.Type = "enum";
                    buyOption.Value = "1";
                    buyOption.Default = "1";
                    buyOption.IsVisible = true;
                    buyOption.IsEnable = true;
                    list.Add(buyOption);

                    buyOption = new AccInformationDTO();
                    buyOption.SysID = "PU";
                    buyOption.InfoID = "125";
                    buyOption.Name = "PUAccountDefaultWorkflow";
                    buyOption.Caption = ResourceHelper.GetResourceValue("Account", "Account2082");
                    buyOption.Type = "enum";
                    buyOption.Value = rb1251 ? "0" : "1";
                    buyOption.Default = "1";
                    buyOption.IsVisible = true;
                    buyOption.IsEnable = true;
                    list.Add(buyOption);

                }
            }
            #endregion 采购

            // The saved list always holds six records in this order: 122, 123, 99, 120 or 124, 98,
            // 121 or 125. Example: sales "1", purchase "2", cbSales false and rb1251 true give
            // record 120 the value "1" and record 125 the value "0".
            AccountValue.SaveAccount(AccountEnum.BusinessProcessModel, list);
            // Every path that gets here returns true. An exception from SaveAccount or a resource
            // lookup propagates instead of producing false.
            return true;
        }

        /// <summary>
        /// 是否是专版
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool GetDalreVikSpecialEditionType()
        {
            // The service is fetched from ServiceFactory on each call, and its answer is returned
            // unchanged.
            var _service = ServiceFactory.getService<IAccountService>();
            return _service.IsDalrevikType("");
        }
    }
}
