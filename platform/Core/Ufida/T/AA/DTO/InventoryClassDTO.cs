using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InventoryClassDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
