/*
 * Builds one module from an XML element. The required attributes name, code, interface and dto are
 * read first, and a missing one throws NullReferenceException because Attributes["x"] returns
 * null. Then the child elements are scanned for an optional Select and an optional Report node,
 * and each child gets this module as its parent. SubSystemNode creates these and keys them by the
 * same name attribute that becomes Id.
 */
using System;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 表示功能元素的对象结构类
    /// </summary>
    public class ModuleNode : DocumentNode
    {

        #region ……Constructor……
        public ModuleNode(TongNode _root, XmlNode currentNode)
            : base(_root, currentNode.Attributes["name"].Value)
        {
            this.code = currentNode.Attributes["code"].Value;
            this.interfaceTypeName = currentNode.Attributes["interface"].Value;
            this.dtoTypeName = currentNode.Attributes["dto"].Value;
            this.BuildChildNode(currentNode);
        }

        #endregion ……Constructor……

        #region ……Properties……

        private String code;
        public String Code
        {
            get { return code; }
        }

        private String interfaceTypeName;
        public String InterfaceTypeName
        {
            get { return interfaceTypeName; }
        }

        private String dtoTypeName;
        public String DtoTypeName
        {
            get { return dtoTypeName; }
        }

        private SelectNode selectNode;
        public SelectNode SelectNode
        {
            get { return selectNode; }
        }

        private ReportNode reportNode;
        public ReportNode ReportNode
        {
            get { return reportNode; }
        }
        #endregion ……Properties……

        /// <summary>
        /// If a module has several Select or Report elements, the last one of each wins, and other
        /// element names are ignored; SelectNode and ReportNode stay null when absent.
        /// </summary>
        private void BuildChildNode(XmlNode moduleNode)
        {
            foreach (XmlNode childNode in moduleNode.ChildNodes)
            {
                // Text and comment nodes inside the module are skipped here, so only real elements
                // are parsed.
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    if (childNode.Name == "Select")
                    {
                        this.selectNode = new SelectNode(Root, childNode);
                        // The parent is set after the child constructor returns, so a child's
                        // constructor always sees ParentNode as null.
                        this.selectNode.ParentNode = this;
                    }
                    if (childNode.Name == "Report")
                    {
                        this.reportNode = new ReportNode(Root, childNode);
                        this.reportNode.ParentNode = this;
                    }
                }
            }
        }
    }
}
