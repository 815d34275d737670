// Stand-in (037): the members of EnumObj that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Collections;
using System;

namespace Ufida.T.EAP.Domains
{
    public partial class EnumObj
    {
        public dynamic Title { get; set; }
        public dynamic Custom { get; set; }
        public dynamic EnumType { get; set; }
        public dynamic Showcode { get; set; }
        public dynamic Showremark { get; set; }
        public dynamic ShowIndex { get; set; }
        public dynamic CustomUser { get; set; }
    }
}
