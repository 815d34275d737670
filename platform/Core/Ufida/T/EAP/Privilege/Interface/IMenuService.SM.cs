// Stand-in (037): the members of IMenuService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.EAP.Privilege.Interface
{
    public partial interface IMenuService
    {
        dynamic SetMenuVisibility(params object[] args);
        dynamic SetMenuTreeRelationVisibility(params object[] args);
    }
}
