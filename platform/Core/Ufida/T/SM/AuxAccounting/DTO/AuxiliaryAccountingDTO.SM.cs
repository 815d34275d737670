// Stand-in (037): the members of AuxiliaryAccountingDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.AuxAccounting.DTO
{
    public partial class AuxiliaryAccountingDTO
    {
        public dynamic IndexOrder { get; set; }
        public dynamic AAType { get; set; }
        public dynamic Title { get; set; }
        public dynamic RecordTitle { get; set; }
        public dynamic DTOID { get; set; }
    }
}
