// Stand-in (037): platform types of Ufida.T.BAP.Web.ClientComponent that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.ClientComponent
{
    public class ImageToolbar
    {
        public dynamic ClickEvent { get; set; }
        public dynamic ImageUrl { get; set; }
        public dynamic RenderTo { get; set; }
        public dynamic Items { get; set; }
        public dynamic Render(params object[] args) { return null; }
        public ImageToolbar() { }
        public ImageToolbar(params object[] args) { }
    }

    public class ImageToolbarItem
    {
        public ImageToolbarItem() { }
        public ImageToolbarItem(params object[] args) { }
    }

    public class PageClientComponentContainer
    {
        public PageClientComponentContainer() { }
        public PageClientComponentContainer(params object[] args) { }
    }
}
