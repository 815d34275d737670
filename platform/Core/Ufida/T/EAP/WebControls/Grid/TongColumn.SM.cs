// Stand-in (037): the members of TongColumn that 037 calls (the registry's stand-in answers a service's).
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
    public partial class TongColumn
    {
        public dynamic AllowSorting { get; set; }
        public dynamic IDColumn { get; set; }
        public dynamic HorizontalAlign { get; set; }
        public dynamic VerticalAlign { get; set; }
        public dynamic AllowEdit { get; set; }
    }
}
