// The platform's own web controls that 016 uses: System.Web controls (through the Lanmeria names) with the
// members the search controls call; each renders as the plain HTML element of its kind.
using System;
using System.Collections;
using System.Collections.Generic;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.WebControls
{
    public class RefComboBox : WebControl
    {
    }

    public class RefTextBox : WebControl
    {
    }

    public class MultiRefTextBox : WebControl
    {
    }

    public class DateDropDown : WebControl
    {
    }

    public class NumTextBox : WebControl
    {
    }

    public class TimeTextBox : WebControl
    {
    }

    public class TextComboBox : WebControl
    {
    }

    public class DropDownComboList : WebControl
    {
    }

    public class DropDownGrid : WebControl
    {
    }

    public class TabStrip : WebControl
    {
    }

    public class MultiPage : WebControl
    {
    }

    public class PageView : WebControl
    {
    }

    public class Calculator : WebControl
    {
    }

    public class Tab : WebControl
    {
    }
}
