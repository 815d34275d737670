/*
 * Maps a bank account of AA_BankAccount with its department, marketing organ and currency, each
 * held both as an object and as a raw id. These are separate auto-properties, so setting one
 * leaves the other as it was.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_BankAccount")]
    public class BankAccountDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.DepartmentDTO Department { get; set; }
        public object Idcurrency { get; set; }
        public object Iddepartment { get; set; }
        public object IdmarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public EnumItem BankNoType { get; set; }
        public CurrencyDTO Currency { get; set; }
        public bool Disabled { get; set; }
    }
}
