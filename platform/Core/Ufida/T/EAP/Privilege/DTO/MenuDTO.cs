// Platform type of Ufida.T.EAP.Privilege.DTO that 037 calls: its Name is the DTO's (051 reads it through the base type).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.DTO
{
    public class MenuDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
