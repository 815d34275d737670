using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Ufida.T.BAP.Web.ClientComponent
{
    /// <summary>
    /// A toolbar of image buttons drawn by the browser in the element RenderTo: Render registers the page's script that
    /// creates it with its items; a click calls the page's script ClickEvent with the item's command name.
    /// </summary>
    public class ImageToolbar
    {
        public ImageToolbar(PageClientComponentContainer container) { Container = container; }

        public PageClientComponentContainer Container { get; private set; }
        public string ClickEvent { get; set; }
        public string ImageUrl { get; set; }
        public string RenderTo { get; set; }
        public List<ImageToolbarItem> Items { get; } = new List<ImageToolbarItem>();

        public void Render()
        {
            string script = string.Format("$T.Bap.UI.ImageToolbar.Create('{0}','{1}','{2}',{3});", RenderTo, ClickEvent, ImageUrl, Newtonsoft.Json.JsonConvert.SerializeObject(Items));
            Container.Page.ClientScript.RegisterStartupScript(typeof(ImageToolbar), RenderTo, script, true);
        }
    }

    public class ImageToolbarItem
    {
        public ImageToolbarItem(string text, string commandName, bool autoPostBack, bool causesValidation)
        {
            Text = text;
            CommandName = commandName;
            AutoPostBack = autoPostBack;
            CausesValidation = causesValidation;
        }

        public string Text { get; set; }
        public string CommandName { get; set; }
        public bool AutoPostBack { get; set; }
        public bool CausesValidation { get; set; }
    }

    /// <summary>The page whose script draws the client components.</summary>
    public class PageClientComponentContainer
    {
        public PageClientComponentContainer(Page page) { Page = page; }

        public Page Page { get; private set; }
    }
}
