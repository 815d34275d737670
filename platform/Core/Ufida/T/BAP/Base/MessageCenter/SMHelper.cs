// Stand-in (037): platform types of Ufida.T.BAP.Base.MessageCenter that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.MessageCenter
{
    public class SMHelper
    {
        public static dynamic SerializeString(params object[] args) { return null; }
        public static dynamic DeserializeString(params object[] args) { return null; }
    }
}
