// Stand-in for the Lanmeria web UI base types: System.Web.UI's Page, writer and state persisters under the Lanmeria names.
using System;
using System.IO;
using SW = System.Web.UI;

namespace Lanmeria.EAP.TSystem.Web.UI
{
    /// <summary>System.Web's HtmlTextWriter; Of wraps the writer System.Web hands to a control.</summary>
    public class HtmlTextWriter : SW.HtmlTextWriter
    {
        public HtmlTextWriter(TextWriter writer) : base(writer) { }

        public static HtmlTextWriter Of(SW.HtmlTextWriter writer)
        {
            return writer as HtmlTextWriter ?? new HtmlTextWriter(writer);
        }
    }

    /// <summary>System.Web's Control; its rendering takes the Lanmeria writer.</summary>
    public class Control : SW.Control
    {
        protected sealed override void Render(SW.HtmlTextWriter writer) { Render(HtmlTextWriter.Of(writer)); }
        protected virtual void Render(HtmlTextWriter writer) { base.Render(writer); }

        /// <summary>The Lanmeria page that holds the control (null on another page).</summary>
        public new Page Page { get { return base.Page as Page; } }

        /// <summary>A page as a control: its controls.</summary>
        public static implicit operator Control(Page page) { return page == null ? null : new PageControls(page); }

        private class PageControls : Control
        {
            private readonly Page page;

            public PageControls(Page page) { this.page = page; }

            public override SW.ControlCollection Controls { get { return page.Controls; } }
        }
    }

    /// <summary>The page; its state persister is a Lanmeria one.</summary>
    public class Page : PageBase
    {
        protected new virtual PageStatePersister PageStatePersister
        {
            get { return new HiddenFieldPageStatePersister(this); }
        }

        internal override SW.PageStatePersister LanmeriaPersister
        {
            get { return PageStatePersister; }
        }

        protected sealed override void Render(SW.HtmlTextWriter writer) { Render(HtmlTextWriter.Of(writer)); }
        protected virtual void Render(HtmlTextWriter writer) { base.Render(writer); }

        /// <summary>The Lanmeria control of this id (null for another kind).</summary>
        public new Control FindControl(string id) { return base.FindControl(id) as Control; }
    }

    public abstract class PageBase : SW.Page
    {
        internal abstract SW.PageStatePersister LanmeriaPersister { get; }

        protected override SW.PageStatePersister PageStatePersister
        {
            get { return new ControlStateByPosition(this, LanmeriaPersister); }
        }

        /// <summary>
        /// The code writes control state as .NET's System.Web keeps it, by the control's UniqueID (a Pair of the state
        /// and its adapter's); Mono's System.Web keeps it by the position at which each control asked for it. The
        /// state read is turned into Mono's form (a Pair of the states in that order and their adapters') for the controls registered so far.
        /// </summary>
        private class ControlStateByPosition : SW.PageStatePersister
        {
            private readonly SW.PageStatePersister inner;

            public ControlStateByPosition(SW.Page page, SW.PageStatePersister inner) : base(page) { this.inner = inner; }

            public override void Load()
            {
                inner.Load();
                ViewState = inner.ViewState;
                ControlState = inner.ControlState;
                System.Collections.IDictionary byId = ControlState as System.Collections.IDictionary;
                System.Collections.IList controls = typeof(SW.Page).GetField("requireStateControls", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)?.GetValue(Page) as System.Collections.IList;
                if (byId == null || controls == null) return;
                object[] states = new object[controls.Count];
                for (int i = 0; i < states.Length; i++)
                {
                    object state = byId[((SW.Control)controls[i]).UniqueID];
                    states[i] = state is SW.Pair ? ((SW.Pair)state).First : state;
                }
                ControlState = new SW.Pair(states, new object[states.Length]);
            }

            public override void Save()
            {
                inner.ViewState = ViewState;
                inner.ControlState = ControlState;
                inner.Save();
            }
        }
    }

