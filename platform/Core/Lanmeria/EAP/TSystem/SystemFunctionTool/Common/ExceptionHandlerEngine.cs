// Stand-in (037): platform types of Lanmeria.EAP.TSystem.SystemFunctionTool.Common that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.EAP.TSystem.SystemFunctionTool.Common
{
    public static class ExceptionHandlerEngine
    {
        /// <summary>The message an exception shows the user: its own.</summary>
        public static string GetMessage(Exception e) { return e.Message; }
    }
}
