// Stand-in for the Lanmeria web controls: they are System.Web controls (Lanmeria's Control derives from
// System.Web.UI.Control), written as plainly as System.Web's own of the same name, with the members the code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Web;
using SW = System.Web.UI;
using SWC = System.Web.UI.WebControls;

namespace Lanmeria.EAP.TSystem.Web.UI.WebControls
{
    /// <summary>A control with an HTML tag, attributes and style, as System.Web's WebControl.</summary>
    public class WebControl : Control, SW.IAttributeAccessor
    {
        private readonly SW.HtmlTextWriterTag tag;
        private readonly string tagName;
        private SW.AttributeCollection attributes;

        public WebControl() : this(SW.HtmlTextWriterTag.Span) { }
        public WebControl(SW.HtmlTextWriterTag tag) { this.tag = tag; }
        protected WebControl(string tag) { tagName = tag; this.tag = SW.HtmlTextWriterTag.Unknown; }

        protected virtual SW.HtmlTextWriterTag TagKey { get { return tag; } }
        protected virtual string TagName { get { return tagName ?? TagKey.ToString().ToLowerInvariant(); } }

        public SW.AttributeCollection Attributes { get { return attributes ?? (attributes = new SW.AttributeCollection(new SW.StateBag(true))); } }
        public SW.CssStyleCollection Style { get { return Attributes.CssStyle; } }
        public virtual string CssClass { get { return Get("CssClass", string.Empty); } set { ViewState["CssClass"] = value; } }
        public virtual string ToolTip { get { return Get("ToolTip", string.Empty); } set { ViewState["ToolTip"] = value; } }
        public virtual string AccessKey { get { return Get("AccessKey", string.Empty); } set { ViewState["AccessKey"] = value; } }
        public virtual bool Enabled { get { return Get("Enabled", true); } set { ViewState["Enabled"] = value; } }
        public virtual short TabIndex { get { return Get("TabIndex", (short)0); } set { ViewState["TabIndex"] = value; } }
        public virtual Unit Width { get { return Get("Width", Unit.Empty); } set { ViewState["Width"] = value; } }
        public virtual Unit Height { get { return Get("Height", Unit.Empty); } set { ViewState["Height"] = value; } }
        public virtual Unit BorderWidth { get { return Get("BorderWidth", Unit.Empty); } set { ViewState["BorderWidth"] = value; } }
        public virtual SWC.BorderStyle BorderStyle { get { return Get("BorderStyle", SWC.BorderStyle.NotSet); } set { ViewState["BorderStyle"] = value; } }
        public virtual Color BorderColor { get { return Get("BorderColor", Color.Empty); } set { ViewState["BorderColor"] = value; } }
        public virtual Color BackColor { get { return Get("BackColor", Color.Empty); } set { ViewState["BackColor"] = value; } }

        protected T Get<T>(string key, T empty)
        {
            object value = ViewState[key];
            return value == null ? empty : (T)value;
        }

        string SW.IAttributeAccessor.GetAttribute(string key) { return Attributes[key]; }
        void SW.IAttributeAccessor.SetAttribute(string key, string value) { Attributes[key] = value; }

