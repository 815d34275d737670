// Stand-in (037): platform types of Smart.Web.UI.WebControls that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Smart.Web.UI.WebControls
{
    public class VerticalAlign
    {
        public static dynamic Top { get; set; }
        public static dynamic Middle { get; set; }
    }
}
