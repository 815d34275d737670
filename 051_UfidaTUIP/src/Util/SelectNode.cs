/*
 * Holds the Select settings of a module. ModuleNode builds it from a Select child element and sets
 * this module as ParentNode. Only "name" is required and becomes Id. The seven other attributes
 * are optional and read independently, each becoming an empty string when absent.
 */
using System;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    public class SelectNode : DocumentNode
    {
        #region ……Constructor……
        public SelectNode(TongNode _root, XmlNode currentNode)
            : base(_root, currentNode.Attributes["name"].Value)
        {
            this.clientScriptPath = this.GetStringAttribute(currentNode.Attributes["clientScriptPath"]);
            this.columnSetName = this.GetStringAttribute(currentNode.Attributes["columnSetName"]);
            // The second column set and key are separate attributes with no link to the first
            // pair. For example, <Select name="s" keyValue="ID"/> gives KeyValue "ID", KeyValue2
            // "" and ColumnSetName2 "".
            this.columnSetName2 = this.GetStringAttribute(currentNode.Attributes["columnSetName2"]);
            this.keyValue = this.GetStringAttribute(currentNode.Attributes["keyValue"]);
            this.keyValue2 = this.GetStringAttribute(currentNode.Attributes["keyValue2"]);
            this.searchName = this.GetStringAttribute(currentNode.Attributes["searchName"]);
            // Type, like the other optional values here, is kept as raw text without validation.
            this.type = this.GetStringAttribute(currentNode.Attributes["type"]);
        }
        #endregion ……Constructor……

        #region ……Properties……

        private String type;
        public String Type
        {
            get { return type; }
        }


        private String columnSetName;
        public String ColumnSetName
        {
            get { return columnSetName; }
        }

        private String columnSetName2;
        public String ColumnSetName2
        {
            get { return columnSetName2; }
        }

        private String searchName;
        public String SearchName
        {
            get { return searchName; }
        }

        private String clientScriptPath;
        public String ClientScriptPath
        {
            get { return clientScriptPath; }
        }

        private String keyValue;
        public String KeyValue
        {
            get { return keyValue; }
        }
        private String keyValue2;
        public String KeyValue2
        {
            get { return keyValue2; }
        }
        #endregion ……Properties……
    }
}
