/*
 * Acts as the base page for template-driven screens. On Load it turns off response caching and
 * hands itself to a template controller chosen by the request's file name. The part before .aspx
 * selects a node kind (Relation, Select, Search or Report) under SubSystem/Module in the menu
 * configuration, found by a name taken from the query string. The node's type attribute, in the
 * form TypeName,AssemblyName, names the controller class to create by reflection. Any other file
 * name gives no controller.
 */
using System;
using System.Web;
using System.Web.UI;
using Ufida.T.UIP.Interface;
using System.Xml;
using Ufida.T.UIP.Util;
using System.Text.RegularExpressions;
using System.Reflection;
using Ufida.T.SM.Login.UIP;
using System.Web.UI.WebControls;
using Ufida.T.EAP.DataStruct.Context;
using System.Web.UI.HtmlControls;
using Ufida.T.UIP.Associate;
using System.Web.UI.WebControls.WebParts;

namespace Ufida.T.UIP.ViewManager
{
    public class View : Page
    {
        public View()
        {
            // The handler is attached in the constructor, so every page derived from View runs it
            // without overriding OnLoad.
            Load += new EventHandler(this.View_Load);
        }

        void View_Load(object sender, EventArgs e)
        {
          
            // Together these settings mark the response as already expired and not to be cached or
            // stored, so browsers and proxies fetch it again each time.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1);
            Response.Cache.SetExpires(DateTime.Now.AddDays(-1));
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
            Response.Cache.SetNoStore();


            View page = sender as View;

            // The controller receives this page, which is the event sender, as its argument.
            this.GetTemplate().Run(page);
        }

        public object GetMultiLanguageText(string module, string name)
        {
            return this.GetGlobalResourceObject(module, name);
        }

        public StateBag CurrentViewState
        {
            get { return this.ViewState; }
        }

        /// <summary>
        /// Maps the file name to a builder with a case-sensitive match. For example, /x/Search.aspx
        /// gives Search and calls GetSearchTemplate.
        /// </summary>
        private ITemplateController GetTemplate()
        {
            switch (GetPageType())
            {
                case "Relation":
                    return GetRelationTemplate();
                case "SelectVoucher":
                    return GetSelectTemplate();
                case "Search":
                    return GetSearchTemplate();
                case "SumDetailReport":
                    return GetReportTemplate();
                case "ReportSearchPage":
                    return GetReportSearchTemplate();
                default:
                    return null;
            }
        }

        /// <summary>
        /// reportSearchType holds either TypeName or TypeName,AssemblyName. With a type name only,
        /// the assembly comes from the second part of the node's type attribute. Without
        /// reportSearchType, the built-in ReportSearchTemplate class is created. If no Report node
        /// matches, it throws.
        /// </summary>
        private ITemplateController GetReportSearchTemplate()
        {
            XmlElement menuRoot = ConfigManager.Root;
         
            //获取查询节点
            XmlNode node = SelectNodeByName(menuRoot, "SubSystem/Module/Report", Request.QueryString["ReportName"]);
            if (node == null)
            {
                throw new Exception("report node not config");
            }
            if (node.Attributes["reportSearchType"] != null)
            {
                string[] working = node.Attributes["reportSearchType"].Value.Split(
                        new string[] { "," },
                        StringSplitOptions.RemoveEmptyEntries);
                if (working.Length == 1)
                {
                    // For example, reportSearchType A.B with type X,Y loads assembly Y and creates
                    // A.B.
                    return Assembly.Load(
                                        node.Attributes["type"].Value.Split(',')[1])
                                        .CreateInstance(working[0]) as ITemplateController;
                }
                return Assembly.Load(working[1]).CreateInstance(working[0]) as ITemplateController;
            }
            return Assembly.Load("Ufida.T.UIP").CreateInstance("Ufida.T.UIP.Report.ReportSearchTemplate") as ITemplateController;
        }

        private ITemplateController GetReportTemplate()
        {
            XmlElement menuRoot = ConfigManager.Root;

            //获取统计表节点
            XmlNode node = SelectNodeByName(menuRoot, "SubSystem/Module/Report", Request.QueryString["ReportName"]);
            if (node.Attributes["type"] != null)
            {
                // Splits on commas and drops empty parts. Part 0 is the class, part 1 is the
                // assembly, and any later parts are ignored.
                string[] working = node.Attributes["type"].Value.Split(
                    new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                // CreateInstance returns null when the class is not found, and the as cast gives
                // null for a class that is not an ITemplateController.
                return Assembly.Load(working[1]).CreateInstance(working[0]) as ITemplateController;
            }
            throw new Exception("type not config in search node");
        }

        private ITemplateController GetSearchTemplate()
        {
            XmlElement menuRoot = ConfigManager.Root;
            //获取查询节点
            XmlNode node = SelectNodeByName(menuRoot, "SubSystem/Module/Search", Request.QueryString["SearchNodeName"]);
            if (node.Attributes["type"] != null)
            {
                string[] working = node.Attributes["type"].Value.Split(
                    new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                return Assembly.Load(working[1]).CreateInstance(working[0]) as ITemplateController;
            }
            throw new Exception("type not config in search node");
        }
        private ITemplateController GetSelectTemplate()
        {
            XmlElement menuRoot = ConfigManager.Root;
            //获取选单节点
            XmlNode node = SelectNodeByName(menuRoot, "SubSystem/Module/Select", Request.QueryString["SelectName"]);
            if (node.Attributes["type"] != null)
            {
                string[] working = node.Attributes["type"].Value.Split(
                    new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                return Assembly.Load(working[1]).CreateInstance(working[0]) as ITemplateController;
            }
            throw new Exception("type not config in select node");
        }

        private ITemplateController GetRelationTemplate()
        {
            XmlElement menuRoot = ConfigManager.Root;
            XmlNode node = SelectNodeByName(menuRoot, "SubSystem/Module/Relation", Request.QueryString["RelationName"]);
            if (node.Attributes["type"] != null)
            {
                string[] working = node.Attributes["type"].Value.Split(
                    new string[] { "," },
                    StringSplitOptions.RemoveEmptyEntries);
                return Assembly.Load(working[1]).CreateInstance(working[0]) as ITemplateController;
            }
            // A Relation node without a type falls back to AssociateTemplate instead of throwing.
            return new AssociateTemplate();
        }

        /// <summary>
        /// Returns the first node on path, in document order, whose name attribute equals name
        /// exactly. A null name is compared as an empty string.
        /// </summary>
        private static XmlNode SelectNodeByName(XmlElement root, string path, string name)
        {
            string value = name ?? string.Empty;
            foreach (XmlNode candidate in root.SelectNodes(path))
            {
                XmlAttribute attribute = candidate.Attributes == null ? null : candidate.Attributes["name"];
                if (attribute != null && attribute.Value == value)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Takes the last path segment and removes .aspx. For example,
        /// /app/Report/SumDetailReport.aspx gives SumDetailReport, and a segment not ending in
        /// .aspx gives an empty string.
        /// </summary>
        private string GetPageType()
        {
            string working = Request.Path.Substring(Request.Path.LastIndexOf("/") + 1);
            Regex reg = new Regex("(.*)\\.aspx$");
            return reg.Match(working).Groups[1].Value;
        }

    }
}
