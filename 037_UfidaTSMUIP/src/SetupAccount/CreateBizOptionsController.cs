/*
 * Handles the business-options step of account setup. CheckCurrency asks ICurrencyService to
 * validate a currency and turns a thrown exception into a message string. NextStepMethod first
 * stores the currency in AccountValue under Money. It then builds AccInformationDTO records only
 * for option names returned by OptionsPage.GetName, adds two records unconditionally, and stores
 * that list under OptionsModel. GetControlVisibleStatus derives the client's control visibility
 * from OptionsPage.GetOptions, so both the page shown and the records saved follow OptionsPage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.SM.UIP.SetupAccount
{
    /// <summary>
    /// 创建业务选项
    /// </summary>
    [AjaxPro.AjaxNamespaceAttribute("CreateBizOptionsController")]
    public class CreateBizOptionsController
    {
        /// <summary>
        /// 检查币种
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public string CheckCurrency(string code, string name, string sign)
        {
            // The three inputs are copied as given, with no trimming or checks here; all
            // validation is left to the currency service.
            CurrencyDTO currencyDto = new CurrencyDTO();
            currencyDto.Code = code;
            currencyDto.Name = name;
            currencyDto.CurrencySign = sign;

            // The service is resolved outside the try block, so a failure while resolving it
            // propagates to the caller instead of being returned as text.
            ICurrencyService currencyService = ServiceFactory.getService<ICurrencyService>();
            try
            {
                // A null return means there is no message; text is returned only from the catch
                // blocks below.
                if (currencyService.CheckCurrency(currencyDto))
                {
                    return null;
                }
            }
            catch (BusinessException ex)
            {
                // The exception's ErrorCode is the key looked up in the "AA" resource group.
                // Appending string.Empty turns a null lookup into "", so a missing or an empty
                // resource both fall back to ex.Message. Otherwise the resource text is a format
                // pattern filled from OperatingValue: for example, a pattern "{0} exists" with
                // OperatingValue "USD" gives "USD exists".
                string MsgCode = ResourceHelper.GetResourceValue("AA", ex.ErrorCode);

                if ((MsgCode + string.Empty) != string.Empty)
                {
                    return string.Format(MsgCode, ex.OperatingValue);
                }
                else
                {
                    return ex.Message;
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        ///  创建会计信息 执行时调用
        /// </summary>
        /// <param name="tbCurrencyCode">币种编码</param>
        /// <param name="tbCurrencyName">币种名称</param>
        /// <param name="tbCurrencySymbol">币种符号</param>
        /// <param name="cbPartnerClass">按合作方</param>
        /// <param name="cbProjectInfoClass">按项目</param>
        /// <param name="cbInventoryClass">按存货客户供应商</param>
        /// <param name="cbMultiCurrency">多币种</param>
        /// <param name="rblValuationMode">计价方式</param>
        /// <param name="DropDownListValuation">计价周期</param>
        /// <param name="rcbQuantityNum">数量小数位</param>
        /// <param name="rcbExchangeNum">汇率位</param>
        /// <param name="rcbUnitNum">单价</param>
        /// <param name="rcbConversionNum">折算比</param>
        /// <param name="rcbDeprRateDecimalDigits">折旧率精度</param>
        /// <param name="rcbfinishedNum">成品率小数位</param>
        /// <param name="rcbWearNum">损耗率精度</param>
        /// <param name="rcbDiscountRateDecimalDigits">折扣率位数</param>
        [AjaxPro.AjaxMethodAttribute]
        public void NextStepMethod(string tbCurrencyCode, string tbCurrencyName, string tbCurrencySymbol, bool cbPartnerClass, bool cbProjectInfoClass, bool cbInventoryClass, bool cbMultiCurrency, string rblValuationMode,bool rbValuationTime, string txtPriceTimeTick,string DropDownListValuationClass, string DropDownListValuation, string txtPriceTimeTickForFullMonAvg, string DropDownListValuationClassForFullMonAvg, string DropDownListValuationForFullMonAvg, string rcbQuantityNum, string rcbInvoicePriceIntegeration,string rcbInvoiceNum, string rcbExchangeNum,string rcbPriceIntegeration, string rcbUnitNum, string rcbConversionNum, string rcbDeprRateDecimalDigits, string rcbfinishedNum, string rcbWearNum, string rcbDiscountRateDecimalDigits)
        {
            // The currency is saved under its own key before any option record is built. It stays
            // stored even if building or saving the option list later throws.
            CurrencyStruct cs = new CurrencyStruct();
            cs.Code = tbCurrencyCode;
            cs.Name = tbCurrencyName;
            cs.currencySign = tbCurrencySymbol;

            AccountValue.SaveAccount(AccountEnum.Money, cs);

            #region 账务


            // names lists the option names in use. Each guarded block below adds its records only
            // when its name appears in this list, so the inputs for absent options are ignored.
            IList<string> names = OptionsPage.GetName();

            // Records are collected here and saved in one call at the end. None of them is saved
            // if an exception occurs before that call.
            IList<AccInformationDTO> list = new List<AccInformationDTO>();

            AccInformationDTO accDto;
            if (names.Contains("IsPartnerClass"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "AA";
                accDto.InfoID = "48";
                accDto.Name = "IsPartnerClass";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1323");
                accDto.Type = "bool";
                // Boolean options are stored as the strings "1" and "0"; every bool record in this
                // method uses that encoding.
                accDto.Value = cbPartnerClass ? "1" : "0";
                accDto.Default = "1";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("IsInventoryClass"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "AA";
                accDto.InfoID = "47";
                accDto.Name = "IsInventoryClass";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1324");
                accDto.Type = "bool";
                accDto.Value = cbInventoryClass ? "1" : "0";
                accDto.Default = "1";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("IsMultiCurrency"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "1";
                accDto.Name = "IsMultiCurrency";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1325");
                accDto.Type = "bool";
                accDto.Value = cbMultiCurrency ? "1" : "0";
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("PriceMode"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "37";
                accDto.Name = "PriceMode";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1307");
                accDto.Type = "enum";
                // The valuation mode is stored exactly as the client sent it; nothing here limits
                // it to known values.
                accDto.Value = rblValuationMode;
                accDto.Default = "1";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            // This one name controls seven records: 55, 56, 415, 416, 368, 369 and 370. When
            // rbValuationTime is true, record 55 stores "0" and the other six take the fixed
            // values "00:00", "1", "1", "2", "31" and "23:59", ignoring the text and dropdown
            // inputs. When it is false, 55 stores "1" and the six come from txtPriceTimeTick, the
            // two valuation dropdowns and the three FullMonAvg inputs.
            if (names.Contains("PriceOpportunity"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "55";
                accDto.Name = "PriceOpportunity";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1310");
                accDto.Type = "enum";
                accDto.Value = rbValuationTime ? "0" : "1";
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "56";
                accDto.Name = "PriceTimeTick";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1326");
                accDto.Type = "string";
                accDto.Value =  rbValuationTime ? "00:00" : txtPriceTimeTick;
                accDto.Default = "00:00";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);

                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "415";
                accDto.Name = "AccountValueCycleType";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2040");
                accDto.Type = "enum";
                // Example: rbValuationTime false with DropDownListValuationClass "3" and
                // DropDownListValuation "7" stores "3" for record 415 and "7" for record 416. With
                // rbValuationTime true, both records store "1", and record 415 then differs from
                // its default of "2".
                accDto.Value = rbValuationTime ? "1" : DropDownListValuationClass;
                accDto.Default = "2";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);

                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "416";
                accDto.Name = "AccountValueCycle";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2041");
                accDto.Type = "int";
                accDto.Value = rbValuationTime ? "1" : DropDownListValuation;
                accDto.Default = "1";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);

                // The three FullMonAvg records use literal captions instead of resource keys. With
                // rbValuationTime true, each of them stores exactly its default value.
                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "368";
                accDto.Name = "PriceCycleTypeForFullMonAvg";
                accDto.Caption = "全月平均计价周期类型";
                accDto.Type = "enum";
                accDto.Value = rbValuationTime ? "2" : DropDownListValuationClassForFullMonAvg;
                accDto.Default = "2";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);

                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "369";
                accDto.Name = "PriceCycleForFullMonAvg";
                accDto.Caption = "全月平均计价周期";
                accDto.Type = "int";
                accDto.Value = rbValuationTime ? "31" : DropDownListValuationForFullMonAvg;
                accDto.Default = "31";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);

                accDto = new AccInformationDTO();
                accDto.SysID = "ST";
                accDto.InfoID = "370";
                accDto.Name = "PriceTimeTickForFullMonAvg";
                accDto.Caption = "全月计价时间点";
                accDto.Type = "string";
                accDto.Value = rbValuationTime ? "23:59" : txtPriceTimeTickForFullMonAvg;
                accDto.Default = "23:59";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("QuantityPrecision"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "7";
                accDto.Name = "QuantityPrecision";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1297");
                accDto.Type = "int";
                // Precision settings are passed through as the raw strings from the client.
                // Nothing here parses them, so a non-numeric value is saved as sent, and Type
                // "int" only labels it.
                accDto.Value = rcbQuantityNum;
                accDto.Default = "2";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("InvoicePriceIntegeration"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "576";
                accDto.Name = "InvoicePriceIntegeration";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1300a");
                accDto.Type = "int";
                accDto.Value = rcbInvoicePriceIntegeration;
                accDto.Default = "7";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("InvoicePricePrecision"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "9";
                accDto.Name = "InvoicePricePrecision";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1300");
                accDto.Type = "int";
                accDto.Value = rcbInvoiceNum;
                accDto.Default = "4";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            // Exchange-rate precision needs both the name and multi-currency on. With
            // cbMultiCurrency false, the record is left out and rcbExchangeNum is ignored, even
            // when the name is listed.
            if (names.Contains("ExchangeRatePrecision")&&cbMultiCurrency==true)
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "10";
                accDto.Name = "ExchangeRatePrecision";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1301");
                accDto.Type = "int";
                accDto.Value = rcbExchangeNum;
                accDto.Default = "4";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("PriceIntegeration"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "575";
                accDto.Name = "PriceIntegeration";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1298a");
                accDto.Type = "int";
                accDto.Value = rcbPriceIntegeration;
                accDto.Default = "7";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("PricePrecision"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "8";
                accDto.Name = "PricePrecision";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1298");
                accDto.Type = "int";
                accDto.Value = rcbUnitNum;
                accDto.Default = "2";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("ProportionRatePrecision"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "11";
                accDto.Name = "ProportionRatePrecision";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account1299");
                accDto.Type = "int";
                accDto.Value = rcbConversionNum;
                accDto.Default = "6";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("DeprRateDecimalDigits"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "UA";
                accDto.InfoID = "200";
                accDto.Name = "DeprRateDecimalDigits";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2087");
                accDto.Type = "int";
                accDto.Value = rcbDeprRateDecimalDigits;
                accDto.Default = "4";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            
            

            // These two records are added whatever names holds, both with value "0", and no method
            // parameter feeds them.
            accDto = new AccInformationDTO();
            accDto.SysID = "UA";
            accDto.InfoID = "521";
            accDto.Name = "IsMultiMarketing";
            accDto.Caption = "多机构";
            accDto.Type = "bool";
            accDto.Value = "0";
            accDto.Default = "0";
            accDto.IsVisible = true;
            accDto.IsEnable = true;
            list.Add(accDto);

            accDto = new AccInformationDTO();
            accDto.SysID = "UA";
            accDto.InfoID = "3";
            accDto.Name = "IsQualityPeriodManage";
            accDto.Caption = "存货有效期管理";
            accDto.Type = "bool";
            accDto.Value = "0";
            accDto.Default = "0";
            // This is the only record in the list that sets OptionType.
            accDto.OptionType = 0;
            accDto.IsVisible = true;
            accDto.IsEnable = true;
            list.Add(accDto);
            

            // The project, product-rate, shrinkage-rate and discount-rate records carry SysID
            // "SM", unlike the "AA", "UA" and "ST" records above.
            if (names.Contains("IsProgramDossier"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "SM";
                accDto.InfoID = "401";
                accDto.Name = "IsProgramDossier";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2037");
                accDto.Type = "bool";
                accDto.Value = cbProjectInfoClass ? "1" : "0";
                accDto.Default = "0";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("ProductRateDecimalDigits"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "SM";
                accDto.InfoID = "402";
                accDto.Name = "ProductRateDecimalDigits";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2038");
                accDto.Type = "int";
                accDto.Value = rcbfinishedNum;
                accDto.Default = "2";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("ShrinkageRateDecimalDigits"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "SM";
                accDto.InfoID = "403";
                accDto.Name = "ShrinkageRateDecimalDigits";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2039");
                accDto.Type = "int";
                accDto.Value = rcbWearNum;
                accDto.Default = "2";
                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }
            if (names.Contains("DiscountRateDecimalDigits"))
            {
                accDto = new AccInformationDTO();
                accDto.SysID = "SM";
                accDto.InfoID = "399";
                accDto.Name = "DiscountRateDecimalDigits";
                accDto.Caption = ResourceHelper.GetResourceValue("Account", "Account2087");
                accDto.Type = "int";
                accDto.Value = rcbDiscountRateDecimalDigits;
                accDto.Default = "2";

                accDto.IsVisible = true;
                accDto.IsEnable = true;
                list.Add(accDto);
            }

            #endregion 账务

            // The whole list is saved under OptionsModel in code order. If names contains none of
            // the checked names, the list still holds the two unconditional records.
            AccountValue.SaveAccount(AccountEnum.OptionsModel, list);
        }

        /// <summary>
        /// 获得表格控件选项
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public List<EnumItem> GetControlVisibleStatus()
        {
            // Visibility is computed from OptionsPage.GetOptions, while NextStepMethod filters by
            // OptionsPage.GetName; both sources come from OptionsPage.
            return OptionsPage.GetControlVisibleStatusByOptions(OptionsPage.GetOptions());
        }
    }
}
