/*
 * Runs a print-center page: it lays out a tree and search splitter, renders a tree toolbar, and
 * answers AJAX calls that list print-solution types as tree nodes, build an HTML link block for a
 * node and look up print solutions. GetReportIframeSrcById checks and registers a mutex on the
 * print-center function, preloads report data under a fresh GUID task id and returns a JSON string
 * holding the report URL. BtnPrintOrPrintViewEvent later takes that URL back, reads the task id
 * from it and returns a print or print-preview callback script. Per-user Session keys built from
 * the user's ID carry state between these calls: InitControl sets the
 * "_PrintSolutionSearchSqlChanged" flag, the print path stores tables under "_PrintDt", and
 * ClearCurrentSession removes both. Many protected virtual members only return defaults and are
 * hooks that subclasses fill in, and every ITree member throws NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web.Hosting;
using System.Web;
using System.IO;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.AjaxAction;
using Ufida.T.BAP.Base.DataQuery;
using Ufida.T.BAP.Base.Log;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base.Report.Addin;
using Ufida.T.BAP.Base.Report.Document;
using Ufida.T.BAP.Util.Role;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.ClientComponent;
using Ufida.T.BAP.Web.Controls;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.UIPWizard;
using Ufida.T.EAP.Account.DTO;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.ErrorInfo;
using static Ufida.T.EAP.Excel.ExcelLibrary;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Net.Authorization;
using Ufida.T.EAP.Net.Http;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.PublicOrg.DTO;
using Ufida.T.EAP.PublicOrg.Interface;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Web.Interface;
using Ufida.T.EAP.Util.ExtMethod;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.ST.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.TP.WorkFlow.DTO;
using Ufida.T.TP.WorkFlow.Interface;
using Ufida.T.TP.WorkFlow.Web;
using Ufida.T.TP.WorkFlow.Web.UIPTemplate;
using Ufida.T.Tool.InjectAttribute;
using Ufida.T.UIP.Util;
using Ufida.T.UIP.Web.Base;
using Ufida.T.AA.DTO.Report;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.SM.UIP.Base;
using Lanmeria.EAP.TSystem.Web.Menu;
using Lanmeria.EAP.TSystem.Web.SiteMap;
using Lanmeria.EAP.TSystem.Web.Services;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.Util;
using Ufida.T.EAP.Voucher.WebController.AutoVoucher;
using AjaxPro;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;
using Aspose.Cells.Rendering;
using Ufida.T.EAP.Print.Controller;

namespace Ufida.T.SM.UIP.Base
{
    /// <summary>
    /// Template controller over the print-solution-type service and DTO. It implements ITree in
    /// name only, because every ITree member below throws.
    /// </summary>
    public class PrintCenterBase : GenericTemplateControllerBase<IEntityService<PrintSolutionTypeDTO>, PrintSolutionTypeDTO>, ITree
    {
        /// <summary>
        /// 用于存储当前查询条件
        /// </summary>
        protected string WhereCondition = "1=1";
        /// <summary>
        /// Current user, read lazily from TPContext.Current.User by each method that needs it. Its
        /// UserID prefixes every per-user Session key, so it must be set before any key is built.
        /// </summary>
        private UserInfo userInfo;
        /// <summary>
        /// Written by CreateReportData with the URL of the last report query it built.
        /// </summary>
        private string currentUrl = string.Empty;
        /// <summary>
        /// Written by CreateReportData with the query context it passed to the report service.
        /// </summary>
        private ReportQueryContext currentContext;
        /// <summary>
        /// Registers no view controls; the page's widgets are created in script and by
        /// InitToolBarOfTree.
        /// </summary>
        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {

        }

        protected override void InitView(TongPage view)
        {
            // Builds the splitter call with the tree width. With the default width the script is
            // $T.Bap.UI.Splitter.Create('tree-side','search-side',200);.
            string renderJs = string.Format("$T.Bap.UI.Splitter.Create('tree-side','search-side',{0});", this.TreeSideWidth);
            // Queued in JsRender so the splitter is created when the page script runs.
            this.JsRender.Add(renderJs);
        }

        /// <summary>
        /// 树初始宽度
        /// </summary>
        protected virtual int TreeSideWidth
        {
            get
            {
                // Default tree-pane width passed to the splitter script in InitView. Subclasses
                // override the property to change it.
                return 200;
            }
        }

        /// <summary>
        /// Builds the tree toolbar, resolves the user, and then marks the search as changed for
        /// this user. Because of that flag, the first catalogue print after a page load fetches
        /// fresh data instead of reading the cached table.
        /// </summary>
        protected override void InitControl()
        {
            this.InitToolBarOfTree();

            if (userInfo == null)
            {
                //当前用户信息
                userInfo = TPContext.Current.User as UserInfo;
            }

            // Both branches leave the flag set to true. The check only decides between assigning
            // through the indexer and adding a new key.
            if (this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"] != null)
            {
                this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"] = true;
            }
            else
            {
                this.Session.Add(userInfo.UserID + "_PrintSolutionSearchSqlChanged", true);
            }
        }

        protected override void InitCulture()
        {
        }

        protected override void InitFunction()
        {
        }

        protected override void SetState()
        {
        }

        protected override void ImportJsFile()
        {
            // Base scripts are added first, so PrintCenter.js loads after them.
            base.ImportJsFile();
            AddJsFile("SM/PrintCenter/js/PrintCenter.js");
        }

        /// <summary>
        /// 初始化工具栏
        /// </summary>
        protected virtual void InitToolBarOfTree()
        {
            // The toolbar renders into the element "tree-toolbar", and item clicks are routed to
            // the client-side function TreeToolbar_Click_Handler. Every item image comes from one
            // sprite file.
            ImageToolbar itemToolbar = new ImageToolbar(new PageClientComponentContainer(this.View))
            {
                ClickEvent = "TreeToolbar_Click_Handler",
                ImageUrl = "../../App_Themes/Ufida/images/Controls/searchPlanToolbar.png",
                RenderTo = "tree-toolbar"
            };
            // The same false value is passed to both boolean arguments of every toolbar item
            // below.
            bool autopostback = false;
            // Captions come from the global "Common" resource file. The second argument ("save",
            // "saveas", "delete", "modify") is the command string that identifies the item.
            ImageToolbarItem saveRoleItem = new ImageToolbarItem((GetGlobalResourceObject("Common", "CommonSave")).ToString(), "save", autopostback, autopostback);

            ImageToolbarItem saveasRoleItem = new ImageToolbarItem((GetGlobalResourceObject("Common", "CommonSaveAs1")).ToString(), "saveas", autopostback, autopostback);

            ImageToolbarItem delRoleItem = new ImageToolbarItem((GetGlobalResourceObject("Common", "CommonDelete")).ToString(), "delete", autopostback, autopostback);

            ImageToolbarItem modifyItem = new ImageToolbarItem((GetGlobalResourceObject("Common", "CommonReName")).ToString(), "modify", autopostback, autopostback);

            // Items are added in the order save, save as, delete, rename.
            itemToolbar.Items.Add(saveRoleItem);
            itemToolbar.Items.Add(saveasRoleItem);
            itemToolbar.Items.Add(delRoleItem);
            itemToolbar.Items.Add(modifyItem);
            // Rendering must come after all items are added, or the missing items would not be
            // output.
            itemToolbar.Render();
        }

        /// <summary>
        /// 得到链接区内容
        /// </summary>
        protected virtual List<DivDisplayDTO> GetLinkDivContentByPrinttypeId(string typeId)
        {
            // Default hook that returns no entries. In that case GetLinkDivContent outputs only an
            // empty ul element.
            return new List<DivDisplayDTO>();
        }

        #region AjaxAction Method
        /// <summary>
        /// Lazy tree loader: the special id "root" returns the top-level types, and any other id
        /// returns that node's children. nodeId must not be null, because Equals is called on it.
        /// </summary>
        [AjaxMethod]
        public virtual List<TreeNodeInfo> GetPrinttypeList(string nodeId)
        {
            List<TreeNodeInfo> treeNodeInfoList = new List<TreeNodeInfo>();
            IPrintSolutionType typeService = ServiceFactory.getService<IPrintSolutionType>();
            List<PrintSolutionTypeDTO> printTypeList = null;
            //如果是跟节点
            if (nodeId.Equals("root"))
            {
                // The `as` cast gives null if the service returns a list type other than
                // List<PrintSolutionTypeDTO>. The null check below then returns an empty node
                // list.
                printTypeList = typeService.FindList() as List<PrintSolutionTypeDTO>;
            }
            else //子节点
            {
                printTypeList = typeService.FindSubList(nodeId) as List<PrintSolutionTypeDTO>;
            }
            // A null result returns the empty list, so the client tree always receives a list
            // object.
            if (printTypeList == null)
            {
                return treeNodeInfoList;
            }
            for (int i = 0; i < printTypeList.Count; i++)
            {
                TreeNodeInfo tNodeInfo = new TreeNodeInfo();
                // Value carries the type ID as a string, which the client sends back as nodeId for
                // the node's children. IsLeaf tells the tree whether the node can be expanded.
                tNodeInfo.Value = printTypeList[i].ID.ToString();
                tNodeInfo.Text = printTypeList[i].Name;
                tNodeInfo.IsLeaf = printTypeList[i].IsLeaf;
                // These extra flags travel as node attributes so the client script can read them
                // without another call.
                tNodeInfo.Attributes.Add("IsSystem", printTypeList[i].IsSystem);
                tNodeInfo.Attributes.Add("Visible", printTypeList[i].Visible);
                tNodeInfo.Attributes.Add("IdParent", printTypeList[i].IdParent);
                tNodeInfo.Attributes.Add("IsEnable", printTypeList[i].IsEnable);
                tNodeInfo.Attributes.Add("InId", printTypeList[i].InId);
                treeNodeInfoList.Add(tNodeInfo);
            }
            return treeNodeInfoList;
        }
        /// <summary>
        /// Turns the hook's DivDisplayDTO list into one HTML ul element, with one li per entry. How
        /// each entry's content is built depends on its DislayType and, for links, on OptenMode.
        /// </summary>
        [AjaxMethod]
        public virtual string GetLinkDivContent(string nodeId)
        {
            List<DivDisplayDTO> divDispalyDTOs = this.GetLinkDivContentByPrinttypeId(nodeId);
            StringBuilder stbr = new StringBuilder();
            stbr.Append("<ul id=\"linkLabelList\" style=\"list-style-type: none\">");
            for (int i = 0; i < divDispalyDTOs.Count; i++)
            {
                DivDisplayDTO item = divDispalyDTOs[i];
                // rightFormat floats the item left, so it sits beside the previous one. endFormat
                // has no float, so it starts a new row in the layout.
                string rightFormat = "<li style='float: left;width: 75px;margin: 0px 20px 10px 0px;overflow: hidden; line-height:1.6em;'>{0}</li>";
                string endFormat = "<li style='width: 75px;margin: 0px 20px 10px 0px;overflow: hidden; list-style:none;line-height:1.6em;'>{0}</li>";
                string content = string.Empty;
                // A DislayType that matches no case leaves content empty, which produces an empty
                // li.
                switch (item.DislayType)
                {
                    case ContentType.Image:
                        // A plain image with no link.
                        content = string.Format(@"<img src='{0}'/>", item.ImagePath);
                        break;
                    case ContentType.ImageLink:
                        // SystemPage opens the address as an in-app tab through
                        // top.CreateTabPage(address, text, code). OutSide opens it in a new
                        // browser window, and any other mode uses an ordinary link.
                        if (item.OptenMode == SuperLinkOpenMode.SystemPage)
                        {
                            content = string.Format(@"<a href='javascript:void(0)' onclick=""top.CreateTabPage('{0}','{1}','{2}')""><img src='{3}'/></a>", item.LinkAddress, item.Text, item.Code, item.ImagePath);
                        }
                        else if (item.OptenMode == SuperLinkOpenMode.OutSide)
                        {
                            content = string.Format(@"<a href='{0}' target='_blank'><img src='{1}'/></a>", item.LinkAddress, item.ImagePath);
                        }
                        else
                        {
                            content = string.Format(@"<a href='{0}'><img src='{1}'/></a>", item.LinkAddress, item.ImagePath);
                        }
                        break;
                    case ContentType.Link:
                        // Same three open modes as ImageLink, but with the entry text as the link
                        // body instead of an image.
                        if (item.OptenMode == SuperLinkOpenMode.SystemPage)
                        {
                            content = string.Format(@"<a href='javascript:void(0)' onclick=""top.CreateTabPage('{0}','{1}','{2}')"">{3}</a>", item.LinkAddress, item.Text, item.Code, item.Text);
                        }
                        else if (item.OptenMode == SuperLinkOpenMode.OutSide)
                        {
                            content = string.Format(@"<a href='{0}' target='_blank'>{1}</a>", item.LinkAddress, item.Text);
                        }
                        else
                        {
                            content = string.Format(@"<a href='{0}'>{1}</a>", item.LinkAddress, item.Text);
                        }
                        break;
                    case ContentType.Text:
                        // Text is inserted as it is, with no wrapping element.
                        content = item.Text;
                        break;
                    case ContentType.TextLink:
                        // Opens the address in a modal dialog sized from LinkWindowWidth and
                        // LinkWindowHeight. For example, 600 and 400 give
                        // 'dialogWidth:600px;dialogHeight:400px;center=yes;status=no;help=no'.
                        string textRetUrl = string.Format("showModalDialog('{0}', 'newwindow', 'dialogWidth:{1}px;dialogHeight:{2}px;center=yes;status=no;help=no')", item.LinkAddress, item.LinkWindowWidth, item.LinkWindowHeight);
                        content = string.Format(@"<a href=""javascript:void(0)"" onclick=""{0}"">{1}</a>", textRetUrl, item.Text);
                        break;
                    case ContentType.ImageActionLink:
                        // Same modal dialog as TextLink, but with the entry image as the clickable
                        // content.
                        string imageRetUrl = string.Format("showModalDialog('{0}', 'newwindow', 'dialogWidth:{1}px;dialogHeight:{2}px;center=yes;status=no;help=no')", item.LinkAddress, item.LinkWindowWidth, item.LinkWindowHeight);
                        content = string.Format(@"<a href=""javascript:void(0)"" onclick=""{0}""><img src='{1}'/></a>", imageRetUrl, item.ImagePath);
                        break;
                }
                // Indexes 3, 6, 9 and so on use the non-floated format; index 0 is excluded by i >
                // 0. For eight entries, items 0–2 float, 3 is unfloated, 4–5 float, 6 is unfloated
                // and 7 floats.
                if ((i % 3 == 0) && i > 0)
                {
                    stbr.Append(string.Format(endFormat, content));
                }
                else
                {
                    stbr.Append(string.Format(rightFormat, content));
                }
            }
            // The list is closed after the loop, so an empty input still yields a valid, empty ul
            // element.
            stbr.Append("</ul>");
            return stbr.ToString();
        }
        /// <summary>
        /// 根据ID删除打印方案类型
        /// </summary>
        [AjaxMethod]
        public void DeletePrintSolutionTypeDTO(string id)
        {
            // Deletes the print-solution type with the given id through the service's Detete
            // method.
            IPrintSolutionType typeService = ServiceFactory.getService<IPrintSolutionType>();

            typeService.Detete(id);
        }

        /// <summary>
        /// 根据idTypeSolution查方案模板
        /// </summary>
        [AjaxMethod]
        public PrintSolutionDTO GetPrintSolutionByTypeId(string id)
        {
            IPrintSolution typeSolutionService = ServiceFactory.getService<IPrintSolution>();
            // int.Parse throws FormatException when id is not an integer string. The matching
            // solution is returned to the client as it is.
            PrintSolutionDTO printSolutionDTO = typeSolutionService.FindBySolutionTypeID(int.Parse(id));
            return printSolutionDTO;
        }
        /// <summary>
        /// 封面下载
        /// </summary>
        [AjaxMethod]
        public virtual void TitlePageDownload()
        {

        }
        /// <summary>
        /// 封面页跳转URL。子类可选择性重写
        /// </summary>
        [AjaxMethod]
        public virtual string GetPrintSolutionPageUrl()
        {
            // Default detail-page URL, which ends with an empty typeId parameter. Subclasses can
            // return a different page.
            return "SolutionControlDetails.aspx?FromBy=Report&sysId=SM&mId=PrintCenterDetail&pId=PrintCenterDetailView&SourceType=FromMenu&typeId=";
        }
        /// <summary>
        /// 封面页跳转Button Text。子类可选择性重写
        /// </summary>
        [AjaxMethod]
        public virtual string GetTitlePageButtonText()
        {
            // Default caption for the title-page download button. Subclasses can override it.
            return "封面下载";
        }
        /// <summary>
        /// 根据方案id获得方案菜单查询中的报表
        /// </summary>
        [AjaxMethod]
        public string GetReportIframeSrcById(string printSolutionTypeId)
        {
            //调用互斥并判断上次打开报表的用户是否是当前用户
            MutexObject mutexObject = this.ReadMutex();
            //当前用户信息
            if (userInfo == null)
            {
                //当前用户信息
                userInfo = TPContext.Current.User as UserInfo;
            }
            // The mutex read found a holder whose user name differs from the current user. The
            // method then returns {"result":false,"value":"<holder name>"} and stops without
            // registering or loading anything. If the holder is the current user, execution
            // continues.
            if (mutexObject.result && !userInfo.UserName.Equals(mutexObject.data.ToString()))
            {
                return "{" + string.Format("\"result\":{0},\"value\":\"{1}\"", "false", mutexObject.data) + "}";
            }
            // Registers the function for the current user before loading data, so other users now
            // see it as held.
            this.RegesterMutex();

            IPrintSolution solutionService = ServiceFactory.getService<IPrintSolution>();
            // int.Parse throws on a non-numeric id. The returned solution supplies both the report
            // class name and the saved query-solution id.
            PrintSolutionDTO printSolutionDTO = solutionService.FindBySolutionTypeID(int.Parse(printSolutionTypeId));

            string reportClassName = printSolutionDTO.ObjectName;

            // The same GUID goes into the URL as taskSessionID and into GetReportData as the
            // storage key. This is how BtnPrintOrPrintViewEvent finds the preloaded data later.
            string fromBy = System.Guid.NewGuid().ToString();//报表服务器返回的数据集和 打印预览2次获取的报表服务器数据集不是原来的对象了，通过这个查找实际对象

            object searchPlanId = printSolutionDTO.IdQuerySolution;

            // taskSessionID is the last query parameter, so BtnPrintOrPrintViewEvent can read it
            // back with ParseQueryString.
            string reportUrl = "../../BAPView/ReportBasic.aspx?ReportName=" + reportClassName + "&SearchPlanId=" + searchPlanId + "&FinishSearch=true&SourceType=FromPrintCenter&taskSessionID=" + fromBy;

            //获取报表数据并存到报表服务器
            ReportPrintParameter reportPrintParameter = new ReportPrintParameter();
            reportPrintParameter.ReportName = reportClassName;
            // Requests the first page with 20 rows, an empty filter list and the "advance" query
            // type.
            reportPrintParameter.PageIndex = 1;
            reportPrintParameter.PageSize = 20;
            reportPrintParameter.FilterItems = new List<FilterItemPrint>();
            reportPrintParameter.QueryType = "advance";
            reportPrintParameter.URL = reportUrl;

            IReportPrint reportPrint = ServiceFactory.getService<IReportPrint>();
            try
            {
                // Loads the report data and stores it on the report server under the fromBy key.
                reportPrint.GetReportData(reportPrintParameter, fromBy);
            }
            catch (BusinessException ex)
            {
                // Only the empty-data error code is handled, compared case-insensitively. In that
                // case the client gets {"result":true,"value":"0"} instead of a URL. Any other
                // BusinessException is rethrown with its original stack trace.
                if (ex.ErrorCode.Equals("GL_EmptyReportData4Print", StringComparison.CurrentCultureIgnoreCase))
                {
                    return "{" + string.Format("\"result\":{0},\"value\":\"{1}\"", "true", "0") + "}"; ;
                }
                throw;
            }
            // Success result, for example
            // {"result":true,"value":"../../BAPView/ReportBasic.aspx?ReportName=...&taskSessionID=<guid>"}.
            return "{" + string.Format("\"result\":{0},\"value\":\"{1}\"", "true", reportUrl) + "}";
        }
        /// <summary>
        /// Builds the client script for operationType 1 (print) or 2 (print preview); any other
        /// value returns an empty string. The method returns an empty string when validation fails.
        /// In catalogue mode it returns "0" when there is no data.
        /// </summary>
        [AjaxMethod]
        public string BtnPrintOrPrintViewEvent(string printSolutionTypeId, string reportUrl, int operationType)
        {
            try
            {
                string callBack = string.Empty;
                // PrintValidate is a subclass hook. A false result ends the call with an empty
                // string.
                if (!PrintValidate())
                {
                    return string.Empty;
                }
                //获得查询条件whereCondition，这个变量不符合代码规范，暂时没有修改。
                this.GetQueryCondition();
                //根据方案类型Id查打印方案DTO
                IPrintSolution printSolution = ServiceFactory.getService<IPrintSolution>();
                // int.Parse throws on a non-numeric type id. The exception is logged and rethrown
                // by the catch block below.
                PrintSolutionDTO printSolutionDTO = printSolution.FindBySolutionTypeID(int.Parse(printSolutionTypeId));
                //根据DTO返回打印模板id
                GetPrintTemplateDTO(printSolutionDTO);
                //返回打印参数
                PrintBusSettingDTO printBusSettingDTO = GetPrintParameter(printSolutionTypeId);
                //保存打印选项到服务器Session
                new ReportPrintOptionPage().SavePrintOptionToSession(printBusSettingDTO, printSolutionDTO.ObjectName);
                //打印上下文对象
                TReportPrintCtrl reportPrintContext = new TReportPrintCtrl(printSolutionDTO.ObjectName);
                //打印模板Id
                string templateId = string.Empty;
                // Reads the template id from the print settings. A null field value gives a null
                // templateId.
                templateId = (string)printBusSettingDTO.GetFieldValue("printTemplateID");

                ReportPrintParameter reportPrintParameter = new ReportPrintParameter();
                reportPrintParameter.URL = reportUrl;
                reportPrintParameter.QueryType = "Advance";

                //添加打印目录标识，如果是目录打印，则拼接打印模式后缀
                object printCatalogue = printBusSettingDTO.GetFieldValue("PrintCatalogue");
                // A PrintCatalogue setting of "print" selects catalogue printing. That mode adds
                // PrintCatalogue=1 to the URL and builds the print through TPrintCtrl instead of
                // the report-center script.
                if (printCatalogue != null && printCatalogue.ToString().Equals("print"))
                {
                    reportPrintParameter.URL = reportPrintParameter.URL + "&PrintCatalogue=1";
                }
                reportPrintContext.ReportPrintParameter = reportPrintParameter;

                reportPrintContext.SetTemplateIdList(templateId);
                // The first page number comes from the settings as a string and is passed on as it
                // is.
                reportPrintContext.SetParamenter("firstPageNum", (string)printBusSettingDTO.GetFieldValue("firstPageNum"));
                bool isUrlChanged = true;
                // Convert.ToBoolean of a null object returns false. So once ClearCurrentSession
                // has removed the flag, case 1 reads the cached table instead of refetching.
                isUrlChanged = Convert.ToBoolean(this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"]);
                //报表获取sql语句为空，表示无数据要统计，直接返回
                string sqlContition = "0";
                // ParseQueryString on the whole URL still finds taskSessionID, because the path
                // only affects the first key. For a URL ending in &taskSessionID=<guid>, this
                // returns the GUID created by GetReportIframeSrcById.
                string taskSessionId = HttpUtility.ParseQueryString(reportUrl)["taskSessionID"];
                switch (operationType)
                {
                    case 1:
                        //报表打印
                        if (printCatalogue != null && printCatalogue.ToString().Equals("print"))
                        {
                            //返回数据按模板类型排列
                            Dictionary<string, DataTable> dtList = null;
                            //返回data数据
                            System.Data.DataTable dt = null;
                            Dictionary<string, DataTable> sessionDtList = null;
                            // If the search changed, fresh data is fetched and shaped into one
                            // table by DealWithDictionaryData. The table is then cached under the
                            // user's "_PrintDt" dictionary, keyed by solution type id, so a later
                            // print of the same type can reuse it.
                            if (isUrlChanged == true)
                            {
                                dtList = reportPrintContext.getReportDataWithCalta(taskSessionId);
                                if (dtList != null && dtList.Count > 0)
                                {
                                    dt = this.DealWithDictionaryData(dtList);
                                    if (this.Session[userInfo.UserID + "_PrintDt"] == null)
                                    {
                                        sessionDtList = new Dictionary<string, DataTable>();
                                        sessionDtList.Add(printSolutionTypeId, dt);
                                        this.Session.Add(userInfo.UserID + "_PrintDt", sessionDtList);
                                    }
                                    else
                                    {
                                        sessionDtList = this.Session[userInfo.UserID + "_PrintDt"] as Dictionary<string, DataTable>;
                                        // An existing entry for this type is replaced, so each
                                        // type id keeps only its latest table.
                                        if (sessionDtList.ContainsKey(printSolutionTypeId))
                                        {
                                            sessionDtList[printSolutionTypeId] = dt;
                                        }
                                        else
                                        {
                                            sessionDtList.Add(printSolutionTypeId, dt);
                                        }

                                        this.Session[userInfo.UserID + "_PrintDt"] = sessionDtList;
                                    }
                                }
                                else
                                {
                                    // With no data, the whole per-user cache is cleared and "0" is
                                    // returned to signal that there is nothing to print.
                                    if (this.Session[userInfo.UserID + "_PrintDt"] != null)
                                    {
                                        this.Session[userInfo.UserID + "_PrintDt"] = null;
                                    }
                                    return sqlContition;
                                }
                            }
                            else
                            {
                                // Cached path: the table is read back by type id. If the cache
                                // dictionary exists but lacks this type id, the indexer throws
                                // KeyNotFoundException.
                                sessionDtList = this.Session[userInfo.UserID + "_PrintDt"] as Dictionary<string, DataTable>;
                                if (sessionDtList != null)
                                {
                                    dt = sessionDtList[printSolutionTypeId];
                                }
                            }

                            // With the default DealWithDictionaryData, dt is null, so this branch
                            // is skipped and "0" is returned.
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                //定义上下文对象
                                TPrintCtrl printCtr = new TPrintCtrl();
                                //传入打印设置，存入session级报表服务器
                                PrintSettingDTO printDto = new PrintSettingDTO();
                                // The shaped table is passed to the print control as the "Details"
                                // field of a single settings DTO.
                                printDto.SetFieldValue("Details", dt);
                                List<Ufida.T.EAP.Domains.DTO> printSetDto = new List<Ufida.T.EAP.Domains.DTO>();
                                printSetDto.Add(printDto);
                                printCtr.SetDTO(printSetDto);
                                printCtr.SetVoucherName(printSolutionDTO.ObjectName);//有情况赋值为PrintCenerPrint
                                //查询打印模板信息
                                IPrintService printService = ServiceFactory.getService<IPrintService>();
                                // The template is looked up by the settings DTO's Name, so Name
                                // must hold a template name for this call to find one.
                                PrintTemplateDTO printTemplate = printService.GetTemplateByTemplateName(printBusSettingDTO.Name);
                                printCtr.setTemplateID(printTemplate.ID.ToString());
                                printCtr.SetParamenter("PrintCatalogue", "print");
                                //经与移动打印确定，按目录打印默认30行每页
                                printBusSettingDTO.FixRows = 30;
                                // Saves the options again after the row count is fixed at 30,
                                // replacing the options saved earlier in this method.
                                new ReportPrintOptionPage().SavePrintOptionToSession(printBusSettingDTO, printSolutionDTO.ObjectName);
                                // Builds a voucher-style print script. The next line changes its
                                // printType parameter to report, so the receiving frame treats it
                                // as a report print.
                                callBack = printCtr.GetPrintCallBackupScript(false, "voucher", taskSessionId);
                                //点击【打印】按钮，页面多框架传参，判断status是打印还是打印预览
                                callBack = callBack.Replace("printType=voucher", "printType=report");
                            }
                            else
                            {
                                return sqlContition;
                            }
                        }
                        else
                        {
                            // Outside catalogue mode, the report-center script does the printing
                            // using the saved template id and the preloaded URL.
                            callBack = reportPrintContext.ReportCenterPrintCallBackScript("print", printSolutionDTO.ObjectName, templateId, reportUrl, "Advance", taskSessionId);
                        }
                        break;
                    // Preview follows the same catalogue steps as print, but it always refetches.
                    // The changed-search flag and the cached table are not consulted.
                    case 2:
                        //报表打印预览
                        if (printCatalogue != null && printCatalogue.ToString().Equals("print"))
                        {
                            //返回数据按模板类型排列
                            Dictionary<string, DataTable> dtList = null;
                            //返回data数据
                            System.Data.DataTable dt = null;
                            Dictionary<string, DataTable> sessionDtList = null;
                            dtList = reportPrintContext.getReportDataWithCalta(taskSessionId);
                            if (dtList != null && dtList.Count > 0)
                            {
                                dt = this.DealWithDictionaryData(dtList);
                                if (this.Session[userInfo.UserID + "_PrintDt"] == null)
                                {
                                    sessionDtList = new Dictionary<string, DataTable>();
                                    sessionDtList.Add(printSolutionTypeId, dt);
                                    this.Session.Add(userInfo.UserID + "_PrintDt", sessionDtList);
                                }
                                else
                                {
                                    sessionDtList = this.Session[userInfo.UserID + "_PrintDt"] as Dictionary<string, DataTable>;
                                    if (sessionDtList.ContainsKey(printSolutionTypeId))
                                    {
                                        sessionDtList[printSolutionTypeId] = dt;
                                    }
                                    else
                                    {
                                        sessionDtList.Add(printSolutionTypeId, dt);
                                    }

                                    this.Session[userInfo.UserID + "_PrintDt"] = sessionDtList;
                                }
                            }
                            else
                            {
                                if (this.Session[userInfo.UserID + "_PrintDt"] != null)
                                {
                                    this.Session[userInfo.UserID + "_PrintDt"] = null;
                                }
                                // No preview data: the user's cache is cleared and "0" is
                                // returned.
                                return sqlContition;
                            }
                            if (dt != null && dt.Rows.Count > 0)
                            {
                                //定义上下文对象
                                TPrintCtrl printCtr = new TPrintCtrl();
                                //传入打印设置，存入session级报表服务器
                                PrintSettingDTO printDto = new PrintSettingDTO();
                                printDto.SetFieldValue("Details", dt);
                                List<Ufida.T.EAP.Domains.DTO> printSetDto = new List<Ufida.T.EAP.Domains.DTO>();
                                printSetDto.Add(printDto);
                                printCtr.SetDTO(printSetDto);
                                printCtr.SetVoucherName(printSolutionDTO.ObjectName);//有情况赋值为PrintCenerPrint
                                //查询打印模板信息
                                IPrintService printService = ServiceFactory.getService<IPrintService>();
                                PrintTemplateDTO printTemplate = printService.GetTemplateByTemplateName(printBusSettingDTO.Name);
                                printCtr.setTemplateID(printTemplate.ID.ToString());
                                printCtr.SetParamenter("PrintCatalogue", "print");
                                //经与移动打印确定，按目录打印默认30行每页
                                printBusSettingDTO.FixRows = 30;
                                new ReportPrintOptionPage().SavePrintOptionToSession(printBusSettingDTO, printSolutionDTO.ObjectName);
                                // Preview script for the same DTO. Its printType parameter is
                                // changed to report on the next line.
                                callBack = printCtr.GetPrintPreviewCallBackupScript(string.Empty, taskSessionId);
                                //点击【打印】按钮，页面多框架传参，判断status是打印还是打印预览
                                callBack = callBack.Replace("printType=voucher", "printType=report");
                            }
                            else
                            {
                                return sqlContition;
                            }
                        }
                        else
                        {
                            // Non-catalogue preview uses the report-center script with the
                            // "printpreview" mode.
                            callBack = reportPrintContext.ReportCenterPrintCallBackScript("printpreview", printSolutionDTO.ObjectName, templateId, reportUrl, "Advance", taskSessionId);
                        }
                        break;
                    default:
                        break;
                }

                return callBack;
            }
            catch (Exception ex)
            {
                // Writes the message and stack trace to the log before the exception goes back to
                // the AJAX caller.
                LogManager.GetLogger().Error(ex.Message + ";\r\n" + ex.StackTrace, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Removes this user's changed-search flag and cached print tables, then calls the exit
        /// hook. The next InitControl sets the flag again.
        /// </summary>
        [AjaxMethod]
        public void ClearCurrentSession()
        {
            if (userInfo == null)
            {
                //当前用户信息
                userInfo = TPContext.Current.User as UserInfo;
            }

            if (this.Session[userInfo.UserID + "_PrintSolutionSearchSqlChanged"] != null)
            {
                this.Session.Remove(userInfo.UserID + "_PrintSolutionSearchSqlChanged");
            }

            if (this.Session[userInfo.UserID + "_PrintDt"] != null)
            {
                this.Session.Remove(userInfo.UserID + "_PrintDt");
            }

            //封装removeSession与互斥释放
            this.ActionAfterPageExit();
        }
        /// <summary>
        /// 打印中心退出时调用（关闭浏览器、关闭标签页、刷新页面、非页面跳转）
        /// </summary>
        public virtual void ActionAfterPageExit()
        {

        }
        /// <summary>
        /// 互斥注册报表
        /// </summary>
        private void RegesterMutex()
        {
            // The page URL and function code used here must match the pair in LogoutMutex, so that
            // logout releases the same entry.
            ServiceFactory.getService<IMutex>().RegisterFunction("SM/PrintCenter/PrintCenter.aspx?sysId=sys&mId=PrintCenter&pId=PrintTreeView&SourceType=FromMenu", "GL9201");
        }

        /// <summary>
        /// 互斥退出报表
        /// </summary>
        [AjaxMethod]
        public void LogoutMutex()
        {
            // Releases the registration made by RegesterMutex.
            ServiceFactory.getService<IMutex>().LogoutFunction("SM/PrintCenter/PrintCenter.aspx?sysId=sys&mId=PrintCenter&pId=PrintTreeView&SourceType=FromMenu", "GL9201");
        }

        /// <summary>
        /// 读取互斥的基本信息
        /// </summary>
        private MutexObject ReadMutex()
        {
            // The function counts as held when the mutex service returns any row. The first row's
            // UserName is then reported as the holder.
            MutexObject mutexObject = new MutexObject();
            UFTable sysFunc = ServiceFactory.getService<IMutex>().GetUseFunctionAsFunction("GL9201");
            if (sysFunc.DataTable.Rows.Count > 0)
            {
                mutexObject.result = true;
                mutexObject.data = sysFunc.DataTable.Rows[0]["UserName"];
                return mutexObject;
            }
            mutexObject.result = false;
            return mutexObject;
        }

        /// <summary>
        /// 获得当前的查询方案条件
        /// </summary>
        protected virtual string GetQueryCondition()
        {
            // If the user has a saved search condition in Session, it is copied to WhereCondition
            // and returned. Otherwise " 1=1 " is returned and WhereCondition stays unchanged.
            if (userInfo == null)
            {
                //当前用户信息
                userInfo = TPContext.Current.User as UserInfo;
            }

            if (this.Session[userInfo.UserID + "_PrintSolutionSearchSql"] != null)
            {
                this.WhereCondition = this.Session[userInfo.UserID + "_PrintSolutionSearchSql"].ToString();
                return this.WhereCondition;
            }
            return " 1=1 ";
        }
        /// <summary>
        /// 通过报表名称，得到统计类实体的名称
        /// </summary>
        protected virtual string GetReportClassName(string reportName)
        {
            return string.Empty;
        }
        /// <summary>
        /// 得到统计类
        /// </summary>
        private ReportQueryResult CreateReportData(string reportClassName, string sqlCondition, string reportName, string searchPlanId)
        {
            // The report service is resolved by class name. The `as` cast gives null if that
            // service does not implement IReportQuery.
            IReportQuery reportQuery = ServiceFactory.getService(reportClassName) as IReportQuery;

            IReportFilterItem filterService = ServiceFactory.getService<IReportFilterItem>();

            ReportQueryContext context = new ReportQueryContext();
            context.FilterContext = new FilterContext();

            // Loads the filter fields saved for this report and search plan.
            var filterData = filterService.GetReportFilterByPrintCenter(reportName, searchPlanId);

            //设置过滤条件，根据过滤条件是否为空判断，是否需要进行过滤
            if (filterData.Rows == null || filterData.Rows.Count == 0)
            {
                // With no filter rows the query runs unfiltered; with one or more rows it runs as
                // a filter search.
                context.FilterContext.IsFilterSearch = false;
            }
            else
            {
                context.FilterContext.IsFilterSearch = true;
            }
            context.FilterContext.IsFirstFilter = true;
            context.FilterContext.FilterInfo = new FilterInfo();
            //构建过滤数据
            foreach (DataRow item in filterData.Rows)
            {
                // Each filter field gets an empty two-column table (id, value), keyed by its
                // FieldName.
                DataTable table = new DataTable();
                table.Columns.Add("id");
                table.Columns.Add("value");
                context.FilterContext.FilterInfo.Add(item["FieldName"].ToString(), table);
            }
            //过滤条件
            context.WhereSql = sqlCondition;
            context.ReportName = reportName;
            context.ReportSearchType = ReportSearchType.Db;
            ReportSolution reportSolution = ServiceFactory.getService<IReportService>().GetSystemReportSolution(reportName);
            // The context URL includes the system report solution's ID and the search plan id.
            context.UrlString = "aaa.aspx?SourceType=FromPrintCenter&reportName=" + reportName + "&fromWhere=pc&SolutionID=" + reportSolution.ID.ToString() + "&SearchPlanID=" + searchPlanId;
            // The subclass hook runs before the context is recorded and executed, so anything it
            // adds is part of the query.
            AddOtherPropertiesToContext(context);
            this.currentUrl = context.UrlString;
            this.currentContext = context;
            ReportQueryResult rqResult = reportQuery.Execute(context);
            Dictionary<string, DataTable> dtList = new Dictionary<string, DataTable>();
            // The filter results are copied into a new dictionary. A null result or null
            // FilterResult stores an empty dictionary.
            if (rqResult != null && rqResult.FilterResult != null)
            {
                foreach (var item in rqResult.FilterResult)
                {
                    dtList.Add(item.Key, item.Value);
                }
            }
            // The copy is stored under the fixed key "PrintCenterReportData", which is not
            // prefixed with the user ID, replacing any earlier value.
            if (this.Session["PrintCenterReportData"] == null)
            {
                this.Session.Add("PrintCenterReportData", dtList);
            }
            else
            {
                this.Session["PrintCenterReportData"] = dtList;
            }
            return rqResult;
        }
        /// <summary>
        /// 给context添加其他属性
        /// </summary>
        protected virtual void AddOtherPropertiesToContext(ReportQueryContext context)
        {

        }
        /// <summary>
        /// 打印模板
        /// </summary>
        protected virtual PrintTemplateDTO GetPrintTemplateDTO(PrintSolutionDTO printSolutionDTO)
        {
            // Default hook that returns no template. Its result is not used by
            // BtnPrintOrPrintViewEvent.
            return null;
        }
        /// <summary>
        /// 打印参数
        /// </summary>
        protected virtual PrintBusSettingDTO GetPrintParameter(string printSolutionTypeId)
        {
            // Default hook that returns empty print settings. BtnPrintOrPrintViewEvent reads the
            // template id, first page number, catalogue flag and Name from this object.
            return new PrintBusSettingDTO();
        }
        /// <summary>
        /// 打印之前的验证
        /// </summary>
        protected virtual bool PrintValidate()
        {
            // Default validation that lets every print through.
            return true;
        }
        /// <summary>
        /// 处理DataSet返回的内容
        /// </summary>
        protected virtual DataTable DealWithDictionaryData(Dictionary<string, DataTable> dtList)
        {
            // Default shaping returns null. In catalogue mode this makes BtnPrintOrPrintViewEvent
            // return "0".
            return null;
        }
        /// <summary>
        /// 添加事件到封装的类里
        /// </summary>
        protected virtual void AddDelegateMethodToReportHelper(TReportViewBase tReportViewBase)
        {

        }
        #endregion


        #region ITree 成员

        /// <summary>
        /// Every ITree member from here on throws NotSupportedException. Tree data comes through
        /// GetPrinttypeList instead.
        /// </summary>
        public string AddUrl
        {
            get { throw new NotSupportedException(); }
        }

        public Ufida.T.BAP.Web.Base.AjaxAction.ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            throw new NotSupportedException();
        }

        public void Delete(object value, int level)
        {
            throw new NotSupportedException();
        }

        public string FunctionCode
        {
            get { throw new NotSupportedException(); }
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            throw new NotSupportedException();
        }

        public string RootName
        {
            get { throw new NotSupportedException(); }
        }

        public bool Visible
        {
            get { throw new NotSupportedException(); }
        }

        #endregion
    }
}
