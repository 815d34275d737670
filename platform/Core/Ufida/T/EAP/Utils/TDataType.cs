// Stand-in (037): platform types of Ufida.T.EAP.Utils that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Utils
{
    public class TDataType
    {
        public static dynamic IsEmail(params object[] args) { return null; }
        public static dynamic IsNumericData(params object[] args) { return null; }
    }
}
