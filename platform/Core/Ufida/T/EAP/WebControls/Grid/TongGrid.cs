using System;
using System.Collections.Generic;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls.Grid
{
    /// <summary>The platform's editable grid: a table of rows (DataSource) with its columns.</summary>
    public class TongGrid : WebControl
    {
    }

    public class TongColumn
    {
    }

    public class TextBoxColumn : TongColumn
    {
    }

    public class CheckBoxColumn : TongColumn
    {
    }

    public class RefComboColumn : TongColumn
    {
    }
}
