// Stand-in (037): the members of BasePage that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.UIP.Base
{
    public partial class BasePage
    {
        public dynamic RegCtlCss(params object[] args) { return null; }
    }
}
