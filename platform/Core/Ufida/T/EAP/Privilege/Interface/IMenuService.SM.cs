// The members of IMenuService that 037 calls (MenuService answers them).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.EAP.Privilege.Interface
{
    public partial interface IMenuService
    {
        void SetMenuVisibility(string dsName, string menuCodes, bool visibility);
        void SetMenuVisibility(string menuCodes, bool visibility);
        void SetMenuTreeRelationVisibility(string dsName, string menuCodes, bool visibility);
    }
}
