/*
 * Abstract base for association list pages, run through a fixed order in MainProcess. Init builds
 * the PrivilegeManager and registers AjaxPro types. The subclass's InitPage and any Pre_Process
 * handlers run next, then the client script, the print privilege check, the column set and finally
 * InitData, which calls GetGridData. CurrentRelationNode lazily finds the Relation element named
 * by the RelationName query parameter and caches it, and the config getters read its attributes.
 * The generated client script opens a tab for a double-clicked row and sends column resizes back
 * through the GridColumnResized AjaxPro method.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Data;

using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Data;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Data.OqlQuery;
using Ufida.T.EAP.Interface.DTO;
using Ufida.T.UIP.Util;
using Ufida.T.UIP.Privilege;
using Ufida.T.UIP.Base;
using Ufida.T.UIP.ViewManager;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.UIP.Associate
{
    [AjaxNamespace("AssociateTemplateBase")]
    public abstract class AssociateTemplateBase : TemplateBase
    {
        /// <summary>
        /// Cache for CurrentRelationNode; null until its first read, then reused for the rest of
        /// this page instance.
        /// </summary>
        XmlNode relationNode;
        /// <summary>
        /// Set by RegisterClientScript before RenderClientScript runs; when true, the generated
        /// GetUrl and RelationObj are left out, so the custom script must define them itself.
        /// </summary>
        bool isCustomScript;
        string orderSql;

        /// <summary>
        /// 权限管理器
        /// </summary>
        protected PrivilegeManager PrivilegeManager;

        #region abstract members ...

        /// <summary>
        /// 获取数据表格的数据
        /// </summary>
        /// <returns></returns>
        public abstract UFTable GetGridData();

        /// <summary>
        /// 子类实现时用来控制初始化页面
        /// </summary>
        public abstract void InitPage();

        /// <summary>
        /// 双击后返回的key字段，String.Empty表示无返回，默认ID
        /// </summary>
        /// <returns></returns>
        protected abstract string GetReturnKey();

        /// <summary>
        /// 获取转向路径
        /// </summary>
        /// <returns></returns>
        protected abstract string GetRedirectPath();

        /// <summary>
        /// 由子类实现
        /// </summary>
        protected abstract string VoucherTypeCode
        {
            get;
        }

        #endregion

        #region 当前下游单据关系节点
        
        /// <summary>
        /// 获取当前关联关系节点
        /// </summary>
        protected XmlNode CurrentRelationNode
        {
            get {
                // The lookup runs only on the first access; later reads return the cached element.
                if (relationNode == null) {
                    #region 获取配置中的关联状态名称
                    string strRelationName = QueryString["RelationName"];
                    // RelationName is required in the query string; without it, no Relation can be
                    // chosen.
                    if (string.IsNullOrEmpty(strRelationName)) {
                        throw new Exception("QueryString RelationName is null");
                    }
                    #endregion

                    #region 找Relation节点
                    //定位Select节点
                    XmlNodeList relationNodes = Root.SelectNodes("SubSystem/Module/Relation");
                    if (relationNodes != null) {
                        // Elements are checked in document order and the first name match wins; a
                        // later Relation with the same name is never used.
                        foreach (XmlNode candidate in relationNodes) {
                            XmlAttribute nameAttr = candidate.Attributes["name"];
                            if (nameAttr != null && nameAttr.Value == strRelationName) {
                                relationNode = candidate;
                                break;
                            }
                        }
                    }

                    //容错
                    if (relationNode == null) {
                        // A name that matches no Relation element stops the page here rather than
                        // returning null.
                        throw new Exception("can't find Select node,called " + strRelationName);
                    }
                    #endregion
                }

                return relationNode;
            }
        }

        #endregion

        #region 获取关联节点的配置

        /// <summary>
        /// 获取栏目集名字
        /// </summary>
        /// <returns></returns>
        protected virtual string GetColumnSetName()
        {
            // columnSet is required on the Relation element; if it is missing, .Value throws.
            return CurrentRelationNode.Attributes["columnSet"].Value;
        }

        protected virtual string GetCode()
        {
            // The code comes from the Module element and is optional: a missing attribute gives an
            // empty string instead of an exception.
            XmlAttribute codeAttr = CurrentRelationNode.ParentNode.Attributes["code"];

            if (codeAttr != null)
            {
                return codeAttr.Value;
            }

            return string.Empty;
        }

        protected virtual string GetDTOName()
        {
            return CurrentRelationNode.Attributes["dtoName"].Value;
        }

        #endregion

        /// <summary>
        /// 注册客户端脚本
        /// </summary>
        protected void RegisterClientScript()
        {
            // An optional clientScriptPath includes a custom script file in place of the generated
            // GetUrl and RelationObj.
            XmlAttribute clientScriptAttr = CurrentRelationNode.Attributes["clientScriptPath"];

            if (clientScriptAttr != null) {
                RegisterIncludeScript("Relation_js", clientScriptAttr.Value);
                isCustomScript = true;
            }

            // Runs whether or not a custom script was included, because the double-click and
            // resize handlers are always needed.
            RenderClientScript();
        }

        protected virtual void RenderClientScript()
        {
            StringBuilder strbScript = new StringBuilder();
            // The double-click handler builds the URL and then calls Pre_CreateTab. A false result
            // cancels the tab, and any error thrown there is swallowed, so an undefined
            // Pre_CreateTab does not block CreateTab.
            strbScript.AppendLine("function associateDblClickHandler(index){");
            strbScript.AppendLine("\r\n                var url = GetUrl(index);\r\n                try{if(Pre_CreateTab(index,url)==false) return;}catch(e){}\r\n                CreateTab(url.Url,url.Text,url.Code);}");

            // 如果不是自定义的脚本，则初始化生成关联的数据。
            if (!isCustomScript) {
           
                #region function GetUrl(index){
                // GetUrl always sends the first return key under the name ID, and the other keys
                // under their own names. For example, ReturnKeys "VoucherID,Code" and a row with
                // VoucherID 7 and Code A give Path?SourceType=FromAssociation&ID=7&Code=A.
                strbScript.AppendLine(@"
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
                #endregion

                strbScript.AppendLine("\n");

                #region var RelationObj = {}

                // RelationObj supplies GetUrl and the tab: Title is the menu name for the voucher
                // type code, Code is that code, ReturnKeys is the comma-separated key list and
                // Path is the redirect page.
                strbScript.Append("var RelationObj = {");

                // 主要用来组成页签的文本
                strbScript.Append("Title:'" + GetMenuTitleByCode(VoucherTypeCode) + "',");
                // 同上，主要用来组成页签上的code
                strbScript.Append("Code:'" + VoucherTypeCode + "',");

                // 关键字段
                strbScript.Append("ReturnKeys:'" + GetReturnKey() + "',");

                // 跳转页面路径
                strbScript.Append("Path:'" + GetRedirectPath() + "'};");
                #endregion
            }

            strbScript.Append("\n");
            //添加前置条件
            strbScript.Append(" " + PagePreConditionManager.OnbeforcreatetabTemplate);
            strbScript.Append("\n");

            // The client resize handler calls the AjaxPro method with the user name, column set
            // name, column UniqueName and the width as a string.
            strbScript.Append("function GridColumnResized(columnIndex, width){");
            strbScript.Append("AssociateTemplateBase.GridColumnResized('");
            strbScript.Append(this.PrivilegeManager.UserName);
            strbScript.Append("','");
            strbScript.Append(GetColumnSetName());
            strbScript.Append("',this.Columns[columnIndex].UniqueName,width.toString());} ");
            strbScript.Append("\n");
    
            // 已经注册，则不进行重复注册
            if (!ClientScript.IsStartupScriptRegistered("associateDblScript")) {
                ClientScript.RegisterStartupScript(typeof(View), "associateDblScript", strbScript.ToString(), true);
            }
        }

        private string GetMenuTitleByCode(string code)
        {
            IMenuService menuService = Service<IMenuService>();

            return menuService.GetMenuNameByCode(code).Name;
        }

        #region 获得Sqlstr

        /// <summary>
        /// 原查询sql（外加括号后与 orderSql组成完整sql）
        /// </summary>
        protected string OrderSql
        {
            get {
                if (string.IsNullOrEmpty(orderSql)) {
                    return "";
                }
                return orderSql;
            }
        }

        protected string SelectField
        {
            get {
                return "";
            }
        }
        protected void InitInternalControl(IGetAssociateControl o)
        {
        }
        #endregion
        /// <summary>
        /// Raised after InitPage and before script registration, so handlers can read the Relation
        /// element and still affect the rest of MainProcess.
        /// </summary>
        protected event EventHandler Pre_Process;

        protected override void MainProcess()
        {
            // Init must come first because the PrivilegeManager it creates is read by
            // RegisterClientScript (UserName) and by InitToobar.
            Init();

            // 初始化相关页面及控件，由子类实现
            InitPage();

            if (this.Pre_Process != null) {
                Pre_Process(this, new EventArgs());
            }

            // 注册客户端脚本
            RegisterClientScript();

            // 初始化工具栏
            InitToobar();

            // 初始化栏目集
            InitColumnSet();

            // 初始数据
            InitData();
        }

        private void InitToobar()
        {
            // The print privilege check runs only on the first load, not on postbacks.
            if (IsPostBack)
                return;

            // SourceVoucherType is required even though privileges are checked only on first load.
            string strCode = QueryString["SourceVoucherType"];

            if (string.IsNullOrEmpty(strCode)) {
                throw new Exception("缺少来源单据类型编号");
            }

            this.PrivilegeManager.GetPrivilegeByFunction(strCode, "Print");
        }

        private void Init()
        {
            // The privilege manager is keyed by the Module code, which may be empty when the
            // attribute is missing.
            this.PrivilegeManager = new PrivilegeManager(GetCode());

            // Registers the runtime subclass type, which makes the inherited GridColumnResized
            // AjaxPro method callable from the client.
            RegisterAjaxProType(GetType());

            RegisterAjaxProType(typeof(ListPrintHelper));

            RegisterAjaxProType(typeof(PagePreConditionManager));

            RegisterAjaxProType(typeof(GetSystemOption));
        }

        /// <summary>
        /// 初始化栏目集
        /// </summary>
        private void InitColumnSet()
        {
            object columnSetName = GetColumnSetName();
        }

        /// <summary>
        /// 初始化页面数据
        /// </summary>
        void InitData()
        {
            // 刷新数据
            if (GetGridData().DataTable.Rows.Count <= 0) {
                // When the grid data has zero rows, a startup alert shows the localized no-data
                // text.
                string strNoData = GetMultiLanguageText("BAP", "NoData").ToString();
                string alertStr = "MessageBox.Alert('d','" + strNoData + "');";
                this.ClientScript.RegisterStartupScript(GetType(), "__tips", alertStr, true);
            }
        }

        protected override void InitPageControl(View v)
        {
            InitInternalControl(v as IGetAssociateControl);
        }

        [AjaxMethod]
        public void GridColumnResized(string strUserID, string strColumnSetKey, string strColName, string strColWidth)
        {
            // The width arrives as a string from the client and is parsed here; a non-integer
            // value throws.
            ColumnSetHelp.ChangeGridColumnWidth(strUserID, strColumnSetKey, strColName, int.Parse(strColWidth));
        }
    }
}
