/*
 * Builds a receipt voucher from a reconciled source document, then creates and submits it. The
 * base class is expected to call the methods in order: Valid stores the business process ID in
 * busiTypeID; GetDTO uses it to create the target; SetDTO fills it; Create saves and submits it.
 * Bank account statements get their partner from the counterparty account and are stamped with
 * bank-check data. Other sources go through setDTOFromWLDZDSetDTO, which fills settle styles and
 * bank accounts. For business process 15 it also builds details from sales documents.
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
    class ArapReceiveVoucherOperate:CreateVoucherOperate
    {
        //业务流程
        private string busiTypeID;

        /// <summary>
        /// Reads the BusiType default into busiTypeID; the last matching default wins, and with
        /// none the call throws IR_CreateVoucher_00005. The field is never cleared. Bank statements
        /// also need a bank account and a counterparty account number.
        /// </summary>
        public override void Valid(DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            if (schemeDTO.FromVoucher == "BankAccountStatement")
            {
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("BankAccount"), "IR_CreateVoucher_00007");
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
        /// Must run after Valid, since the ARAP service creates the target for busiTypeID and
        /// stores it in the inherited toDTO before the base class maps fields.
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
            if (schemeDTO.FromVoucher== "BankAccountStatement")
            {
                // This branch fails the cast unless the source is a bank statement DTO and the
                // target a receive-payment DTO.
                Ufida.T.BEI.DTO.BEIBankAccountStatementDTO bEIBankAccountStatementDTO = (Ufida.T.BEI.DTO.BEIBankAccountStatementDTO)fromDTO;
                ArapReceivePaymentDTO dto = (ArapReceivePaymentDTO)toDTO;
                // Quotes in the counterparty account are doubled to keep it inside the quoted
                // filter value; a null account is searched as an empty string.
                IList partnerList = ServiceFactory.getService<IPartnerService>().FindList("PartnerBankInfoDTOs.PartnerBankAccount='"+ (bEIBankAccountStatementDTO.CpAccountNo ?? string.Empty).Replace("'", "''") + "'");
                if (partnerList.Count > 0)
                {
                    // The first partner returned is used when several share the account.
                    Ufida.T.AA.DTO.PartnerDTO partner = partnerList[0] as Ufida.T.AA.DTO.PartnerDTO;
                    dto.Partner = partner;
                    dto.Idpartner = partner.ID;
                }
                else
                {
                    throw new BusinessException("BEI_CreateVoucher_00003", bEIBankAccountStatementDTO.CpAccountNo);
                }
                // Unlike the payment side, the default is matched on the lowercased name
                // idsettlestyle. It overwrites the settle style on the source statement, and the
                // last match wins.
                foreach (IRDefaultValueDTO defalutDTO in schemeDTO.DefaultValueDetails)
                {
                    if (defalutDTO.TCField.ToLower()== "idsettlestyle")
                    {
                        bEIBankAccountStatementDTO.IdSettleStyle = defalutDTO.TCValue;
                    }
                }
              
                IRHelper.validIsNullOrEmpty(bEIBankAccountStatementDTO.IdSettleStyle, "IR_CreateVoucher_00008");

                // Every settle line takes the statement's settle style and is marked New for
                // insertion with the voucher.
                foreach (ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                { 
                    multiSettleDetailDTO.IdsettleStyle = bEIBankAccountStatementDTO.IdSettleStyle;
                    multiSettleDetailDTO.Status = DTOStatus.New;
                }
                
                if (!dto.Currency.IsNative)
                {
                    // The rate is looked up for today's date, and a missing rate throws with the
                    // currency code.
                    decimal? exchangeRate = FI.FIUtils.GetExchangeRateByIdAndDate(dto.Idcurrency, DateTime.Now);
                    if (exchangeRate.HasValue)
                    {
                        // The header home amount is converted from the header original amount, not
                        // summed from the lines.
                        dto.Amount = FI.FIUtils.FromOriginalityToNative(dto.OrigAmount, dto.Currency, exchangeRate);
                        foreach(ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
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
                    foreach(ArapMultiSettleDetailDTO multiSettleDetailDTO in dto.ArapMultiSettleDetails)
                    {
                        // Example: with header totals at 0 and line original amounts 80 and 20,
                        // the lines get amounts 80 and 20 and the header ends with Amount and
                        // OrigAmount of 100.
                        multiSettleDetailDTO.Amount = multiSettleDetailDTO.OrigAmount;
                        dto.Amount = dto.Amount + multiSettleDetailDTO.Amount;
                        dto.OrigAmount = dto.OrigAmount + multiSettleDetailDTO.OrigAmount;
                    }
                }
                // Ties the voucher to the source statement and records the current user and time
                // as checker.
                dto.IdBeiVoucherType = "50077";  //单据类别
                dto.BeiVoucherID = fromDTO.ID;
                dto.BeiChecker = BusinessContext.Current.UserInfo.PersonName;//核销人
                dto.BeiCheckTime = DateTime.Now;
                dto.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;     
                IEnumService enumService = ServiceFactory.getService<IEnumService>();
                dto.DataSource = enumService.getEnumItem("57345");//收款数据来源

            }
            else
            {
                // Used for every source other than a bank statement.
                setDTOFromWLDZDSetDTO(fromDTO, toDTO, schemeDTO);
            }
        }

        /// <summary>
        /// Saves the voucher and then submits it under ARAP01, so a failed Create means no submit.
        /// </summary>
        public override void Create(DTO toDTO)
        {
            ArapReceivePaymentDTO dto = (ArapReceivePaymentDTO)toDTO;
            IArapReceivePayment service = ServiceFactory.getService<IArapReceivePayment>();
            service.Create(dto);
            IArapCommon arapServie = ServiceFactory.getService<IArapCommon>();
            arapServie.submit("ARAP01", dto);
        }
        /// <summary>
        /// Requires a partner on the target and rejects partner type ID 226 with
        /// IR_CreateVoucher_00018.
        /// </summary>
        private void setDTOFromWLDZDSetDTO(DTO fromDTO, DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            ArapReceivePaymentDTO dto = (ArapReceivePaymentDTO)toDTO;
            IRHelper.validIsNullOrEmpty(dto.Partner, "IR_CreateVoucher_00017");
            if (dto.Partner.PartnerType.Id== "226")//所选往来类型与默认值往来类型冲突
            {
                throw new BusinessException("IR_CreateVoucher_00018");
            }

            object settleStyleID=null;
            object bankAccountID=null;

            // Defaults are matched case-insensitively, and non-null IdSettleStyle and
            // IdBankAccount values on the source override them.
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
        
            // A line keeps its own settle style or bank account, only null ones get the resolved
            // values, and every line is marked New.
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
            // These checks test the resolved values rather than the lines, so the call fails
            // without a default or source value even when every line already had one.
            IRHelper.validIsNullOrEmpty(settleStyleID, "IR_CreateVoucher_00008");
            IRHelper.validIsNullOrEmpty(bankAccountID, "IR_CreateVoucher_00007");
            // At today's rate the header and every line are converted from their original amounts;
            // in home currency each line's amount is copied and added onto the header totals.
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
            // Unlike the payment side, this path also records the current user and time as
            // checker, but sets no statement link.
            dto.BeiChecker = BusinessContext.Current.UserInfo.PersonName;
            dto.BeiCheckTime = DateTime.Now;
            dto.BeiCheckerId = BusinessContext.Current.UserInfo.UserID;
            // Only business process 15 builds details from the source: sales deliveries use
            // voucher type SA04 and sales invoices SA05, and Divide follows. Any other target
            // voucher only logs a warning with the scheme code and source ID.
            if (busiTypeID=="15")
            {
                IArapReceivePayment service = ServiceFactory.getService<IArapReceivePayment>();
                if (schemeDTO.TCVoucher.ToLower() == "saledelivery")
                {
                    dto.Details = ReceivePaymentHelper.ToReceivePaymentDetail(fromDTO, dto, ReceivePaymentHelper.GetVoucherType("SA04"));
                    service.Divide(dto);
                    
                }
                else if (schemeDTO.TCVoucher.ToLower()== "saleinvoice")
                {

                    dto.Details = ReceivePaymentHelper.ToReceivePaymentDetail(fromDTO, dto,ReceivePaymentHelper.GetVoucherType("SA05"));
                    service.Divide(dto);
                    
                }
                else
                {
                    LogManager.GetLogger("IR智能生普通收付款单:").Warn("生单方案异常,对账方案编码为:" + schemeDTO.Code + "，源单据id为:" + fromDTO.ID.ToString());
                }
            }
        }
       
    }
}
