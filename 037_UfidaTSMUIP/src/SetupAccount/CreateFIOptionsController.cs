/*
 * Handles the accounting-information step of account setup. A single IIndustryType service,
 * obtained when the controller is constructed, backs every industry lookup. LoadData gathers the
 * industry type list into a dictionary through callMethod. DropDownListIndustryTypeSelect maps a
 * selected node at any level to its top-level industry type, and GetStepLength reads one type's
 * step length. NextStepMethod builds FI option records, saves the chosen industry type under
 * IndustryTypeDTO, and then saves the records under AccountOptionsModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.IndustryType.DTO;
using Ufida.T.SM.IndustryType.Interface;
namespace Ufida.T.SM.UIP.SetupAccount
{
    /// <summary>
    /// 创建会计信息
    /// </summary>
    [AjaxPro.AjaxNamespaceAttribute("CreateFIOptionsController")]
    public class CreateFIOptionsController
    {
        /// <summary>
        /// Initialized once per controller instance; every method in the class uses this same
        /// service reference.
        /// </summary>
        private IIndustryType industryTypeService = ServiceFactory.getService<IIndustryType>();

        /// <summary>
        /// 加载数据
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public  Dictionary<string, object> LoadData()
        {
            // Each key maps either to the loaded value or to the exception raised while loading
            // it, so the caller must check the value's type. The only key added is
            // "GetIndustryTypes".
            var result = new Dictionary<string, object>();

            // 加载可选行业类型
            this.callMethod("GetIndustryTypes", result, () => { return this.GetIndustryTypes(); });
            return result;
        }


        /// <summary>
        /// 获取行业类型列表
        /// </summary>
        private IList<IndustryTypeDTO> GetIndustryTypes()
        {
            return this.industryTypeService.GetIndustryTypeList();
        }


        /// <summary>
        /// 根据Code获取行业类型
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public IndustryTypeDTO GetIndustryTypeByCode(string industryTypeCode)
        {
            return this.industryTypeService.GetIndustryTypeByCode(industryTypeCode); // 按code获取行业类型
        }


        /// <summary>
        /// 设定行业类型下拉框选项
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public  string DropDownListIndustryTypeSelect(string selectID)
        {
            // Walks the three-level tree: industry type, its subject classes, then their subjects,
            // comparing each ID's string form with selectID. The first match at any level returns
            // the ID of the industry type that owns it: for example, a subject ID found under
            // industry type 5 returns "5". When nothing matches, selectID itself is returned. The
            // full list is fetched from the service on every call.
            foreach (IndustryTypeDTO indusTypeDto in this.industryTypeService.GetIndustryTypeList())
            {
                if (indusTypeDto.ID.ToString() == selectID) //选中顶层节点
                {
                    return indusTypeDto.ID.ToString();
                }

                foreach (SubjectClassDTO subClassDto in indusTypeDto.SubjectClass)
                {
                    if (subClassDto.ID.ToString() == selectID) //选中原处显示第二级父节点
                    {
                        return indusTypeDto.ID.ToString();
                    }

                    foreach (SubjectDTO subjectDto in subClassDto.Subject)
                    {
                        if (subjectDto.ID.ToString() == selectID) //选中原处显示第三级父节点
                        {
                            return indusTypeDto.ID.ToString();
                        }
                    }
                }
            }

            return selectID;
        }


        /// <summary>
        /// 获取科目步长
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public  string GetStepLength(string selectCode)
        {
            IndustryTypeDTO indusTypeDto = this.industryTypeService.GetIndustryTypeByCode(selectCode);
            // A code with no matching industry type yields an empty string instead of null.
            if (indusTypeDto!=null)
                return indusTypeDto.StepLength;
            return string.Empty;
        }

        /// <summary>
        /// 获得表格控件选项
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public  List<EnumItem> GetControlVisibleStatus()
        {
            // Unlike the business-options step, visibility here comes from
            // OptionsPage.GetAccountOptions.
            return OptionsPage.GetControlVisibleStatusByOptions(OptionsPage.GetAccountOptions());
        }

        /// <summary>
        /// 会计信息设置 执行时调用
        /// </summary>
        /// <param name="cbNeedApprove">凭证审核后才能记账</param>
        /// <param name="cbNeedSign">出纳签字后才能付款</param>
        /// <param name="cbIsSetAccountCodingByTradeKind">启用</param>
        /// <param name="docType">凭证类别管理方式</param>
        /// <param name="codingLevel">科目编码级次</param>
        /// <param name="industryCode">行业类型</param>
        [AjaxPro.AjaxMethodAttribute]
        public  void NextStepMethod(bool cbNeedApprove, bool cbNeedSign, bool cbIsSetAccountCodingByTradeKind, string docType, string codingLevel, string industryCode)
        {

            AccInformationDTO accDto;
            IList<AccInformationDTO> list = new List<AccInformationDTO>();

            // These are the option names in use. The four guarded records below are added only
            // when their name appears here.
            IList<string> names = OptionsPage.GetName();

            #region 会计

            //凭证审核后才能记账
            if (names.Contains("IsBookkeepOnlyWhenVoucherAudit"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "FI";
                accDto.InfoID = "443";
                accDto.Name = "IsBookkeepOnlyWhenVoucherAudit";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2048");
                accDto.Type = "bool";
                accDto.Value = cbNeedApprove ? "1" : "0";
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }


            //出纳签字后才能付款
            if (names.Contains("IsPayOnlyWhenCashierSignature"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "FI";
                accDto.InfoID = "444";
                accDto.Name = "IsPayOnlyWhenCashierSignature";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2049");
                accDto.Type = "bool";
                accDto.Value = cbNeedSign ? "1" : "0";
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }


            //科目编码区分行业
            if (names.Contains("IsSetAccountCodingByTradeKind"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "FI";
                accDto.InfoID = "459";
                accDto.Name = "IsSetAccountCodingByTradeKind";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2053");
                accDto.Type = "bool";
                accDto.Value = cbIsSetAccountCodingByTradeKind ? "1" : "0";
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }

            //凭证类别管理方式
            if (names.Contains("DocType"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "FI";
                accDto.InfoID = "460";
                accDto.Name = "DocType";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2059");
                accDto.Type = "enum";
                accDto.Value = docType;
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }

            //科目编码级次长度
            accDto = new AccInformationDTO();
            // The coding-level record and the trade-kind record are added whatever names holds.
            // codingLevel is stored as the raw string sent by the client.
            accDto.SysID = "FI";
            accDto.InfoID = "442";
            accDto.Name = "AccountCodingLevelItemLength";
            accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2057");
            accDto.Type = "string";
            accDto.Value = codingLevel;
            accDto.Default = "0";

            accDto.IsVisible = true;
            accDto.IsEnable = true;
            list.Add(accDto);

            //行业类型
            IndustryTypeDTO industryType = this.GetIndustryTypeByCode(industryCode);
            // The industry type is looked up by code and saved as returned, with no null check,
            // before the option list is saved. It goes under its own key, separate from the
            // TradeKind record, which keeps the code as a string.
            AccountValue.SaveAccount(AccountEnum.IndustryTypeDTO, industryType);

            //行业类型编码
            accDto = new AccInformationDTO();
            accDto.SysID = "FI";
            accDto.InfoID = "458";
            accDto.Name = "TradeKind";
            accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2051");
            accDto.Type = "enum";
            accDto.Value = industryCode;
            accDto.Default = "0";

            accDto.IsVisible = true;
            accDto.IsEnable = true;
            list.Add(accDto);

            #endregion

            // The option records are saved in one call after the industry type, so a failure here
            // leaves the industry type already stored.
            AccountValue.SaveAccount(AccountEnum.AccountOptionsModel, list);
        }

        /// <summary>
        /// Runs method and stores its result under name, or stores the exception it threw.
        /// Dictionary.Add throws ArgumentException for a key already present. In that case the
        /// first Add fails inside the try, the catch tries to add the same key again, and that
        /// second ArgumentException escapes to the caller.
        /// </summary>
        private void callMethod(string name, Dictionary<string, object> dic, Func<object> method)
        {
            try
            {
                object result = method.Invoke();
                dic.Add(name, result);
            }
            catch (Exception ex)
            {
                dic.Add(name, ex);
            }
        }
    }
}
