// The platform's own web controls that 016 uses: Lanmeria web controls with the members the search controls
// call. Each renders as the plain HTML element of its kind (an input with its value, a select, a div).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Domains;
using SW = System.Web.UI;

namespace Ufida.T.EAP.WebControls
{
    /// <summary>A control whose text the user may type (AllowEdit) or only pick.</summary>
    public interface EditControl
    {
        bool AllowEdit { get; set; }
    }

    public enum EnumDropDownStyle { DropDownList, DropDownGrid, DropDownTree, DropDown }

    /// <summary>An input whose posted value is its Value (Text shows it; Code is the value's code).</summary>
    public class ValueBox : WebControl, SW.IPostBackDataHandler
    {
        public ValueBox() : base(SW.HtmlTextWriterTag.Input) { }

        public virtual string Value { get { return Get("Value", string.Empty); } set { ViewState["Value"] = value; } }
        public virtual string Text { get { return Get("Text", Value); } set { ViewState["Text"] = value; } }
        public virtual string Code { get { return Get("Code", string.Empty); } set { ViewState["Code"] = value; } }
        public virtual bool ReadOnly { get { return Get("ReadOnly", false); } set { ViewState["ReadOnly"] = value; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (TagKey == SW.HtmlTextWriterTag.Input) writer.AddAttribute(SW.HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Name, UniqueID);
            if (TagKey == SW.HtmlTextWriterTag.Input) writer.AddAttribute(SW.HtmlTextWriterAttribute.Value, Value);
            if (ReadOnly) writer.AddAttribute(SW.HtmlTextWriterAttribute.ReadOnly, "readonly");
            base.AddAttributesToRender(writer);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string value = postCollection[postDataKey];
            if (value == null || value == Value) return false;
            Value = value;
            Text = value;
            return true;
        }

        public virtual void RaisePostDataChangedEvent() { }
    }

    /// <summary>A lookup box: its value is chosen from the lookup named by RefObject / RefDataSource.</summary>
    public class RefTextBox : ValueBox, EditControl
    {
        public bool AllowEdit { get; set; }
        private readonly Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox textBox = new Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox();

        public Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox TextBox { get { return textBox; } }
        public string RefObject { get; set; }
        public string RefDataSource { get; set; }
        public string RefPage { get; set; }
        public string RefAddPage { get; set; }
        public string RefWhere { get; set; }
        public string DropDownWhere { get; set; }
        public string RefShowField { get; set; }
        public string RefSearchField { get; set; }
        public string RefDropDownFields { get; set; }
        public int RefMaxCount { get; set; }
        public bool RefCategoryTreeVisible { get; set; }
        public bool RefAddButtonVisible { get; set; }
        public bool RefContinuumSelectButtonVisible { get; set; }
        public string RefBussCode { get; set; }
    }

    /// <summary>A lookup box of several values (their IDs).</summary>
    public class MultiRefTextBox : RefTextBox
    {
        public new IList Value { get { return Get<IList>("Values", new ArrayList()); } set { ViewState["Values"] = value; } }
    }

    /// <summary>A lookup combo box: a lookup box that also lists enumeration items or a drop-down grid.</summary>
    public partial class RefComboBox : RefTextBox
    {
        public IList<EnumItem> EnumItems { get; set; }
        public string EnumName { get; set; }
        public string DropDownPanelID { get; set; }
        public EnumDropDownStyle DropDownStyle { get; set; }
        public string Skin { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowEditColumn { get; set; }
        public bool AutoLoadData { get; set; }
        public bool ShowCode { get; set; }
        public bool ShowComboButton { get; set; }
        public bool ShowEmptyRow { get; set; }
        public bool ShowRefButton { get; set; }
        public bool AllowInput { get; set; }

        public void AddItem(string value, string text)
        {
            if (EnumItems == null) EnumItems = new List<EnumItem>();
            EnumItems.Add(new EnumItem { Id = value, Code = value, Name = text });
        }

        /// <summary>The items offered (id, name, ...): those set, else those shown before the postback (kept in the view state).</summary>
        private string[] Items
        {
            get
            {
                if (EnumItems == null && string.IsNullOrEmpty(EnumName)) return (string[])ViewState["Items"];
                List<string> items = new List<string>();
                foreach (EnumItem item in EnumItems ?? new EnumItem[0]) { items.Add(item.Id); items.Add(item.Name); }
                return items.ToArray();
            }
        }

        /// <summary>A box bound to an enumeration or given items that takes no typed value is a list (select) of the items by name,
        /// posting the id picked (none picked yet: an empty choice first, as the box showed nothing; ShowEmptyRow: an empty row
        /// first, unless an item is empty, so that none need be picked); one that does is a text box offering the items (its datalist).</summary>
        protected override SW.HtmlTextWriterTag TagKey { get { return Items != null && !AllowEdit ? SW.HtmlTextWriterTag.Select : SW.HtmlTextWriterTag.Input; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ViewState["Items"] = Items;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (TagKey != SW.HtmlTextWriterTag.Select) { base.RenderContents(writer); return; }
            string[] items = Items;
            bool found = false, empty = false;
            for (int i = 0; i < items.Length; i += 2) { found |= items[i] == Value; empty |= items[i].Length == 0; }
            if (ShowEmptyRow && !empty && Value.Length > 0) writer.Write("<option value=\"\"></option>");
            if (!found) writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(Value) + "\" selected=\"selected\">" + HttpUtility.HtmlEncode(Text) + "</option>");
            for (int i = 0; i < items.Length; i += 2)
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(items[i]) + "\"" + (items[i] == Value ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(items[i + 1]) + "</option>");
        }

        /// <summary>The box (OnComboClick: the page's script run when its value changes), then the items it offers.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            string[] items = Items;
            if (items != null && AllowEdit) Attributes["list"] = ClientID + "_items";
            if (OnComboClick != null) Attributes["onchange"] = (string)OnComboClick;
            base.Render(writer);
            if (items == null || !AllowEdit) return;
            writer.Write("<datalist id=\"" + ClientID + "_items\">");
            for (int i = 0; i < items.Length; i += 2) writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(items[i]) + "\">" + HttpUtility.HtmlEncode(items[i + 1]) + "</option>");
            writer.Write("</datalist>");
        }
    }