    public abstract class PageStatePersister : SW.PageStatePersister
    {
        protected PageStatePersister(Page page) : base(page) { }

        protected new Page Page { get { return (Page)base.Page; } }
    }

    /// <summary>Keeps the state in the page's hidden field, as System.Web's HiddenFieldPageStatePersister does.</summary>
    public class HiddenFieldPageStatePersister : PageStatePersister
    {
        private readonly SW.HiddenFieldPageStatePersister inner;

        public HiddenFieldPageStatePersister(Page page) : base(page)
        {
            inner = new SW.HiddenFieldPageStatePersister(page);
        }

        public override void Load()
        {
            inner.Load();
            ControlState = inner.ControlState;
            ViewState = inner.ViewState;
        }

        public override void Save()
        {
            inner.ControlState = ControlState;
            inner.ViewState = ViewState;
            inner.Save();
        }
    }

    /// <summary>Marks a container whose children's view state is kept by their IDs.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ViewStateModeByIdAttribute : Attribute
    {
    }
}

namespace Lanmeria.EAP.TSystem.Web.UI.HtmlControls
{
    public class HtmlLink : SW.HtmlControls.HtmlLink
    {
    }

    /// <summary>An HTML element of the page, as System.Web's HtmlControl: its tag and attributes.</summary>
    public abstract class HtmlControl : Control, SW.IAttributeAccessor
    {
        private SW.AttributeCollection attributes;

        protected HtmlControl(string tag) { TagName = tag; }

        public virtual string TagName { get; private set; }
        public SW.AttributeCollection Attributes { get { return attributes ?? (attributes = new SW.AttributeCollection(new SW.StateBag(true))); } }
        public SW.CssStyleCollection Style { get { return Attributes.CssStyle; } }
        public bool Disabled { get { return Attributes["disabled"] != null; } set { if (value) Attributes["disabled"] = "disabled"; else Attributes.Remove("disabled"); } }

        string SW.IAttributeAccessor.GetAttribute(string key) { return Attributes[key]; }
        void SW.IAttributeAccessor.SetAttribute(string key, string value) { Attributes[key] = value; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (ID != null) writer.AddAttribute(SW.HtmlTextWriterAttribute.Id, ClientID);
            Attributes.AddAttributes(writer);
            writer.RenderBeginTag(TagName);
            RenderChildren(writer);
            writer.RenderEndTag();
        }
    }

    /// <summary>An HTML element with content.</summary>
    public abstract class HtmlContainerControl : HtmlControl
    {
        protected HtmlContainerControl(string tag) : base(tag) { }

        public virtual string InnerHtml { get { return Controls.Count == 1 && Controls[0] is SW.LiteralControl ? ((SW.LiteralControl)Controls[0]).Text : string.Empty; } set { Controls.Clear(); Controls.Add(new SW.LiteralControl(value)); } }
        public virtual string InnerText { get { return System.Web.HttpUtility.HtmlDecode(InnerHtml); } set { InnerHtml = System.Web.HttpUtility.HtmlEncode(value); } }
    }

    public class HtmlGenericControl : HtmlContainerControl
    {
        public HtmlGenericControl() : this("span") { }
        public HtmlGenericControl(string tag) : base(tag) { }
    }

    /// <summary>An input element (button, check box) with its value.</summary>
    public class HtmlInputButton : HtmlControl
    {
        public HtmlInputButton() : base("input") { Attributes["type"] = "button"; }

        public string Value { get { return Attributes["value"]; } set { Attributes["value"] = value; } }
    }

    public class HtmlInputCheckBox : HtmlControl
    {
        public HtmlInputCheckBox() : base("input") { Attributes["type"] = "checkbox"; }

        public bool Checked { get { return Attributes["checked"] != null; } set { if (value) Attributes["checked"] = "checked"; else Attributes.Remove("checked"); } }
    }
}
