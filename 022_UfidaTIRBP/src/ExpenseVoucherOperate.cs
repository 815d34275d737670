/*
 * Builds an expense voucher from a reconciled source document. SetDTO takes the bill type, tax
 * rate and expense item from the scheme defaults and puts the rate and item on every detail. It
 * converts each detail's tax-inclusive amount to home currency, splits it into net amount and tax,
 * and adds the tax-inclusive amounts into the header sums.
 */
using System;
using System.Collections.Generic;

using Ufida.T.CS.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.IR.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 生成费用单
    /// </summary>
    class ExpenseVoucherOperate : CreateVoucherOperate
    {
        /// <summary>
        /// Only sources of type TOPSFWLDZC are checked, and they must carry a partner name
        /// (IR_CreateVoucher_00014).
        /// </summary>
        public override void Valid(DTO fromDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            if (schemeDTO.FromVoucher!=null&& schemeDTO.FromVoucher == "TOPSFWLDZC")
            {
                IRHelper.validIsNullOrEmpty(fromDTO.GetFieldValue("PartnerName"), "IR_CreateVoucher_00014");
            }
        }
        public override void SetDTO(DTO fromDTO, DTO toDTO, IRReconciliationSchemeDTO schemeDTO)
        {
            ExpenseVoucherDTO dto = (ExpenseVoucherDTO)toDTO;

            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            // The target must already have a partner, otherwise IR_CreateVoucher_00017 is raised.
            IRHelper.validIsNullOrEmpty(dto.Partner, "IR_CreateVoucher_00017");

            decimal taxRate = 0;
            object expenseItemID = null;

            // Field names are compared case-insensitively. A tax rate that does not parse leaves
            // taxRate at 0, which later turns off the tax split.
            foreach (IRDefaultValueDTO defalutDTO in schemeDTO.DefaultValueDetails)
            {
                if (defalutDTO.TCField.ToLower() == "billtype")
                {
                    EnumItem item = new EnumItem();
                    item = enumService.getEnumItem(defalutDTO.TCValue);
                    dto.BillType = item;
                }
                if (defalutDTO.TCField.ToLower() == "taxrate")
                {
                    decimal.TryParse(defalutDTO.TCValue, out taxRate);
                }
                if (defalutDTO.TCField.ToLower() == "expenseitem")
                {
                    expenseItemID = defalutDTO.TCValue;
                }
            }

            // For partner type ID 211 the account direction is set to the AccountDirection value
            // 00; other partners keep theirs.
            if (dto.Partner.PartnerType.Id == "211")//借款人
            {

                IEnumService enumService1 = ServiceFactory.getService<IEnumService>();
             
                dto.ARAPAccountDirection = enumService1.getEnumValue("AccountDirection", "00");
            }

            IRHelper.validIsNullOrEmpty(dto.BillType, "IR_CreateVoucher_00015");
            IRHelper.validIsNullOrEmpty(expenseItemID, "IR_CreateVoucher_00016");
            // The default is a percentage, so 13 becomes 0.13.
            taxRate /= 100;
            foreach (ExpenseVoucherDetailDTO expenseDetailDTO in dto.Details)
            {
                expenseDetailDTO.TaxRate = taxRate;
                expenseDetailDTO.IdexpenseItem = expenseItemID;
                expenseDetailDTO.Status = DTOStatus.New;
            }
            //报销币种与本币比较
            decimal? exchangeRate = 1;
            // Home-currency vouchers keep the rate of 1 and never use it; foreign ones need
            // today's rate or throw.
            if (!dto.Currency.IsNative)
            {
                exchangeRate = FI.FIUtils.GetExchangeRateByIdAndDate(dto.Idcurrency, DateTime.Now);

                if (!exchangeRate.HasValue)
                {
                    throw new BusinessException("IR_CreateVoucher_00004", dto.Currency.Code);
                }
            }
           
            foreach (ExpenseVoucherDetailDTO detailDTO in dto.Details)
            {
                if (!dto.Currency.IsNative)
                {
                    detailDTO.TaxAmount = FI.FIUtils.FromOriginalityToNative(detailDTO.OrigTaxAmount, dto.Currency, exchangeRate);
                }
                else
                {
                    detailDTO.TaxAmount = detailDTO.OrigTaxAmount;
                }
                // Example: at rate 0.13, a tax-inclusive 113 gives net 100.00 and tax 13.00, and
                // any rounding remainder lands in the tax. With no rate, or with bill type ID 455,
                // the whole amount is net and the detail rate is reset to 0.
                if (taxRate != 0 && dto.BillType.Id != "455")
                {
                    // A null tax-inclusive amount is divided as 0.
                    detailDTO.OrigAmount = Math.Round(detailDTO.OrigTaxAmount.GetValueOrDefault() / (1 + taxRate), 2);
                    detailDTO.Amount = Math.Round(detailDTO.TaxAmount.GetValueOrDefault() / (1 + taxRate), 2);
                    detailDTO.OrigTax = detailDTO.OrigTaxAmount - detailDTO.OrigAmount;
                    detailDTO.Tax = detailDTO.TaxAmount - detailDTO.Amount;
                    
                }
                else
                {
                    detailDTO.OrigAmount = detailDTO.OrigTaxAmount;
                    detailDTO.Amount = detailDTO.TaxAmount;
                    detailDTO.OrigTax = 0;
                    detailDTO.Tax = 0;
                    detailDTO.TaxRate = 0;
                }
                // The header tax-inclusive sums grow from their current values, while header net
                // amounts are then set to 0.
                dto.OrigTaxAmountSum = dto.OrigTaxAmountSum + detailDTO.OrigTaxAmount;
                dto.TaxAmountSum = dto.TaxAmountSum + detailDTO.TaxAmount; 
            }
            dto.OrigAmount = 0;
            dto.Amount = 0;
            dto.SourceVoucherID = fromDTO.ID;
        }
        public void Callback(DTO fromDTO, DTO toDTO)
        {
        }
    }
}