    /// <summary>A date box: Value is the DateTime posted or set (a date text set is read as its date, an empty or unreadable one as none;
    /// any other value is kept as set); the box shows the text set.</summary>
    public partial class DateDropDown : ValueBox
    {
        public new object Value
        {
            get { return ViewState["Date"]; }
            set
            {
                DateTime date;
                ViewState["Date"] = !(value is string) ? value : DateTime.TryParse((string)value, out date) ? date : null;
                base.Value = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : Convert.ToString(value);
            }
        }

        public override bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            DateTime date;
            bool changed = base.LoadPostData(postDataKey, postCollection);
            if (changed) ViewState["Date"] = DateTime.TryParse(base.Value, out date) ? date : null;
            return changed;
        }

        /// <summary>As a text box: a box the browser posts (not read-only, shown) keeps not its date in its view state: the post brings it.</summary>
        protected override object SaveViewState()
        {
            if (!ReadOnly && Visible) foreach (string key in new[] { "Date", "Value", "Text" }) ViewState.SetItemDirty(key, false);
            return base.SaveViewState();
        }

        public bool RenderInitScript { get; set; }
        public WebControl Editor { get { return this; } }
    }

    /// <summary>A number box.</summary>
    public class NumTextBox : ValueBox
    {
        public new double? Value
        {
            get { double d; return double.TryParse(base.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? d : null; }
            set { base.Value = value.HasValue ? value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty; }
        }
    }

    public class TimeTextBox : ValueBox
    {
    }

    public class TextComboBox : ValueBox
    {
        public string RefSql { get; set; }
    }

    /// <summary>The drop-down panels the lookups open.</summary>
    public partial class DropDownComboList : WebControl
    {
        public DropDownComboList() : base(SW.HtmlTextWriterTag.Div) { }
    }

    public class DropDownGrid : WebControl
    {
        public DropDownGrid() : base(SW.HtmlTextWriterTag.Div) { }

        public string AllRefDropDownFields { get; set; }
    }

    public class Calculator : WebControl
    {
        public Calculator() : base(SW.HtmlTextWriterTag.Div) { }
    }

    /// <summary>Tabs over the pages of a MultiPage.</summary>
    public class TabStrip : WebControl
    {
        public TabStrip() : base(SW.HtmlTextWriterTag.Div) { }

        public List<Tab> Tabs { get; } = new List<Tab>();
        public string MultiPageID { get; set; }
        public string OnClientTabSelected { get; set; }
        public string Skin { get; set; }
        public int SelectedIndex { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (Tab tab in Tabs) writer.Write("<span>" + HttpUtility.HtmlEncode(tab.Text) + "</span>");
        }
    }

    public class Tab
    {
        public string ID { get; set; }
        public string Text { get; set; }
        public string PageViewID { get; set; }
        public bool Selected { get; set; }
        public bool Visible { get; set; } = true;
    }

    public class MultiPage : WebControl
    {
        public MultiPage() : base(SW.HtmlTextWriterTag.Div) { }

        public SW.ControlCollection PageViews { get { return Controls; } }
        public int SelectedIndex { get; set; }
        public bool AutoScrollBars { get; set; }
    }

    public class PageView : WebControl
    {
        public PageView() : base(SW.HtmlTextWriterTag.Div) { }

        public bool Selected { get; set; }

        /// <summary>The page's position in its MultiPage.</summary>
        public int Index { get { return Parent == null ? -1 : Parent.Controls.IndexOf(this); } }
    }
}
