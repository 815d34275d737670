// Stand-in (037): platform types of Lanmeria.EAP.TSystem.SystemFunctionTool.Common that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.EAP.TSystem.SystemFunctionTool.Common
{
    public static class ExceptionHandlerEngine
    {
        /// <summary>The text an error shows the user: its message.</summary>
        public static string GetMessage(Exception ex) { return ex.Message; }
    }
}
