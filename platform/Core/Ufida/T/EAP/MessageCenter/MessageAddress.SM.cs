// Stand-in (037): the members of MessageAddress that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.MessageCenter.DTO
{
    public partial class MessageAddress
    {
        public dynamic Name { get; set; }
    }
}
