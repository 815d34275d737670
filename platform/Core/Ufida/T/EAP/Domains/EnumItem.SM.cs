// Stand-in (037): the members of EnumItem that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Collections;
using System;

namespace Ufida.T.EAP.Domains
{
    public partial class EnumItem
    {
        public dynamic IsDelete { get; set; }
        public dynamic IsExtend { get; set; }
        public dynamic DefaultValue { get; set; }
        public dynamic remark { get; set; }
    }
}
