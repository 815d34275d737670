/*
 * Reads a search element: "name" is required and becomes Id, while searchName and type are
 * optional and default to empty strings.
 */
using System;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    public class SearchNode : DocumentNode
    {
        #region ……Constructor……
        /// <summary>
        /// A missing "name" attribute throws NullReferenceException.
        /// </summary>
        public SearchNode(TongNode _root, XmlNode currentNode)
            : base(_root, currentNode.Attributes["name"].Value)
        {
            this.searchName = this.GetStringAttribute(currentNode.Attributes["searchName"]);
            this.type = this.GetStringAttribute(currentNode.Attributes["type"]);
        }
        #endregion ……Constructor……

        #region ……Properties……
        private String searchName;
        public String SearchName
        {
            get { return searchName; }
        }

        private String type;
        public String Type
        {
            get { return type; }
        }
        #endregion ……Properties……
    }
}
