/*
 * Base page for an association list. It looks up a Relation element in the page's XML root using
 * the query string, binds grid data supplied by a subclass, and emits client script. That script
 * opens a tab for a double-clicked row and saves column width changes through AjaxPro. MainProcess
 * runs the steps in a fixed order: privilege manager and Ajax types, subclass InitPage,
 * Pre_Process handlers, client script, print privilege check, column set, then data binding.
 * Subclasses supply the grid data, return keys, redirect path and voucher type code. The view
 * hands over the grid through InitPageControl.
 */
using System;
using System.Text;
using Ufida.T.UIP.Base;
using Ufida.T.UIP.ViewManager;
using System.Xml;
using Ufida.T.EAP.Domains;
using Ufida.T.UIP.Util;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Core;


namespace Ufida.T.UIP.Associate
{
    /// <summary>
    /// The client proxy is exposed as AssociateTemplateBase, which is the name the generated
    /// GridColumnResized script calls.
    /// </summary>
    [AjaxPro.AjaxNamespace("AssociateTemplateBase")]
    public abstract class AssociateTemplateBase : TemplateBase
    {
        public abstract UFTable GetGridData();
        public abstract void InitPage();

        /// <summary>
        /// Cache for CurrentRelationNode; once found it is reused for the rest of this page
        /// object's life.
        /// </summary>
        XmlNode relationNode;
        protected XmlNode CurrentRelationNode
        {
            get
            {
                if (this.relationNode == null)
                {
                    string name = this.QueryString["RelationName"];
                    if (string.IsNullOrEmpty(name))
                        throw new Exception("QueryString RelationName is null");
                    string xpath = "SubSystem/Module/Relation[@name='" + name + "']";
                    relationNode = name.Contains("'") ? null : this.Root.SelectSingleNode(xpath);
                    if (relationNode == null)
                        throw new Exception("can't find Select node,called " + name);
                }
                return relationNode;
            }
        }

        /// <summary>
        /// The Relation element must carry a columnSet attribute, because the value is read without
        /// a null check.
        /// </summary>
        protected virtual string GetColumnSetName()
        {
            return CurrentRelationNode.Attributes["columnSet"].Value;
        }

        /// <summary>
        /// Reads code from the Relation's parent element and returns an empty string when it is
        /// absent; Init passes this to the PrivilegeManager.
        /// </summary>
        protected virtual string GetCode()
        {
            XmlAttribute func = CurrentRelationNode.ParentNode.Attributes["code"];
            if (func != null)
            {
                return func.Value;
            }
            return string.Empty;
        }

        protected virtual string GetDTOName()
        {
            return CurrentRelationNode.Attributes["dtoName"].Value;
        }


        /// <summary>
        /// Set by RegisterClientScript and read by RenderClientScript, so the include must be
        /// decided before the script is rendered.
        /// </summary>
        bool isCustomScript = false;
        /// <summary>
        /// When the Relation names a clientScriptPath, that file is included as Relation_js and is
        /// expected to define GetUrl and RelationObj itself.
        /// </summary>
        protected void RegisterClientScript()
        {
            XmlAttribute clientScriptPath = this.CurrentRelationNode.Attributes["clientScriptPath"];
            if (clientScriptPath != null)
            {
                RegisterIncludeScript("Relation_js", clientScriptPath.Value);
                isCustomScript = true;
            }

            RenderClientScript();
        }

        protected abstract string GetReturnKey();
        protected abstract string GetRedirectPath();
        protected abstract string VoucherTypeCode { get; } 

        protected virtual void RenderClientScript()
        {
            StringBuilder sb = new StringBuilder();

            // The double-click handler asks GetUrl for the target, lets an optional Pre_CreateTab
            // return false to cancel, and ignores any error it throws, such as when it is
            // undefined.
            sb.AppendLine(
@"function associateDblClickHandler(index){
    var url = GetUrl(index);
    try{if(Pre_CreateTab(index,url)==false) return;}catch(e){}
    CreateTab(url.Url,url.Text,url.Code);}"
            );

