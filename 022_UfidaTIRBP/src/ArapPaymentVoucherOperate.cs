/*
 * Builds a payment voucher from a reconciled source document, then creates and submits it. The
 * base class is expected to call the methods in order: Valid stores the business process ID in
 * busiTypeID; GetDTO needs that ID to create the target instance; SetDTO fills the target; Create
 * saves and submits it. SetDTO branches on the scheme's source voucher. A bank account statement
 * finds the partner by counterparty account and stamps bank-check data. Any other source goes
 * through setDTOFromWLDZDSetDTO, which fills settle styles and bank accounts and may build
 * details.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Ufida.T.ARAP.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.IR.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.ARAP.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.BAP.Base;

namespace Ufida.T.IR.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 生成收付款单或核销单
    /// </summary>
    class ArapPaymentVoucherOperate:CreateVoucherOperate
    {
        //业务流程
        private string busiTypeID;

        /// <summary>
        /// Reads the BusiType default into busiTypeID. When several defaults carry that field the
        /// last one wins, and with none the call throws IR_CreateVoucher_00005. The field is only
        /// ever assigned here and is never cleared. Bank statements must also carry a bank account
        /// and a counterparty account number.
        /// </summary>
        public override void Valid(DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("BankAccount"),"IR_CreateVoucher_00007");
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("CpAccountNo"), "IR_CreateVoucher_00006");
            }

            foreach (IRDefaultValueDTO defalutDTO in schemeDTO.DefaultValueDetails)
            {
                if (defalutDTO.TCField == "BusiType")
                {
                    busiTypeID = defalutDTO.TCValue;    //业务流程
                }
            }
            if (string.IsNullOrEmpty(busiTypeID))
            {
                throw new BusinessException("IR_CreateVoucher_00005");
            }
        }

        /// <summary>
        /// Relies on Valid having set busiTypeID. The ARAP service creates the voucher for that
        /// business process and stores it in the inherited toDTO, and only then does the base class
        /// map fields into it.
        /// </summary>
        public override DTO GetDTO(DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            IArapReceivePayment service = ServiceFactory.getService<IArapReceivePayment>();
            toDTO = service.GetInstance(busiTypeID);
            return base.GetDTO(fromDTO,schemeDTO);
        }

        public override void SetDTO(DTO fromDTO, DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            //银行对账单
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                // This branch requires the source to be a bank statement DTO and the target to be
                // a receive-payment DTO, otherwise the cast throws.
                Ufida.T.BEI.DTO.BEIBankAccountStatementDTO bEIBankAccountStatementDTO = (Ufida.T.BEI.DTO.BEIBankAccountStatementDTO)fromDTO;
                ArapReceivePaymentDTO dto = (ArapReceivePaymentDTO)toDTO;
                // Single quotes in the counterparty account are doubled so the value stays inside
                // the quoted filter literal, and a null account is searched as an empty string.
                IList partnerList = ServiceFactory.getService<IPartnerService>().FindList("PartnerBankInfoDTOs.PartnerBankAccount='" + (bEIBankAccountStatementDTO.CpAccountNo ?? string.Empty).Replace("'", "''") + "'");
                if (partnerList.Count > 0)
                {
                    // When several partners share the account, the first one returned is used.
                    Ufida.T.AA.DTO.PartnerDTO partner = partnerList[0] as Ufida.T.AA.DTO.PartnerDTO;
                    dto.Partner = partner;
                    dto.Idpartner = partner.ID;
                }
                else
                {
                    throw new BusinessException("BEI_CreateVoucher_00003", bEIBankAccountStatementDTO.CpAccountNo);
                }
                // A SettleStyle default, matched case-sensitively, overwrites the settle style
                // held on the source statement itself; with several such defaults the last one
                // wins.
                foreach (IRDefaultValueDTO defalutDTO in schemeDTO.DefaultValueDetails)
                {
                    if (defalutDTO.TCField == "SettleStyle")
                    {
                        bEIBankAccountStatementDTO.IdSettleStyle = defalutDTO.TCValue;
                    }
                }

                IRHelper.validIsNullOrEmpty(bEIBankAccountStatementDTO.IdSettleStyle, "IR_CreateVoucher_00008");

                // Every settle line gets the statement's settle style and is marked New so it is
                // inserted along with the voucher.
                foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                {
                    multiSettleDetailDTO.IdsettleStyle = bEIBankAccountStatementDTO.IdSettleStyle;
                    multiSettleDetailDTO.Status = DTOStatus.New;
                }

                // For a foreign currency, the header and each settle line are converted from their
                // original amounts. In the native branch, each line's home amount is copied from its
                // original amount, and both totals are added onto the existing header totals.
                if (!dto.Currency.IsNative)
                {
                    // The rate is taken for the current date, not the statement date; a missing
                    // rate throws with the currency code.
                    decimal? exchangeRate = FI.FIUtils.GetExchangeRateByIdAndDate(dto.Idcurrency, DateTime.Now);
                    if (exchangeRate.HasValue)
                    {
                        // The header home amount is converted from the header original amount, not
                        // summed from the converted lines.
                        dto.Amount = FI.FIUtils.FromOriginalityToNative(dto.OrigAmount, dto.Currency, exchangeRate);
                        foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                        {
                            multiSettleDetailDTO.Amount = FI.FIUtils.FromOriginalityToNative(multiSettleDetailDTO.OrigAmount, dto.Currency, exchangeRate);
                        }
                    }
                    else
                    {
                        throw new BusinessException("IR_CreateVoucher_00004", dto.Currency.Code);
                    }
                }
                //按本币等值收付，零时解决
                else
                {
                    foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                    {
                        // Example: with header totals at 0 and lines of original amount 100 and
                        // 50, the lines get amounts 100 and 50 and the header ends with Amount and
                        // OrigAmount of 150 each.
                        multiSettleDetailDTO.Amount = multiSettleDetailDTO.OrigAmount;
                        dto.Amount = dto.Amount + multiSettleDetailDTO.Amount;
                        dto.OrigAmount = dto.OrigAmount + multiSettleDetailDTO.OrigAmount;
                    }
                }

                // Links the voucher back to the source statement and records the current user and
                // time as the checker.
                dto.IdBeiVoucherType = "50077";  //单据类别
                dto.BeiVoucherID = fromDTO.ID;
                dto.BeiChecker = BusinessContext.Current.UserInfo.PersonName;//核销人
                dto.BeiCheckTime = DateTime.Now;
                dto.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;
                IEnumService enumService = ServiceFactory.getService<IEnumService>();
                dto.DataSource = enumService.getEnumItem("57345");//付款数据来源
            }
            else
            {
                // Taken for every source other than a bank statement.
                setDTOFromWLDZDSetDTO(fromDTO, toDTO, schemeDTO);
            }
           
        
        }

        /// <summary>
        /// Saves the voucher through the ARAP service and only afterwards submits it under ARAP02,
        /// so an exception from Create means no submit happens.
        /// </summary>
        public override void Create(DTO toDTO)
        {
            ArapReceivePaymentDTO dto = (ArapReceivePaymentDTO)toDTO;
            IArapReceivePayment service = ServiceFactory.getService<IArapReceivePayment>();
            service.Create(dto);
            IArapCommon arapServie = ServiceFactory.getService<IArapCommon>();
            arapServie.submit("ARAP02", dto);
        }
        /// <summary>
        /// The target must already have a partner. A partner whose type ID is 211 is rejected with
        /// IR_CreateVoucher_00019.
        /// </summary>
        private void setDTOFromWLDZDSetDTO(DTO fromDTO, DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {            
            ArapReceivePaymentDTO dto = (ArapReceivePaymentDTO)toDTO;
            IRHelper.validIsNullOrEmpty(dto.Partner, "IR_CreateVoucher_00017");
            if (dto.Partner.PartnerType.Id == "211")//所选往来类型与默认值往来类型冲突
            {
                throw new BusinessException("IR_CreateVoucher_00019");
            }
            object settleStyleID = null;
            object bankAccountID = null;

            // Defaults are matched case-insensitively here. Non-null IdSettleStyle and
            // IdBankAccount values on the source document then replace them.
            foreach (IRDefaultValueDTO defalutDTO in schemeDTO.DefaultValueDetails)
            {
                if (defalutDTO.TCField.ToLower() == "settlestyle")
                {
                    settleStyleID = defalutDTO.TCValue;    //结算方式
                }
                if (defalutDTO.TCField.ToLower() == "bankaccount")
                {
                    bankAccountID = defalutDTO.TCValue;//银行账号
                }
            }
            if (fromDTO.GetFieldValue("IdSettleStyle") != null)
            {
                settleStyleID = fromDTO.GetFieldValue("IdSettleStyle");
            }
            if (fromDTO.GetFieldValue("IdBankAccount") != null)
            {
                bankAccountID = fromDTO.GetFieldValue("IdBankAccount");
            }
        
            // A settle line keeps any settle style or bank account it already has, only null ones
            // are filled, and every line is marked New.
            foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
            {
                if (multiSettleDetailDTO.IdsettleStyle == null)
                {
                    multiSettleDetailDTO.IdsettleStyle = settleStyleID;
                }
                if (multiSettleDetailDTO.IdbankAccount == null)
                {
                    multiSettleDetailDTO.IdbankAccount = bankAccountID;
                }
                multiSettleDetailDTO.Status = DTOStatus.New;
            }
            // These checks test the resolved values, not each line, so the call fails when no
            // default or source value exists even if every line already had its own.
            IRHelper.validIsNullOrEmpty(settleStyleID, "IR_CreateVoucher_00008");
            IRHelper.validIsNullOrEmpty(bankAccountID, "IR_CreateVoucher_00007");
            // Same conversion as the bank branch: the header and each line are converted at
            // today's rate from their original amounts, while in home currency each line's amount
            // is copied and added onto the header totals.
            if (!dto.Currency.IsNative)
            {
                decimal? exchangeRate = FI.FIUtils.GetExchangeRateByIdAndDate(dto.Idcurrency, DateTime.Now);
                if (exchangeRate.HasValue)
                {
                    dto.Amount = FI.FIUtils.FromOriginalityToNative(dto.OrigAmount, dto.Currency, exchangeRate);
                    foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                    {
                        multiSettleDetailDTO.Amount = FI.FIUtils.FromOriginalityToNative(multiSettleDetailDTO.OrigAmount, dto.Currency, exchangeRate);
                    }
                }
                else
                {
                    throw new BusinessException("IR_CreateVoucher_00004", dto.Currency.Code);
                }
            }
            //按本币等值收付，零时解决
            else
            {
                foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                {
                    multiSettleDetailDTO.Amount = multiSettleDetailDTO.OrigAmount;
                    dto.Amount = dto.Amount + multiSettleDetailDTO.Amount;
                    dto.OrigAmount = dto.OrigAmount + multiSettleDetailDTO.OrigAmount;
                }
            }
            // Only business process 17 builds details from the source. Purchase arrivals use
            // voucher type PU03 and purchase invoices PU04, and Divide then runs on the voucher
            // with those details. Any other target voucher only logs a warning with the scheme
            // code and source ID, and Details is left unchanged.
            if (busiTypeID == "17")
            {
                IArapReceivePayment service = ServiceFactory.getService<IArapReceivePayment>();
                if (schemeDTO.TCVoucher.ToLower() == "puarrival")
                {
                    dto.Details = ReceivePaymentHelper.ToReceivePaymentDetail(fromDTO, dto,ReceivePaymentHelper.GetVoucherType("PU03"));
                    service.Divide(dto);
                    
                }
                else if (schemeDTO.TCVoucher.ToLower() == "purchaseinvoice")
                {

                    dto.Details = ReceivePaymentHelper.ToReceivePaymentDetail(fromDTO, dto,ReceivePaymentHelper.GetVoucherType("PU04"));
                    service.Divide(dto);
                    
                }else
                {
                    
                    LogManager.GetLogger("IR智能生普通收付款单:").Warn("生单方案异常,对账方案编码为:" + schemeDTO.Code+"，源单据id为:" + fromDTO.ID.ToString());

                }
            }
                
        }
      
    }
}
