/*
 * Reads a report element into a read-only object. The required "name" attribute becomes Id, and
 * TongNode.GetReportByName matches against it. Eight optional attributes, from reportName to
 * reportSearchType, are each read with GetStringAttribute, so an absent one is String.Empty. Child
 * ClientEvent elements are collected into ClientEventList. ModuleNode builds this node for a
 * Report child element and sets its ParentNode.
 */
using System;
using System.Xml;

namespace Ufida.T.UIP.Util
{
    public class ReportNode : DocumentNode
    {
        #region ……Constructor……
        public ReportNode(TongNode _root, XmlNode currentNode)
            : base(_root, currentNode.Attributes["name"].Value)
        {

            this.reportName = this.GetStringAttribute(currentNode.Attributes["reportName"]);
            this.columnSetName = this.GetStringAttribute(currentNode.Attributes["columnSetName"]);
            this.searchName = this.GetStringAttribute(currentNode.Attributes["searchName"]);
            this.type = this.GetStringAttribute(currentNode.Attributes["type"]);
            this.clientScriptPath = this.GetStringAttribute(currentNode.Attributes["clientScriptPath"]);
            this.reportClientScriptPath = this.GetStringAttribute(currentNode.Attributes["reportClientScriptPath"]);
            this.classFullName = this.GetStringAttribute(currentNode.Attributes["classFullName"]);
            this.reportSearchType = this.GetStringAttribute(currentNode.Attributes["reportSearchType"]);
            // ChildNodes is never null, so ClientEventList always exists; with no ClientEvent
            // children its Count is 0. Non-element children are filtered out inside
            // ClientEventCollection.
            this.clientEventList = new ClientEventCollection(currentNode.ChildNodes);
        }
        #endregion ……Constructor……

        #region ……Properties……

        //报表类型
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


        private String searchName;
        public String SearchName
        {
            get { return searchName; }
        }

        private String reportName;

        public String ReportName
        {
            get { return reportName; }
        }

        private String clientScriptPath;
        public String ClientScriptPath
        {
            get { return clientScriptPath; }
        }

        private String reportClientScriptPath;
        /// <summary>
        /// Returns the value read from the reportClientScriptPath attribute.
        /// </summary>
        public String ReportClentScriptPath
        {
            get { return reportClientScriptPath; }
        }

        private String classFullName;
        public String ClassFullName
        {
            get { return classFullName; }
        }

        private String reportSearchType;
        public String ReportSearchType
        {
            get { return reportSearchType; }
        }
        #endregion ……Properties……

        private ClientEventCollection clientEventList;
        public ClientEventCollection ClientEventList
        {
            get { return clientEventList; }
        }
    }
}
