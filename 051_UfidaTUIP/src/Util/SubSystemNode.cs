/*
 * Builds a subsystem from its XML element. The required attributes are name (the Id), interface
 * and dto, and a missing one throws NullReferenceException. Every child element becomes a
 * ModuleNode keyed by its own "name" attribute. The TongNode root passed in is handed down to each
 * module.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    public class SubSystemNode : DocumentNode
    {
        #region ……Constructor……
        public SubSystemNode(TongNode _root, XmlNode currentNode)
            : base(_root, currentNode.Attributes["name"].Value)
        {
            this.interfaceAssemblyName = currentNode.Attributes["interface"].Value;
            this.dtoAssemblyName = currentNode.Attributes["dto"].Value;
            this.BuildModule(currentNode);
        }

        #endregion ……Constructor……

        #region ……Properties……
        private String interfaceAssemblyName;	//所属接口程序集
        public String InterfaceAssemblyName
        {
            get { return interfaceAssemblyName; }
        }

        private String dtoAssemblyName;
        public String DtoAssemblyName
        {
            get { return dtoAssemblyName; }
        }

        private Dictionary<String, ModuleNode> modules = new Dictionary<string, ModuleNode>();
        public Dictionary<String, ModuleNode> Modules
        {
            get { return modules; }
        }
        #endregion ……Properties……

        private void BuildModule(XmlNode currentSubSystemNode)
        {
            foreach (XmlNode n in currentSubSystemNode.ChildNodes)
            {
                if (n.NodeType == XmlNodeType.Element)
                {
                    // Dictionary.Add throws ArgumentException on a duplicate module name, which
                    // aborts loading of the whole configuration. The name attribute is read here
                    // for the key and again in ModuleNode for its Id, so both are always equal.
                    this.modules.Add(n.Attributes["name"].Value,
                        new ModuleNode(this.Root, n));
                }
            }
        }
    }
}