        protected virtual void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ID != null) writer.AddAttribute(SW.HtmlTextWriterAttribute.Id, ClientID);
            if (CssClass.Length > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Class, CssClass);
            if (ToolTip.Length > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Title, ToolTip);
            if (AccessKey.Length > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Accesskey, AccessKey);
            // Only this control's own Enabled is read here; System.Web's WebControl also renders
            // disabled when a containing control is disabled.
            if (!Enabled) writer.AddAttribute(SW.HtmlTextWriterAttribute.Disabled, "disabled");
            if (TabIndex != 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Tabindex, TabIndex.ToString());
            if (!Width.IsEmpty) writer.AddStyleAttribute(SW.HtmlTextWriterStyle.Width, Width.ToString());
            if (!Height.IsEmpty) writer.AddStyleAttribute(SW.HtmlTextWriterStyle.Height, Height.ToString());
            if (!BorderWidth.IsEmpty) writer.AddStyleAttribute(SW.HtmlTextWriterStyle.BorderWidth, BorderWidth.ToString());
            if (BorderStyle != SWC.BorderStyle.NotSet) writer.AddStyleAttribute(SW.HtmlTextWriterStyle.BorderStyle, BorderStyle.ToString());
            if (!BorderColor.IsEmpty) writer.AddStyleAttribute(SW.HtmlTextWriterStyle.BorderColor, ColorTranslator.ToHtml(BorderColor));
            if (!BackColor.IsEmpty) writer.AddStyleAttribute(SW.HtmlTextWriterStyle.BackgroundColor, ColorTranslator.ToHtml(BackColor));
            if (attributes != null) attributes.AddAttributes(writer);
        }

        public virtual void RenderBeginTag(HtmlTextWriter writer)
        {
            AddAttributesToRender(writer);
            if (TagKey != SW.HtmlTextWriterTag.Unknown) writer.RenderBeginTag(TagKey); else writer.RenderBeginTag(TagName);
        }

        public virtual void RenderEndTag(HtmlTextWriter writer)
        {
            writer.RenderEndTag();
        }

        protected virtual void RenderContents(HtmlTextWriter writer)
        {
            base.Render(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderBeginTag(writer);
            RenderContents(writer);
            RenderEndTag(writer);
        }
    }

    /// <summary>A control made of child controls, created when first needed.</summary>
    public class CompositeControl : WebControl, SW.INamingContainer
    {
        public override SW.ControlCollection Controls
        {
            get { EnsureChildControls(); return base.Controls; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            EnsureChildControls();
            base.Render(writer);
        }
    }

    public class Panel : WebControl
    {
        public Panel() : base(SW.HtmlTextWriterTag.Div) { }

        public virtual string GroupingText { get; set; }
        /// <summary>
        /// HorizontalAlign is kept but never rendered here; System.Web's Panel writes it as a
        /// text-align style.
        /// </summary>
        public virtual SWC.HorizontalAlign HorizontalAlign { get; set; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(GroupingText)) writer.Write("<fieldset><legend>" + HttpUtility.HtmlEncode(GroupingText) + "</legend>");
            base.RenderContents(writer);
            if (!string.IsNullOrEmpty(GroupingText)) writer.Write("</fieldset>");
        }
    }

    /// <summary>The rows of a table or the cells of a row: its child controls.</summary>
    public class ChildList<T> : IEnumerable where T : SW.Control
    {
        private readonly SW.Control owner;

        public ChildList(SW.Control owner) { this.owner = owner; }

        public int Count { get { return owner.Controls.Count; } }
        public T this[int index] { get { return (T)owner.Controls[index]; } }
        public void Add(T item) { owner.Controls.Add(item); }
        public void AddAt(int index, T item) { owner.Controls.AddAt(index, item); }
        public void Remove(T item) { owner.Controls.Remove(item); }
        public void RemoveAt(int index) { owner.Controls.RemoveAt(index); }
        public void Clear() { owner.Controls.Clear(); }
        public IEnumerator GetEnumerator() { return owner.Controls.GetEnumerator(); }
    }

    public class Table : WebControl
    {
        public Table() : base(SW.HtmlTextWriterTag.Table) { Rows = new ChildList<TableRow>(this); }

        public ChildList<TableRow> Rows { get; private set; }
        public virtual int CellPadding { get { return Get("CellPadding", -1); } set { ViewState["CellPadding"] = value; } }
        public virtual int CellSpacing { get { return Get("CellSpacing", -1); } set { ViewState["CellSpacing"] = value; } }
        public virtual SWC.HorizontalAlign HorizontalAlign { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (CellPadding >= 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Cellpadding, CellPadding.ToString());
            if (CellSpacing >= 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Cellspacing, CellSpacing.ToString());
            base.AddAttributesToRender(writer);
        }
    }

    public class TableRow : WebControl
    {
        public TableRow() : base(SW.HtmlTextWriterTag.Tr) { Cells = new ChildList<TableCell>(this); }

        public ChildList<TableCell> Cells { get; private set; }
        public virtual SWC.VerticalAlign VerticalAlign { get; set; }
    }

    public class TableCell : WebControl
    {
        public TableCell() : base(SW.HtmlTextWriterTag.Td) { }

        public virtual string Text { get { return Get("Text", string.Empty); } set { ViewState["Text"] = value; } }
        public virtual int ColumnSpan { get { return Get("ColumnSpan", 0); } set { ViewState["ColumnSpan"] = value; } }
        public virtual int RowSpan { get { return Get("RowSpan", 0); } set { ViewState["RowSpan"] = value; } }
        public virtual bool Wrap { get { return Get("Wrap", true); } set { ViewState["Wrap"] = value; } }
        public virtual SWC.HorizontalAlign HorizontalAlign { get { return Get("HorizontalAlign", SWC.HorizontalAlign.NotSet); } set { ViewState["HorizontalAlign"] = value; } }
        public virtual SWC.VerticalAlign VerticalAlign { get { return Get("VerticalAlign", SWC.VerticalAlign.NotSet); } set { ViewState["VerticalAlign"] = value; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (ColumnSpan > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Colspan, ColumnSpan.ToString());
            if (RowSpan > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Rowspan, RowSpan.ToString());
            if (!Wrap) writer.AddAttribute(SW.HtmlTextWriterAttribute.Nowrap, "nowrap");
            if (HorizontalAlign != SWC.HorizontalAlign.NotSet) writer.AddAttribute(SW.HtmlTextWriterAttribute.Align, HorizontalAlign.ToString().ToLowerInvariant());
            if (VerticalAlign != SWC.VerticalAlign.NotSet) writer.AddAttribute(SW.HtmlTextWriterAttribute.Valign, VerticalAlign.ToString().ToLowerInvariant());
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (HasControls()) base.RenderContents(writer); else writer.Write(Text);
        }
    }

    /// <summary>A label: its text in a span.</summary>
    public class Label : WebControl
    {
        /// <summary>
        /// AssociatedControlID is stored but the label still renders as a span; System.Web's Label
        /// renders a label element whose for attribute names that control.
        /// </summary>
        public virtual string AssociatedControlID { get { return Get("AssociatedControlID", string.Empty); } set { ViewState["AssociatedControlID"] = value; } }
        public virtual string Text { get { return Get("Text", string.Empty); } set { ViewState["Text"] = value; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (HasControls()) base.RenderContents(writer); else writer.Write(Text);
        }
    }

    /// <summary>A text box: an input element whose posted value becomes its Text.</summary>
    public class TextBox : WebControl, SW.IPostBackDataHandler
    {
        public TextBox() : base(SW.HtmlTextWriterTag.Input) { }

        public virtual string Text { get { return Get("Text", string.Empty); } set { ViewState["Text"] = value; } }
        public virtual bool ReadOnly { get { return Get("ReadOnly", false); } set { ViewState["ReadOnly"] = value; } }
        public virtual int MaxLength { get { return Get("MaxLength", 0); } set { ViewState["MaxLength"] = value; } }
        public virtual TextBoxMode TextMode { get { return Get("TextMode", TextBoxMode.SingleLine); } set { ViewState["TextMode"] = value; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // TextMode is never read: the input is always of type text; System.Web renders a
            // textarea for MultiLine and a password input, without the value, for Password.
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Value, Text);
            if (ReadOnly) writer.AddAttribute(SW.HtmlTextWriterAttribute.ReadOnly, "readonly");
            if (MaxLength > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Maxlength, MaxLength.ToString());
            base.AddAttributesToRender(writer);
        }

        /// <summary>As System.Web's: a box the browser posts (enabled, not read-only, shown) keeps no Text in its view state: the post brings it.</summary>
        protected override object SaveViewState()
        {
            if (Enabled && !ReadOnly && Visible) ViewState.SetItemDirty("Text", false);
            return base.SaveViewState();
        }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            // A read-only box here still takes the posted value; System.Web's TextBox ignores the
            // post when ReadOnly is set.
            string value = postCollection[postDataKey];
            if (value == null || value == Text) return false;
            Text = value;
            return true;
        }

        public virtual void RaisePostDataChangedEvent() { }
    }

    /// <summary>A check box: an input element checked when posted.</summary>
    public class CheckBox : WebControl, SW.IPostBackDataHandler, SW.ICheckBoxControl
    {
        public CheckBox() : base(SW.HtmlTextWriterTag.Input) { }

        public event EventHandler CheckedChanged;

        public virtual bool Checked { get { return Get("Checked", false); } set { ViewState["Checked"] = value; } }
        public virtual string Text { get { return Get("Text", string.Empty); } set { ViewState["Text"] = value; } }
        public virtual bool AutoPostBack { get; set; }
        public SW.AttributeCollection InputAttributes { get; } = new SW.AttributeCollection(new SW.StateBag(true));
        public SW.AttributeCollection LabelAttributes { get; } = new SW.AttributeCollection(new SW.StateBag(true));

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            InputAttributes.AddAttributes(writer);
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Type, "checkbox");
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Name, UniqueID);
            if (Checked) writer.AddAttribute(SW.HtmlTextWriterAttribute.Checked, "checked");
            base.AddAttributesToRender(writer);
        }

        public override void RenderEndTag(HtmlTextWriter writer)
        {
            base.RenderEndTag(writer);
            // The text follows the input as bare text, and LabelAttributes and AutoPostBack are
            // never rendered; System.Web's CheckBox writes the text in a label element tied to the
            // input.
            writer.Write(HttpUtility.HtmlEncode(Text));
        }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            bool value = postCollection[postDataKey] != null;
            if (value == Checked) return false;
            Checked = value;
            return true;
        }

        public virtual void RaisePostDataChangedEvent()
        {
            if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>A list of items (check boxes, radio buttons or a select element); the posted values select them.</summary>
    public abstract class ListControl : WebControl, SW.IPostBackDataHandler
    {
        private readonly SWC.ListItemCollection items = new SWC.ListItemCollection();

        protected ListControl(SW.HtmlTextWriterTag tag) : base(tag) { }

        public ListItemCollection Items { get { return new ListItemCollection(items); } }
        public virtual bool AutoPostBack { get; set; }
        public virtual SWC.RepeatDirection RepeatDirection { get; set; }
        /// <summary>
        /// RepeatLayout and RepeatColumns are never read: the items are written inline in a span.
        /// RepeatDirection starts at Horizontal here, while System.Web's lists start at Vertical
        /// and lay the items out in a table.
        /// </summary>
        public virtual SWC.RepeatLayout RepeatLayout { get; set; }
        public virtual int RepeatColumns { get; set; }
        public virtual object DataSource { get; set; }
        public virtual int SelectedIndex
        {
            get { for (int i = 0; i < items.Count; i++) if (items[i].Selected) return i; return -1; }
            set { for (int i = 0; i < items.Count; i++) items[i].Selected = i == value; }
        }
        public virtual string SelectedValue
        {
            get { return SelectedIndex < 0 ? string.Empty : items[SelectedIndex].Value; }
            set { for (int i = 0; i < items.Count; i++) items[i].Selected = items[i].Value == value; }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        /// <summary>Binding makes the items: one of each element of the DataSource.</summary>
        protected override void OnDataBinding(EventArgs e)
        {
            base.OnDataBinding(e);
            if (!(DataSource is IEnumerable)) return;
            items.Clear();
            foreach (object element in (IEnumerable)DataSource) items.Add(Convert.ToString(element));
        }

        /// <summary>The items go with the page's view state, as System.Web's list controls keep them: a postback finds the items rendered.</summary>
        protected override void TrackViewState()
        {
            base.TrackViewState();
            ((SW.IStateManager)items).TrackViewState();
        }

        protected override object SaveViewState()
        {
            return new SW.Pair(base.SaveViewState(), ((SW.IStateManager)items).SaveViewState());
        }

        protected override void LoadViewState(object savedState)
        {
            SW.Pair state = (SW.Pair)savedState;
            base.LoadViewState(state.First);
            if (state.Second != null) ((SW.IStateManager)items).LoadViewState(state.Second);
        }

        protected string ItemName(int index) { return UniqueID + (this is DropDownList ? string.Empty : "$" + index); }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string[] posted = postCollection.GetValues(UniqueID) ?? new string[0];
            int before = SelectedIndex;
            for (int i = 0; i < items.Count; i++)
                items[i].Selected = this is CheckBoxList ? postCollection[ItemName(i)] != null : Array.IndexOf(posted, items[i].Value) >= 0;
            return SelectedIndex != before;
        }

        public virtual void RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
        }

        public event EventHandler SelectedIndexChanged;

        public virtual void ClearSelection()
        {
            foreach (SWC.ListItem item in items) item.Selected = false;
        }
    }

    /// <summary>
    /// With items but none selected, SelectedIndex here is -1 and SelectedValue is empty;
    /// System.Web's DropDownList selects the first item and gives 0.
    /// </summary>
    public class DropDownList : ListControl
    {
        public DropDownList() : base(SW.HtmlTextWriterTag.Select) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Name, UniqueID);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (ListItem item in Items)
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\"" + (item.Selected ? " selected=\"selected\"" : "") + ">" + HttpUtility.HtmlEncode(item.Text) + "</option>");
        }
    }

    /// <summary>Check boxes or radio buttons, one per item.</summary>
    public abstract class RepeatedList : ListControl
    {
        protected RepeatedList() : base(SW.HtmlTextWriterTag.Span) { }

        protected abstract string InputType { get; }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                string id = ClientID + "_" + i;
                writer.Write("<input type=\"" + InputType + "\" id=\"" + id + "\" name=\"" + ItemName(i) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Items[i].Value) + "\"" + (Items[i].Selected ? " checked=\"checked\"" : "") + (Items[i].Enabled ? "" : " disabled=\"disabled\"") + " />");
                writer.Write("<label for=\"" + id + "\">" + HttpUtility.HtmlEncode(Items[i].Text) + "</label>" + (RepeatDirection == SWC.RepeatDirection.Vertical ? "<br />" : ""));
            }
        }
    }

    public class CheckBoxList : RepeatedList
    {
        protected override string InputType { get { return "checkbox"; } }
    }

    public class RadioButtonList : RepeatedList
    {
        protected override string InputType { get { return "radio"; } }

        protected new string ItemName(int index) { return UniqueID; }
    }

    /// <summary>System.Web's Unit under the Lanmeria name; converts to and from it.</summary>
    [Serializable]
    public struct Unit
    {
        private readonly SWC.Unit unit;

        public Unit(int value) { unit = new SWC.Unit(value); }
        public Unit(double value) { unit = new SWC.Unit(value); }
        public Unit(double value, SWC.UnitType type) { unit = new SWC.Unit(value, type); }
        public Unit(string value) { unit = new SWC.Unit(value); }
        private Unit(SWC.Unit value) { unit = value; }

        public static Unit Pixel(int n) { return new Unit(SWC.Unit.Pixel(n)); }
        public static Unit Percentage(double n) { return new Unit(SWC.Unit.Percentage(n)); }
        public static Unit Parse(string s) { return new Unit(SWC.Unit.Parse(s)); }
        public static readonly Unit Empty = new Unit();

        public double Value { get { return unit.Value; } }
        public SWC.UnitType Type { get { return unit.Type; } }
        public bool IsEmpty { get { return unit.IsEmpty; } }

        public static implicit operator SWC.Unit(Unit u) { return u.unit; }
        public static implicit operator Unit(SWC.Unit u) { return new Unit(u); }
        public static implicit operator Unit(int n) { return new Unit(n); }
        public override string ToString() { return unit.ToString(); }
    }

    /// <summary>A button: an input element of type button; OnClientClick runs in the browser, a postback it names (__EVENTTARGET) raises Click.</summary>
    public class Button : WebControl, SW.IPostBackEventHandler
    {
        /// <summary>
        /// The input is always of type button with no name, so it does not submit the form by
        /// itself; System.Web's Button is by default a submit input named by its UniqueID.
        /// </summary>
        public Button() : base(SW.HtmlTextWriterTag.Input) { }

        public virtual string Text { get { return Get("Text", string.Empty); } set { ViewState["Text"] = value; } }
        public virtual string OnClientClick { get { return Get("OnClientClick", string.Empty); } set { ViewState["OnClientClick"] = value; } }
        public event EventHandler Click;

        void SW.IPostBackEventHandler.RaisePostBackEvent(string eventArgument) { if (Click != null) Click(this, EventArgs.Empty); }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Type, "button");
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Value, Text);
            if (OnClientClick.Length > 0) writer.AddAttribute(SW.HtmlTextWriterAttribute.Onclick, OnClientClick);
            base.AddAttributesToRender(writer);
        }
    }

    /// <summary>A hidden input; the posted value becomes its Value.</summary>
    public class HiddenField : Control, SW.IPostBackDataHandler
    {
        public virtual string Value { get { return (string)ViewState["Value"] ?? string.Empty; } set { ViewState["Value"] = value; } }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(SW.HtmlTextWriterAttribute.Value, Value);
            writer.RenderBeginTag(SW.HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string value = postCollection[postDataKey];
            if (value == null || value == Value) return false;
            Value = value;
            return true;
        }

        public virtual void RaisePostDataChangedEvent() { }
    }

    /// <summary>A place for child controls: renders only them.</summary>
    public class PlaceHolder : Control { }

    /// <summary>Text written as it is.</summary>
    public class Literal : Control
    {
        /// <summary>
        /// Text is a plain property, not kept in the view state; System.Web's Literal keeps it
        /// there, so it survives a postback.
        /// </summary>
        public virtual string Text { get; set; }

        protected override void Render(HtmlTextWriter writer) { writer.Write(Text); }
    }

    /// <summary>A list box: a select element of several rows.</summary>
    public class ListBox : ListControl
    {
        /// <summary>
        /// Only the select tag is written here, with no name, no size and no option elements;
        /// System.Web's ListBox writes its items as options and posts under its UniqueID.
        /// </summary>
        public ListBox() : base(SW.HtmlTextWriterTag.Select) { }
    }

    public enum TextBoxMode { SingleLine, MultiLine, Password }
    public static class HorizontalAlign
    {
        public const SWC.HorizontalAlign NotSet = SWC.HorizontalAlign.NotSet, Left = SWC.HorizontalAlign.Left, Center = SWC.HorizontalAlign.Center, Right = SWC.HorizontalAlign.Right;
    }

    /// <summary>System.Web's ListItemCollection under the Lanmeria name: it holds System.Web's items (rendered, kept in the view state) and hands them out as Lanmeria's.</summary>
    public class ListItemCollection : IEnumerable
    {
        private readonly SWC.ListItemCollection items;

        public ListItemCollection(SWC.ListItemCollection items) { this.items = items; }

        public int Count { get { return items.Count; } }
        public ListItem this[int index] { get { return items[index]; } }
        public void Add(ListItem item) { items.Add(item); }
        public void Clear() { items.Clear(); }
        public ListItem FindByValue(string value) { return items.FindByValue(value); }
        public ListItem FindByText(string text) { return items.FindByText(text); }

        public IEnumerator GetEnumerator()
        {
            foreach (SWC.ListItem item in items) yield return (ListItem)item;
        }
    }

    /// <summary>System.Web's ListItem under the Lanmeria name: wraps it, converts to and from it.</summary>
    public class ListItem
    {
        private readonly SWC.ListItem item;

        public ListItem() : this(new SWC.ListItem()) { }
        public ListItem(string text, string value) : this(new SWC.ListItem(text, value)) { }
        private ListItem(SWC.ListItem item) { this.item = item; }

        public string Text { get { return item.Text; } set { item.Text = value; } }
        public string Value { get { return item.Value; } set { item.Value = value; } }
        public bool Selected { get { return item.Selected; } set { item.Selected = value; } }
        public bool Enabled { get { return item.Enabled; } set { item.Enabled = value; } }
        public SW.AttributeCollection Attributes { get { return item.Attributes; } }

        public static implicit operator SWC.ListItem(ListItem i) { return i == null ? null : i.item; }
        public static implicit operator ListItem(SWC.ListItem i) { return i == null ? null : new ListItem(i); }
    }
}
