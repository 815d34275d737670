// Stand-in (037): the members of IPrintService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.EAP.Print.Interface
{
    public partial interface IPrintService
    {
        dynamic GetTemplateByTemplateName(params object[] args);
        IList<PrintTemplateDTO> GetSelectTemplateList(string voucherName, string templateName, string userId, string printClass);
    }
}
