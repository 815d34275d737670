// Stand-in (037): the members of AuxiliaryAccountingDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.AuxAccounting.DTO
{
    public partial class AuxiliaryAccountingDTO
    {
        public int IndexOrder { get; set; }
        public int AAType { get; set; }
        public string Title { get; set; }
        public string RecordTitle { get; set; }
        public string DTOID { get; set; }
    }
}
