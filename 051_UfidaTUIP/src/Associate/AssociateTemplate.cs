/*
 * Builds a grid page of vouchers linked to a source voucher, driven by an XML relation node.
 * InitPage stores that node, and the title, grid query, return key and redirect path all read it
 * afterwards, so InitPage must run before any of them. GetGridData takes an assembly name, a type
 * name and a method name from the node and its ancestors. It reads the source voucher from the
 * query string and calls the method through reflection. The call returns the rows as a UFTable.
 */
using System;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Aop;
using System.Web;
using System.Xml;
using Ufida.T.Util;
using Ufida.T.Util.Properties;
using System.Reflection;
using AjaxPro;
using Ufida.T.UIP.Util;

namespace Ufida.T.UIP.Associate
{
    public class AssociateTemplate : AssociateTemplateBase
    {
        private XmlNode node;

        public override void InitPage()
        {
            node = CurrentRelationNode;
        }

        protected override object PageTitle
        {
            get
            {
                // The title combines the grandparent node's name (the menu bar) with this node's
                // name (the tab). A missing name attribute throws NullReferenceException.
                string menuBarText = node.ParentNode.ParentNode.Attributes["name"].Value;
                string tabText = node.Attributes["name"].Value;
                return GetMultiLanguageText(menuBarText, tabText);
            }
        }

        public override UFTable GetGridData()
        {
            // The grandparent's "interface" attribute is passed to Assembly.Load as an assembly
            // name, and the parent's "interface" attribute is the type name looked up inside it.
            string interfaceName = node.ParentNode.ParentNode.Attributes["interface"].Value;
            string parentInterface = node.ParentNode.Attributes["interface"].Value;
            string method = node.FirstChild.Attributes["name"].Value;
            string voucherDTOName = node.Attributes["dtoName"].Value;
            string parentBussinessCode = node.ParentNode.Attributes["code"].Value;
            string columnSetID = node.Attributes["columnSet"].Value;
            XmlAttribute orderFieldsZAttr = node.Attributes["orderFields"];
            string orderFields = string.Empty;
            if (orderFieldsZAttr != null)
            {
                orderFields = orderFieldsZAttr.Value;
            }

            // int.Parse runs before the SourceVoucherID check, so a missing or non-numeric
            // RelationPosition fails first with a parse exception.
            int relationPosition = int.Parse(QueryString["RelationPosition"]);
            string sourceVoucherID = QueryString["SourceVoucherID"];
            Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO sourceVT = GetAAData.GetVoucherTypeByCode(QueryString["SourceVoucherType"]);
            if (string.IsNullOrEmpty(sourceVoucherID))
            {
                throw new Exception("来源单据类型ID为空");
            }
          
            object impl = ServiceFactory.getService(Assembly.Load(interfaceName).GetType(parentInterface));
            Type type = Assembly.Load(interfaceName).GetType(parentInterface);
            string selectField = ColumnSetHelp.GetSelectFieldsByColumnSet(voucherDTOName, columnSetID, parentBussinessCode);

            object result = null;
            // The overload is chosen by whether orderFields is empty. With no order fields, the
            // five-parameter overload (object, VoucherTypeDTO, string, string, int) is used.
            // Otherwise orderFields is inserted as a third string before the position. In both
            // calls the fourth argument is "".
            if (string.IsNullOrEmpty(orderFields))
            {
                result = type.GetMethod(method, new Type[] { typeof(object), typeof(Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO), typeof(string), typeof(string), typeof(int) }).
      Invoke(impl, new object[] { sourceVoucherID, sourceVT, selectField, "", relationPosition });
            }
            else
            {
                result = type.GetMethod(method, new Type[] { typeof(object), typeof(Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO), typeof(string), typeof(string), typeof(string), typeof(int) }).
               Invoke(impl, new object[] { sourceVoucherID, sourceVT, selectField, "", orderFields, relationPosition });
            }

            // Any result that is not a UFTable comes back as null.
            return result as UFTable;
        }

        protected override string GetReturnKey()
        {
            // Without a returnKey attribute, the key column defaults to "ID".
            if (node.Attributes["returnKey"] != null)
            {
                return node.Attributes["returnKey"].Value;
            }
            else
            {
                return "ID";
            }
        }

        protected override string GetRedirectPath()
        {
            if (node.Attributes["redirectPath"] != null)
            {
                return node.Attributes["redirectPath"].Value;
            }
            else
            {
                // The message asks for a redirectPath attribute on the Relation node, relative to
                // the WebSite folder.
                throw new Exception("请在Relation节点配置redirectPath属性，指出双击行后转向的页面路径，以WebSite为基路径");
            }
        }

        protected override string VoucherTypeCode
        {
            get
            {
                // This reads the parent's "code" from CurrentRelationNode, the same attribute
                // GetGridData uses as the business code.
                return CurrentRelationNode.ParentNode.Attributes["code"].Value;
            }
        }
    }
}
