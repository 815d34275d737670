/*
 * Text-box filter that builds one text box for a search item and maps the base class's enable,
 * set, get and clear hooks onto ReadOnly and Text. Text and value are one string here. When
 * SearcherControl1 or SearcherControl2 exists, rendering queues a client-side clsTextBox call for
 * it.
 */
namespace Ufida.T.EAP.SearchControl
{
	public class FilterTextBox : FilterControl
	{
		protected override Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl BuildControl()
		{
		    // A missing MaxLength becomes 0 through GetValueOrDefault. The CSS class joins 'vch-'
		    // with the control type, and fieldType marks the content as a string.
		    var tb = new Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox { MaxLength = PlanItem.SearchItem.CtrlInfo.MaxLength.GetValueOrDefault()};
		    tb.Attributes.Add("class", "vch-" + PlanItem.SearchItem.CtrlInfo.ControlType);
            tb.Height = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(20);
            tb.Attributes.Add("fieldType", "String");
            tb.Style["box-sizing"] = "border-box";
            return tb;
		}

        protected override void SetControlEnabled(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, bool value)
		{
            if (CheckControlType<Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox>(searchCtrl))
            {
                (searchCtrl as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).ReadOnly = !value;
            }
		}

		protected override void SetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, string text, string value)
		{
            // Uses value unless it equals string.Empty, then falls back to text, so ('Beijing',
            // '') shows Beijing. A null value is assigned as is.
            if (CheckControlType<Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox>(searchCtrl))
            {
                (searchCtrl as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).Text = value != string.Empty ? value : text;
            }
		}

		protected override void GetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, out string text, out string value)
		{
		    text = string.Empty;
		    value = string.Empty;
		    if (CheckControlType<Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox>(searchCtrl))
		    {
		        var currCtrl = searchCtrl as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox;
		        value = currCtrl.Text;
		        text = value;
		    }
		}

        protected override void ClearControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl)
		{
            // With two empty strings the fallback picks the empty text, so the box is emptied.
            this.SetControlValue(searchCtrl, string.Empty,string.Empty);
		}

        protected override void Render(Lanmeria.EAP.TSystem.Web.UI.HtmlTextWriter writer)
        {
            if (SearcherControl1!=null)
            {
                // Reassigns a width built from its numeric value, then queues a script that calls
                // clsTextBox with the client element as this. The script is queued before
                // base.Render runs.
                var unitWidth = SearcherControl1.Width.Value;
                SearcherControl1.Width = new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(unitWidth );
                InitJS.Append("clsTextBox.call(document.getElementById('" + SearcherControl1.ClientID + "'));");
            }
            if (SearcherControl2!=null)
            {
                var unitWidth = SearcherControl2.Width.Value;
                SearcherControl2.Width = new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(unitWidth);
                InitJS.Append("clsTextBox.call(document.getElementById('" + SearcherControl2.ClientID + "'));");
            }
            base.Render(writer);
        }
	}
}
