/*
 * Looks up the extender type string for a search name in an XML file under the site's
 * Appserver\config folder. It returns an empty string when the file is absent or no element
 * matches.
 */
using System.IO;
using System.Xml;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.EAP.QueryExt.Service
{
    /// <summary>
    /// Reads the extenders from the site's Appserver/config/Eap_SearchExtCfg.xml:
    /// &lt;extenders&gt;&lt;extender searchName="..." type="Namespace.Class, Assembly" /&gt;&lt;/extenders&gt;.
    /// </summary>
    public class SearchExtCfg : ISearchExtCfg
    {
        public string GetSearchExtCfg(string searchName)
        {
            string file = Constants.getAbsolutePath(@"Appserver\config\Eap_SearchExtCfg.xml");
            if (!File.Exists(file))
            {
                return string.Empty;
            }
            // The file is loaded anew on every call, and a null XmlResolver keeps the loader from
            // fetching any external resource the XML refers to.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            doc.Load(file);
            foreach (XmlElement e in doc.SelectNodes("/extenders/extender"))
            {
                // The match is exact and case-sensitive, and the first matching extender wins.
                if (e.GetAttribute("searchName") == searchName)
                {
                    return e.GetAttribute("type");
                }
            }
            return string.Empty;
        }
    }
}
