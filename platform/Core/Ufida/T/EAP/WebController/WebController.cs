using System.Collections.Generic;
using System.IO;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.WebController
{
    /// <summary>Renders a control into a buffer (FileWriter) and then onto the page, followed by what was written for the page
    /// (PageWriter: a control's script, which finds the control's elements above it).</summary>
    public class HtmlFileRender
    {
        private readonly StringWriter buffer = new StringWriter(), pageBuffer = new StringWriter();
        private readonly System.Web.UI.HtmlTextWriter pageWriter;

        public HtmlFileRender(System.Web.UI.HtmlTextWriter pageWriter)
        {
            this.pageWriter = pageWriter;
            PageWriter = new HtmlTextWriter(pageBuffer);
            FileWriter = new HtmlTextWriter(buffer);
        }

        public HtmlTextWriter FileWriter { get; private set; }
        public HtmlTextWriter PageWriter { get; private set; }

        public void RenderToFile(string name, System.Web.UI.Page page)
        {
            FileWriter.Flush();
            PageWriter.Flush();
            pageWriter.Write(buffer.ToString() + pageBuffer.ToString());
        }
    }

    /// <summary>An enumeration and its items: the account's (IEnumService, eap_enumdef / eap_enum); an item asked for by name alone is its name.</summary>
    public static partial class AjaxEnumService
    {
        public static EnumObj getEnum(string enumName)
        {
            return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Interface.IEnumService>().getEnumByName(enumName);
        }

        public static EnumItem getEnumItem(string name)
        {
            return new EnumItem { Id = name, Code = name, Name = name };
        }
    }

    /// <summary>Registers the page's AjaxPro helpers: the AjaxPro handler finds them from the URL.</summary>
    public static class AjaxHelper
    {
        public static void Register()
        {
        }
    }
}
