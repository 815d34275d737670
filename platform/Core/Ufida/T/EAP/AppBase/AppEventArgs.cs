// Stand-in (037): platform types of Ufida.T.EAP.AppBase that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.AppBase
{
    public class AppEventArgs
    {
        public dynamic Data { get; set; }
    }

    public class Attachment
    {
        public dynamic Name { get; set; }
        public Attachment() { }
        public Attachment(params object[] args) { }
    }

    public class AyncListener
    {
    }

    public interface IAppHandler
    {
    }
}
