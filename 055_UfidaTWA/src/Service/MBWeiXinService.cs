/*
 * Serves the mobile WeChat pay slip pages for the employee bound to the current user. It picks
 * which pages to show, guards access with an optional query password or an SMS code, and reads
 * slips straight from the wage tables. Most public entries first call NoBindPerson, which loads
 * that employee into thisLoginPersonDTO. The query and settings calls then ask WagePwdNotChecked
 * whether the session still lacks a passed check. Only CheckWagePwd and VerifyMobileCacheCode set
 * that session flag, so one must succeed first when a password is required.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Encrypt;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.VCache;
using Ufida.T.MB.Interface;
using Ufida.T.PW.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.WA.DTO;
using Ufida.T.WA.Interface;
using Ufida.T.WL.Interface;
using System.Security.Cryptography;
using System.Text;
using Ufida.T.EAP.Interface;
using AjaxPro;
using Lanmeria.TP.EAP.Cloud.Interface;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.WA.Service
{
    public class MBWeiXinService : IMBWeiXinService
    {
        /// <summary>
        /// Captured from the current context when the service is built, so every query in this
        /// instance uses that user's PersonId, UserID and AccountNum.
        /// </summary>
        private UserInfo _ctx = TPContext.Current.User as UserInfo;

        /// <summary>
        /// Filled by NoBindPerson once the person record is found. The query methods take the
        /// display name from it and fall back to the context person name while it is null.
        /// </summary>
        private PersonDTO thisLoginPersonDTO;

        #region 菜单页面是否需要密码查询

        /// <summary>
        /// 获取是否需要密码查询菜单
        /// </summary>
        /// <returns></returns>
        public object GetWageIsNeedPwd()
        {
            // A password is needed only when the account option is NeedSign or AutoSign and the
            // person's own setting read from AA_Person is NeedSign. With an empty or other option,
            // or a NoSign or NoSet person, the result stays false.
            bool isNeed = false;
            string WageQueryType = iop.GetAccInfo("WA", "MBWageQueryConfig");
            MBPersonEnableSalaryPassword person_PW = GetUserIsSetqueryWageConfig();
            if (!string.IsNullOrEmpty(WageQueryType))
            {
                if (WageQueryType.Trim().Equals(((int) MBWageQueryConfigEnum.NeedSign).ToString()) ||
                    WageQueryType.Trim().Equals(((int) MBWageQueryConfigEnum.AutoSign).ToString()))
                {
                    if (person_PW == MBPersonEnableSalaryPassword.NeedSign)
                    {
                        isNeed = true;
                    }
                }
            }
            // WagePwdNotChecked compares this anonymous object with new { IsNeed = true }.
            // Anonymous types with the same property names and types in one assembly share a type
            // and compare by value, so renaming or adding a property here changes that check.
            return new
            {
                IsNeed = isNeed
            };
        }
        #endregion


        #region 菜单展现页面

        /// <summary>
        /// 获取微信端页面展现
        /// </summary>
        /// <returns></returns>
        public MbWinXinResponseEntity GetWXShowPageType()
        {
            // Every page decision starts from a bound, enabled person. A missing or disabled
            // person returns the NoBindPerson error unchanged.
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            List<PageShowTypeEnum> pageShowTypeEnum = GetWagePageShoeType();
            // When none of the three pay switches is on, the NonPage list is returned before any
            // password option is read.
            if (pageShowTypeEnum.Contains(PageShowTypeEnum.NonPage))
            {
                result = new MbWinXinResponseEntity()
                {
                    IsSucceed = true,
                    PageShowType = pageShowTypeEnum
                };
                return result;
            }
            string WageQueryType = iop.GetAccInfo("WA", "MBWageQueryConfig");
            // Trace of the branches below. Option NeedSign with person NeedSign gives InputPwdPage
            // plus the user's mobile; NeedSign with any other person setting gives
            // SetPwdConfigNoBtnPage. AutoSign gives InputPwdPage, the wage pages with year ranges,
            // or SetPwdConfigHaveBtnPage for NeedSign, NoSign and anything else. Option NoSign
            // goes straight to the wage pages, and an empty or unknown option fails with Code1001.
            if (!string.IsNullOrEmpty(WageQueryType))
            {
                if (WageQueryType.Trim().Equals(((int) MBWageQueryConfigEnum.NeedSign).ToString()))
                {
                    // Each call re-reads the person's setting from the database, so the AutoSign
                    // branch may read it twice.
                    if (GetUserIsSetqueryWageConfig() == MBPersonEnableSalaryPassword.NeedSign)
                    {
                        // The mobile number is attached for the password page. GetThisUserMobile
                        // reads it from the first row found for this user and account.
                        result = new MbWinXinResponseEntity()
                        {
                            IsSucceed = true,
                            PageShowType = new List<PageShowTypeEnum>() { PageShowTypeEnum.InputPwdPage },
                            Data = new WagesEntity()
                            {
                                UserMobile = GetThisUserMobile()
                            }
                        };
                    }
                    else
                    {
                        result = new MbWinXinResponseEntity()
                        {
                            IsSucceed = true,
                            PageShowType = new List<PageShowTypeEnum>() { PageShowTypeEnum.SetPwdConfigNoBtnPage }
                        };
                    }
                }
               
                else if (WageQueryType.Trim().Equals(((int)MBWageQueryConfigEnum.AutoSign).ToString()))
                {
                    if (GetUserIsSetqueryWageConfig() == MBPersonEnableSalaryPassword.NeedSign)
                    {
                        result = new MbWinXinResponseEntity()
                        {
                            IsSucceed = true,
                            PageShowType = new List<PageShowTypeEnum>() { PageShowTypeEnum.InputPwdPage },
                            Data = new WagesEntity()
                            {
                                UserMobile = GetThisUserMobile()
                            }
                        };
                    }
                    else if (GetUserIsSetqueryWageConfig() == MBPersonEnableSalaryPassword.NoSign)
                    {
                        // Data carries only the year ranges for the page types in the list.
                        result = new MbWinXinResponseEntity()
                        {
                            IsSucceed = true,
                            PageShowType = pageShowTypeEnum,
                            Data= GetWagesBeginEdnDate(pageShowTypeEnum)
                        };
                    }
                    else
                    {
                        result = new MbWinXinResponseEntity()
                        {
                            IsSucceed = true,
                            PageShowType = new List<PageShowTypeEnum>() { PageShowTypeEnum.SetPwdConfigHaveBtnPage }
                        };
                    }
                }
                else if (WageQueryType.Trim().Equals(((int)MBWageQueryConfigEnum.NoSign).ToString()))
                {
                    result = new MbWinXinResponseEntity()
                    {
                        IsSucceed = true,
                        PageShowType = pageShowTypeEnum,
                        Data = GetWagesBeginEdnDate(pageShowTypeEnum)
                    };
                }
                else
                {
                    result = new MbWinXinResponseEntity()
                    {
                        IsSucceed = false,
                        ErrorMsg = new Error((int)ErrorMsgCode.Code1001)
                    };
                }
            }
            else
            {
                result = new MbWinXinResponseEntity()
                {
                    IsSucceed = false,
                    ErrorMsg = new Error((int)ErrorMsgCode.Code1001)
                };
            }
            return result;
        }

        /// <summary>
        /// 获取可查询年份区间
        /// </summary>
        /// <returns></returns>
        public MbWinXinResponseEntity GetUsableYear()
        {
            // Unlike the menu paths, this uses the wage-only year range and does no person or
            // password check.
            return new MbWinXinResponseEntity()
            {
                IsSucceed = true,
                Data = GetWagesBeginEdnDate()
            };
        }
        #endregion

        #region 设置、登录、修改密码
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity  ModifyWagePwd(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            RecordAction("ModifyWagePwd");
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            // The old password stands in for the session check here. It is Base64-decoded, hashed
            // and compared with AA_Person, and only on a match is the new one stored through
            // SetUserWageQueryConfig with the switch on.
            if (CheckUserQueryWagePwd(Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(o.WagePwdOld)))
            {
                result = SetUserWageQueryConfig(true, Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(o.WagePwdNew));
            }
            else
            {
                // The result here is the successful object from NoBindPerson, so both fields are
                // overwritten to report Code1004.
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1004);
            }
            return result;
        }

        /// <summary>
        /// 验证查询密码
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity CheckWagePwd(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }

            RecordAction("CheckWagePwd");
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            // The Base64-decoded password is hashed and compared with the stored hash; a null
            // stored value fails.
            result.IsSucceed = CheckUserQueryWagePwd(Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(o.WagePwd));
            if (result.IsSucceed)
            {
                // A match sets the session flag that WagePwdNotChecked looks for, so later query
                // and settings calls in this session skip the password step.
                SessionCacheHelper.UserCache[wagePwdCacheKey] = true;
                List<PageShowTypeEnum> pageShowTypeEnum = GetWagePageShoeType();
                result.PageShowType = pageShowTypeEnum;
                result.Data= GetWagesBeginEdnDate(pageShowTypeEnum);
            }
            else
            {
                // A wrong password reports Code1003 and leaves the session flag as it was.
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1003);
            }
            return result;
        }
        
        /// <summary>
        /// 根据权限获取查询菜单页面
        /// </summary>
        /// <returns></returns>
        private List<PageShowTypeEnum> GetWagePageShoeType()
        {
            List<PageShowTypeEnum> result = new List<PageShowTypeEnum>();
            var functionEnableService = ServiceFactory.getService<IFunctionEnable>();
            var IsSalary = functionEnableService.GetAccountInfo("SM", "Wages"); // 账套是否启用工资条查询
            var IsPWSalary = functionEnableService.GetAccountInfo("SM", "PieceWage"); // 账套是否启用计件工资查询
            var IsWLSalary =
                functionEnableService.GetAccountInfo("SM", "WarehousingLogisticsWage"); // 账套是否启用仓储物流工资查询
            // Value "1" means a switch is on. All off gives [NonPage] and all on gives the single
            // QueryWagePageOfAll entry. Otherwise there is one entry per switch that is on, in WA,
            // PW, WL order: Wages and PieceWage on with WarehousingLogisticsWage off gives
            // [QueryWagePageOfWA, QueryWagePageOfPW].
            if (!IsSalary.Value.Equals("1") && !IsPWSalary.Value.Equals("1") && !IsWLSalary.Value.Equals("1"))
            {
                result.Add(PageShowTypeEnum.NonPage);
                return result;
            }

            if (IsSalary.Value.Equals("1") && IsPWSalary.Value.Equals("1") && IsWLSalary.Value.Equals("1"))
            {
                result.Add(PageShowTypeEnum.QueryWagePageOfAll);
                return result;
            }
            if (IsSalary.Value.Equals("1"))
            {
                result.Add(PageShowTypeEnum.QueryWagePageOfWA);
            }

            if (IsPWSalary.Value.Equals("1"))
            {
                result.Add(PageShowTypeEnum.QueryWagePageOfPW);
            }

            if (IsWLSalary.Value.Equals("1"))
            {
                result.Add(PageShowTypeEnum.QueryWagePageOfWL);
            }
            return result;
        }

        /// <summary>
        /// 设置查询开关
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity SetWageQueryConfig(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            RecordAction("SetWageQueryConfig");
            // When a password is required, changing the switch needs a password or SMS check
            // earlier in this session. The failure here uses Code1004, not the Code1003 of the
            // query calls.
            if (WagePwdNotChecked())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1004);
                return result;
            }
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            // IsSelected decides on or off, subject to the account option rules in
            // SetUserWageQueryConfig. The password is decoded the same way as in CheckWagePwd.
            result = SetUserWageQueryConfig(o.IsSelected, Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(o.WagePwd));
            return result;
        }

        /// <summary>
        /// 设置查询密码
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity SetWagePwd(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            RecordAction("SetWagePwd");
            // Same session guard as SetWageQueryConfig, so setting a password while one is
            // required needs the session to be verified first.
            if (WagePwdNotChecked())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1004);
                return result;
            }
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            // This always asks for the switch on together with the new password. Under the NoSign
            // option SetUserWageQueryConfig ignores both and stores NoSign.
            result = SetUserWageQueryConfig(true, Ufida.T.EAP.Aop.Encrypt.EncryptUtils.DecodeBase64(o.WagePwd));
            return result;
        }
        /// <summary>
        /// 根据人员查询月度工资条
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity QueryWageAbstract(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            // Only the Wages switch is checked here, read with an empty module name and separately
            // from the three switches used for the menu pages; off gives Code2000.
            if (!ThisFunctionEnable())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code2000);
                return result;
            }
            RecordAction("QueryWageAbstract");
            if (WagePwdNotChecked())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1003);
                return result;
            }
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            DateTime StartDate = new DateTime();
            DateTime EndDate = new DateTime();
            // The && short-circuits, so EndDate is parsed only after StartDate parses. Either
            // failure gives Code1005.
            bool TryParseIsValid = DateTime.TryParse(o.StartDate, out StartDate) && DateTime.TryParse(o.EndDate, out EndDate);
            if (!TryParseIsValid)
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1005);
                return result;
            }

            result.IsSucceed = true;
            // Data starts as the wage-only year range, then gets the name and the slips.
            // isAbstract keeps its default true, so each slip, including the total, is cut to its
            // first four visible items.
            result.Data= GetWagesBeginEdnDate();
            result.Data.UserName = thisLoginPersonDTO == null ? _ctx.PersonName : thisLoginPersonDTO.Name;
            result.Data.Detail= GetWageDetial(StartDate, EndDate, isAddTotalItem: true);
            return result;
        }
        /// <summary>
        /// 月度工资详情
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity QueryWageDetail(string Param)
        {
            MbWinXinResponseEntity result = new MbWinXinResponseEntity()
            {
                ErrorMsg = null
            };
            result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            if (!ThisFunctionEnable())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code2000);
                return result;
            }
            RecordAction("QueryWageDetail");
            if (WagePwdNotChecked())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1003);
                return result;
            }
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            // An empty id fails with Code1005 before any query runs.
            if (string.IsNullOrEmpty(o.WageClassID))
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1005);
                return result;
            }
            result.IsSucceed = true;
            result.Data = GetWagesBeginEdnDate();
            result.Data.UserName = thisLoginPersonDTO == null ? _ctx.PersonName : thisLoginPersonDTO.Name;
            // WageClassID is passed as the voucher id filter; a text that is not a number yields
            // an empty list rather than an error. isDetailPage true drops the year-month filter,
            // which this call needs because the dates are null and the period branch reads their
            // Value. All visible items are kept and no total is added.
            result.Data.Detail= GetWageDetial(null, null, o.WageClassID, isAbstract: false,isDetailPage:true);
            return result;
        }
        /// <summary>
        /// 所有工资条
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity QueryWageAllDetail(string Param)
        {
            MbWinXinResponseEntity result = new MbWinXinResponseEntity()
            {
                ErrorMsg = null
            };
            result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            if (!ThisFunctionEnable())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code2000);
                return result;
            }
            // No RecordAction call precedes this check, so this query is not logged.
            if (WagePwdNotChecked())
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1003);
                return result;
            }
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            DateTime StartDate = new DateTime();
            DateTime EndDate = new DateTime();
            bool TryParseIsValid = DateTime.TryParse(o.StartDate, out StartDate) && DateTime.TryParse(o.EndDate, out EndDate);
            if (!TryParseIsValid)
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1005);
                return result;
            }
            result.IsSucceed = true;
            result.Data = GetWagesBeginEdnDate();
            result.Data.UserName = thisLoginPersonDTO == null ? _ctx.PersonName : thisLoginPersonDTO.Name;
            // isAbstract false keeps every visible item on each slip, and the appended total
            // covers all slips in the range.
            result.Data.Detail = GetWageDetial(StartDate, EndDate, isAbstract: false, isAddTotalItem: true);
            return result;
        }
        #endregion

        #region 短信验证码
        /// <summary>
        /// 用户发送短信验证码
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity SenMobileCode(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            RecordAction("SenMobileCode");
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            try
            {
                // The code is generated and cached before sending, so a send failure still leaves
                // a fresh code in the cache, replacing any earlier one.
                string code = SetMobileCodeCache();

                //发送短信验证码
                var service = ServiceFactory.getService<ICloudService>();

                // The number comes from the request, not from GetThisUserMobile, and the fixed
                // template id smTemplateId is passed with it.
                service.SendCustomMobileVerifyCode(code, new string[] { o.UserMobileNum }, smTemplateId, DateTime.Now);
            }
            catch (Exception ex)
            {
                // Any exception from generating, caching or sending becomes Code1007, and the
                // exception itself is dropped.
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1007);
            }
            return result;
        }

        /// <summary>
        /// 用户发送手机验证码认证
        /// </summary>
        /// <param name="Param"></param>
        /// <returns></returns>
        public MbWinXinResponseEntity VerifyMobileCode(string Param)
        {
            MbWinXinResponseEntity result = NoBindPerson();
            if (!result.IsSucceed)
            {
                return result;
            }
            MbWinXinRequestEntity o = JavaScriptDeserializer.DeserializeFromJson<MbWinXinRequestEntity>(Param);
            // A null Error means the code matched and was fresh, in which case
            // VerifyMobileCacheCode has already set the session flag. The NoBindPerson result is
            // then returned as the success.
            Error VerifyResult = VerifyMobileCacheCode(o.PwdCode);
            if (VerifyResult != null)
            {
                result.IsSucceed = false;
                result.ErrorMsg = VerifyResult;
            }
            return result;
        }
        #endregion

        #region

        /// <summary>
        /// 获取一月详细工资详情
        /// </summary>
        /// <param name="StartDate">开始时间</param>
        /// <param name="EndDate">结束时间</param>
        /// <param name="WagesSettleVoucherID">具体工资单ID</param>
        /// <param name="isAbstract">是否是摘要</param>
        /// <param name="isDetailPage">是否是详情页</param>
        /// <param name="isAddTotalItem">是否添加合计</param>
        /// <returns></returns>
        private List<WagesDetailEntity> GetWageDetial(DateTime? StartDate, DateTime? EndDate, string WagesSettleVoucherID = null,bool isAbstract = true,bool isDetailPage=false, bool isAddTotalItem = false)
        {
            string sql;
            // Keyed by idWagesType, this holds the item list of each pay class. It is built once
            // per class, so several vouchers of the same class query their item definitions only
            // once.
            Dictionary<string, List<Wage>> wageType = new Dictionary<string, List<Wage>>();
            // Same key, holding the comma-separated WI_ column names in the same order as the item
            // list in wageType.
            Dictionary<string, string> sqlFieldsType = new Dictionary<string, string>();
            List<WagesDetailEntity> result = new List<WagesDetailEntity>();
            // Summary items are read before the loop so their codes can be forced into each
            // class's item query. That way totals can be computed even for items not shown on
            // mobile.
            List<SumSalaryItem> sumSalaryItems = GetSumSalaryItem();

            // Each row is one voucher of one pay class for this person. Only leaf classes flagged
            // for mobile are returned, and placeholder {0} is the person id filled in below.
            sql = @"select distinct enum.code  as enumCode,wa.WagesYear,wa.WagesMonth,wageclass.code,wageclass.name,wa.idWagesType ,wab.idWagesSettleVoucherDTO,wageclass.wageType as wageTypeCode from  dbo.WA_WagesSettleVoucher wa 
join dbo.WA_WagesSettleVoucher_b  wab ON wa.id =wab.idWagesSettleVoucherDTO
left join eap_Enumitem  enum on wa.WagesPeriodNew=enum.ID
left join dbo.AA_WageClass  wageclass on wa.idWagesType=wageclass.id
left join dbo.AA_Wage wageitem on wageitem.wageClassId=wageclass.id
where wab.idPerson={0} and wageclass.isEndNode=1 and wageclass.isMobileShow=1";
            // The account option picks the voucher filter: "02" filters on IsGiveOut, and any
            // other value, including "01", filters on VoucherState.
            string AllowView = iop.GetAccInfo("WA", "WA_MBWageQueryType");
            if (AllowView.Trim().Equals("02"))
            {
                sql = sql + " and wa.IsGiveOut = 56371 ";
            }
            else if (AllowView.Trim().Equals("01"))
            {
                sql = sql + " and wa.VoucherState = 189 ";
            }
            else
            {
                sql = sql + " and wa.VoucherState = 189 ";
            }

            // A numeric id limits the query to that voucher. Anything else appends 1=0, so the
            // query returns no rows and the result is empty.
            if (!string.IsNullOrEmpty(WagesSettleVoucherID))
            {
                long voucherId;
                sql = sql + (long.TryParse(WagesSettleVoucherID.Trim(), out voucherId)
                    ? " and wa.ID=" + voucherId
                    : " and 1=0");
            }

            // Periods are compared as year*100+month. Year Y month 3 becomes 100*Y+3, and a range
            // from month 11 of Y to month 2 of Y+1 covers keys 100*Y+11 through 100*(Y+1)+2 in
            // order. StartDate and EndDate must be non-null on this path, since their Value is
            // read.
            if (!isDetailPage)
            {
                sql = sql +
                  " and (wa.WagesYear*100+wa.WagesMonth)>={1} and (wa.WagesYear*100+wa.WagesMonth)<={2}";
                sql = string.Format(sql, _ctx.PersonId, StartDate.Value.Year * 100 + StartDate.Value.Month,
                    EndDate.Value.Year * 100 + EndDate.Value.Month);
            }
            else
            {
                // The detail page path fills only the person id; the dates are not touched and may
                // be null.
                sql = string.Format(sql, _ctx.PersonId);
            }
            // Newest period code first, then pay class code, which sets the order of the slips in
            // the result.
            sql = sql + "  order by  enum.code desc,wageclass.code asc ";

            var dt = ParseSql.GetExecuteDataBySqlForNI(sql.ToString(),_ctx.UserID).DataTable;
            foreach (DataRow r in dt.Rows)
            {
                WagesDetailEntity wageDetails = new WagesDetailEntity()
                {
                    WagePeriod = string.Format("{0}-{1}", r["WagesYear"].ToString(), r["WagesMonth"].ToString()),
                    WageID = r["idWagesSettleVoucherDTO"].ToString(),
                    WageClassCode = r["code"].ToString(),
                    WageClassName = r["name"].ToString(),
                    IsTotal = false,
                    WageDetails = new List<Wage>()
                };
                // The first voucher of a pay class loads that class's items: those flagged for
                // mobile plus any summary item codes, ordered by sequence number then code.
                if (!wageType.ContainsKey(r["idWagesType"].ToString()))
                {
                    sql =
                        @"select wage.idSalaryItem,salary.fieldType,salary.code, salary.name,salary.sequenceNumber,wage.isMobileShow  from  dbo.AA_Wage wage  
join dbo.AA_SalaryItem salary on wage.idSalaryItem=salary.id  
where wage.wageClassId={0} and   (wage.isMobileShow=1 OR salary.code IN({1})) order by     salary.sequenceNumber asc ,salary.code asc ;";
                    // Summary codes are quoted with single quotes doubled. With no summary items
                    // DefaultIfEmpty supplies NULL, so the list reads IN(NULL) and matches nothing
                    // instead of being empty.
                    sql = string.Format(sql, r["idWagesType"].ToString(),
                        string.Join(",", sumSalaryItems.Select(t => string.Format("'{0}'", t.Code.Replace("'", "''"))).DefaultIfEmpty("NULL")).TrimEnd(','));
                    List<Wage> wages = new List<Wage>();
                    StringBuilder sqlFields = new StringBuilder();
                    foreach (DataRow subRow in ParseSql.GetExecuteDataBySqlForNI(sql.ToString(),_ctx.UserID).DataTable.Rows)
                    {
                        wages.Add(new Wage()
                        {
                            WageCode = subRow["code"].ToString(),
                            WageName = subRow["name"].ToString(),
                            FieldType =
                                (FieldTypeEnum)int.Parse(subRow["fieldType"].ToString()),
                            IsMobileShow = bool.Parse(subRow["isMobileShow"].ToString())
                        });
                        // Column names are built in the same loop as the items, so column i of the
                        // value query lines up with item i.
                        sqlFields.AppendFormat("WI_{0},", subRow["idSalaryItem"]);
                    }
                    wageType.Add(r["idWagesType"].ToString(), wages);
                    sqlFieldsType.Add(r["idWagesType"].ToString(),
                        sqlFields.ToString().TrimEnd(','));
                }
                // A class with no matching items adds no slip for its vouchers.
                if (wageType[r["idWagesType"].ToString()].Count <= 0)
                {
                    continue;
                }
                // Items are copied per slip because each slip gets its own values and order. The
                // cached list in wageType must stay unchanged for the next voucher of the class.
                wageType[r["idWagesType"].ToString()].ForEach(t =>
                {
                    wageDetails.WageDetails.Add(new Wage()
                    {
                        WageCode = t.WageCode,
                        WageName = t.WageName,
                        FieldType = t.FieldType,
                        IsMobileShow = t.IsMobileShow,
                    });
                });
                // Reads only the chosen WI_ columns for this voucher and person, in the order held
                // in sqlFieldsType.
                sql = @"select  {0}  from  dbo.WA_WagesSettleVoucher_b where idWagesSettleVoucherDTO ={1} and  idPerson={2}";
                sql = string.Format(sql, sqlFieldsType[r["idWagesType"].ToString()], r["idWagesSettleVoucherDTO"].ToString(), _ctx.PersonId);
                var targetTable = ParseSql.GetExecuteDataBySqlForNI(sql.ToString(),_ctx.UserID);

                // Values are matched by position from the first returned row, so this must run
                // before SetWageDetailsIndex reorders the items.
                for (int i = 0; i < wageDetails.WageDetails.Count; i++)
                {
                    wageDetails.WageDetails[i].WageValue = targetTable.DataTable.Rows[0][i].ToString();
                }
                SetWageDetailsIndex(wageDetails.WageDetails,r["wageTypeCode"].ToString());
                result.Add(wageDetails);
            }
            // Totals are added while hidden summary items are still on each slip, so those items
            // count toward the total before the removal below.
            if (isAddTotalItem)
            {
                GetSumTotal(result);
            }
            // Hidden items are removed from every slip, then abstracts keep the first four, which
            // begin with any visible summary items. The total's entries are all marked visible, so
            // they survive the removal.
            result.ForEach(wagesDetail =>
            {
                wagesDetail.WageDetails.RemoveAll(t => !t.IsMobileShow);
                if (isAbstract)
                {
                    wagesDetail.WageDetails = wagesDetail.WageDetails.Take(4).ToList();
                }
            });
            return result;
        }
        #endregion

        #region 子方法
        /// <summary>
        /// 菜单权限控制
        /// </summary>
        /// <returns></returns>
        private bool ThisFunctionEnable()
        {
            var functionEnableService = ServiceFactory.getService<IFunctionEnable>();
            var IsSalary = functionEnableService.GetAccountInfo(string.Empty, "Wages");
            return IsSalary.Value == "1";
        }

        /// <summary>
        /// 人员信息判断
        /// </summary>
        /// <returns></returns>
        private MbWinXinResponseEntity NoBindPerson()
        {
            MbWinXinResponseEntity result = new MbWinXinResponseEntity()
            {
                IsSucceed = true,
                ErrorMsg = null
            };
            // A missing PersonId, or one whose text is empty, means no bound person. This is
            // reported as Code1000, the same code as a person id with no record.
            if (_ctx.PersonId == null || string.IsNullOrEmpty(_ctx.PersonId.ToString()))
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int) ErrorMsgCode.Code1000);
                return result;
            }
            var personDTO=personService.FindByIdNoAuth(_ctx.PersonId);
            if (personDTO==null)
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1000);
                return result;
            }
            // Stored before the disabled check, so a disabled person is still kept on the instance
            // even though the call fails with Code1006.
            thisLoginPersonDTO = personDTO;
            if (personDTO.Disabled)
            {
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1006);
                return result;

            }
            return result;
        }

        /// <summary>
        /// 获取年份初始区间
        /// </summary>
        /// <returns></returns>
        private WagesEntity GetWagesBeginEdnDate()
        {
            // The wage range runs from one year before the system start year through the year
            // after the current one. A start year Y with current year C gives "Y-1" to "C+1" as
            // four-digit strings.
            WagesEntity WagesEntity = new WagesEntity();
            var tempdate = iop.GetSystemBeginDateTime();
            tempdate = tempdate.AddYears(-1); // 页面支持的工资表开始时间是启用年的前一年

            WagesEntity.CanStartYaer = tempdate.ToString("yyyy");
            tempdate = DateTime.Now;
            tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
            WagesEntity.CanEndYaer = tempdate.ToString("yyyy");
            return WagesEntity;
        }

        private WagesEntity GetWagesBeginEdnDate(List<PageShowTypeEnum> pageShowTyp)
        {
            // Only the ranges for the page types present are filled; fields for other types stay
            // unset. Piece wage and warehousing logistics start at their own start year without
            // the minus one used for wages, and all ranges end at next year.
            WagesEntity WagesEntity = new WagesEntity();
            var tempdate = new DateTime();
            // QueryWagePageOfAll sets all three ranges, matching GetWagePageShoeType, which
            // returns that single entry when all switches are on.
            if (pageShowTyp.Contains(PageShowTypeEnum.QueryWagePageOfAll))
            {
                tempdate = iop.GetSystemBeginDateTime();
                tempdate = tempdate.AddYears(-1); // 页面支持的工资表开始时间是启用年的前一年
                WagesEntity.CanStartYaer = tempdate.ToString("yyyy");
                tempdate = DateTime.Now;
                tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
                WagesEntity.CanEndYaer = tempdate.ToString("yyyy");

                tempdate = iopPW.GetSystemBeginDateTime();
                WagesEntity.PWCanStartYaer = tempdate.ToString("yyyy");
                tempdate = DateTime.Now;
                tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
                WagesEntity.PWCanEndYaer = tempdate.ToString("yyyy");

                tempdate = iopWL.GetSystemBeginDateTime();
                WagesEntity.WLCanStartYaer = tempdate.ToString("yyyy");
                tempdate = DateTime.Now;
                tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
                WagesEntity.WLCanEndYaer = tempdate.ToString("yyyy");
            }

            if (pageShowTyp.Contains(PageShowTypeEnum.QueryWagePageOfWA))
            {
                tempdate = iop.GetSystemBeginDateTime();
                tempdate = tempdate.AddYears(-1); // 页面支持的工资表开始时间是启用年的前一年
                WagesEntity.CanStartYaer = tempdate.ToString("yyyy");
                tempdate = DateTime.Now;
                tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
                WagesEntity.CanEndYaer = tempdate.ToString("yyyy");
            }

            if (pageShowTyp.Contains(PageShowTypeEnum.QueryWagePageOfPW))
            {
                tempdate = iopPW.GetSystemBeginDateTime();
                WagesEntity.PWCanStartYaer = tempdate.ToString("yyyy");
                tempdate = DateTime.Now;
                tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
                WagesEntity.PWCanEndYaer = tempdate.ToString("yyyy");
            }

            if (pageShowTyp.Contains(PageShowTypeEnum.QueryWagePageOfWL))
            {
                tempdate = iopWL.GetSystemBeginDateTime();
                WagesEntity.WLCanStartYaer = tempdate.ToString("yyyy");
                tempdate = DateTime.Now;
                tempdate = tempdate.AddYears(1); // 页面支持的工资表结束时间是当年+1年时间
                WagesEntity.WLCanEndYaer = tempdate.ToString("yyyy");
            }
            return WagesEntity;
        }

        /// <summary>
        /// 获取当前人的查询密码
        /// </summary>
        /// <returns></returns>
        private MBPersonEnableSalaryPassword GetUserIsSetqueryWageConfig()
        {
            // Reads the person's raw setting. Null, empty text, a value that does not parse or any
            // query error all count as NoSet, and a parsed integer is cast directly to the enum.
            try
            {
                var sql = @"select  EnableSalaryPassword from AA_Person  where id= {0};";
                var enableSalaryPassword = ParseSql.GetExecuteValueBySql2(string.Format(sql, _ctx.PersonId),_ctx.UserID);
                if (enableSalaryPassword != null && !string.IsNullOrEmpty(enableSalaryPassword.ToString()))
                {
                    return (MBPersonEnableSalaryPassword)int.Parse(enableSalaryPassword.ToString());
                }
                return MBPersonEnableSalaryPassword.NoSet;
            }
            catch (Exception ex)
            {
                return MBPersonEnableSalaryPassword.NoSet;
            }
        }

        /// <summary>
        /// 校验人员查询密码
        /// </summary>
        /// <param name="pwd"></param>
        /// <returns></returns>
        private bool CheckUserQueryWagePwd(string pwd)
        {
            var sql = @"select SalaryPassword from AA_Person where id= {0};";
            var salaryPassword = ParseSql.GetExecuteValueBySql2(string.Format(sql, _ctx.PersonId), _ctx.UserID);
            // The input is hashed the same way SetUserWageQueryConfig stored it, and the two
            // Base64 strings are compared exactly.
            return salaryPassword != null && salaryPassword.ToString().Equals(GetPwdByMd5Base64(pwd));
        }

        /// <summary>
        /// 需要查询密码而本会话未验证查询密码或手机验证码
        /// </summary>
        /// <returns></returns>
        private bool WagePwdNotChecked()
        {
            // True only when GetWageIsNeedPwd reports a required password and the session flag set
            // by CheckWagePwd or VerifyMobileCacheCode is absent. When no password is required it
            // is false.
            return GetWageIsNeedPwd().Equals(new { IsNeed = true }) && SessionCacheHelper.UserCache[wagePwdCacheKey] == null;
        }

        /// <summary>
        /// 获取当前用户手机号
        /// </summary>
        /// <returns></returns>
        private string GetThisUserMobile()
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            // Looked up through a user-control session by user id and account number; the first
            // row's mobile value is returned as text.
            string sql = string.Format("SELECT mobile FROM  dbo.EAP_User WHERE UserID = {0} AND cAcc_Num={1}; ", _ctx.UserID, _ctx.AccountNum);
            UFTable targetTable = session.findTable(sql);
            if (targetTable.DataTable.Rows[0]["mobile"] == null)
            {
                return string.Empty;
            }
            return targetTable.DataTable.Rows[0]["mobile"].ToString();
        }

        /// <summary>
        /// 设置查询开关
        /// </summary>
        /// <param name="IsSelected"></param>
        /// <param name="WagePwd"></param>
        /// <returns></returns>
        private MbWinXinResponseEntity SetUserWageQueryConfig(bool IsSelected, string WagePwd)
        {
            MbWinXinResponseEntity result = new MbWinXinResponseEntity()
            {
                IsSucceed = false,
                ErrorMsg = null
            };
            try
            {
                var tempValue = iop.GetAccInfo("WA", "MBWageQueryConfig");

                if (!string.IsNullOrEmpty(tempValue))
                {
                    var person = personService.FindByIdNoAuth(_ctx.PersonId);
                    // Under NeedSign the switch cannot be turned off: IsSelected false fails with
                    // Code1005 and nothing is saved.
                    if (tempValue.Trim().Equals(((int)MBWageQueryConfigEnum.NeedSign).ToString()))
                    {
                        if (IsSelected)
                        {
                            person.EnableSalaryPassword =
                                enumService.getEnumItem(((int) MBPersonEnableSalaryPassword.NeedSign).ToString());
                            person.SalaryPassword = GetPwdByMd5Base64(WagePwd);
                        }
                        else
                        {
                            result.IsSucceed = false;
                            result.ErrorMsg  = new Error((int)ErrorMsgCode.Code1005);
                            return result;
                        }
                    }
                    else if (tempValue.Trim().Equals(((int)MBWageQueryConfigEnum.AutoSign).ToString()))
                    {
                        // Under AutoSign the person chooses. On stores NeedSign with the hashed
                        // password; off stores NoSign and the literal text "null" as the password.
                        person.EnableSalaryPassword = enumService.getEnumItem((IsSelected
                            ? (int) MBPersonEnableSalaryPassword.NeedSign
                            : (int) MBPersonEnableSalaryPassword.NoSign).ToString());
                        person.SalaryPassword =
                            IsSelected ? GetPwdByMd5Base64(WagePwd) : "null";
                    }
                    else if (tempValue.Trim().Equals(((int)MBWageQueryConfigEnum.NoSign).ToString()))
                    {
                        // Under NoSign the switch is forced off, whatever IsSelected and the
                        // password are.
                        person.EnableSalaryPassword =
                            enumService.getEnumItem(((int) MBPersonEnableSalaryPassword.NoSign).ToString());
                        person.SalaryPassword = "null";
                    }
                    // An option value matching none of the three still saves the person unchanged
                    // and reports success.
                    personService.UpdateForCallback(person);
                    result.IsSucceed = true;
                    result.ErrorMsg = null;
                }
                else
                {
                    // An empty option fails with Code1001 without loading the person.
                    result.IsSucceed = false;
                    result.ErrorMsg = new Error((int)ErrorMsgCode.Code1001);
                }
                return result;
            }
            catch (Exception ex)
            {
                // Any exception while loading, changing or saving becomes Code1002.
                result.IsSucceed = false;
                result.ErrorMsg = new Error((int)ErrorMsgCode.Code1002);
                return result;
            }
        }

        /// <summary>
        /// md5加密base64
        /// </summary>
        /// <param name="pwdStr"></param>
        /// <returns></returns>
        private string GetPwdByMd5Base64(string pwdStr)
        {
            // Hashes twice: the 32-character hex digest of the password is hashed again, and that
            // second hex text is Base64-encoded. Stored passwords and compared input both go
            // through here, so changing this changes every hash comparison.
            return EncryptUtils.EncodeBase64(GetMd5Hash(GetMd5Hash(pwdStr)));
        }

        /// <summary>
        /// 加密方式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string GetMd5Hash(string str)
        {
            // Null input gives null rather than a hash.
            if (str == null)
            {
                return null;
            }
            // The UTF-8 bytes are hashed to 16 bytes and written as 32 lowercase hex characters,
            // two per byte via x2.
            byte[] data = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }

            return sBuilder.ToString();
        }

        /// <summary>
        /// 设置wageDetails 排序
        /// </summary>
        /// <param name="wageDetails"></param>
        /// <param name="wageType"></param>
        private void SetWageDetailsIndex(List<Wage> wageDetails,string wageType)
        {
            // Walks the summary items from last to first, moving each one found to the front. They
            // end up first in index order, followed by the rest in their original order. For items
            // [A, B, S2, S1] with summary list [S1, S2], S2 moves first giving [S2, A, B, S1],
            // then S1 gives [S1, S2, A, B].
            List<SumSalaryItem> WageTypes = GetSumSalaryItem();
            for (int i = WageTypes.Count - 1; i >= 0; i--)
            {
                RemoveAndInsertByWageCode(wageDetails, WageTypes[i].Code);
            }
        }

        private void RemoveAndInsertByWageCode(List<Wage> wageDetails, string code)
        {
            // Only the first item with the code is moved; a code not on the slip leaves the list
            // unchanged.
            var wage = wageDetails.Find(t => t.WageCode.Equals(code));
            if (wage != null)
            {
                wageDetails.Remove(wage);
                wageDetails.Insert(0, wage);
            }
        }
        #endregion

        #region 日志记录
        private void RecordAction(string name)
        {
            var serialNum = string.Empty;

            // Each action name maps to a fixed serial number for the statistics service; names not
            // listed record nothing.
            switch (name)
            {
                case "SetWageQueryConfig":
                    serialNum = "00580060000001";
                    break;
                case "CheckWagePwd":
                    serialNum = "00580060000002";
                    break;
                case "ModifyWagePwd":
                    serialNum = "00580060000003";
                    break;
                case "QueryWageAbstract":
                    serialNum = "00580060000004";
                    break;
                case "QueryWageDetail":
                    serialNum = "00580060000005";
                    break;
                case "SenMobileCode":
                    serialNum = "00580060000007";
                    break;
                case "SetWagePwd":
                    serialNum = "00580060000008";
                    break;
            }
            var service = ServiceFactory.getService<IStatistic>();
            if (!string.IsNullOrEmpty(serialNum))
            {
                service.RecordAction(serialNum,_ctx);
            }
        }

        #endregion

        #region 手机验证子方法
        /// <summary>
        /// 发送短信验证码
        /// </summary>
        /// <returns></returns>
        private string SetMobileCodeCache()
        {
            // Four random bytes read as an unsigned integer, reduced modulo 999998 and plus one,
            // give a number from 1 to 999998 padded to six digits. For example, 1234567 % 999998
            // is 234569, so the code is 234570, and 42 becomes 000043.
            byte[] randomBytes = new byte[4];
            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(randomBytes);
            }
            var MobileCode = ((int)(BitConverter.ToUInt32(randomBytes, 0) % 999998) + 1).ToString().PadLeft(6, '0');
            // The cache value joins the code and the creation time with a dash, under a key built
            // from the user id and name. VerifyMobileCacheCode splits it back apart.
            cacheService.SetObject(mobileCodeCacheKey,
                MobileCode + "-" + DateTime.Now);
            return MobileCode;
        }

        /// <summary>
        /// 验证短信验证码
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        private Error VerifyMobileCacheCode(string code = "")
        {
            var value = cacheService.GetObject<string>(mobileCodeCacheKey);
            // No cached value gives Code1010.
            if (value == null)
            {
                return new Error((int)ErrorMsgCode.Code1010);
            }

            // The first part is the code and the second the time it was made.
            var valueArray = value.ToString().Split('-');
            DateTime oldTime = System.Convert.ToDateTime(valueArray[1]);
            // A code expires mobileCodeValidity minutes after creation: one made at time T passes
            // until T plus two minutes and gives Code1009 after that. Expiry is checked before the
            // code itself.
            if (DateTime.Compare(DateTime.Now, oldTime.AddMinutes(mobileCodeValidity)) > 0)
            {
                return new Error((int)ErrorMsgCode.Code1009);
            }
            // Both sides are trimmed before comparing; a mismatch gives Code1008.
            if (!code.Trim().Equals(valueArray[0].Trim()))
            {
                return new Error((int)ErrorMsgCode.Code1008);
            }
            SessionCacheHelper.UserCache[mobileCodeCacheKey] = null;
            // Success marks the session as verified with the same flag a correct password sets.
            SessionCacheHelper.UserCache[wagePwdCacheKey] = true;
            return null;
        }
        private string smTemplateId = "SMS_390";
        /// <summary>
        /// Built when the instance is created, from the current user's id and name, so each user
        /// has a separate code slot in cacheService.
        /// </summary>
        private string mobileCodeCacheKey = string.Format("WAWEIXINMOBILECODE{0}{1}",
            (TPContext.Current.User as UserInfo).UserID,
            (TPContext.Current.User as UserInfo).UserName);

        /// <summary>
        /// Validity of an SMS code in minutes.
        /// </summary>
        private int mobileCodeValidity = 2;

        /// <summary>
        /// Session flag key shared by the password and SMS paths; any non-null value counts as
        /// verified.
        /// </summary>
        private string wagePwdCacheKey = "WAWEIXINWAGEPWDCHECKED";
        #endregion

        #region 动态服务
        /// <summary>
        /// Services are resolved once per instance when it is created.
        /// </summary>
        private IWAOption iop = ServiceFactory.getService<IWAOption>();
        private IPWOption iopPW = ServiceFactory.getService<IPWOption>();
        private IWLCommon iopWL = ServiceFactory.getService<IWLCommon>();
        private IParseSql ParseSql = ServiceFactory.getService<IParseSql>();
        private IPersonService personService = ServiceFactory.getService<IPersonService>();
        private IEnumService enumService = ServiceFactory.getService<IEnumService>();
        private ICacheService cacheService = ServiceFactory.getService<ICacheService>();
        #endregion

        #region 合计计算

        /// <summary>
        /// 合计计算
        /// </summary>
        /// <param name="WagesDetail"></param>
        private void GetSumTotal(List<WagesDetailEntity> WagesDetail)
        {
            // No slips means no total row is added.
            if (WagesDetail.Count > 0)
            {
                WagesDetailEntity total = new WagesDetailEntity()
                {
                    WageClassName = "合计",
                    IsTotal = true,
                    WageDetails = new List<Wage>()
                };

                // One entry per index 1 to 4 is added, in that order, and left blank where no
                // summary item has that index. The total therefore always has four items in fixed
                // slots.
                List<SumSalaryItem> sumSalaryItems = GetSumSalaryItem();
                GetDetialTotal(sumSalaryItems.FirstOrDefault(t => t.MobileTotalItemIndex == 1), total,WagesDetail);
                GetDetialTotal(sumSalaryItems.FirstOrDefault(t => t.MobileTotalItemIndex == 2), total, WagesDetail);
                GetDetialTotal(sumSalaryItems.FirstOrDefault(t => t.MobileTotalItemIndex == 3), total, WagesDetail);
                GetDetialTotal(sumSalaryItems.FirstOrDefault(t => t.MobileTotalItemIndex == 4), total, WagesDetail);

                WagesDetail.Add(total);
            }
        }

        /// <summary>
        /// Loaded on first use and then reused for this instance, since GetWageDetial,
        /// SetWageDetailsIndex and GetSumTotal all ask for it.
        /// </summary>
        private List<SumSalaryItem> _thisSumSalaryItem;
        private List<SumSalaryItem> GetSumSalaryItem()
        {
            if (_thisSumSalaryItem == null)
            {
                List<SumSalaryItem> result = new List<SumSalaryItem>();

                // Only items flagged as mobile totals are read. The four calls below then keep at
                // most one item per index 1 to 4, in index order.
                var targetTable = ParseSql.GetExecuteDataBySqlForNI(
                    @"SELECT IsMobileTotalItem,MobileTotalItemIndex,MobileTotalItemShowTitle,code,id,name FROM dbo.AA_SalaryItem  WHERE AA_SalaryItem.IsMobileTotalItem=1 " +
                    " ORDER BY AA_SalaryItem.MobileTotalItemIndex"
                    ,_ctx.UserID);

                InsertSumSalaryItem(result, targetTable, @"MobileTotalItemIndex=1");
                InsertSumSalaryItem(result, targetTable, @"MobileTotalItemIndex=2");
                InsertSumSalaryItem(result, targetTable, @"MobileTotalItemIndex=3");
                InsertSumSalaryItem(result, targetTable, @"MobileTotalItemIndex=4");
                _thisSumSalaryItem = result;
            }

            return _thisSumSalaryItem;
        }

        private void InsertSumSalaryItem(List<SumSalaryItem> target, UFTable table, string tableWhere)
        {
            // When several items share an index, only the first matching row of the table is used.
            var temps = table.DataTable.Select(tableWhere);
            if (temps.Count() > 0)
            {
                target.Add(new SumSalaryItem()
                {
                    Code = temps[0]["code"].ToString(),
                    Name = temps[0]["name"].ToString(),
                    Id = temps[0]["id"].ToString(),
                    MobileTotalItemIndex =
                        int.Parse(temps[0]["MobileTotalItemIndex"].ToString()),
                    MobileTotalItemShowTitle = temps[0]["MobileTotalItemShowTitle"].ToString()
            });
            }
        }
        private void GetDetialTotal(SumSalaryItem sumSalaryItem,WagesDetailEntity total, List<WagesDetailEntity> sourceData)
        {
            // A missing summary item still adds an empty decimal entry, so the positions of the
            // other totals do not shift.
            total.WageDetails.Add(new Wage()
            {
                WageName = sumSalaryItem == null ? string.Empty : sumSalaryItem.MobileTotalItemShowTitle,
                WageValue = sumSalaryItem == null ? string.Empty : GetSum(sumSalaryItem.Code, sourceData),
                FieldType =
                    FieldTypeEnum.Decimal,
                IsMobileShow = true,
            });
        }

        private string GetSum(string code, List<WagesDetailEntity> sourceData)
        {
            decimal? result= new decimal?();
            // Each of the first three listed codes also sums a paired second code, while 010152
            // and any other code sum only themselves. For two slips, one with 010195 at 1000.50
            // and one with 020150 at 200, the total for 010195 is 1200.50.
            switch(code)
            {
                case "010195":
                    result = sourceData.Sum(t => t.WageDetails.Sum(m =>
                    {
                        if (m.WageCode.Equals("010195") || m.WageCode.Equals("020150"))
                        {
                            // Items with other codes yield null, which Sum skips. A matching item
                            // with empty text counts as zero, and any other text must parse as a
                            // decimal.
                            return string.IsNullOrEmpty(m.WageValue) ? 0 : decimal.Parse(m.WageValue);
                        }
                        return default(decimal?);
                    }));
                    break;
                case "010150":
                    result = sourceData.Sum(t => t.WageDetails.Sum(m =>
                    {
                        if (m.WageCode.Equals("010150") || m.WageCode.Equals("020110"))
                        {
                            return string.IsNullOrEmpty(m.WageValue) ? 0 : decimal.Parse(m.WageValue);
                        }
                        return default(decimal?);
                    }));
                    break;
                case "010190":
                    result = sourceData.Sum(t => t.WageDetails.Sum(m =>
                    {
                        if (m.WageCode.Equals("010190") || m.WageCode.Equals("020130"))
                        {
                            return string.IsNullOrEmpty(m.WageValue) ? 0 : decimal.Parse(m.WageValue);
                        }
                        return default(decimal?);
                    }));
                    break;
                case "010152":
                    result = sourceData.Sum(t => t.WageDetails.Sum(m =>
                    {
                        if (m.WageCode.Equals("010152"))
                        {
                            return string.IsNullOrEmpty(m.WageValue) ? 0 : decimal.Parse(m.WageValue);
                        }
                        return default(decimal?);
                    }));
                    break;
                default:
                    result = sourceData.Sum(t => t.WageDetails.Sum(m =>
                    {
                        if (m.WageCode.Equals(code))
                        {
                            return string.IsNullOrEmpty(m.WageValue) ? 0 : decimal.Parse(m.WageValue);
                        }
                        return default(decimal?);
                    }));
                    break;
            }

            if (!result.HasValue)
            {
                return string.Empty;
            }
            return result.ToString();
        }
        #endregion
    }
}
