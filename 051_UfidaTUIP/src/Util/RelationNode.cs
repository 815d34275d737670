/*
 * Reads a relation element whose required "name" attribute becomes its Id. The optional
 * redirectPath, columnSet and dtoName attributes each default to an empty string.
 */
using System;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    public class RelationNode : DocumentNode
    {
        #region ……Constructor……
        /// <summary>
        /// A missing "name" throws NullReferenceException before the base constructor runs, while
        /// the three other attributes may be absent.
        /// </summary>
        public RelationNode(TongNode _root, XmlNode currentNode)
            : base(_root, currentNode.Attributes["name"].Value)
        {
            this.redirectPath = this.GetStringAttribute(currentNode.Attributes["redirectPath"]);
            this.columnSet = this.GetStringAttribute(currentNode.Attributes["columnSet"]);
            this.dtoName = this.GetStringAttribute(currentNode.Attributes["dtoName"]);
        }
        #endregion ……Constructor……

        #region ……Properties……
        private String redirectPath;
        public String RedirectPath
        {
            get { return redirectPath; }
        }

        private String columnSet;
        public String ColumnSet
        {
            get { return columnSet; }
        }

        private String dtoName;
        public String DtoName
        {
            get { return dtoName; }
        }
        #endregion ……Properties……
    }
}
