using System;

namespace Ufida.T.BEI.DTO
{
    /// <summary>银行对账单 (BEI_BankAccountStatement)</summary>
    [Serializable]
    public class BEIBankAccountStatementDTO : Ufida.T.EAP.Domains.DTO
    {
        public string CpAccountNo { get; set; }
        public object IdSettleStyle { get; set; }
    }
}
