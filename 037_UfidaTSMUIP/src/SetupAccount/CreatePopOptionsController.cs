/*
 * Collects the choices made on the options step of the new-account popup and stores them through
 * AccountValue.SaveAccount under four keys: currency, general options, industry type and finance
 * options. NextStepMethod builds AccInformationDTO records, each with a system id, info id, name,
 * localized caption, type tag, string value and default. Most records are added only when
 * OptionsPage.GetName() lists that option name, but the coding-level and industry-type finance
 * records are always added. Both public methods are exposed to browser script through AjaxPro, and
 * GetControlVisibleStatus tells the client which controls to show.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountInfo.Interface;
using Ufida.T.SM.IndustryType.DTO;
using Ufida.T.SM.IndustryType.Interface;
using Ufida.T.SM.Interface;
using AjaxPro;
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.UIP.SetupAccount
{
    /// <summary>
    /// 新建账套弹窗选项卡
    /// </summary> 
    [AjaxPro.AjaxNamespace("CreatePopOptionsController")]
    public class CreatePopOptionsController
    {
        /// <summary>
        /// 下一步的方法
        /// </summary>
        [AjaxPro.AjaxMethod]
        public void NextStepMethod(string tbCurrencyCode, string tbCurrencyName, string tbCurrencySymbol, string rblValuationMode, string rcbQuantityNum, string rcbUnitNum, string rcbConversionNum,
            bool cbIsSetAccountCodingByTradeKind, string docType, string codingLevel, string industryCode, string rcbDiscountRateDecimalDigits)
        {

            #region 客户端基本设置
            //币种
            CurrencyStruct company = new CurrencyStruct();
            // The currency code, name and symbol are copied as received, with no checks on empty
            // or null text.
            company.Code = tbCurrencyCode;
            company.Name = tbCurrencyName;
            company.currencySign = tbCurrencySymbol;
            // The currency is saved before any option is built, so it is already stored if a later
            // step throws.
            AccountValue.SaveAccount(AccountEnum.Money, company);
            #endregion

            #region 服务端设置参数
            // This list gates each option record below; when a name is missing from it, that
            // record is not built, so the saved list can be shorter or even empty.
            IList<string> optionNames = OptionsPage.GetName();
            IList<AccInformationDTO> optionList = new List<AccInformationDTO>();

            //标准的InformationId
            //计价方式
            if (optionNames.Contains("PriceMode"))
            {
                // Price mode keeps the raw selected string from the client with type "enum" and
                // default "1"; the string is not checked against allowed values here.
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "ST";
                accInformation.InfoID = "37";
                accInformation.Name = "PriceMode";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account1307");  //计价方式
                accInformation.Type = "enum";
                accInformation.Value = rblValuationMode;
                accInformation.Default = "1";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                optionList.Add(accInformation);
            }
            //数量精度位数
            if (optionNames.Contains("QuantityPrecision"))
            {
                // The precision records store the selected digit count as text under type "int";
                // for example, a choice of 4 is stored as "4" with default "2", and no conversion
                // to a number happens in this method.
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "UA";
                accInformation.InfoID = "7";
                accInformation.Name = "QuantityPrecision";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account1297");  //数量精度位数
                accInformation.Type = "int";
                accInformation.Value = rcbQuantityNum;
                accInformation.Default = "2";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                optionList.Add(accInformation);
            }
            //单价精度位数
            if (optionNames.Contains("PricePrecision"))
            {
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "UA";
                accInformation.InfoID = "8";
                accInformation.Name = "PricePrecision";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account1298");  //单价精度位数
                accInformation.Type = "int";
                accInformation.Value = rcbUnitNum;
                accInformation.Default = "2";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                optionList.Add(accInformation);
            }
            //折算率精度位数
            if (optionNames.Contains("ProportionRatePrecision"))
            {
                // The conversion-rate precision differs from the other precision settings by its
                // default of "6" instead of "2".
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "UA";
                accInformation.InfoID = "11";
                accInformation.Name = "ProportionRatePrecision";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account1299");  //折算率精度位数
                accInformation.Type = "int";
                accInformation.Value = rcbConversionNum;
                accInformation.Default = "6";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                optionList.Add(accInformation);
            }
            //折扣显示位数后
            if (optionNames.Contains("DiscountRateDecimalDigits"))
            {
                // This record is filed under system id "SM", while the other precision records use
                // "UA".
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "SM";
                accInformation.InfoID = "399";
                accInformation.Name = "DiscountRateDecimalDigits";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account2087");  //折扣显示位数后
                accInformation.Type = "int";
                accInformation.Value = rcbDiscountRateDecimalDigits;
                accInformation.Default = "2";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                optionList.Add(accInformation);
            }


            // value直接字符串写入，在内存中的数据要相对应的转换成type类型
            AccountValue.SaveAccount(AccountEnum.OptionsModel, optionList);
            #endregion
            #region 财务相关的初始值
            // Finance settings go into a separate list that is saved under
            // AccountEnum.AccountOptionsModel, not with the general options above.
            IList<AccInformationDTO> financeOptionList = new List<AccInformationDTO>();
            IList<string> list3 = OptionsPage.GetName();
            //标准的InformationId
            if (optionNames.Contains("IsSetAccountCodingByTradeKind"))
            {
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "FI";
                accInformation.InfoID = "459";
                accInformation.Name = "IsSetAccountCodingByTradeKind";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account2053");  //是否按照行业设置科目编码
                accInformation.Type = "bool";
                // The checkbox is stored as text: checked becomes "1" and unchecked becomes "0",
                // which also matches the default.
                accInformation.Value = cbIsSetAccountCodingByTradeKind ? "1" : "0";
                accInformation.Default = "0";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                financeOptionList.Add(accInformation);
            }
            // The document type is still gated by the name list fetched at the start of the
            // method.
            if (optionNames.Contains("DocType"))
            {
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "FI";
                accInformation.InfoID = "460";
                accInformation.Name = "DocType";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account2059");  //账套参照的单据类型
                accInformation.Type = "enum";
                accInformation.Value = docType;
                accInformation.Default = "0";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                financeOptionList.Add(accInformation);
            }
            {
                // This block has no name check, so the coding-level record is always added; its
                // value is the client string as given, typed "string".
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "FI";
                accInformation.InfoID = "442";//启用科目编码级次
                accInformation.Name = "AccountCodingLevelItemLength";//启用科目编码级次
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account2057");  //启用科目编码级次
                accInformation.Type = "string";
                accInformation.Value = codingLevel;
                accInformation.Default = "0";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                financeOptionList.Add(accInformation);
            }
            {
                //保存行业信息
                IndustryTypeDTO industryTypeDTO = GetIndustryTypeByCode(industryCode);
                // The industry DTO found for the code is stored under its own key, while the
                // TradeKind record below keeps only the raw code string.
                AccountValue.SaveAccount(AccountEnum.IndustryTypeDTO, industryTypeDTO);
                AccInformationDTO accInformation = new AccInformationDTO();
                accInformation.SysID = "FI";
                accInformation.InfoID = "458";
                accInformation.Name = "TradeKind";
                accInformation.Caption = ResourceHelper.GetResourceValue("Account", "Account2051");  //行业类型
                accInformation.Type = "enum";
                accInformation.Value = industryCode;
                accInformation.Default = "0";
                accInformation.IsVisible = true;
                accInformation.IsEnable = true;
                financeOptionList.Add(accInformation);
            }
            // value直接字符串写入，在内存中的数据要相对应的转换成type类型
            AccountValue.SaveAccount(AccountEnum.AccountOptionsModel, financeOptionList);
            #endregion
        }
        /// <summary>
        /// Resolves an industry code to its full industry-type record for NextStepMethod.
        /// </summary>
        private IndustryTypeDTO GetIndustryTypeByCode(string industryTypeCode)
        {
            // The IIndustryType service is fetched from ServiceFactory on each call, and the code
            // is passed through unchanged.
            return ServiceFactory.getService<IIndustryType>().GetIndustryTypeByCode(industryTypeCode);
        }

        //控件的可见状态 
        [AjaxPro.AjaxMethod]
        public List<EnumItem> GetControlVisibleStatus()
        {
            // The current popup options are passed in to derive the visibility of each control,
            // and the resulting EnumItem list is returned to the client as is.
            return OptionsPage.GetControlVisibleStatusByOptions(OptionsPage.GetPopOptions());
        }
    }
}
