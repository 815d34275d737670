// Stand-in (037): the members of DateDropDown that 037 calls (the registry's stand-in answers a service's).
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;
using System.Web;
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.WebControls
{
    public partial class DateDropDown
    {
        /// <summary>The date the box shows (its Value).</summary>
        public dynamic Date { get { return Value; } set { Value = value; } }
    }
}
