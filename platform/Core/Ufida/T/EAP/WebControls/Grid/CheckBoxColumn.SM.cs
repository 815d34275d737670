// Stand-in (037): the members of CheckBoxColumn that 037 calls (the registry's stand-in answers a service's).
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Web;
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject.TongGrid;

namespace Ufida.T.EAP.WebControls.Grid
{
    public partial class CheckBoxColumn
    {
        public dynamic Sizeable { get; set; }
    }
}
