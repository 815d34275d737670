/*
 * Root of the object tree parsed from the configuration file. It runs TongNode, then SubSystemNode
 * keyed by name, then ModuleNode keyed by name, then an optional SelectNode and ReportNode. The
 * constructor loads the file, reads the required "version" attribute of the document element, and
 * turns each child element into a SubSystemNode. Every node in the tree keeps a reference to this
 * root.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 代表TongView相关的所有静态xml配置信息的对象结构
    /// </summary>
    public class TongNode
    {
        private string version;
        public string Version
        {
            get { return version; }
        }
        private Dictionary<string, SubSystemNode> subSystemNodes = new Dictionary<string, SubSystemNode>();
        public Dictionary<string, SubSystemNode> SubSystemNodes
        {
            get { return subSystemNodes; }
        }

        /// <summary>
        /// Linear scan over every module of every subsystem, matching the report's Id with
        /// case-sensitive equality. It returns the first match in dictionary enumeration order, or
        /// null when no module has a report with that name.
        /// </summary>
        public ReportNode GetReportByName(string name)
        {
            foreach (KeyValuePair<string, SubSystemNode> p in subSystemNodes)
            {
                foreach (KeyValuePair<string, ModuleNode> m in p.Value.Modules)
                {
                    // Modules without a Report element have a null ReportNode and are skipped.
                    if (m.Value.ReportNode == null) continue;
                    if (m.Value.ReportNode.Id == name)
                        return m.Value.ReportNode;
                }
            }
            return null;
        }

        public TongNode(string xmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(xmlPath);
            BuildTongNode(doc.DocumentElement);
        }

        private void BuildTongNode(XmlNode currentNode)
        {
            // A root element without "version" throws NullReferenceException, and loading stops.
            version = currentNode.Attributes["version"].Value;
            this.BuildSubSystemNode(currentNode);
        }
        private void BuildSubSystemNode(XmlNode tongNode)
        {
            foreach (XmlNode subSystemNode in tongNode.ChildNodes)
            {
                if (subSystemNode.NodeType == XmlNodeType.Element)
                {
                    // Passes this while subSystemNodes is still being filled, so a child
                    // constructor sees only the subsystems added before it. A duplicate subsystem
                    // name throws ArgumentException.
                    this.subSystemNodes.Add(subSystemNode.Attributes["name"].Value,
                        new SubSystemNode(this, subSystemNode));
                }
            }
        }

    }
}
