/*
 * Concrete association page that lists the downstream vouchers linked to one source voucher,
 * driven by the Relation element the base class finds. InitPage caches that element, and every
 * other member reads from it, so InitPage must run first; the base MainProcess calls it right
 * after Init. GetGridData finds a data method by reflection from attributes of the Relation
 * element, its Module parent and its SubSystem grandparent. It calls that method with the source
 * voucher from the query string, the column-set fields and an optional sort list, and returns the
 * result as a UFTable. The title, return key, redirect path and voucher type code also come from
 * the same elements.
 */
using System;
using System.Reflection;

using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Data;
using Ufida.T.SM.Interface;
using Ufida.T.UIP.Util;
using Ufida.T.UIP.Base;
using Ufida.T.UIP.ViewManager;

using NodeReader = Ufida.T.UIP.Util.UIPConfigurationUtility;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.UIP.Workflow.Manager;
using Ufida.T.EAP.Print.Controller;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.UIP.Privilege;
using Ufida.T.UIP.Voucher;
using Ufida.T.EAP.Domains;
using System.Xml;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.Data.OqlQuery;
using Ufida.T.EAP.Interface.DTO;

namespace Ufida.T.UIP.Associate
{
    public class AssociateTemplate : AssociateTemplateBase
    {
        /// <summary>
        /// Relation element cached by InitPage; stays null until then, so PageTitle and GetGridData
        /// fail with a NullReferenceException if they are used earlier.
        /// </summary>
        XmlNode node;

        public override void InitPage()
        {
            node = CurrentRelationNode;

        }

        protected override object PageTitle
        {
            get {
                // The title text is looked up by the SubSystem element's name plus the Relation's
                // own name.
                string strUIP = node.ParentNode.ParentNode.Attributes["name"].Value;
                string strRelation = node.Attributes["name"].Value;
                return GetMultiLanguageText(strUIP, strRelation);
            }
        }

        public override UFTable GetGridData()
        {
            // Each of these attributes is required; a missing one makes .Value throw a
            // NullReferenceException.
            string strAssembly = node.ParentNode.ParentNode.Attributes["interface"].Value;
            string strClassName = node.ParentNode.Attributes["interface"].Value;
            string strMethodName = node.FirstChild.Attributes["name"].Value;
            string dtoName = node.Attributes["dtoName"].Value;
            string strCode = node.ParentNode.Attributes["code"].Value;

            string strColumnSetKey = node.Attributes["columnSet"].Value;

            // orderFields is optional, and its presence picks which method overload is called
            // below.
            XmlAttribute odf = node.Attributes["orderFields"];

            string orderFields = string.Empty;

            if (odf != null) {
                orderFields = odf.Value;
            }


            // Throws when RelationPosition is missing or not an integer.
            int iRelationPosition = int.Parse(QueryString["RelationPosition"]);

            string iSourceVoucherID = QueryString["SourceVoucherID"];


            // The voucher type is resolved before the ID check, so it runs even when the request
            // is about to be rejected.
            VoucherTypeDTO sourceVoucherTypeDTO = GetAAData.GetVoucherTypeByCode(QueryString["SourceVoucherType"]);

            if (string.IsNullOrEmpty(iSourceVoucherID)) {
                throw new Exception("来源单据类型ID为空");
            }

            // The reflected method is invoked on this service object, not on a newly created
            // instance of the type.
            object obj = Ufida.T.EAP.Aop.ServiceFactory.getService();
            Assembly assembly = Assembly.Load(strAssembly);

            // Assembly.GetType returns null for an unknown class name, which then fails at
            // GetMethod.
            Type type = assembly.GetType(strClassName);

            string fields = ColumnSetHelp.GetSelectFieldsByColumnSet(dtoName, strColumnSetKey, strCode);

            object result = null;

            if (string.IsNullOrEmpty(orderFields)) {
                // With no sort list, a five-parameter overload (object, VoucherTypeDTO, string,
                // string, int) is used, with an empty fourth argument.
                result = type.GetMethod(strMethodName, new Type[] { typeof(object), typeof(VoucherTypeDTO), typeof(string), typeof(string), typeof(int) }).Invoke(obj, new object[] { iSourceVoucherID, sourceVoucherTypeDTO, fields, "", iRelationPosition });

            } else {
                // With a sort list, a six-parameter overload takes orderFields just before the
                // position argument.
                result = type.GetMethod(strMethodName, new Type[] { typeof(object), typeof(VoucherTypeDTO), typeof(string), typeof(string), typeof(string), typeof(int) }).Invoke(obj, new object[] { iSourceVoucherID, sourceVoucherTypeDTO, fields, "", orderFields, iRelationPosition });
            }

            // A result that is not a UFTable becomes null, and the base InitData then fails when
            // it reads its DataTable.
            return result as UFTable;
        }

        protected override string GetReturnKey()
        {
            // With no returnKey attribute, "ID" is used as the double-click return key.
            if (node.Attributes["returnKey"] != null) {
                return node.Attributes["returnKey"].Value;
            }

            return "ID";
        }

        protected override string GetRedirectPath()
        {
            if (node.Attributes["redirectPath"] != null) {
                return node.Attributes["redirectPath"].Value;
            }

            // redirectPath is required; without it, rendering the default client script throws.
            throw new Exception("请在Relation节点配置redirectPath属性，指出双击行后转向的页面路径，以WebSite为基路径");
        }

        protected override string VoucherTypeCode
        {
            get {
                // Same Module code attribute that GetGridData passes to the column-set lookup.
                return CurrentRelationNode.ParentNode.Attributes["code"].Value;
            }
        }
    }
}
