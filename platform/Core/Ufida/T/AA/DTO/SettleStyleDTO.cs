/*
 * Settlement style row of AA_SettleStyle, holding its bank account both as the untyped
 * IdbankAccount key and as a BankAccountDTO, plus a Disabled flag.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable, Table("AA_SettleStyle")]
    public class SettleStyleDTO : Ufida.T.EAP.Domains.DTO
    {
        public BankAccountDTO BankAccount { get; set; }
        public object IdbankAccount { get; set; }
        public bool Disabled { get; set; }
    }
}
