// Stand-in (037): the members of DropDownColumnSetCache that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.DataStruct.DataCache
{
    public static partial class DropDownColumnSetCache
    {
        public static dynamic dicCacheRefDropDownGridColumns { get; set; }
    }
}
