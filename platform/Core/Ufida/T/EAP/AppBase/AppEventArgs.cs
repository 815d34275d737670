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
        void AppEventHandler(object sender, AppEventArgs e);
    }

    /// <summary>应用事件：交给程序里每个 IAppHandler（如删除打印模板前的检查），由它们在 e.Data 里写回结果</summary>
    public static class AppEventBus
    {
        public static AppEventArgs Raise(object sender, AppEventArgs e)
        {
            foreach (IAppHandler h in Ufida.T.BAP.BusinessApplication.Runtime.Plugins.Of<IAppHandler>()) h.AppEventHandler(sender, e);
            return e;
        }
    }
}
