/*
 * Saves a member stored-value voucher from new retail and charges its settlement lines before the
 * voucher is written. Execute runs PrepareData first, which sets the maker, the totals and the
 * default reconciliation status and resolves scan-pay lines (settle style 995) to a real settle
 * style and bank account. It then runs Check, which applies MemberStorageExt.PreCreate and the POS
 * refund limits, then NormalPay, which charges through the pay tool for each settle style, and
 * finally IMemberStorage.CreateMemberStorage. Lines that were charged are collected, and if a
 * later step throws they are refunded before the exception is passed on. The dto given to the
 * constructor is shared by every step and changed in place.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Text;
using Newtonsoft.Json;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.PRT.Interface;
using Ufida.T.DR.Base;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using WxPayAPI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.ME.BE;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.ME.Interface;
using Ufida.T.DR.Base;

using Ufida.T.AA.Interface;

namespace Ufida.T.ME.BP
{
    public class SaveMemberStorageForNewRetail
    {
        /// <summary>
        /// The voucher being saved; every step works on this instance, and Execute returns its ID.
        /// </summary>
        private readonly MemberStorageDTO dto;

        public SaveMemberStorageForNewRetail(MemberStorageDTO dto)
        {
            this.dto = dto;
        }
        #region 会员储值
        /// <summary>
        /// 会员储值
        /// </summary>
        /// <returns></returns>
        public string Execute()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();

            #region 储值准备及校验
            // PrepareData runs outside the try, so a failure there reaches the caller with no
            // refund pass; nothing has been charged at that point.
            PrepareData(dto);
            Dictionary<string, object> param = new Dictionary<string, object>();
            // IsAudit=true is passed with the voucher to CreateMemberStorage.
            param.Add("IsAudit", true);
            // refundDTO exists only to carry the charged lines into PayException.
            MemberStorageDTO refundDTO = new MemberStorageDTO();
            //退款第三方时传递的参数
            IList<MemberStorageMutiSettleDetailDTO> mayReturnThirdPayList = new List<MemberStorageMutiSettleDetailDTO>();
            // isHas is set only when the failure comes from NormalPay, and it decides how the
            // exception is rethrown below.
            bool isHas = false;
            try {
                // A Check failure is raised before any payment, so the refund pass that follows
                // finds an empty list.
                Check(dto);
            try
                {
                    Stopwatch swPerformanceEventArg = new Stopwatch();
                    swPerformanceEventArg.Start();
                    // NormalPay adds each line to mayReturnThirdPayList only after that line is
                    // charged. With three lines where the second throws, only the first is
                    // refunded.
                    NormalPay(dto, mayReturnThirdPayList);
                    LogPerformance.Info("SettleBP.NormalPay", swPerformanceEventArg);

                }
                catch (Exception ey)
                {
                    isHas = true;
                    throw;
                }
                #endregion
                #region 生成储值单
                // The voucher is created only after every charge succeeds. If creation fails,
                // every charged line is refunded.
                SaveMemberStorage(dto, param);
                #endregion
            }
            catch (Exception ex) {

                LogContext.NewPOSLog.Warn("SaveMemberStorageForNewRetail.Execute异常：", ex);

                #region 支付异常处理
                refundDTO.StorageMutiSettleDetails = mayReturnThirdPayList;
                // Refunds run before the rethrow. Refund errors are logged inside PayException and
                // never replace the original exception.
                PayException(refundDTO);
                if (isHas)
                {
                    // Business and WxPayException errors raised during payment are passed on
                    // unchanged. Any other payment error is wrapped with its message and a
                    // "支付失败，请重新提交！" suffix.
                    if (ex is BusinessException || ex is WxPayAPI.WxPayException)
                    {
                        throw;
                    }
                    throw new EAP.ErrorInfo.BusinessException(ex.Message + "  支付失败，请重新提交！");
                }
                // Errors from Check or SaveMemberStorage are rethrown as they are.
                throw;
                #endregion
            }
            LogPerformance.Info("SettleBP.Pay", sw);
            // The JSON is built by concatenation; an ID of 25 gives {"ID":"25"}.
            return "{\"ID\":\"" + this.dto.ID + "\"}";

        }

        private void PrepareData(MemberStorageDTO dto)
        {
            #region set member properties

            int counter = 1;
            SyncReferenceHelper.SyncReferenceProperty(dto, null);
            string localStoreid = Convert.ToString(dto.Idstore);
            IUserService service = ServiceFactory.getService<IUserService>();
            UserDTO userDTO = service.GetCurrentUser();
            // The maker is always set to the current user, overriding any incoming value.
            dto.MakerId = userDTO.ID;
            dto.Maker = userDTO.Code;


            // MemberQuantity is always 1 for a voucher saved here.
            dto.MemberQuantity = counter;
            // Sum over the nullable amounts skips nulls, so 100, null and 50 give 150. A null
            // StorageDetails throws ArgumentNullException.
            dto.StorageAmount = dto.StorageDetails.Sum(o => o.ThisStorageAmount);
            dto.SingleStorageAmount = dto.StorageAmount;
            dto.SetDynamicFieldValue("__ManByAuto__", true);
            // The TickState "01" value is applied only when the status is missing or has an empty
            // Id.
            if (dto.ReconciliationStatus == null || string.IsNullOrEmpty(dto.ReconciliationStatus.Id))
            {
                var enumValue = ServiceFactory.getService<IEnumService>().getEnumValue("TickState", "01");
                dto.ReconciliationStatus = enumValue;
            }
            if (dto.StorageMutiSettleDetails != null && dto.StorageMutiSettleDetails.Count > 0)
            {
                foreach (var dtl in dto.StorageMutiSettleDetails)
                {
                    /*设置结算方式*/
                    dtl.DataSource = dto.DataSource;
                    // GetOutRequestNo reads MemberStorage.Code through this back-reference, so it
                    // must be set before SetForAliAndWXProperty runs.
                    dtl.MemberStorage = dto;
                    //  /*微信支付宝对应属性赋值*/
                    SetForAliAndWXProperty(dtl, Convert.ToString(dto.Idstore));
                }
            }
            #endregion
        }

        private void Check(MemberStorageDTO dto)
        {
            var s = ServiceFactory.getService();
            var ext = new MemberStorageExt(null, null);
            // When PreCreate succeeds, the __IsJumpPreCreate__ dynamic flag is set on the voucher.
            var result = ext.PreCreate(dto);
            if (result.Succes == true)
            {
                dto.SetDynamicFieldValue("__IsJumpPreCreate__", true);
            }
            else
            {

                // Error messages are joined with ";", so "a" and "b" give "a;b". They are thrown
                // as a plain Exception, which Execute rethrows unchanged.
                StringBuilder error = new StringBuilder();
                foreach (string msg in result.ErrorMessages)
                {
                    if (error.Length > 0)
                    {
                        error.Append(";");
                    }
                    error.Append(msg);
                }
                Exception ex = new Exception("会员储值单参数异常") { Data = { { "storageError", error.ToString() } } };
                throw new Exception(ex.Data["storageError"].ToString());

            }
            // The POS checks run only after PreCreate has passed.
            CheckPOSStorag(dto);
        }

        /// <summary>
        /// 检测是否有POS操作权限
        /// </summary>
        /// <param name="authName"></param>
        /// <returns></returns>
        protected bool IsHasPOSAuth(string authName)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // Checks the current user's permission named authName under function code "RE3002".
            return ServiceFactory.getService<IHoldFunctionAuthService>().IsHasHoldFunctionAuth(userInfo.UserID, "RE3002", authName);
        }

        /// <summary>
        /// POS传储值单特殊校验
        /// </summary>
        /// <param name="dto"></param>
        private void CheckPOSStorag(MemberStorageDTO dto)
        {
            var service = ServiceFactory.getService<AA.DR.Interface.IMember>();
            var idService = ServiceFactory.getService<AA.DR.Interface.IMemberType>();

            foreach (var storageDetail in dto.StorageDetails)
            {
                var member = service.FindById(storageDetail.Idmember);
                // The member type's BottomAmount counts as 0 when it is missing or cannot be
                // converted.
                decimal theAmount = SafeConvert.SafeDecimal(idService.FindById(member.IdmemberType).BottomAmount, decimal.Zero);
                decimal balanceStorage = SafeConvert.SafeDecimal(member.BalanceStorage, decimal.Zero);
                decimal balaceDiscount = member.BalanceStorageDiscount.GetValueOrDefault();

                decimal thisStorageAccount = storageDetail.ThisStorageAmount.GetValueOrDefault();
                decimal thisPresentAmount = storageDetail.ThisPresentAmount.GetValueOrDefault();

                // A negative product means the two amounts have opposite signs. Zero on either
                // side passes, so 100 with 0 is allowed and 100 with -10 is rejected.
                if ((thisStorageAccount * thisPresentAmount) < decimal.Zero)
                {
                    throw new BusinessException("AADR_Member_Error_00028", "不允许本次储值金额与本次赠送金额一个为正数、一个为负数！");
                }
                // A storage of 50 with a present of 80 is rejected; equal absolute values are
                // allowed.
                if (Math.Abs(thisStorageAccount) < Math.Abs(thisPresentAmount))
                {
                    throw new BusinessException("AADR_Member_Error_00028", "本次储值金额的绝对值必须大于本次储值赠送金额的绝对值！");
                }

                // A negative storage amount is a refund and must pass the permission and balance
                // checks below.
                if (thisStorageAccount < decimal.Zero)
                {
                    //检测退储值和退赠送权限(POS)
                    if(!IsHasPOSAuth("ReturnStorage"))
                    {
                        throw new BusinessException("AADR_Member_Error_00028", "当前操作员没有会员储值单负储值的权限");
                    }
                    // The refund may not exceed the balance minus the bottom amount minus the
                    // discount balance. With a balance of 500, a bottom amount of 100 and a
                    // discount balance of 50, up to 350 may be refunded and -400 is rejected.
                    if (Math.Abs(thisStorageAccount) > balanceStorage - theAmount - balaceDiscount)
                    {
                        throw new BusinessException("AADR_Member_Error_00028", "本次退还的储值金额不可超出原储值余数" + (theAmount == decimal.Zero ? "" : "-保底金额") + "！");
                    }
                    // With a discount balance of 50, a present amount of -60 is rejected and -50
                    // passes.
                    if (Math.Abs(thisPresentAmount) > balaceDiscount)
                    {
                        throw new BusinessException("AADR_Member_Error_00028", "本次退还的赠送金额须小于等于储值折扣余额！");
                    }
                }
            }
        }
        /// <summary>
        /// 新建会员储值单
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="param"></param>
        private void SaveMemberStorage(MemberStorageDTO dto, Dictionary<string, object> param)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            ServiceFactory.getService<IMemberStorage>().CreateMemberStorage(dto, param);
            LogPerformance.Info("SaveMemberStorageForNewRetail.SaveMemberStorage", sw);
        }

        /// <summary>
        /// 储值单结算
        /// </summary>
        /// <param name="dto"></param>
        private void Pay(MemberStorageDTO dto)
        {
        }


        /// <summary>
        /// 正常的结算方式储值
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="mayReturnThirdPayList">成功的第三方结算方式</param>
        private void NormalPay(MemberStorageDTO dto, IList<MemberStorageMutiSettleDetailDTO> mayReturnThirdPayList)
        {
            // With no settlement lines nothing is charged and the refund list stays empty.
            if (dto == null || dto.StorageMutiSettleDetails == null || dto.StorageMutiSettleDetails.Count < 1)
            {
                return;
            }
            IBankAccountService bankSettleStyleService = ServiceFactory.getService<IBankAccountService>();
            foreach (MemberStorageMutiSettleDetailDTO item in dto.StorageMutiSettleDetails)
            {
                // The bank account is loaded before the skip check, so skipped lines get it too.
                item.BankAccount = bankSettleStyleService.FindById(item.IdbankAccount);
                // Lines whose DataSource id is 51785 are neither charged here nor refunded in
                // NormalPayException.
                if (item.DataSource != null && item.DataSource.Id.ToString() == "51785")
                {
                    continue;
                }
                // A settle style with no pay tool leaves the line uncharged and off the refund
                // list.
                IPayTool<MemberStorageMutiSettleDetailDTO> tool = PayToolFactory<MemberStorageMutiSettleDetailDTO>.GetInstance(item.SettleStyle);
                if (tool != null)
                {
                    tool.ExecutePay(item);
                    // A line is added only after ExecutePay returns, so a line whose payment
                    // throws is not refunded.
                    MemberStorageMutiSettleDetailDTO payRetuenDTO = PrePareReturn(item);
                    if (item.DataSource == null || item.DataSource.Id.ToString() != "51785")
                    {
                        mayReturnThirdPayList.Add(payRetuenDTO);

                    }
                }
            }
        }

        private void PayException(MemberStorageDTO refundDTO)
        {
            NormalPayException(refundDTO);
        }

        private void NormalPayException(MemberStorageDTO refundDTO)
        {
            // With no lines to refund, this does nothing.
            if (refundDTO == null || refundDTO.StorageMutiSettleDetails == null || refundDTO.StorageMutiSettleDetails.Count < 1)
            {
                return;
            }
            foreach (MemberStorageMutiSettleDetailDTO item in refundDTO.StorageMutiSettleDetails)
            {
                if (item.DataSource != null && item.DataSource.Id.ToString() == "51785")
                {
                    continue;
                }
                IPayTool<MemberStorageMutiSettleDetailDTO> tool = PayToolFactory<MemberStorageMutiSettleDetailDTO>.GetInstance(item.SettleStyle);
                if (tool != null)
                {
                    // A failed refund is logged with the settle style name, and the loop moves on
                    // to the next line. No refund error leaves this method.
                    try
                    {
                        tool.ExecuteRefund(item);
                    }
                    catch (Exception ex)
                    {
                        LogContext.NewPOSLog.Warn(string.Format("NewRetailBP.PayException方法，结算方式为:{0},退款失败:{1}", item.SettleStyle.Name, ex.Message));

                    }
                }
            }
        }
        private MemberStorageMutiSettleDetailDTO PrePareReturn(MemberStorageMutiSettleDetailDTO paymentDetailDTO)
        {
            // Returns the same instance, so the refund list holds the live settlement lines along
            // with whatever ExecutePay set on them.
            return paymentDetailDTO;
        }
        #endregion


        private void SendMessage(MemberStorageDTO dto)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            ServiceMethodResvol.UserCtrlCommitTrans();
            SendVoucherMessage message = new SendVoucherMessage(dto, "ME26", SM.MessageCenter.DTO.SendState.Additive, string.Empty);
            message.Execute();
            LogPerformance.Info("SettleBP.SendMessage", sw);
        }

        /*根据结算方式以及门店进行判断判断是微信扫码 还是支付宝扫码，并且获取到微信Code 系统内置了 微信 999 支付宝 998 扫码支付的编码为995";*/
        private void SetForAliAndWXProperty(MemberStorageMutiSettleDetailDTO settleDetailDTO, string idStore)
        {

            // For code 995 the settle style is replaced with the one resolved from the payment
            // code, so the switch below sees the resolved code.
            if (settleDetailDTO.SettleStyle.Code == "995")
            {
                SetRealSettleStyle(settleDetailDTO, idStore);

            }
            switch (settleDetailDTO.SettleStyle.Code)
            {
                case "999":    //微信
                case "998":   //支付宝
                    {
                        // An OutRequestNo is generated only when none was supplied, and an empty
                        // TradeNo then takes the same value. Lines with other codes are left
                        // unchanged.
                        if (string.IsNullOrEmpty(settleDetailDTO.OutRequestNo))
                        {
                            settleDetailDTO.OutRequestNo = GetOutRequestNo(settleDetailDTO);
                        }
                        if (string.IsNullOrEmpty(settleDetailDTO.TradeNo))
                        {
                            settleDetailDTO.TradeNo = settleDetailDTO.OutRequestNo;
                        }
                    }
                    break;
                default:
                    { return; }
            }
        }



        /// <summary>
        /// 调用第三方打印小票时，需要设置真实的结算方式,例如：微信，支付宝等。编码以及名称和DTO中的结算方式不一样。
        /// </summary>
        /// <param name="payment"></param>
	    private void SetRealSettleStyle(MemberStorageMutiSettleDetailDTO payment, object idStore)
        {
            // The settle id must be resolved first because the store's bank account is looked up
            // by it. Either lookup throws BusinessException on failure.
            object idSettle = GetIDSettleByPaymentCode(payment.PaymentCode);
            object idbankAccount = GetBankAccount(idSettle, idStore);
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand standardCommand = new OqlCommand()
            {
                StandardLevel = 2,
            };
            IBankAccountService service = ServiceFactory.getService<IBankAccountService>();

            payment.IdbankAccount = idbankAccount;
            payment.BankAccount = service.FindById(idbankAccount);
            // The settle style is loaded by id through NewDTOPersister with StandardLevel 2, and
            // its ID is copied to IdsettleStyle.
            payment.SettleStyle = persister.SearchByID(new SettleStyleDTO(), idSettle, standardCommand) as SettleStyleDTO;
            payment.IdsettleStyle = payment.SettleStyle.ID;
        }

        /// <summary>
        /// 获取微信、支付宝扫码绑定的银行账号
        /// </summary>
        /// <param name="idSettle"></param>
        /// <param name="idStore"></param>
        /// <returns></returns>
        private object GetBankAccount(object idSettle, object idStore)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Both ids are turned into integers, with 0 as the default. A missing row or a zero
            // account id leads to the BusinessException below.
            int idbankAccount = SafeConvert.SafeInt(session.findValue("select idbankaccount from AA_DR_Store_SettleStyle "
                                                                            + "where idstoredto="
                                                                            + SafeConvert.SafeInt(idStore, 0).ToString()
                                                                            + " and idsettlestyle=" + SafeConvert.SafeInt(idSettle, 0).ToString()), 0);
            if (idbankAccount != 0)
            {
                return idbankAccount;
            }
            throw new BusinessException("使用扫码付款必须在门店档案添加微信和支付宝结算方式！");
        }

        /// <summary>
        /// 根据 付款码如：XXFFFFFFFFFFFFFFFFF(D) 含FF字符的猜测结算方式是微信还是支付宝
        /// 改为查询16位自定义付款码匹配规则表
        /// </summary>
        /// <param name="paymentCode"></param>
        /// <returns></returns>
        private object GetIDSettleByPaymentCode(string paymentCode)
        {
            string settleStyleCode = "undefined";
            DBSession session = DBSessionFactory.getDBSession();

            // Each rule row holds a SettleStyleCode and a PatternMode regular expression.
            UFTable dataTable = session.findTable("select SettleStyleCode,PatternMode from RE_PayCode2SettleRule");

            if (dataTable != null && dataTable.Count > 0)
            {
                string pattern;
                int count = 0;

                foreach (DataRow dr in dataTable.DataTable.Rows)
                {
                    pattern = dr[1].ToString();
                    // Empty patterns are skipped. Every other pattern is tested with no early
                    // exit, so all matches are counted.
                    if (!string.IsNullOrEmpty(pattern) && Regex.IsMatch(paymentCode, pattern))
                    {
                        settleStyleCode = SafeConvert.SafeString(dr[0].ToString(), "");
                        ++count;
                    }
                }
                // Exactly one rule may match; no match and two or more matches each throw their
                // own message.
                if (count < 1)
                {
                    throw new BusinessException("该付款码不符合已知的各类结算方式，请确认付款码是否正确！");
                }

                if (count > 1)
                {
                    throw new BusinessException("该付款码匹配多种结算方式，请确认付款码是否正确！");
                }
            }
            // If the rule table is empty, the code stays "undefined" and the exception below is
            // thrown. The comparison ignores case.
            if (!settleStyleCode.Equals("undefined", StringComparison.InvariantCultureIgnoreCase))
            {
                // Single quotes in the code are doubled inside the SQL literal. When no settle
                // style has that code, SafeInt returns 0.
                return SafeConvert.SafeInt(session.findValue("select id from aa_settleStyle where code='" + settleStyleCode.Replace("'", "''") + "'"), 0);
            }
            throw new BusinessException("结算方式编码为" + settleStyleCode + "的结算方式档案不存在！");
        }

        /// <summary>
        /// 获取订单流水号
        /// </summary>
        /// <returns></returns>
        private string GetOutRequestNo(MemberStorageMutiSettleDetailDTO mutiSettleDetailDTO)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The text is built as AccountNum_UserID_ followed by the current time in LongDate
            // style and the voucher code, and is then hashed.
            stringBuilder.Append(TPContext.Current.User.AccountNum);
            stringBuilder.Append('_');
            stringBuilder.Append(TPContext.Current.User.UserID);
            stringBuilder.Append('_');
            stringBuilder.Append(TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.LongDate));
            stringBuilder.Append(mutiSettleDetailDTO.MemberStorage.Code);
            return EncryptToHash(stringBuilder.ToString());
        }

        private string EncryptToHash(string originalText)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            StringBuilder hexText = new StringBuilder();
            // Encoding.Default uses the machine's code page, so non-ASCII input can hash
            // differently from one machine to another.
            byte[] fromData = System.Text.Encoding.Default.GetBytes(originalText);
            byte[] targetData = md5.ComputeHash(fromData);
            for (int i = 0; i < targetData.Length; i++)
            {
                // Each byte is written as uppercase hexadecimal with no leading zero: 0x0A gives
                // "A" and 0xAB gives "AB", so the result is 16 to 32 characters long.
                hexText.Append(targetData[i].ToString("X"));
            }
            return hexText.ToString();
        }
    }
}
