/*
 * Lists operation log records with server-side paging and prepares an export table.
 * InitTemplateInfo records whether the user is an admin before InitGrid fills the user, function,
 * module and machine filter combos, whose lists depend on that flag. Filters live in instance
 * fields that GetElementValue fills from AJAX request data. GetUFTable either uses those fields
 * (AJAX path) or, when called from FindPage with no context, reads the query string and a where
 * clause from the current user's dynamic field. It then cuts out the requested page, turns Time,
 * FunctionDate and OperateType into display strings, and returns the page with the full row count.
 * GetDataTable copies that page into a table whose columns carry localized headers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Voucher.VoucherList;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebControls;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// The ClientObject attribute links this controller to the client script object of that name,
    /// whose script file is LogManage.js.
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.LogManage")]
    public class LogManageController : VoucherListController<IVoucherService<Domains.DTO>, Domains.DTO>
    {
        /// <summary>
        /// The service behind both the filter lists and the log queries.
        /// </summary>
        private IOperationLogService logService = ServiceFactory.getService<IOperationLogService>();

        /// <summary>
        /// The filter fields below keep their values between calls on the same instance. An empty
        /// request value does not reset a string filter set earlier.
        /// </summary>
        private string moduleName = string.Empty;
        private string machineName = string.Empty;
        private string functionName = string.Empty;
        private string docNoStart = string.Empty;
        private string docNoEnd = string.Empty;
        private string userID = string.Empty;
        private bool isAdmin = false;
        /// <summary>
        /// These two fields are not nullable. Never assigned, they hold DateTime.MinValue, which
        /// ComputeDate turns into null, meaning no lower bound.
        /// </summary>
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// The nullable function dates stay null unless the request supplies text, in which case
        /// that bound is passed to GetLog.
        /// </summary>
        private DateTime? functionStartDate = null;
        private DateTime? functionEndDate = null;
        private SearchControlManager advanceSearchManager;
        /// <summary>
        /// Creates the advanced-style search manager on first read, built on the same SearchControl
        /// and SearchName, and reuses it after that.
        /// </summary>
        public SearchControlManager AdvanceSearchManager
        {
            get
            {
                if (advanceSearchManager == null)
                {
                    advanceSearchManager = new SearchControlManager(this.SearchControl, this.SearchName,SearchStyle.Advanced);
                }
                return advanceSearchManager;
            }
            set
            {
                this.advanceSearchManager = value;
            }
        }
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            // isAdmin stays false when there is no user. It decides which category lists
            // GetFilterAllCategory returns and is passed to every GetLog call.
            if (UserInfo != null)
            {
                isAdmin = UserInfo.IsAdmin;
            }

        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("SM/RunManage/js/LogManage.js");
        }
        /// <summary>
        /// 初始化查询框并赋上替身值
        /// </summary>
        private void InitSearchControls()
        {
            // Module and function names from the query string are used only to preselect matching
            // combo items below. machineName is not read here, so the machine combo is preselected
            // only if the field already holds a value.
            moduleName = base.GetQueryString("ModuleName");
            functionName = base.GetQueryString("FunctionName");
  
            // A null dataset returns before any combo is touched, leaving the filter controls as
            // the template built them.
            DataSet dataset = logService.GetFilterAllCategory(isAdmin);
            if (dataset == null)
            {
                return;
            }
            //全部
            var allString = ResourceHelper.GetResourceValue("SysManage", "SysManage2314");
            //全部
            EnumItem allEnum = new EnumItem();
            allEnum.Id = string.Empty;
            allEnum.Name = allString;

            SearchControlManager searchManager = this.SearchManager;
            // Falls back to the advanced search manager when the simple one has no usable filter
            // controls, so the lookups below work in either search style.
            if (this.SearchManager == null || this.SearchManager.SearchControl == null
                || this.SearchManager.SearchControl.FilterControls == null || this.SearchManager.SearchControl.FilterControls.Count == 0)
            {
                searchManager = AdvanceSearchManager;
            }
            //用户名
            RefComboBox refUserName = searchManager.SearchControl.FilterControls["UserName"].SearcherControl1 as RefComboBox;
            refUserName.ShowEmptyRow = true;
            refUserName.AutoLoadData = false;
            refUserName.EnumName = "UserEnum";
            refUserName.EnumItems = new List<EnumItem>();
            refUserName.EnumItems.Add(allEnum);
            refUserName.Value = allEnum.Id;
            refUserName.Text = allEnum.Name;
            // Blank user ids are skipped. Items show "id(name)", for example "7(admin)", while the
            // Id holds only the id.
            foreach (DataRow row in dataset.Tables["UserCategory"].Rows)
            {
                var userId = row["UserID"].ToString();
                if (!string.IsNullOrWhiteSpace(userId))
                {
                    var userItem = new EnumItem();
                    userItem.Name = userId + "(" + row["UserName"].ToString() + ")";
                    userItem.Id = userId;
                    refUserName.EnumItems.Add(userItem);
                }
            }
            //功能名称
            RefComboBox refFunctionCode = searchManager.SearchControl.FilterControls["FunctionCode"].SearcherControl1 as RefComboBox;
            refFunctionCode.EnumName = "FunctionEnum";
            refFunctionCode.AutoLoadData = false;
            refFunctionCode.ShowEmptyRow = true;
            refFunctionCode.EnumItems = new List<EnumItem>();
            refFunctionCode.EnumItems.Add(allEnum);
            refFunctionCode.Value = allEnum.Id;
            refFunctionCode.Text = allEnum.Name;
            // Every function row is added. The selection stays on "all" unless an item's Id equals
            // the query-string FunctionName, and if ids repeat, the last match wins.
            foreach (DataRow row in dataset.Tables["FunctionCategory"].Rows)
            {
                EnumItem functionItem = new EnumItem();
                functionItem.Id = row["FunctionID"].ToString();
                functionItem.Name = row["FunctionName"].ToString();
                refFunctionCode.EnumItems.Add(functionItem);
                if (functionName == functionItem.Id)
                {
                    refFunctionCode.Value = functionItem.Id;
                    refFunctionCode.Text = functionItem.Name;
                }
            }
            //模块
            RefComboBox refModuleCode = searchManager.SearchControl.FilterControls["ModuleCode"].SearcherControl1 as RefComboBox;
            refModuleCode.EnumName = "ModuleEnum";
            refModuleCode.EnumItems = new List<EnumItem>();
            refModuleCode.EnumItems.Add(allEnum);
            refModuleCode.Value = allEnum.Id;
            refModuleCode.Text = allEnum.Name;
            refModuleCode.AutoLoadData = false;
            refModuleCode.ShowEmptyRow = true;
            // The same preselection rule applies here, matching against the query-string
            // ModuleName.
            foreach (DataRow row in dataset.Tables["ModuleCategory"].Rows)
            {
                EnumItem moduleItem = new EnumItem();
                moduleItem.Id = row["ModuleID"].ToString();
                moduleItem.Name = row["ModuleName"].ToString();
                refModuleCode.EnumItems.Add(moduleItem);
                if (moduleName == moduleItem.Id)
                {
                    refModuleCode.Value = moduleItem.Id;
                    refModuleCode.Text = moduleItem.Name;
                }
            }

            //机器名
            RefComboBox refMachineName = searchManager.SearchControl.FilterControls["MachineName"].SearcherControl1 as RefComboBox;
            refMachineName.EnumName = "MachineNameEnum";
            refMachineName.EnumItems = new List<EnumItem>();
            refMachineName.EnumItems.Add(allEnum);
            refMachineName.Value = allEnum.Id;
            refMachineName.Text = allEnum.Name;
            refMachineName.AutoLoadData = false;
            refMachineName.ShowEmptyRow = true;
            // Machine items use the machine name as both Id and display text.
            foreach (DataRow row in dataset.Tables["MachineNameCategory"].Rows)
            {
                EnumItem machineNameItem = new EnumItem();
                machineNameItem.Id = row["MachineName"].ToString();
                machineNameItem.Name = row["MachineName"].ToString();
                refMachineName.EnumItems.Add(machineNameItem);
                if (machineName == machineNameItem.Id)
                {
                    refMachineName.Value = machineNameItem.Id;
                    refMachineName.Text = machineNameItem.Name;
                }
            }
        }

        /// <summary>
        /// base.InitGrid must run first so the search controls exist before they are filled.
        /// </summary>
        protected override void InitGrid()
        {
            base.InitGrid();
            base.Grid.ShowRowCheckBox = false;
            this.InitSearchControls();
        }

        /// <summary>
        /// Clears the row double-click handler after the base processing has set it.
        /// </summary>
        protected override void BeforeProcessEnd()
        {
            base.BeforeProcessEnd();
            base.Grid.OnRowDblClicked = string.Empty;
        }

        /// <summary>
        /// Filters are read only when the request contains a StartTime key. An empty StartTime or
        /// EndTime becomes MinValue or MaxValue, that is, no bound. Text that cannot be parsed
        /// makes Convert.ToDateTime throw FormatException.
        /// </summary>
        private void GetElementValue(AjaxActionContext ctx)
        {
            if (ctx.RequestData.ContainsKey("StartTime"))
            {
                if (ctx.RequestData["StartTime"] != null && !string.IsNullOrEmpty(ctx.RequestData["StartTime"].ToString()))
                {
                    startTime = Convert.ToDateTime(ctx.RequestData["StartTime"].ToString());
                }
                else
                {
                    startTime = DateTime.MinValue;
                }
                if (ctx.RequestData["EndTime"] != null && !string.IsNullOrEmpty(ctx.RequestData["EndTime"].ToString()))
                {
                    endTime = Convert.ToDateTime(ctx.RequestData["EndTime"].ToString());
                }
                else
                {
                    endTime = DateTime.MaxValue;
                }
                if (ctx.RequestData["ModuleName"] != null && !string.IsNullOrEmpty(ctx.RequestData["ModuleName"].ToString()))
                {
                    moduleName = ctx.RequestData["ModuleName"].ToString();
                }
                if (ctx.RequestData["MachineName"] != null && !string.IsNullOrEmpty(ctx.RequestData["MachineName"].ToString()))
                {
                    machineName = ctx.RequestData["MachineName"].ToString();
                }
                if (ctx.RequestData["FunctionName"] != null && !string.IsNullOrEmpty(ctx.RequestData["FunctionName"].ToString()))
                {
                    functionName = ctx.RequestData["FunctionName"].ToString();
                }
                if (ctx.RequestData["UserID"] != null && !string.IsNullOrEmpty(ctx.RequestData["UserID"].ToString()))
                {
                    userID = ctx.RequestData["UserID"].ToString();
                }
                if (ctx.RequestData["FunctionStartDate"] != null && !string.IsNullOrEmpty(ctx.RequestData["FunctionStartDate"].ToString()))
                {
                    functionStartDate = Convert.ToDateTime(ctx.RequestData["FunctionStartDate"].ToString());
                }
                if (ctx.RequestData["FunctionEndDate"] != null && !string.IsNullOrEmpty(ctx.RequestData["FunctionEndDate"].ToString()))
                {
                    functionEndDate = Convert.ToDateTime(ctx.RequestData["FunctionEndDate"].ToString());
                }
                if (ctx.RequestData["DocNoStart"] != null && !string.IsNullOrEmpty(ctx.RequestData["DocNoStart"].ToString()))
                {
                    docNoStart = ctx.RequestData["DocNoStart"].ToString();
                }
                if (ctx.RequestData["DocNoEnd"] != null && !string.IsNullOrEmpty(ctx.RequestData["DocNoEnd"].ToString()))
                {
                    docNoEnd = ctx.RequestData["DocNoEnd"].ToString();
                }
            }
            // PageSize is read whether or not filter keys are present, and Convert.ToInt32 throws
            // on non-numeric text.
            if (ctx.RequestData.ContainsKey("PageSize"))
            {
                PageSize = Convert.ToInt32(ctx.RequestData["PageSize"]);
            }
        }

        /// <summary>
        /// A non-null ctx uses the request filters. A null ctx, the FindPage path, uses the query
        /// string plus the user's stored where clause. Both paths then share the paging and
        /// formatting below.
        /// </summary>
        private UFTable GetUFTable(AjaxActionContext ctx, string selectFields, string whereOql)
        {
            
            UFTable ufTable = new UFTable();
            if (ctx != null)
            {
                this.GetElementValue(ctx);
                // ComputeDate maps the MinValue default to null. For example, an empty StartTime
                // gives MinValue, then null, so no start bound is sent.
                ufTable = logService.GetLog(
                    false, moduleName, machineName, functionName, userID, ComputeDate(startTime), ComputeDate(endTime), null,null, isAdmin, functionStartDate, functionEndDate, docNoStart, docNoEnd);
            }
            else
            {
                // The where clause is read from a dynamic field on the current user, found by a
                // fixed key, so the user object must also be a Domains.DTO.
                whereOql = ((Domains.DTO)(TPContext.Current.User as UserInfo))
                    .GetDynamicFieldValue("BA016F27-07A9-4441-8602-EFF9FAB997CE").ToString();
                moduleName = base.GetQueryString("ModuleName");
                machineName = base.GetQueryString("MachineName");
                functionName = base.GetQueryString("FunctionName");
                userID = base.GetQueryString("UserID");

                bool isExcludeLogicSystemUser = false;

                string where = null;

                if (!string.IsNullOrEmpty(whereOql))
                {
                    // Any ORDER BY tail is cut off, matched without regard to case. For example,
                    // "Status=1 Order By Time" becomes "Status=1 ".
                    int orderFlag = whereOql.ToLower().IndexOf("order by");

                    if (orderFlag < 0)
                    {
                        where = whereOql;
                    }
                    else
                    {
                        where = whereOql.Substring(0, orderFlag);
                    }
                }

                ufTable = logService.GetLog(isExcludeLogicSystemUser, "", "", "", "", null, null,null, where, isAdmin);
            }


            // Pages are cut on the server. For example, PageIndex 2 and PageSize 20 give rows 40
            // to 59. With 45 rows, endIndex is clipped to 45 and 5 rows are returned. Fewer than
            // 40 rows gives null, while exactly 40 gives an empty page.
            if (ufTable != null && ufTable.Count > 0)
            {
                int startIndex = this.PageIndex * this.PageSize;
                int endIndex = startIndex + this.PageSize;

                if (ufTable.Count < startIndex)
                {
                    return null;
                }

                if (ufTable.Count < endIndex)
                {
                    endIndex = ufTable.Count;
                }
                // String columns are added next to the typed ones so formatted text can replace
                // them later under the original column names.
                DataColumn dataColumn = new DataColumn();
                dataColumn.ColumnName = "Time1";
                dataColumn.DataType = typeof(string);
                ufTable.DataTable.Columns.Add(dataColumn);

                DataColumn operateColumn = new DataColumn();
                operateColumn.ColumnName = "OperateType1";
                operateColumn.DataType = typeof(string);
                ufTable.DataTable.Columns.Add(operateColumn);

                DataColumn functionColumn = new DataColumn();
                functionColumn.ColumnName = "FunctionDate1";
                functionColumn.DataType = typeof(string);
                ufTable.DataTable.Columns.Add(functionColumn);

                // Clone copies only the schema, including the three new columns, so tableTemp
                // starts with no rows and receives just the page.
                DataTable tableTemp = ufTable.DataTable.Clone();
                for (int i = startIndex; i < endIndex; i++)
                {
                    // Time is formatted to the millisecond, for example "2000-01-02 03:04:05.678",
                    // so entries logged close together stay distinct.
                    ufTable.DataTable.Rows[i]["Time1"] = Convert.ToDateTime(ufTable.DataTable.Rows[i]["Time"]).ToString("yyyy-MM-dd HH:mm:ss.fff");

                    // A DBNull FunctionDate goes through Convert.ToString, which returns an empty
                    // string for DBNull, so such rows show a blank date.
                    if(ufTable.DataTable.Rows[i]["FunctionDate"] != DBNull.Value)
                    {
                        ufTable.DataTable.Rows[i]["FunctionDate1"] = TPDateTime.ToString(TPDateTime.DBToDateTime(ufTable.DataTable.Rows[i]["FunctionDate"]));
                    }
                    else
                    {
                        ufTable.DataTable.Rows[i]["FunctionDate1"] = Convert.ToString(ufTable.DataTable.Rows[i]["FunctionDate"]);
                    }
                    // An OperateType of "1" picks the first resource text, and any other value
                    // picks the second.
                    ufTable.DataTable.Rows[i]["OperateType1"] = ufTable.DataTable.Rows[i]["OperateType"].ToString() == "1" ?
                        ResourceHelper.GetResourceValue("SysManage", "SysManage2328") : ResourceHelper.GetResourceValue("SysManage", "SysManage2329");
                    tableTemp.ImportRow(ufTable.DataTable.Rows[i]);
                }
                // The typed originals are removed and the string copies renamed, so the client
                // sees the usual column names holding display text.
                tableTemp.Columns.Remove("Time");
                tableTemp.Columns["Time1"].ColumnName = "Time";
                tableTemp.Columns.Remove("OperateType");
                tableTemp.Columns["OperateType1"].ColumnName = "OperateType";
                tableTemp.Columns.Remove("FunctionDate");
                tableTemp.Columns["FunctionDate1"].ColumnName = "FunctionDate";
                // TotalCount is the full result count, not the page length, so the pager can show
                // every page.
                return new UFTable()
                {
                    DataTable = tableTemp,
                    PagePara = { TotalCount = ufTable.Count }
                };
            }
            return ufTable;
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            base.ExecuteAjaxAction(ctx);
            // After base handling, the request filters are copied into the fields for the later
            // search call to use.
            this.GetElementValue(ctx);
        }

        /// <summary>
        /// The list framework's paging entry point. Passing a null context sends GetUFTable down
        /// the query-string and stored-where path.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            return GetUFTable(null, selectedFields, whereOql);
        }

        [AjaxAction()]
        public void LogManageSimpleSearchAction(AjaxActionContext ctx)
        {
            // The AJAX path reads filters from ctx and returns the formatted current page.
            ctx.ResponseData.Data = this.GetUFTable(ctx, string.Empty, string.Empty);
        }

        /// <summary>
        /// Same rule as in the API log controller: any value at or before the parsed cutoff or at
        /// MinValue becomes null, and null stays null.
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

        /// <summary>
        /// Builds an export table for the current page only, since it calls the paged GetUFTable.
        /// Returns null when there is no page to export.
        /// </summary>
        private DataTable GetDataTable(AjaxActionContext ctx)
        {
            UFTable ufTable = GetUFTable(ctx, string.Empty, string.Empty);
            DataTable dataTable = ufTable == null ? null : ufTable.DataTable;
            if (dataTable != null)
            {
                // Headers come from resource lookups, so their text follows the current language.
                // The same keys are looked up again for each row to address the columns.
                DataTable expTable = new DataTable(ResourceHelper.GetResourceValue("SysManage", "SysLog"));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("SysManage", "SysManage2323"), typeof(string));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("Common", "CommonModule"), typeof(string));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("Common", "CommonFunction"), typeof(string));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("Common", "CommonOperate"), typeof(string));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("SysManage", "SysManage2275"), typeof(string));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("SysManage", "SysManage2270"), typeof(string));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("Common", "CommonTime"), typeof(DateTime));
                expTable.Columns.Add(ResourceHelper.GetResourceValue("SysManage", "SysManage2271"), typeof(string));

                // Each page row is copied field by field into the export layout. Time and
                // OperateType already hold the display strings produced by GetUFTable.
                foreach (DataRow sourceRow in dataTable.Rows)
                {
                    DataRow row = expTable.NewRow();
                    row[ResourceHelper.GetResourceValue("SysManage", "SysManage2323")] = sourceRow["OperateType"];
                    row[ResourceHelper.GetResourceValue("Common", "CommonModule")] = sourceRow["ModuleName"];
                    row[ResourceHelper.GetResourceValue("Common", "CommonFunction")] = sourceRow["FunctionName"];
                    row[ResourceHelper.GetResourceValue("Common", "CommonOperate")] = sourceRow["Operate"];
                    row[ResourceHelper.GetResourceValue("SysManage", "SysManage2275")] = sourceRow["UserName"];
                    row[ResourceHelper.GetResourceValue("SysManage", "SysManage2270")] = sourceRow["MachineName"];
                    row[ResourceHelper.GetResourceValue("Common", "CommonTime")] = sourceRow["Time"];
                    row[ResourceHelper.GetResourceValue("SysManage", "SysManage2271")] = sourceRow["DocNo"];
                    expTable.Rows.Add(row);
                }
                return expTable;
            }
            return dataTable;

        }
    }
}
