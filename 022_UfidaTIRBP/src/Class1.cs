/*
 * Builds receipt and payment vouchers from reconciliation source documents through the
 * CreateVoucherOperate steps. Valid reads the business type from the scheme defaults into a field,
 * and GetDTO uses that field to get a voucher instance, so Valid must run first. SetDTO takes one
 * of two paths. For bank account statements it finds the partner by counterpart account and fills
 * in settlement style, amounts and the link back to the statement. For any other source it
 * completes the already translated voucher from scheme defaults and source fields. Create saves
 * the voucher and submits it. The receipt and payment classes differ in the partner type they
 * reject and its error code, the submit code, and which default key sets the statement's
 * settlement style.
 */
using System;
using System.Linq;
using Ufida.T.IR.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.BEI.DTO;
using Ufida.T.ARAP.DTO;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Interface;
using Ufida.T.FI;
using Ufida.T.ARAP.Interface;
using Ufida.T.AA.Interface;

namespace Ufida.T.IR.BP
{
    public class Class1
    {
        public Class1()
        {
        }
    }


    #region 产生收款单
    /// <summary>
    /// Receipt voucher steps that override the base class. They rely on being called in the order
    /// Valid, GetDTO, SetDTO, Create.
    /// </summary>
    internal class ArapCommonReceiveVoucherOperate : CreateVoucherOperate
    {
        /// <summary>
        /// Business type id taken from the scheme defaults in Valid and read by GetDTO. It stays
        /// null until Valid runs.
        /// </summary>
        private string busiTypeID = null;
        /// <summary>
        /// 重写参数的验证方法
        /// </summary>
        public override void Valid(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            // Statements must carry both the own bank account and the counterpart account, because
            // SetDTO later looks up the partner by the counterpart account.
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                //对本方账户必输验证
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("BankAccount"), "IR_CreateVoucher_00007");

