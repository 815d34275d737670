// Stand-in (037): the members of PrintTemplateDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    public partial class PrintTemplateDTO
    {
        public dynamic Title { get; set; }
        public int TemplateType { get; set; }
    }
}
