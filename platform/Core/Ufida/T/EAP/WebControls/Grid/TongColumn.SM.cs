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
        public dynamic AllowEdit { get; set; }
        /// <summary>The column's header (HeaderText).</summary>
        public string Title { get { return HeaderText; } set { HeaderText = value; } }
        /// <summary>The column's field (FieldName).</summary>
        public string Name { get { return FieldName; } set { FieldName = ColumnName = value; } }
    }
}
