// Stand-in for the Lanmeria web controls: System.Web's controls under the Lanmeria names. A control whose
// rendering the code overrides takes the Lanmeria HtmlTextWriter and hands System.Web's calls on to it.
using System;
using SW = System.Web.UI;
using SWC = System.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;

namespace Lanmeria.EAP.TSystem.Web.UI.WebControls
{
    public class WebControl : SWC.WebControl
    {
        public WebControl() { }
        public WebControl(SW.HtmlTextWriterTag tag) : base(tag) { }
        protected WebControl(string tag) : base(tag) { }
        protected sealed override void Render(SW.HtmlTextWriter writer) { Render(HtmlTextWriter.Of(writer)); }
        protected virtual void Render(HtmlTextWriter writer) { base.Render(writer); }
        protected sealed override void RenderContents(SW.HtmlTextWriter writer) { RenderContents(HtmlTextWriter.Of(writer)); }
        protected virtual void RenderContents(HtmlTextWriter writer) { base.RenderContents(writer); }
        protected sealed override void AddAttributesToRender(SW.HtmlTextWriter writer) { AddAttributesToRender(HtmlTextWriter.Of(writer)); }
        protected virtual void AddAttributesToRender(HtmlTextWriter writer) { base.AddAttributesToRender(writer); }
        public sealed override void RenderBeginTag(SW.HtmlTextWriter writer) { RenderBeginTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderBeginTag(HtmlTextWriter writer) { base.RenderBeginTag(writer); }
        public sealed override void RenderEndTag(SW.HtmlTextWriter writer) { RenderEndTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderEndTag(HtmlTextWriter writer) { base.RenderEndTag(writer); }
    }

    public class CompositeControl : SWC.CompositeControl
    {
        protected sealed override void Render(SW.HtmlTextWriter writer) { Render(HtmlTextWriter.Of(writer)); }
        protected virtual void Render(HtmlTextWriter writer) { base.Render(writer); }
        protected sealed override void RenderContents(SW.HtmlTextWriter writer) { RenderContents(HtmlTextWriter.Of(writer)); }
        protected virtual void RenderContents(HtmlTextWriter writer) { base.RenderContents(writer); }
        protected sealed override void AddAttributesToRender(SW.HtmlTextWriter writer) { AddAttributesToRender(HtmlTextWriter.Of(writer)); }
        protected virtual void AddAttributesToRender(HtmlTextWriter writer) { base.AddAttributesToRender(writer); }
        public sealed override void RenderBeginTag(SW.HtmlTextWriter writer) { RenderBeginTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderBeginTag(HtmlTextWriter writer) { base.RenderBeginTag(writer); }
        public sealed override void RenderEndTag(SW.HtmlTextWriter writer) { RenderEndTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderEndTag(HtmlTextWriter writer) { base.RenderEndTag(writer); }
    }

    public class Panel : SWC.Panel
    {
        protected sealed override void Render(SW.HtmlTextWriter writer) { Render(HtmlTextWriter.Of(writer)); }
        protected virtual void Render(HtmlTextWriter writer) { base.Render(writer); }
        protected sealed override void RenderContents(SW.HtmlTextWriter writer) { RenderContents(HtmlTextWriter.Of(writer)); }
        protected virtual void RenderContents(HtmlTextWriter writer) { base.RenderContents(writer); }
        protected sealed override void AddAttributesToRender(SW.HtmlTextWriter writer) { AddAttributesToRender(HtmlTextWriter.Of(writer)); }
        protected virtual void AddAttributesToRender(HtmlTextWriter writer) { base.AddAttributesToRender(writer); }
        public sealed override void RenderBeginTag(SW.HtmlTextWriter writer) { RenderBeginTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderBeginTag(HtmlTextWriter writer) { base.RenderBeginTag(writer); }
        public sealed override void RenderEndTag(SW.HtmlTextWriter writer) { RenderEndTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderEndTag(HtmlTextWriter writer) { base.RenderEndTag(writer); }
    }

    public class Label : SWC.Label
    {
    }

    public class Table : SWC.Table
    {
        protected sealed override void Render(SW.HtmlTextWriter writer) { Render(HtmlTextWriter.Of(writer)); }
        protected virtual void Render(HtmlTextWriter writer) { base.Render(writer); }
        protected sealed override void RenderContents(SW.HtmlTextWriter writer) { RenderContents(HtmlTextWriter.Of(writer)); }
        protected virtual void RenderContents(HtmlTextWriter writer) { base.RenderContents(writer); }
        protected sealed override void AddAttributesToRender(SW.HtmlTextWriter writer) { AddAttributesToRender(HtmlTextWriter.Of(writer)); }
        protected virtual void AddAttributesToRender(HtmlTextWriter writer) { base.AddAttributesToRender(writer); }
        public sealed override void RenderBeginTag(SW.HtmlTextWriter writer) { RenderBeginTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderBeginTag(HtmlTextWriter writer) { base.RenderBeginTag(writer); }
        public sealed override void RenderEndTag(SW.HtmlTextWriter writer) { RenderEndTag(HtmlTextWriter.Of(writer)); }
        public virtual void RenderEndTag(HtmlTextWriter writer) { base.RenderEndTag(writer); }
    }

    public class TableRow : SWC.TableRow
    {
    }

    public class TableCell : SWC.TableCell
    {
    }

    public class TextBox : SWC.TextBox
    {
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
        public static readonly Unit Empty = new Unit();

        public double Value { get { return unit.Value; } }
        public SWC.UnitType Type { get { return unit.Type; } }
        public bool IsEmpty { get { return unit.IsEmpty; } }

        public static implicit operator SWC.Unit(Unit u) { return u.unit; }
        public static implicit operator Unit(SWC.Unit u) { return new Unit(u); }
        public override string ToString() { return unit.ToString(); }
    }
}