                //对对方账户必输验证
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("CpAccountNo"), "IR_CreateVoucher_00006");
            }
            // The match on BusiType is case-sensitive, and when several defaults match, the last
            // one wins.
            foreach (IRDefaultValueDTO item in schemeDTO.DefaultValueDetails)
            {
                if (item.TCField == "BusiType")
                {
                    busiTypeID = item.TCValue;
                }
            }
            // Without a business type GetDTO cannot get a voucher instance, so a missing or empty
            // value fails here, before anything is created.
            if (string.IsNullOrEmpty(busiTypeID))
            {
                throw new BusinessException("IR_CreateVoucher_00005");
            }
        }

        /// <summary>
        /// Preloads the inherited toDTO with a voucher instance for the business type. The base
        /// method then translates the source into this instance instead of creating a plain DTO.
        /// </summary>
        public override EAP.Domains.DTO GetDTO(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            IArapReceivePayment arap = ServiceFactory.getService<IArapReceivePayment>();
            toDTO = arap.GetInstance(busiTypeID);

            return base.GetDTO(fromDTO, schemeDTO);
        }

        public override void SetDTO(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            // Bank statement sources are mapped field by field here. Every other source goes
            // through setDTOFromWLDZDSetDTO.
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                BEIBankAccountStatementDTO from = (BEIBankAccountStatementDTO)fromDTO;
                ArapReceivePaymentDTO to = (ArapReceivePaymentDTO)toDTO;

                // Single quotes in the counterpart account are doubled before it is placed in the
                // filter text. A null account becomes an empty string through Convert.ToString.
                var partnerlist = ServiceFactory.getService<IPartnerService>().FindList("PartnerBankInfoDTOs.PartnerBankAccount='" + Convert.ToString((object)from.CpAccountNo).Replace("'", "''") + "'");

                // If several partners share the account, the first one returned is used. If none
                // is found the voucher cannot be made, and the error reports the account number.
                if (partnerlist.Count > 0)
                {
                    Ufida.T.AA.DTO.PartnerDTO par = partnerlist[0] as Ufida.T.AA.DTO.PartnerDTO;

                    to.Partner = par;

                    to.Idpartner = par.ID;
                }
                else
                {
                    throw new BusinessException("BEI_CreateVoucher_00003", from.CpAccountNo);
                }

                // A default whose TCField is IdSettleStyle, in any letter case, overwrites the
                // settlement style on the statement itself. When several defaults match, the last
                // one wins.
                foreach (IRDefaultValueDTO item in schemeDTO.DefaultValueDetails)
                {
                    if (item.TCField.ToLower() == "idsettlestyle")
                    {
                        from.IdSettleStyle = item.TCValue;
                    }
                }

                // Checked after the defaults are applied, so a style coming from either the
                // statement or the scheme passes.
                IRHelper.validIsNullOrEmpty(from.IdSettleStyle, "IR_CreateVoucher_00008");

                // Every row gets the same style and is marked Update so that the change is saved
                // with the voucher.
                foreach (var arapMultiSettleDetail in to.ArapMultiSettleDetails)
                {
                    //将行的结算方式设置为与单据一致
                    arapMultiSettleDetail.IdsettleStyle = from.IdSettleStyle;
                    arapMultiSettleDetail.Status = Ufida.T.EAP.Domains.DTOStatus.Update;
                }

                //单据币种为非本位币时，根据币种计算出本位币。
                //单据币种为本位币时，直接赋值给原币。
                if (!to.Currency.IsNative)
                {
                    // Uses today's rate for the voucher currency. A null result means no rate is
                    // available, and the voucher is rejected with the currency code.
                    decimal? exchangeRate;

                    exchangeRate = FIUtils.GetExchangeRateByIdAndDate(to.Idcurrency, DateTime.Now);

                    if (exchangeRate != null && exchangeRate.HasValue)
                    {//币种兑换率不为空时，可以根据原币计算出本位币

                        //单据币种为非本位币时，根据币种计算出本位币。
                        to.Amount = FIUtils.FromOriginalityToNative(to.OrigAmount, to.Currency, exchangeRate);

                        foreach (ArapMultiSettleDetailDTO detail in to.ArapMultiSettleDetails)
                        {
                            // Each row's Amount is converted from its original-currency amount.
                            detail.Amount = FIUtils.FromOriginalityToNative(detail.OrigAmount, to.Currency, exchangeRate);
                        }
                    }
                    else //币种兑换率为空，无法处理，报错。
                    {
                        throw new BusinessException("IR_CreateVoucher_00004", to.Currency.Code);
                    }
                }
                else
                {
                    // For the native currency, each row's Amount becomes its OrigAmount, and both
                    // header totals grow by the row values, starting from what the header already
                    // holds. For example, a header at 0 with rows of 100 and 50 ends with Amount
                    // and OrigAmount both 150.
                    foreach (ArapMultiSettleDetailDTO detail1 in to.ArapMultiSettleDetails)
                    {
                        detail1.Amount = detail1.OrigAmount;
                        to.Amount = to.Amount + detail1.Amount;
                        to.OrigAmount = to.OrigAmount + detail1.OrigAmount;
                    }
                }

                // A fixed source voucher type id and the statement's ID are written onto the
                // voucher, tying it back to the statement.
                to.IdBeiVoucherType = "50077";

                to.BeiVoucherID = fromDTO.ID;

                // The current user is stamped as checker, with the current time.
                to.BeiChecker = BusinessContext.Current.UserInfo.PersonName;
                to.BeiCheckTime = DateTime.Now;
                to.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;

                IEnumService ienumService = ServiceFactory.getService<IEnumService>();
                // Data source is set to a fixed enum item fetched through the enum service.
                to.DataSource = ienumService.getEnumItem("57345");
            }
            else
            {
                setDTOFromWLDZDSetDTO(fromDTO, toDTO, schemeDTO);
            }
        }

        /// <summary>
        /// Saves the voucher and then submits it under ARAP01. Both calls happen before
        /// ReconciliationDocument commits, and it rolls back if either throws.
        /// </summary>
        public override void Create(EAP.Domains.DTO toDTO)
        {
            ArapReceivePaymentDTO receiveDTO = (ArapReceivePaymentDTO)toDTO;
            ServiceFactory.getService<IArapReceivePayment>().Create(receiveDTO);
            ServiceFactory.getService<IArapCommon>().submit("ARAP01", receiveDTO);
        }

        /// <summary>
        /// Completes a voucher whose fields came from translation. The partner must already be set
        /// and must not have partner type id 226. Settlement style and bank account come from the
        /// scheme defaults unless the source has its own, and only rows still lacking them are
        /// filled.
        /// </summary>
        private void setDTOFromWLDZDSetDTO(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            var arapReceivePay = (ArapReceivePaymentDTO)toDTO;
            IRHelper.validIsNullOrEmpty(arapReceivePay.Partner, "IR_CreateVoucher_00017");
            if (arapReceivePay.Partner.PartnerType.Id == "226")
            {
                throw new BusinessException("IR_CreateVoucher_00018");
            }

            object settleStyle = null;
            object bankAccount = null;
            // Keys are compared in lower case, so SettleStyle and BANKACCOUNT both match. For each
            // key, the last match wins.
            foreach (IRDefaultValueDTO item in schemeDTO.DefaultValueDetails)
            {
                if (item.TCField.ToLower() == "settlestyle")
                {
                    settleStyle = item.TCValue;
                }
                if (item.TCField.ToLower() == "bankaccount")
                {
                    bankAccount = item.TCValue;
                }
            }

            //源单据上有值时以源单据为准
            if (fromDTO.GetFieldValue("IdSettleStyle") != null)
            {
                // A non-null source value replaces the default. For example, default style A with
                // source style B gives B.
                settleStyle = fromDTO.GetFieldValue("IdSettleStyle");
            }
            if (fromDTO.GetFieldValue("IdBankAccount") != null)
            {
                bankAccount = fromDTO.GetFieldValue("IdBankAccount");
            }

            // Rows that already hold a style or account keep it. Every row is marked Update either
            // way.
            foreach (var arapMultiSettleDetail in arapReceivePay.ArapMultiSettleDetails)
            {
                if (arapMultiSettleDetail.IdsettleStyle == null)
                {
                    arapMultiSettleDetail.IdsettleStyle = settleStyle;
                }
                if (arapMultiSettleDetail.IdbankAccount == null)
                {
                    arapMultiSettleDetail.IdbankAccount = bankAccount;
                }

                arapMultiSettleDetail.Status = Ufida.T.EAP.Domains.DTOStatus.Update;
            }

            // Checked after the rows are filled. A value missing from both the defaults and the
            // source fails here.
            IRHelper.validIsNullOrEmpty(settleStyle, "IR_CreateVoucher_00008");
            IRHelper.validIsNullOrEmpty(bankAccount, "IR_CreateVoucher_00007");

            //根据生成单据的币种是否是本位币，将单据的Amount字段赋值
            if (!arapReceivePay.Currency.IsNative)
            {
                // Same conversion as the statement path: the header and rows are converted at
                // today's rate, or the currency code is reported when no rate exists.
                decimal? exchangeRate;

                exchangeRate = FIUtils.GetExchangeRateByIdAndDate(arapReceivePay.Idcurrency, DateTime.Now);

                if (exchangeRate != null && exchangeRate.HasValue)
                {
                    arapReceivePay.Amount = FIUtils.FromOriginalityToNative(arapReceivePay.OrigAmount, arapReceivePay.Currency, exchangeRate);

                    foreach (ArapMultiSettleDetailDTO detail in arapReceivePay.ArapMultiSettleDetails)
                    {
                        detail.Amount = FIUtils.FromOriginalityToNative(detail.OrigAmount, arapReceivePay.Currency, exchangeRate);
                    }
                }
                else
                {
                    throw new Ufida.T.EAP.ErrorInfo.BusinessException("IR_CreateVoucher_00004", arapReceivePay.Currency.Code);
                }
            }
            else
            {
                // Native currency: rows copy OrigAmount into Amount and add to the header totals,
                // as in the statement path.
                foreach (ArapMultiSettleDetailDTO detail1 in arapReceivePay.ArapMultiSettleDetails)
                {
                    detail1.Amount = detail1.OrigAmount;
                    arapReceivePay.Amount = arapReceivePay.Amount + detail1.Amount;
                    arapReceivePay.OrigAmount = arapReceivePay.OrigAmount + detail1.OrigAmount;
                }
            }

            // Unlike the statement path, this path sets no source voucher type, source ID or data
            // source, only the checker stamp.
            arapReceivePay.BeiChecker = BusinessContext.Current.UserInfo.PersonName;
            arapReceivePay.BeiCheckTime = DateTime.Now;
            arapReceivePay.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;
        }
    }
    #endregion

    #region  生成付款单
    /// <summary>
    /// Payment voucher counterpart of the receipt class. It uses the same step order and the same
    /// hand-off of busiTypeID from Valid to GetDTO.
    /// </summary>
    internal class ArapCommonPaymentVoucherOperate : CreateVoucherOperate
    {
        private string busiTypeID = null;
        /// <summary>
        /// 重写参数的验证方法
        /// </summary>
        public override void Valid(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            // Same required-account checks as for receipts, applied only to bank statement
            // sources.
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                //对本方账户必输验证
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("BankAccount"), "IR_CreateVoucher_00007");

                //对对方账户必输验证
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("CpAccountNo"), "IR_CreateVoucher_00006");
            }
            // The match on BusiType is case-sensitive, and the last match wins. Leaving it empty
            // fails with IR_CreateVoucher_00005.
            foreach (IRDefaultValueDTO item in schemeDTO.DefaultValueDetails)
            {
                if (item.TCField == "BusiType")
                {
                    busiTypeID = item.TCValue;
                }
            }
            if (string.IsNullOrEmpty(busiTypeID))
            {
                throw new BusinessException("IR_CreateVoucher_00005");
            }
        }

        /// <summary>
        /// Gets a blank voucher for the business type that Valid stored, then lets the base class
        /// translate the source into it.
        /// </summary>
        public override EAP.Domains.DTO GetDTO(EAP.Domains.DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            IArapReceivePayment arap = ServiceFactory.getService<IArapReceivePayment>();
            toDTO = arap.GetInstance(busiTypeID);

            return base.GetDTO(fromDTO, schemeDTO);
        }

        public override void SetDTO(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                BEIBankAccountStatementDTO from = (BEIBankAccountStatementDTO)fromDTO;
                ArapReceivePaymentDTO to = (ArapReceivePaymentDTO)toDTO;

                // The partner is looked up by the counterpart account with quotes doubled, and the
                // first match is used.
                var partnerlist = ServiceFactory.getService<IPartnerService>().FindList("PartnerBankInfoDTOs.PartnerBankAccount='" + Convert.ToString((object)from.CpAccountNo).Replace("'", "''") + "'");

                if (partnerlist.Count > 0)
                {
                    Ufida.T.AA.DTO.PartnerDTO par = partnerlist[0] as Ufida.T.AA.DTO.PartnerDTO;

                    to.Partner = par;

                    to.Idpartner = par.ID;
                }
                else
                {
                    throw new BusinessException("BEI_CreateVoucher_00003", from.CpAccountNo);
                }

                // Unlike the receipt path, only a default whose TCField is exactly SettleStyle
                // replaces the statement's settlement style.
                foreach (IRDefaultValueDTO item in schemeDTO.DefaultValueDetails)
                {
                    if (item.TCField == "SettleStyle")
                    {
                        from.IdSettleStyle = item.TCValue;
                    }
                }

                // After the defaults are applied, the statement must have a settlement style, and
                // every row is then given it.
                IRHelper.validIsNullOrEmpty(from.IdSettleStyle, "IR_CreateVoucher_00008");

                foreach (var arapMultiSettleDetail in to.ArapMultiSettleDetails)
                {
                    //将行的结算方式设置为与单据一致
                    arapMultiSettleDetail.IdsettleStyle = from.IdSettleStyle;
                    arapMultiSettleDetail.Status = Ufida.T.EAP.Domains.DTOStatus.Update;
                }

                //单据币种为非本位币时，根据币种计算出本位币。
                //单据币种为本位币时，直接赋值给原币。
                if (!to.Currency.IsNative)
                {
                    decimal? exchangeRate;

                    // A missing rate for a foreign currency stops the voucher. Otherwise the
                    // header and rows are converted from their original amounts.
                    exchangeRate = FIUtils.GetExchangeRateByIdAndDate(to.Idcurrency, DateTime.Now);

                    if (exchangeRate != null && exchangeRate.HasValue)
                    {//币种兑换率不为空时，可以根据原币计算出本位币

                        //单据币种为非本位币时，根据币种计算出本位币。
                        to.Amount = FIUtils.FromOriginalityToNative(to.OrigAmount, to.Currency, exchangeRate);

                        foreach (ArapMultiSettleDetailDTO detail in to.ArapMultiSettleDetails)
                        {
                            detail.Amount = FIUtils.FromOriginalityToNative(detail.OrigAmount, to.Currency, exchangeRate);
                        }
                    }
                    else //币种兑换率为空，无法处理，报错。
                    {
                        throw new BusinessException("IR_CreateVoucher_00004", to.Currency.Code);
                    }
                }
                else
                {
                    foreach (ArapMultiSettleDetailDTO detail1 in to.ArapMultiSettleDetails)
                    {
                        detail1.Amount = detail1.OrigAmount;
                        to.Amount = to.Amount + detail1.Amount;
                        to.OrigAmount = to.OrigAmount + detail1.OrigAmount;
                    }
                }

                // Links the voucher back to the statement and stamps the checker and data source,
                // the same as for receipts.
                to.IdBeiVoucherType = "50077";

                to.BeiVoucherID = fromDTO.ID;

                to.BeiChecker = BusinessContext.Current.UserInfo.PersonName;
                to.BeiCheckTime = DateTime.Now;
                to.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;
                IEnumService ienumService = ServiceFactory.getService<IEnumService>();
                to.DataSource = ienumService.getEnumItem("57345");
            }
            else
            {
                setDTOFromWLDZDSetDTO(fromDTO, toDTO, schemeDTO);
            }
        }
        /// <summary>
        /// Saves the voucher and submits it under ARAP02 rather than the receipt code.
        /// </summary>
        public override void Create(EAP.Domains.DTO toDTO)
        {
            ArapReceivePaymentDTO receiveDTO = (ArapReceivePaymentDTO)toDTO;
            ServiceFactory.getService<IArapReceivePayment>().Create(receiveDTO);
            ServiceFactory.getService<IArapCommon>().submit("ARAP02", receiveDTO);
        }

        private void setDTOFromWLDZDSetDTO(EAP.Domains.DTO fromDTO, EAP.Domains.DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            var arapReceivePay = (ArapReceivePaymentDTO)toDTO;
            IRHelper.validIsNullOrEmpty(arapReceivePay.Partner, "IR_CreateVoucher_00017");
            // Payment vouchers reject partner type id 211, where receipts reject 226. A missing
            // partner fails first with IR_CreateVoucher_00017.
            if (arapReceivePay.Partner.PartnerType.Id == "211")
            {
                throw new BusinessException("IR_CreateVoucher_00019");
            }

            object settleStyle = null;
            object bankAccount = null;
            // Settle style and bank account defaults are matched case-insensitively, and source
            // values then take precedence over them.
            foreach (IRDefaultValueDTO item in schemeDTO.DefaultValueDetails)
            {
                if (item.TCField.ToLower() == "settlestyle")
                {
                    settleStyle = item.TCValue;
                }
                if (item.TCField.ToLower() == "bankaccount")
                {
                    bankAccount = item.TCValue;
                }
            }

            //源单据上有值时以源单据为准
            if (fromDTO.GetFieldValue("IdSettleStyle") != null)
            {
                settleStyle = fromDTO.GetFieldValue("IdSettleStyle");
            }
            if (fromDTO.GetFieldValue("IdBankAccount") != null)
            {
                bankAccount = fromDTO.GetFieldValue("IdBankAccount");
            }

            // Only rows with a null style or account are filled, and every row is marked Update.
            foreach (var arapMultiSettleDetail in arapReceivePay.ArapMultiSettleDetails)
            {
                if (arapMultiSettleDetail.IdsettleStyle == null)
                {
                    arapMultiSettleDetail.IdsettleStyle = settleStyle;
                }
                if (arapMultiSettleDetail.IdbankAccount == null)
                {
                    arapMultiSettleDetail.IdbankAccount = bankAccount;
                }

                arapMultiSettleDetail.Status = Ufida.T.EAP.Domains.DTOStatus.Update;
            }

            IRHelper.validIsNullOrEmpty(settleStyle, "IR_CreateVoucher_00008");
            IRHelper.validIsNullOrEmpty(bankAccount, "IR_CreateVoucher_00007");

            //根据生成单据的币种是否是本位币，将单据的Amount字段赋值
            if (!arapReceivePay.Currency.IsNative)
            {
                decimal? exchangeRate;

                // Foreign currency amounts use today's rate. A native currency makes each row's
                // Amount equal its OrigAmount and adds it to the header totals.
                exchangeRate = FIUtils.GetExchangeRateByIdAndDate(arapReceivePay.Idcurrency, DateTime.Now);

                if (exchangeRate != null && exchangeRate.HasValue)
                {
                    arapReceivePay.Amount = FIUtils.FromOriginalityToNative(arapReceivePay.OrigAmount, arapReceivePay.Currency, exchangeRate);

                    foreach (ArapMultiSettleDetailDTO detail in arapReceivePay.ArapMultiSettleDetails)
                    {
                        detail.Amount = FIUtils.FromOriginalityToNative(detail.OrigAmount, arapReceivePay.Currency, exchangeRate);
                    }
                }
                else
                {
                    throw new Ufida.T.EAP.ErrorInfo.BusinessException("IR_CreateVoucher_00004", arapReceivePay.Currency.Code);
                }
            }
            else
            {
                // The BeiChecker fields are set after this branch, as in the receipt version.
                foreach (ArapMultiSettleDetailDTO detail1 in arapReceivePay.ArapMultiSettleDetails)
                {
                    detail1.Amount = detail1.OrigAmount;
                    arapReceivePay.Amount = arapReceivePay.Amount + detail1.Amount;
                    arapReceivePay.OrigAmount = arapReceivePay.OrigAmount + detail1.OrigAmount;
                }
            }

            arapReceivePay.BeiChecker = BusinessContext.Current.UserInfo.PersonName;
            arapReceivePay.BeiCheckTime = DateTime.Now;
            arapReceivePay.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;
        }
    }
    #endregion
}
