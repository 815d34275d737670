/*
 * Base class for the objects built from the TUIP configuration XML. Each node holds the shared
 * TongNode root and an Id, which every shown subclass takes from the element's "name" attribute.
 * It also holds a parent link that a builder sets after construction.
 */
using System;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 与xml配置文件相关对象的基类
    /// </summary>
    public abstract class DocumentNode
    {
        private TongNode root;
        public TongNode Root
        {
            get { return root; }
        }

        private String id;
        public String Id
        {
            get { return id; }
        }

        private DocumentNode parentNode = null;
        public DocumentNode(TongNode _root, String _id)
        {
            id = _id;
            root = _root;
        }

        public DocumentNode ParentNode
        {
            get
            {
                return parentNode;
            }
            // ParentNode stays null until a builder assigns it, as ModuleNode does for its Select
            // and Report children.
            internal set
            {
                parentNode = value;
            }
        }
        /// <summary>
        /// A missing optional attribute becomes String.Empty, so these properties are never null.
        /// </summary>
        protected String GetStringAttribute(XmlAttribute xa)
        {
            if (xa == null)
            {
                return String.Empty;
            }
            return xa.Value;
        }
    }
}
