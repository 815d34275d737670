/*
 * Shows API call log records in a list page and answers runtime status queries over plain HTTP.
 * APILogManageController hides row checkboxes and fills the UserID filter with an "all" entry plus
 * known users. After the base AJAX handling it always replies with the first 100 log rows,
 * filtered by whichever whitelisted request keys carry non-empty text. LinkTplus reads a "method"
 * query parameter of the form command[:client], calls the matching runtime service method and
 * writes its result as the response text. The clear-exception command first installs a built
 * admin-level session on the account service.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using Ufida.T.API.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Voucher.VoucherList;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// The ClientObject attribute ties this controller to the client script object of that name,
    /// whose script file ImportJsFile adds.
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.APILogManage")]
    public class APILogManageController : VoucherListController<IVoucherService<Domains.DTO>, Domains.DTO>
    {

        private IOpanAPILog logService = ServiceFactory.getService<IOpanAPILog>();
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();

 
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The path is relative to the site's script root, so moving APILOGManage.js means
            // changing this string.
            this.AddJsFile("SM/RunManage/js/APILOGManage.js");
        }

        /// <summary>
        /// Nothing happens when the grid has no UserID filter control, so this method is safe to
        /// call on layouts without that filter.
        /// </summary>
        private void InitSearchControls()
        {
            // The "all" entry has an empty Id, so choosing it sends an empty UserID and GetUFTable
            // drops the key, giving an unfiltered search.
            var allString = ResourceHelper.GetResourceValue("SysManage", "SysManage2314");
            EnumItem allEnum = new EnumItem();
            allEnum.Id = string.Empty;
            allEnum.Name = allString;
            if (this.SearchManager.SearchControl.FilterControls["UserID"] != null)
            {
                RefComboBox refUserID = this.SearchManager.SearchControl.FilterControls["UserID"].SearcherControl1 as RefComboBox;
                refUserID.ShowEmptyRow = true;
                refUserID.AutoLoadData = false;
                refUserID.EnumName = "UserEnum";
                refUserID.EnumItems = new List<EnumItem>();
                refUserID.EnumItems.Add(allEnum);
                refUserID.Value = allEnum.Id;
                refUserID.Text = allEnum.Name;

                // The list comes from the operation log service, not the API log service. A null
                // result returns early, leaving only the "all" entry.
                var dataset = ServiceFactory.getService<IOperationLogService>().GetFilterAllCategory(true);
                if (dataset == null)
                {
                    return;
                }
                // Rows with a blank UserID are skipped. Each item shows id and name together, for
                // example id 7 and name admin become "7(admin)", while Id and Code hold only the
                // id.
                foreach (DataRow row in dataset.Tables["UserCategory"].Rows)
                {
                    var userId = row["UserID"].ToString();
                    if (!string.IsNullOrWhiteSpace(userId))
                    {
                        var userItem = new EnumItem();
                        userItem.Name = userId + "(" + row["UserName"].ToString() + ")";
                        userItem.Id = userId;
                        userItem.Code = userId;
                        refUserID.EnumItems.Add(userItem);
                    }
                }
            }
        }

        protected override void InitGrid()
        {
            base.InitGrid();
            // base.InitGrid must run first so the grid and search controls exist before they are
            // changed and filled.
            base.Grid.ShowRowCheckBox = false;
            this.InitSearchControls();
        }

        protected override void BeforeProcessEnd()
        {
            base.BeforeProcessEnd();
            // Runs after the base processing so its double-click handler is cleared and rows do
            // not open on double-click.
            base.Grid.OnRowDblClicked = string.Empty;
        }

        /// <summary>
        /// Builds a filter dictionary from the request and asks the API log service for one page. A
        /// null ctx returns an empty UFTable without calling the service.
        /// </summary>
        private UFTable GetUFTable(AjaxActionContext ctx, int intCurrentPage, int intPageSize)
        {
            Dictionary<string, string> oqlSearchDic = new Dictionary<string, string>();
            UFTable ufTable = new UFTable();
            // Only these keys are forwarded. Any other request key is ignored, and each key is
            // added at most once because the array has no duplicates.
            string[] args = new string[] { "CallDate_Start", "CallDate_End", "CaseID", "UserID", "LoginDate_Start", "LoginDate_End", "Version", "APIResource", "MethodName", "CallFrom", "Token", "CallJson", "ResultJson", "IsFree", "IsDebug", "Status", "Result" };
            if (ctx != null)
            {
                foreach (string key in args)
                {
                    // Missing, null or empty values are left out, so the service sees only filters
                    // the user actually filled in.
                    if (ctx.RequestData.ContainsKey(key) && ctx.RequestData[key] != null && !string.IsNullOrEmpty(ctx.RequestData[key].ToString()))
                    {
                        oqlSearchDic.Add(key, ctx.RequestData[key].ToString());
                    }
                }
                ufTable = logService.GetAllLog(oqlSearchDic, intCurrentPage, intPageSize);
            }
            return ufTable;
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            base.ExecuteAjaxAction(ctx);
            // Every AJAX action routed through this controller ends with the simple search, so the
            // response data is the log page regardless of which action ran.
            this.APILogManageSimpleSearchAction(ctx);
        }

        [AjaxAction()]
        public void APILogManageSimpleSearchAction(AjaxActionContext ctx)
        {
            // Page index 0 and size 100 are fixed, so the client always gets at most the first 100
            // matching rows.
            ctx.ResponseData.Data = GetUFTable(ctx, 0, 100);
        }

        /// <summary>
        /// Returns null for any date at or before the parsed cutoff or at DateTime.MinValue, since
        /// CompareTo(...) &lt; 1 means earlier or equal. For example, DateTime.MinValue gives null,
        /// and null passes through unchanged.
        /// </summary>
        private DateTime? ComputeDate(DateTime? date)
        {
            if (date != null && (date.Value.CompareTo(DateTime.Parse("1899-12-30 0:00:00")) < 1 ||
                                 date.Value.CompareTo(DateTime.MinValue) < 1))
            {
                return null;
            }
            return date;
        }
    }
    /// <summary>
    /// Page that dispatches on the "method" query parameter and writes a plain text reply for each
    /// command.
    /// </summary>
    public class LinkTplus : Base.BasePage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            GetValue();

        }
        private void GetValue()
        {
            // With no "method" parameter, method stays empty and falls to the default branch.
            string method = "";
            if (HttpContext.Current.Request.QueryString != null && HttpContext.Current.Request.QueryString["method"] != null)
            {
                method = HttpContext.Current.Request.QueryString["method"].ToString();
            }
            string returnstr = "";
            string clientname = "";
            // Split always returns at least one element. For example, "IsExprised:client1" gives
            // method "IsExprised" and clientname "client1", and any parts after the second are
            // ignored.
            string[] metlengh = method.Split(':');
            //第一个参数
            if (metlengh.Length > 0)
            {
                method = metlengh[0];
            }
            //第二个参数
            if (metlengh.Length > 1)
            {
                clientname = metlengh[1];
            }
            ISystemRunTime RunService = ServiceFactory.getService<ISystemRunTime>();
            // Lowercasing makes the command case-insensitive, so "GetOnlineTasks" and
            // "getonlinetasks" match the same branch.
            switch (method.ToLower())
            {
                case "isexprised":
                    {
                        returnstr = RunService.IsExprised(clientname).ToString();
                        HttpContext.Current.Response.Write(returnstr);
                        break;
                    }
                case "getonlinetasks":
                    {
                        returnstr = RunService.GetOnLineTasks().ToString();
                        HttpContext.Current.Response.Write(returnstr);
                        break;
                    }
                case "getonlinusers":
                    {
                        returnstr = RunService.GetOnlinUsers().ToString();
                        HttpContext.Current.Response.Write(returnstr);
                        break;
                    }
                case "clearexception":
                    {
                        // The session must be set before ClearAllExceptionTasks, which then runs
                        // under the admin UserInfo built below.
                        SetUserInfo();
                        returnstr = RunService.ClearAllExceptionTasks().ToString();
                        HttpContext.Current.Response.Write(returnstr);
                        break;
                    }
                default:
                    {
                        // Unknown or empty commands still answer with the text "true" followed by
                        // a carriage return.
                        HttpContext.Current.Response.Write("true\r");
                        break;

                    }


            }
        }

        /// <summary>
        /// Builds a fixed admin UserInfo and hands it to the account service as the current
        /// session.
        /// </summary>
        private void SetUserInfo()
        {
            IAccount svr = ServiceFactory.getService<IAccount>();
            var user = InitUserInfo();
            svr.SetSession(user);
        }
        /// <summary>
        /// All identity values are fixed literals. Only VersionType comes from the build info
        /// service, and the data source set in the constructor is assigned again after it.
        /// </summary>
        private UserInfo InitUserInfo()
        {
            string us = "admin";
            string pw = string.Empty;
            DateTime dt = DateTime.Now;
            string ds = "CALVERIXSystem";
            string ac = "000";
            int major = 2008;
            int minor = 8;
            IBuildInfo infoService = ServiceFactory.getService<IBuildInfo>();
            UserInfo info = new UserInfo(us, pw, ds, dt, ac, major, minor)
            {
                IsAdmin = true,
                UserType = 0,
                WebClientIP = string.Empty,
                MachineName = string.Empty,
            };
            info.VersionType = infoService.GetProductBuildInfo().VersionType;
            info.UserID = "2147483647";
            info.DataSource = "CALVERIXSystem";
            return info;
        }
    }
}
