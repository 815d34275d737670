using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class BankAccountDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem BankNoType { get; set; }
        public Ufida.T.EAP.Domains.DTO Currency { get; set; }
        public bool Disabled { get; set; }
    }
}
