using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Interface
{
    public interface IEnumService
    {
    }
}
