// Stand-in (037): the members of TongGrid that 037 calls (the registry's stand-in answers a service's).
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
    public partial class TongGrid
    {
        /// <summary>
        /// Declared dynamic, so any value can be assigned without a cast and is checked only when
        /// used; an unset property reads as null.
        /// </summary>
        public dynamic ShowRowCheckBox { get; set; }
        /// <summary>
        /// These On-prefixed properties are dynamic, unlike OnEnterRow and OnValueChange, which
        /// TongGrid.cs declares as string, so code reading one as text must convert it itself.
        /// </summary>
        public dynamic OnRowDblClicked { get; set; }
        public dynamic OnRowDeleting { get; set; }
        public dynamic OnRowDeleted { get; set; }
        public dynamic OnCellDataCheck { get; set; }
        public dynamic OnRowAdded { get; set; }
        public dynamic AllowCopyNew { get; set; }
        public dynamic ProviderType { get; set; }
        public dynamic OnComboDropDown { get; set; }
        public dynamic OnRowClick { get; set; }
        public dynamic OnRefCboClick { get; set; }
        public dynamic OnComboClick { get; set; }
        public dynamic IndentedStartIndex { get; set; }
    }
}
