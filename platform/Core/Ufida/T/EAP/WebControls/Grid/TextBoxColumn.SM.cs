// Stand-in (037): the members of TextBoxColumn that 037 calls (the registry's stand-in answers a service's).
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
    public partial class TextBoxColumn
    {
        /// <summary>
        /// TongGrid's Cell treats only a boolean false as forbidding empty cells (data-allownull);
        /// null, true or any other value allows them.
        /// </summary>
        public dynamic AllowNull { get; set; }
        /// <summary>
        /// Length falls back to MLength only when this is null; for example, null with MLength 50
        /// gives 50, while 0 or the string "20" gives no limit.
        /// </summary>
        public dynamic MaxLength { get; set; }
        public dynamic VerticalAlign { get; set; }
        public dynamic BooleanText { get; set; }
        public dynamic Sizeable { get; set; }
        public dynamic DefaultValue { get; set; }
        public dynamic Format { get; set; }
        public dynamic TextMode { get; set; }
    }
}
