// Stand-in (037): the members of RefComboColumn that 037 calls (the registry's stand-in answers a service's).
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
    public partial class RefComboColumn
    {
        public dynamic AllowNull { get; set; }
        public dynamic ColumnType { get; set; }
        public dynamic OnRefChanged { get; set; }
        public dynamic FieldType { get; set; }
    }
}
