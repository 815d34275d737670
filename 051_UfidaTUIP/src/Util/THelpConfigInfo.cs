/*
 * Builds an in-memory tree from a help XML file. TongHelpNode loads the document, reads the root's
 * version attribute and turns each child element into a SubSystemHelpNode keyed by its name. Each
 * SubSystemHelpNode turns its child elements into ModuleHelpNode objects keyed by pageUrl, each
 * carrying a helpPath. Text, comment and other non-element nodes are skipped at both levels. The
 * whole tree is built inside the constructors, so a missing required attribute or a duplicate key
 * throws while loading, not at lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    public class TongHelpNode
    {
        private string version;

        public string Version
        {
            get { return version; }
        }

        /// <summary>
        /// Keyed by the name attribute of each child element of the root.
        /// </summary>
        private Dictionary<string, SubSystemHelpNode> subSystemNodes = new Dictionary<string, SubSystemHelpNode>();

        public Dictionary<string, SubSystemHelpNode> SubSystemNodes
        {
            get
            {
                return subSystemNodes;
            }
        }

        public TongHelpNode(string xmlPath)
        {
            XmlDocument doc = new XmlDocument();
            // XmlDocument.Load reads the file at xmlPath; a missing or malformed file throws here,
            // before any node is built.
            doc.Load(xmlPath);
            this.BuildTongHelpNode(doc.DocumentElement);
        }

        void BuildTongHelpNode(XmlNode currentNode)
        {
            // The root element must carry a version attribute, because its Value is read directly.
            this.version = currentNode.Attributes["version"].Value;

            this.BuildSubSystemNode(currentNode);
        }

        void BuildSubSystemNode(XmlNode tongNode)
        {
            foreach (XmlNode xn in tongNode.ChildNodes)
            {
                if (xn.NodeType == XmlNodeType.Element)
                {
                    // Uses Add rather than the indexer, so two subsystems with the same name throw
                    // ArgumentException.
                    this.subSystemNodes.Add(xn.Attributes["name"].Value, new SubSystemHelpNode(this, xn));
                }
            }
        }
    }
    /// <summary>
    /// Base for subsystem and module nodes. Each keeps the tree root and an id taken from its
    /// element.
    /// </summary>
    public abstract class DocumentHelpNode
    {
        private TongHelpNode root;
        private string id;
        private DocumentNode parentNode;
        public TongHelpNode Root
        {
            get
            {
                return root;
            }
        }

        public string Id
        {
            get
            {
                return id;
            }
        }

        public DocumentHelpNode(TongHelpNode _root, string _id)
        {
            this.id = _id;
            this.root = _root;
        }

        public DocumentNode ParentNode
        {
            get
            {
                return parentNode;
            }
            // The setter is internal, so only this assembly can assign the parent.
            internal set
            {
                this.parentNode = value;
            }
        }

        /// <summary>
        /// Returns an empty string, not null, for a missing attribute.
        /// </summary>
        protected string GetStringAttribute(XmlAttribute xa)
        {
            if (xa == null)
            {
                return string.Empty;
            }
            return xa.Value;
        }
    }

    public class SubSystemHelpNode : DocumentHelpNode
    {
        private Dictionary<string,ModuleHelpNode> modules = new Dictionary<string, ModuleHelpNode>();

        public Dictionary<string, ModuleHelpNode> Modules
        {
            get { return modules; }
        }

        /// <summary>
        /// A subsystem's id is its name attribute, and its modules are built immediately from its
        /// child elements.
        /// </summary>
        public SubSystemHelpNode(TongHelpNode _root, XmlNode currentNode)
            :
            base(_root, currentNode.Attributes["name"].Value)
        {
            this.BuildModule(currentNode);
        }

        void BuildModule(XmlNode currentSubSystemNode)
        {
            foreach (XmlNode moduleNode in currentSubSystemNode.ChildNodes)
            {
                if (moduleNode.NodeType == XmlNodeType.Element)
                {
                    // Keyed by pageUrl, so two modules with the same pageUrl in one subsystem
                    // throw ArgumentException, while the same pageUrl in different subsystems is
                    // allowed.
                    this.modules.Add(moduleNode.Attributes["pageUrl"].Value, new ModuleHelpNode(this.Root, moduleNode));
                }
            }
        }
    }

    public class ModuleHelpNode : DocumentHelpNode
    {
        private string pageUrl;
        private string helpPath;

        public string PageUrl
        {
            get { return pageUrl; }
        }

        public string HelpPath
        {
            get { return helpPath; }
        }

        /// <summary>
        /// pageUrl serves as both the id and PageUrl. Both pageUrl and helpPath must be present on
        /// the element.
        /// </summary>
        public ModuleHelpNode(TongHelpNode _root, XmlNode currentNode)
            :
            base(_root, currentNode.Attributes["pageUrl"].Value)
        {
            this.pageUrl = currentNode.Attributes["pageUrl"].Value;
            this.helpPath = currentNode.Attributes["helpPath"].Value;
        }
    }
}
