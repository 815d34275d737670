/*
 * Carries one bank statement row for the BEI_BankAccountStatement table: a nullable amount, the
 * bank account object, the CpAccountNo text and an untyped settle-style id.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BEI.DTO
{
    /// <summary>银行对账单 (BEI_BankAccountStatement): the bank-statement voucher's DTO as 022 names it (IRHelper.DtoName_OppBankFlowDtoName)</summary>
    [Serializable, Table("BEI_BankAccountStatement")]
    public class BEIBankAccountStatementDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? Amount { get; set; }
        public BankAccountDTO BankAccount { get; set; }
        public string CpAccountNo { get; set; }
        public object IdSettleStyle { get; set; }
    }
}
