// Stand-in (037): the members of AjaxEnumService that 037 calls (the registry's stand-in answers a service's).
using Lanmeria.EAP.TSystem.Web.UI;
using System.Collections.Generic;
using System.IO;
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.WebController
{
    public static partial class AjaxEnumService
    {
        public static dynamic Refresh(params object[] args) { return null; }
    }
}