            if (!isCustomScript)
            {
                // The default GetUrl sends the first return key as ID and each other key under its
                // own name. Keys VoucherID,Code with row values 5 and A1 give
                // Path?SourceType=FromAssociation&ID=5&Code=A1.
                sb.AppendLine(
@"
    function GetUrl(index){
        var url = RelationObj.Path;
        var paras = RelationObj.ReturnKeys.split(',');

        url += '?SourceType=FromAssociation&';
        var arr = [];
        var row = window['GridDoc1'].MasterTableView.Rows[index];
        for(var i=0,len=paras.length;i<len;++i ){
            if(i == 0){
                arr.push('ID='+row.KeyValues[paras[0]]);
                continue;
            }
            var col = paras[i];
            arr.push(col+'='+row.KeyValues[col]);
        }

        url += arr.join('&');
        return {Url:url,Text:RelationObj.Title,Code:RelationObj.Code};
      };");
                sb.AppendLine();

                // Values are placed inside single-quoted JavaScript strings, so the title comes
                // from the menu service looked up by voucher type code.
                sb.Append("var RelationObj = {");
                sb.Append("Title:'" + GetMenuTitleByCode(this.VoucherTypeCode) + "',");
                sb.Append("Code:'" + this.VoucherTypeCode + "',");
                sb.Append("ReturnKeys:'" + this.GetReturnKey() + "',");
                sb.Append("Path:'" + this.GetRedirectPath() + "'};");
            }

            #region 前置条件及附加方法

            sb.Append("\n");
            sb.Append(" "+PagePreConditionManager.OnbeforcreatetabTemplate);
            sb.Append("\n");
            #endregion
            // Defines the grid's resize callback, which forwards user name, column set, column
            // unique name and width to the server method GridColumnResized.
            sb.Append("function GridColumnResized(columnIndex, width){");
            sb.Append("AssociateTemplateBase.GridColumnResized('");
            sb.Append(this.PrivilegeManager.UserName);
            sb.Append("','");
            sb.Append(GetColumnSetName());
            sb.Append("',this.Columns[columnIndex].UniqueName,width.toString());} ");
            sb.Append("\n");

            // The whole block is registered once per page under associateDblScript; passing true
            // wraps it in script tags.
            if (!ClientScript.IsStartupScriptRegistered("associateDblScript"))
                ClientScript.RegisterStartupScript(typeof(View), "associateDblScript", sb.ToString(), true);
        }

        /// <summary>
        /// Casts the menu service result to DTO and returns its Name.
        /// </summary>
        private string GetMenuTitleByCode(string code)
        {
            return ((DTO)this.Service<Ufida.T.EAP.Privilege.Interface.IMenuService>().GetMenuNameByCode(code)).Name;

        }

        /// <summary>
        /// Never returns null; a null or empty orderSql becomes an empty string.
        /// </summary>
        protected string OrderSql
        {
            get { return string.IsNullOrEmpty(orderSql) ? "" : orderSql; }
        }

        protected string SelectField
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Created in Init from GetCode, so it is null until MainProcess has run Init.
        /// RenderClientScript and InitToobar depend on it.
        /// </summary>
        protected Privilege.PrivilegeManager PrivilegeManager;

        string orderSql = null;

        /// <summary>
        /// 在页面后置条件处理完之后
        /// </summary>
        protected event EventHandler Pre_Process;

        /// <summary>
        /// Init must come first because later steps use PrivilegeManager. Pre_Process handlers run
        /// after the subclass's InitPage and before any client script is emitted.
        /// </summary>
        protected override void MainProcess()
        {
            Init();
            InitPage();

            if (Pre_Process != null)
                Pre_Process(this, new EventArgs());

            RegisterClientScript();
            InitToobar();
            InitColumnSet();
            InitData();
        }

        /// <summary>
        /// Runs only on the first request. It throws when SourceVoucherType is missing, then asks
        /// for the Print privilege of that source voucher type.
        /// </summary>
        void InitToobar()
        {
            if (this.IsPostBack) return;

            string srcVoucherType = this.QueryString["SourceVoucherType"];
            if (string.IsNullOrEmpty(srcVoucherType))
            {
                throw new Exception("缺少来源单据类型编号");
            }
            PrivilegeManager.GetPrivilegeByFunction(srcVoucherType, "Print");
        }

        /// <summary>
        /// Registers AjaxPro proxies for the runtime page type, which carries GridColumnResized,
        /// and for the printing, precondition and system-option helpers.
        /// </summary>
        void Init()
        {
            this.PrivilegeManager = new Privilege.PrivilegeManager(GetCode());
            RegisterAjaxProType(this.GetType());
            RegisterAjaxProType(typeof(ListPrintHelper));
            RegisterAjaxProType(typeof(PagePreConditionManager));
            RegisterAjaxProType(typeof(GetSystemOption));
        }

        void InitColumnSet()
        {
            string setName = GetColumnSetName();
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        void InitData()
        {
            // GetGridData must return a table with a DataTable. The grid is bound only if the view
            // supplied one, but the no-data alert is registered under __tips whenever there are
            // zero rows.
            UFTable data = GetGridData();
            if (grid != null)
            {
                grid.DataSource = data.DataTable;
                grid.DataBind();
            }
            if (data.DataTable.Rows.Count <= 0)
            {
                string msg = GetMultiLanguageText("BAP", "NoData").ToString();
                string func = "MessageBox.Alert('d','" + msg + "');";
                ClientScript.RegisterStartupScript(this.GetType(), "__tips", func, true);
            }
        }

        /// <summary>
        /// 页面后置
        /// </summary>
        /// <param name="v"></param>
        protected override void InitPageControl(View v)
        {
            // A view that does not implement IGetAssociateControl leaves grid null, so InitData
            // skips binding.
            InitInternalControl(v as IGetAssociateControl);
        }

        protected void InitInternalControl(IGetAssociateControl o)
        {
            grid = o == null ? null : o.CurrentGrid;
        }

        System.Web.UI.WebControls.GridView grid;


        [AjaxPro.AjaxMethod]
        public void GridColumnResized(string strUserID, string strColumnSetKey, string strColName, string strColWidth)
        {
            // The width must be integer text; int.Parse throws FormatException otherwise.
            ColumnSetHelp.ChangeGridColumnWidth(strUserID, strColumnSetKey, strColName, int.Parse(strColWidth));
        }
    }
}
