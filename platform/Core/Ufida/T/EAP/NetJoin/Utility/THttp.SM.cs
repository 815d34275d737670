// Stand-in (037): the members of THttp that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.NetJoin.Utility
{
    public partial class THttp
    {
        public dynamic Post(params object[] args) { return null; }
        public dynamic Get(params object[] args) { return null; }
    }
}
