/*
 * Drives the page for adding a new accounting year or adjusting an existing one. It builds the
 * form and a grid of periods, answers the page's asynchronous requests, and saves the result
 * through the period service. Each request handler fills the shared field accPeriodList, either
 * from the database, from a generated next year, or from rows posted by the client. FindPage then
 * turns that list into a table, calling Rearrange to mark which rows may be edited, and
 * EditValidate tightens those marks on the table. The mode is fixed by whether the raw URL
 * contains EditYear. SaveAction parses the posted rows, checks them against enable-period limits,
 * and then creates the year or merges the rows into stored periods while a mutex registration is
 * held.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using AjaxPro;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Base;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.UIP.AccountUpgrade;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using System.Collections;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using System.Linq;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.BAP.Web.Base.ModelConfig;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.WebController;

namespace Ufida.T.SM.UIP.SetupAccount
{
    /// <summary>
    /// EntityService returns null, so the grid rows are built here in FindPage from accPeriodList,
    /// and all data access goes through the service fields declared at the end of the class.
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.AccountDurationEdit")]
    public class AccountDurationEditController : ReadonlyListController<IEntityService<Domains.DTO>, Domains.DTO>
    {
        #region  控件声明

        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Button save;
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Button cancel;
        private Label yearLabel;
        private Label periodLabel;
        private Label startDateLabel;
        private Label endDateLabel;
        private DateDropDown startDate;
        private DateDropDown endDate;
        private TextBox year;
        private DropDownList period;
        private DropDownList startPeriod;
        private Label startPeriodLabel;

        #endregion

        #region 页面逻辑变量声明
        /// <summary>
        /// These values are taken from the current request by PrepareData or LoadDataAction and
        /// read by the handlers and by EditValidate. Dates are kept as strings formatted by
        /// TPDateTime.
        /// </summary>
        private string yearValue;
        private string periodValue;
        private string startDateValue;
        private string endDateValue;
        /// <summary>
        /// These hold the row number and end date posted with PeriodRowNumber and EndPeriodDate. If
        /// a request omits those keys they keep their earlier values, which are 0 and
        /// DateTime.MinValue on a fresh instance.
        /// </summary>
        private int currentRowNumber;
        private DateTime currentRowEndDate;
        private string enablePeriodValue;
        private string startDayValue;

        /// <summary>
        /// Starts as true. Rearrange can only lower it to false, as soon as any period it visits is
        /// not editable.
        /// </summary>
        private bool endDateCanEdit = true;// 年末做账，期末调整期间，最后一天//在当前年份范围内期末调整期间默认是可编辑的，其他是不可编辑的

        /// <summary>
        /// Bound to the EditYear query string and kept in a hidden field. InitStartPeriod,
        /// LoadDataAction, SaveAction and the change handlers reassign it, so EditValidate compares
        /// against the year currently being worked on.
        /// </summary>
        [HiddenField, QueryString("EditYear")]
        protected int currentYear = 0;

        [HiddenField]
        protected string lastUpdateTime;

        /// <summary>
        /// Read from the client's IsSave flag. Once it is true, SaveAction takes the Update path
        /// instead of Create, even when the page is in add mode.
        /// </summary>
        protected bool isSave = false; // 标记状态已经被保存至服务器

        /// <summary>
        /// Nullable cache, so the URL is inspected only on the first read of IsAddState.
        /// </summary>
        private bool? isAddState = null;

        [Ufida.T.BAP.Web.Base.Attribute.HiddenField]
        protected string State;

        /// <summary>
        /// The working list of periods that the handlers share with FindPage. It must be assigned
        /// before FindPage runs, because Rearrange and the row loop both read it.
        /// </summary>
        private IList<PeriodDTO> accPeriodList;
        #endregion
        /// <summary>
        /// true-添加会计年 false-调整会计年
        /// </summary>
        private bool IsAddState
        {
            // Any raw URL containing the text EditYear means adjust mode (false); a URL without it
            // means add mode (true). The result is cached after the first read.
            get
            {
                if (!isAddState.HasValue)
                { 
                    if(this.RawUrl.Contains("EditYear"))
                        isAddState = false;
                    else
                        isAddState = true;
                }
                return isAddState.Value;
            }
        }

        public override IEntityService<Domains.DTO> EntityService
        {
            get
            {
                return null;
            }
        }
        protected override void SetState() { }
        /// <summary>
        /// Picks one of two resource strings depending on the mode; MenuTitle reuses the same
        /// value.
        /// </summary>
        protected override string PageTitle
        {
            get
            {
                if(!IsAddState)
                    return ResourceHelper.GetResourceValue("Account", "Account2029");
                else
                    return ResourceHelper.GetResourceValue("Account", "Account2028");
            }
        }

        public override string MenuTitle
        {
            get { return PageTitle; }
        }

        /// <summary>
        /// Runs the base initialisation first, then assigns this page's own UI-function object and
        /// a NonClientContext.
        /// </summary>
        protected override void Init(ControllerContext context)
        {
            base.Init(context);
            UiFunction = new Ufida.T.BAP.Web.CustomItemUiFunction();
            ClientContext = new NonClientContext();
        }

        /// <summary>
        /// Looks controls up by id. The Dictionary indexer throws KeyNotFoundException for an
        /// absent id, and "as" yields null for a control of another type. Later methods such as
        /// InitCulture and InitStartPeriod dereference these fields without null checks.
        /// </summary>
        protected override void CollectControls(Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.Control> viewControls)
        {
            base.CollectControls(viewControls);
            yearLabel = viewControls["yearLabel"] as Label;
            periodLabel = viewControls["periodLabel"] as Label;
            year = viewControls["year"] as TextBox;
            period = viewControls["period"] as DropDownList;
            yearLabel = viewControls["yearLabel"] as Label;
            startDateLabel = viewControls["startDateLabel"] as Label;
            startDate = viewControls["startDate"] as DateDropDown;
            endDateLabel = viewControls["endDateLabel"] as Label;
            endDate = viewControls["endDate"] as DateDropDown;
            startPeriodLabel = viewControls["startPeriodLabel"] as Label;
            startPeriod = viewControls["startPeriod"] as DropDownList;
            save = viewControls["save"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
            cancel = viewControls["cancel"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
        }

        /// <summary>
        /// Adds the page script that holds the grid callbacks named in InitGrid, plus its
        /// stylesheet, after the base files.
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/SetupAccount/js/AccountDurationEdit.js");
            AddStyleFile("~/SM/SetupAccount/style/Style.css");
        }

        /// <summary>
        /// Depends on CollectControls having filled every label and button field used here.
        /// </summary>
        protected override void InitCulture()
        {
            yearLabel.Text = GetGlobalResourceObject("Account", "Account1190").ToString();
            periodLabel.Text = GetGlobalResourceObject("Account", "Account2034").ToString(); //期间个数(不含调整期)
            startDateLabel.Text = GetGlobalResourceObject("Account", "Account20252").ToString();
            endDateLabel.Text = GetGlobalResourceObject("Account", "Account20262").ToString();
            startPeriodLabel.Text = GetGlobalResourceObject("Account", "Account1192").ToString();   // 启用期间：
            cancel.Text = GetGlobalResourceObject("Common", "CommonCancel").ToString();   // 取消(C)
            save.Text = GetGlobalResourceObject("Common", "CommonSave").ToString();       // 保存(A)
        }

        public override void SetPageSize()
        {
            //隐藏分页工具条
        }

        /// <summary>
        /// Left empty because the grid columns are built in InitGrid instead.
        /// </summary>
        protected override void InitColumnSet()
        {
        }

        protected override Unit GridHeight
        {
            get { return Unit.Pixel(320); }
        }

        /// <summary>
        /// Runs base setup first, then fills the two dropdowns. InitStartPeriod also re-reads
        /// EditYear into currentYear.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            InitControlVisibleByVersionType();
            InitPeriodList();
            InitStartPeriod();
        }

        private void InitControlVisibleByVersionType()
        {
        }

		#region 页面初始化的时候 加载期间个数，启用期间 的下拉列表
        /// <summary>
        /// 初始化期间个数下拉列表
        /// </summary>
        private void InitPeriodList()
        {
            // The loop bound is exclusive, so the period-count dropdown offers exactly the five
            // values 12, 13, 14, 15 and 16.
            List<int> list = new List<int>();
            for (int i = 12; i < 17; i++)
            {
                list.Add(i);
            }
            period.DataSource = list;
            period.DataBind();
        }

        /// <summary>
        /// 初始化启用期间下拉列表
        /// </summary>
        private void InitStartPeriod()
        {
            //取修改的那条记录年份数
            currentYear = HttpGetter.GetInt("EditYear");
            //取启用年份
            int enableYear = periodService.GetEnableYear();
            //取启用期间
            int enablePeriod = periodService.GetEnablePeriod(enableYear);
            //修改的年份数
            string year = currentYear.ToString();
            //取修改那年期间个数
            int periodNum = periodService.GetPeriodNum(currentYear);
            //变更启用期间是否可编辑
            bool canChange = functionService.CanAllFunctionEnableChange();

            // 期间已经做过期末处理时不能修改启用期间
            var isTerminalProcessed = periodService.GetPeriodOnlyList(currentYear).Any(m => ((m.FiTerminalState != (int)PeriodTerminalState.eNoStop && m.FiTerminalState != (int)PeriodTerminalState.eEndLock) || (m.BizTerminalState != (int)PeriodTerminalState.eNoStop && m.BizTerminalState != (int)PeriodTerminalState.eEndLock)));
            // The start period stays changeable only if the function service allows it and no
            // period of the year has a financial or business terminal state other than eNoStop or
            // eEndLock.
            canChange = canChange && !isTerminalProcessed;
            
            List<int> list = new List<int>();
            // Only the enable year gets a start-period choice; the years are compared as strings.
            // For example, if periodNum is 13 the list holds 1 to 13.
            if (year == enableYear.ToString())
            {
                //创建启用期间下拉列表
                for (int i = 1; i <= periodNum; i++)
                {
                    list.Add(i);
                }
                startPeriod.DataSource = list;
                startPeriod.DataBind();
                // The list starts at 1, so the index is the enable period minus one. For example,
                // enable period 3 selects value "3" at index 2.
                startPeriod.SelectedValue = enablePeriod.ToString();
                startPeriod.SelectedIndex = enablePeriod - 1;
                startPeriod.Enabled = canChange;
            }            
            else
            {
                // For every other year both the dropdown and its label are hidden.
                startPeriod.Visible = false;
                startPeriodLabel.Visible = false;
            }
        }
        #endregion 页面初始化的时候 加载期间个数，启用期间 的下拉列表

        /// <summary>
        /// Of the visible columns only endDate can be edited. The hidden editable column carries
        /// the per-row flag that FindPage writes and EditValidate adjusts. The two callback strings
        /// are names of functions in the page script.
        /// </summary>
        protected override void InitGrid()
        {
            Grid.ShowRowCheckBox = false;
            Grid.RowHeaderVisible = false;
            Grid.ReadOnly = false;
            Grid.AfterLoadGrid = "AfterGridLoad";
            Grid.OnValueChange = "BodyValueChanged";
            TongColumn periodNumber = new TongColumn("periodNumber", GetGlobalResourceObject("Account", "Account2022").ToString());
            periodNumber.ReadOnly = true;
            DateColumn startDate = new DateColumn("startDate", GetGlobalResourceObject("Account", "Account2025").ToString());
            startDate.ReadOnly = true;
            startDate.ColumnType = "DateDropDown";
            startDate.DataType = "System.DateTime";
            DateColumn endDate = new DateColumn("endDate", GetGlobalResourceObject("Account", "Account2026").ToString());
            endDate.DataType = "System.DateTime";
            endDate.ColumnType = "DateDropDown";
            TongColumn editable = new TongColumn("editable", "editable");
            editable.Visible = false;
            Grid.Columns.Add(periodNumber);
            Grid.Columns.Add(startDate);
            Grid.Columns.Add(endDate);
            Grid.Columns.Add(editable);
        }

        /// <summary>
        /// Both parameters are ignored; the table is built entirely from accPeriodList. Besides the
        /// grid columns, it also carries status and the two terminal states, which EditValidate
        /// reads.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            //生成一个空表格
            UFTable DataSource = new UFTable();
            DataSource.DataTable = new System.Data.DataTable();
            // Must come before the row loop, because the loop reads the editableHidden value that
            // Rearrange writes on each item. A null accPeriodList throws a NullReferenceException
            // here.
            Rearrange(accPeriodList);
            System.Data.DataColumn periodNumberColumn = new System.Data.DataColumn("periodNumber");
            System.Data.DataColumn startDateColumn = new System.Data.DataColumn("startDate");
            System.Data.DataColumn endDateColumn = new System.Data.DataColumn("endDate");
            System.Data.DataColumn editableColumn = new System.Data.DataColumn("editable");
            System.Data.DataColumn statusCol = new System.Data.DataColumn("status");
            System.Data.DataColumn bizTerminalStateCol = new System.Data.DataColumn("BizTerminalState");
            System.Data.DataColumn fITerminalStateCol = new System.Data.DataColumn("FiTerminalState");
            
            //向表格中添加列
            DataSource.DataTable.Columns.Add(periodNumberColumn);
            DataSource.DataTable.Columns.Add(startDateColumn);
            DataSource.DataTable.Columns.Add(endDateColumn);
            DataSource.DataTable.Columns.Add(editableColumn);
            DataSource.DataTable.Columns.Add(statusCol);
            DataSource.DataTable.Columns.Add(bizTerminalStateCol);
            DataSource.DataTable.Columns.Add(fITerminalStateCol);
                
            //循环生成记录
            foreach (var item in accPeriodList)
            {
                // Each period becomes one row with every value stored as a string.
                System.Data.DataRow newRow = DataSource.DataTable.NewRow();

                newRow["periodNumber"] = item.CurrentPeriod.ToString();
                newRow["startDate"] = TPDateTime.ToString(item.BeginDate);
                newRow["endDate"] = TPDateTime.ToString(item.EndDate);
                // 对单位非做账期间的处理 TFS96790
                newRow["editable"] = item.GetFieldValue("editableHidden").ToString().ToLowerInvariant();

                newRow["status"] = item.Status.ToString();
                newRow["BizTerminalState"] = item.BizTerminalState.ToString();
                newRow["FiTerminalState"] = item.FiTerminalState.ToString();

                //向表格中添加一行记录
                DataSource.DataTable.Rows.Add(newRow);
            }
            return DataSource;
        }

        /// <summary>
        /// 修改会计期间form修改时验证
        /// </summary>
        /// <param name="ctx"></param>
        private void EditValidate(AjaxActionContext ctx)
        {
            // Each of these is null when no period of that kind has been terminal-processed; the
            // blocks below replace null with a placeholder.
            PeriodDTO latestBizTerminalProcessedPeriod = periodService.GetLatestTerminalProcessedPeriod("Biz");
            PeriodDTO latestFiTerminalProcessedPeriod = periodService.GetLatestTerminalProcessedPeriod("FI");
            int enableYear = periodService.GetEnableYear();
            int enablePeriod = periodService.GetEnablePeriod();
            int currentEditYear = currentYear;
            functionService.HasFunctionRef(currentEditYear);
            bool canFunctionChange = CanAllFunctionEnableChange();
            // TFS 95138 前端N+1年已有单据情况下不影响N年期间的弹出框中期间设置保存产生业务和财务拿期间不同步
            if (latestBizTerminalProcessedPeriod == null)
            {
                //业务检测期间不存在合理
                latestBizTerminalProcessedPeriod = new PeriodDTO();
                // The placeholder sits in the year before the enable year, so it matches the
                // edited year only when that year is enableYear - 1.
                latestBizTerminalProcessedPeriod.CurrentYear = enableYear - 1;
                latestBizTerminalProcessedPeriod.CurrentPeriod = 1;

            }
            if (latestFiTerminalProcessedPeriod == null)
            {
                //财务检测期间不存在合理
                latestFiTerminalProcessedPeriod = new PeriodDTO();
                latestFiTerminalProcessedPeriod.CurrentYear = enableYear - 1;
                latestFiTerminalProcessedPeriod.CurrentPeriod = 1;
            }
            // processedPeriod is -1 when nothing applies. Otherwise it becomes the largest of the
            // business processed period and the financial processed period (each only if it lies
            // in the edited year) and the enable period (if the edited year is the enable year).
            // For example, business 4, financial 6 and enable period 2, all in the edited year,
            // give 6.
            int processedPeriod = -1;
            if (latestBizTerminalProcessedPeriod.CurrentYear == currentEditYear)
            {
                processedPeriod = latestBizTerminalProcessedPeriod.CurrentPeriod;
            }
            if ((latestFiTerminalProcessedPeriod.CurrentYear == currentEditYear) && (latestFiTerminalProcessedPeriod.CurrentPeriod > processedPeriod))
            {
                processedPeriod = latestFiTerminalProcessedPeriod.CurrentPeriod;
            }

            if ((enableYear == currentEditYear) && (enablePeriod > processedPeriod))
            {
                processedPeriod = enablePeriod;
            }

            #region 期初年份的已结账的年份起始日期及结束日期不要被修改
            bool isExistAccountingYear = periodService.IsExistAccountingYear(currentEditYear + 1);//是否已经生成了当前年+1的会计年（为了处理小于或等于当前年的年份字段是否可编辑）。
            if ((!isExistAccountingYear) && (latestBizTerminalProcessedPeriod.CurrentYear != currentEditYear) && (latestFiTerminalProcessedPeriod.CurrentYear != currentEditYear))
            {
                ctx.ResponseData.Infomation["EndDateState"] = "ReadOnly";
            }
            else
            {
                //期初年份或者年份小于当前年份的年份字段不允许修改
                ctx.ResponseData.Infomation["EndDateState"] = "ReadOnly";
            }
            #endregion

            // The caller must have put FindPage's table into ResponseData.Data before calling this
            // method; every action here assigns Data first.
            UFTable table = ctx.ResponseData.Data as UFTable;
            //未开启总账时时，年末调整累进期间不能编辑
            if (!canFunctionChange)
            {
                for (int i = 0; i < table.Count; i++)
                {
                    if (table[i]["editable"].ToString().ToLower() == "false"
                        || processedPeriod > (i + 1)
                        || i == table.Count - 1) // 设置最后一行（年结行不能编辑） TFS 96790
                    {
                        table[i]["editable"] = "false";
                    }
                }
            }
            else
            {
                //外来数据开启了总账情况下，如果绝大数据，期间末行，开启期间之前行变更不可编辑;
                //另外需要和结账单的逻辑保持一致
                int stopedWorkflowPeriodIndex = -1;
                for (int i = 0; i < table.Count; i++)
                {
                    if (table[i]["BizTerminalState"].ToString() == "1" ||
                        table[i]["FiTerminalState"].ToString() == "1")
                    {
                        stopedWorkflowPeriodIndex = i;
                        break;
                    }
                }
                for (int i = 0; i <= stopedWorkflowPeriodIndex; i++)
                {
                    table[i]["editable"] = "false";
                }
                for (int i = stopedWorkflowPeriodIndex + 1; i < table.Count; i++)
                {
                    table[i]["editable"] = "true";
                }
            }
            //只有一行0的情况下当天要求可编辑 
            if (table.Count == 1)
            {
                DateTime currDate = UserInfo.LoginDate;
                if (string.IsNullOrEmpty(startDateValue))
                    return;
                else if(currDate >= DateTime.Parse(startDateValue) && currDate <= DateTime.Parse(endDateValue))
                {
                    ctx.ResponseData.Infomation["EndDateState"] = "ReadOnly";
                }
            }
            // Assumes the table has at least one row. The final row is locked on every path that
            // reaches this line.
            table[table.Count - 1]["editable"] = "false";//最后一行0的不可编辑
        }
        
        /// <summary>
        /// 重新安排从数据库取出来的数据，修改是否允许修改的属性
        /// </summary>
        /// <param name="dtoList"></param>
        private void Rearrange(IList<PeriodDTO> dtoList)
        {
            string enableYear = periodService.GetEnableYear().ToString();
            string enablePeriod = periodService.GetEnablePeriod().ToString();
            DateTime min = DateTime.MinValue;
            //上年年初大于下年的会计期
            for (int i = dtoList.Count - 2; i >= 0; i--)
            {
                if (dtoList[i + 1].IsEnable == false || dtoList[i].BeginDate < min)
                {
                    dtoList[i].IsEnable = false;
                }
            }
            //检测默认到月末是否允许修改
            bool isEditable = true;
            // A period is editable only when it is enabled and neither its business nor its
            // financial terminal-closing flag is set. The flag is stored as the string "True" or
            // "False" in editableHidden.
            foreach (var item in dtoList)
            {
                //检测到年末对单位账期和做账没有关系，但年末调整累进期间不可编辑,此处赋值不一致无影响，以下判断的最后一行，强制为不可编辑
                isEditable = !item.IsBizTerminalClosing
                    && !item.IsFITerminalClosing && item.IsEnable == true;
                if (!isEditable)
                    endDateCanEdit = false;
                item.SetFieldValue("editableHidden", isEditable.ToString()); //之前名字为termEnable，修改为Editable，含义一样
            }
        }

        //收集数据
        private void PrepareData(AjaxActionContext ctx)
        {
            yearValue = ctx.RequestData["Year"].ToString();
            // When the client sends no period count, it defaults to "12".
            if (ctx.RequestData["Period"] != null)
                periodValue = ctx.RequestData["Period"].ToString();
            else
                periodValue = "12";
            // The year end is derived as one year after the start, minus one day. For example, a
            // start on the first day of a month gives an end on the last day of the previous month
            // one year later. If StartDate is absent, both date fields keep their earlier values.
            if (ctx.RequestData["StartDate"] != null)
            {
                startDateValue = ctx.RequestData["StartDate"].ToString();
                endDateValue = TPDateTime.ToString(TPDateTime.ToDateTime(startDateValue).AddYears(1).AddDays(-1));
            }
            enablePeriodValue = periodService.GetEnablePeriod().ToString();
            if (ctx.RequestData.ContainsKey("PeriodRowNumber"))
            {
                currentRowNumber = int.Parse(ctx.RequestData["PeriodRowNumber"].ToString());
            }
            if (ctx.RequestData.ContainsKey("EndPeriodDate"))
            {
                currentRowEndDate = Convert.ToDateTime(ctx.RequestData["EndPeriodDate"]);
            }
            if (ctx.RequestData.ContainsKey("PeriodList"))
            {
                // Each posted string has the form "period,begin,end,isEnable". The rows keep their
                // posted order and all take the posted year; a malformed part makes Convert or
                // bool.Parse throw.
                var items = (string[])JsonHelper.AjaxProDeSerialize(ctx.RequestData["PeriodList"].ToString(), typeof(string[]));
                IList<PeriodDTO> dtoList = new List<PeriodDTO>();
                foreach (var item in items)
                {
                    var c = item.Split(',');
                    PeriodDTO dto = new PeriodDTO();
                    dto.CurrentYear = int.Parse(yearValue);
                    dto.CurrentPeriod = Convert.ToInt32(c[0]);
                    dto.BeginDate = Convert.ToDateTime(c[1]);
                    dto.EndDate = Convert.ToDateTime(c[2]);
                    dto.IsEnable = bool.Parse(c[3]);
                    dtoList.Add(dto);
                }
                accPeriodList = dtoList;
            }
        }

        /// <summary>
        /// These Ajax methods are thin wrappers that expose service values to the page script.
        /// GeStartPeriod returns the enable period of the enable year.
        /// </summary>
        [AjaxMethod]
        public bool CanAllFunctionEnableChange()
        {
            return functionService.CanAllFunctionEnableChange();
        }

        [AjaxMethod]
        public int GetMinStartPeriod()
        {
            return accountOptionService.GetMinEnablePeriod();
        }

        [AjaxMethod]
        public int GetMaxStartPeriod()
        {
            return accountOptionService.GetMaxEnablePeriod();
        }

        [AjaxMethod]
        public int GeStartPeriod()
        {
            int enableYear = periodService.GetEnableYear();
            return periodService.GetEnablePeriod(enableYear);
        }

        #region 异步请求
        #region 载入初始数据

        /// <summary>
        /// Serves the initial load. In edit mode it reads the stored year; in add mode it generates
        /// the year after the highest one on record. Either way it fills the header values and the
        /// grid, then applies EditValidate.
        /// </summary>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext ctx)
        {
            //修改
            if(!IsAddState)
            {
                 // In edit mode the year comes from the request data, not from the query-string
                 // binding.
                 currentYear = int.Parse(ctx.RequestData["EditYear"].ToString());
                 yearValue = currentYear.ToString();
                 periodValue = periodService.GetPeriodNum(currentYear).ToString();
                 startDateValue = TPDateTime.ToString(periodService.GetFirstPeriodInfo(currentYear).BeginDate);
                 endDateValue = TPDateTime.ToString(periodService.GetYearMaxDate(currentYear));
                 accPeriodList = periodService.GetPeriodInfoList(currentYear);
                 foreach (var accPeriod in accPeriodList)
                 {
                     // Periods read from the database are marked Original, because nothing has
                     // been changed yet.
                     accPeriod.Status = DTOStatus.Original;
                 }
            }
            else
            {//新增
                // Scans every stored year for the largest CurrentYear.
                int maxYear = 0;
                IList dataSource = periodService.GetYears().DataTable.DefaultView;
                foreach (System.Data.DataRowView row in dataSource)
                {
                    int year = int.Parse(row["CurrentYear"].ToString());
                    if (year > maxYear)
                    {
                        maxYear = year;
                    }
                }
                // Generation is given the highest existing year, and the increment afterwards
                // makes the new year one more than that. For example, if years up to N are stored,
                // the page shows year N+1.
                accPeriodList = periodService.GenerateNextYearPeriod(maxYear);
                maxYear ++;
                yearValue = maxYear.ToString();
                currentYear = maxYear;
                // The period count and the year's start and end dates are taken from the generated
                // list's size and its first and last entries.
                periodValue = accPeriodList.Count.ToString();
                startDateValue = TPDateTime.ToString(accPeriodList[0].BeginDate);
                endDateValue = TPDateTime.ToString(accPeriodList[accPeriodList.Count - 1].EndDate);
                foreach (var accPeriod in accPeriodList)
                {
                    accPeriod.Status = DTOStatus.New;
                }
            }
            // Data is set before EditValidate is called, because EditValidate reads it back as a
            // UFTable.
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
            ctx.ResponseData.Infomation["year"] = yearValue;
            ctx.ResponseData.Infomation["period"] = periodValue;
            ctx.ResponseData.Infomation["startDate"] = startDateValue;
            ctx.ResponseData.Infomation["endDate"] = endDateValue;
            EditValidate(ctx);
        }
        #endregion

        #region 会计期间个数列表值改变响应

        [AjaxAction]
        public void PeriodListChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);
            // By default the fixed boundary is the day before the first period begins.
            DateTime readOnlyEndDate = accPeriodList[0].BeginDate.AddDays(-1);
            IList<PeriodDTO> updatedPeroidList = new List<PeriodDTO>();
            
            //此处修改是否可编辑的输入框是不是可用
            if (accPeriodList.Count != 1)
            {
                for(int i=0;i<(accPeriodList.Count-1);i++)
                {
                    PeriodDTO period = (PeriodDTO)accPeriodList[i];
                    if (period.IsEnable)
                        break;
                    if (!period.IsEnable)
                    {
                        updatedPeroidList.Add(period);
                        readOnlyEndDate = period.EndDate;
                    }
                }
            }
            IDictionary<string, object> paramDic = new Dictionary<string, object>();
            paramDic.Add("ChengedPeriodEndDate", readOnlyEndDate);
            // The kept periods are passed along with the remaining count, which is the chosen
            // period count minus the kept count. The boundary goes in as ChengedPeriodEndDate, and
            // the result replaces accPeriodList.
            accPeriodList = periodService.GeneratePeriodsWhenEndDateChange(updatedPeroidList, int.Parse(yearValue), int.Parse(periodValue) - updatedPeroidList.Count, updatedPeroidList.Count,
                Convert.ToDateTime(startDateValue), Convert.ToDateTime(endDateValue),paramDic);
            // Keeps EditValidate's year comparisons on the posted year.
            currentYear = int.Parse(yearValue);
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
            EditValidate(ctx);
        }
        #endregion

        #region 会计期间个数下拉列表值改变响应
        [AjaxAction]
        public void PeriodChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);
            int yearValue = int.Parse(this.yearValue);
            int periodValue = int.Parse(this.periodValue);
            DateTime startDateValue = DateTime.Parse(this.startDateValue);
            DateTime endDateValue = DateTime.Parse(this.endDateValue);
            // The changed row number splits the count. For example, with 12 periods and row 5
            // changed, the service receives 7 remaining periods and 5 as the row count, together
            // with that row's new end date.
            int rowNumberValue = currentRowNumber;
            DateTime endDateValue2 = currentRowEndDate; 
            IDictionary<string, object> paramDic = new Dictionary<string, object>();
            paramDic.Add("ChengedPeriodEndDate", endDateValue2);
            accPeriodList = periodService.GeneratePeriodsWhenEndDateChange(accPeriodList, yearValue, periodValue - rowNumberValue, rowNumberValue,
                startDateValue, endDateValue,paramDic);
            // If regeneration leaves the last period ending on another day than the year end from
            // PrepareData, its end date is forced onto the year end.
            if (accPeriodList[accPeriodList.Count - 1].EndDate.Subtract(endDateValue).Days != 0)
            {
                accPeriodList[accPeriodList.Count - 1].EndDate = endDateValue;
            }
            foreach (var item in accPeriodList)
            {
                // Every regenerated period is marked Original before the table is rebuilt.
                item.Status = DTOStatus.Original;
            }
            currentYear = yearValue;
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
            EditValidate(ctx);
        }
        #endregion

        #region 会计期间的结束日期改变
        [AjaxAction]
        public void YearEndDateChangedAction(AjaxActionContext ctx)
        {
            // These locals shadow the fields and PrepareData is not called, so the field values
            // and currentYear are left as they were. EditValidate therefore works with those
            // earlier values.
            string yearValue = ctx.RequestData["Year"].ToString();
            string periodValue = ctx.RequestData["Period"].ToString();
            string startDateValue = ctx.RequestData["StartDate"].ToString();
            string endDateValue = ctx.RequestData["EndDate"].ToString();
            // The whole year is regenerated from the posted period count and the posted start and
            // end dates.
            accPeriodList = periodService.GenerateAccPeriods(Convert.ToInt32(yearValue), Convert.ToInt32(periodValue),
                Convert.ToDateTime(startDateValue), Convert.ToDateTime(endDateValue));
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
            EditValidate(ctx);
        }
        #endregion

        #region 保存数据
        /// <summary>
        /// 保存数据
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void SaveAction(AjaxActionContext ctx)
        {
            // The period rows use the same "period,begin,end,isEnable" format that PrepareData
            // parses.
            string[] items = (string[])JsonHelper.AjaxProDeSerialize(ctx.RequestData["PeriodList"].ToString(), typeof(string[]));
            int startPeriod = 0;
            int year = int.Parse(ctx.RequestData["Year"].ToString());
            // When the client sends no start period it stays 0, which later leaves the stored
            // enable period untouched.
            if (ctx.RequestData.ContainsKey("StartPeriod"))
            {
                startPeriod = Convert.ToInt32(ctx.RequestData["StartPeriod"]);
            }

            // A start period above the value from GetMinStartPeriod aborts the save with an
            // exception before anything is written.
            var minStartPeriod = this.GetMinStartPeriod();
            if (startPeriod > minStartPeriod)
            {
                throw new Exception("请修改功能启用的期间不小于" + minStartPeriod);
            }

            currentYear = year;
            IList<PeriodDTO> periodsFromClient = new List<PeriodDTO>();

            foreach (string c in items)
            {
                var columns = c.Split(',');
                PeriodDTO dto = new PeriodDTO();
                dto.CurrentYear = year;
                dto.CurrentPeriod = Convert.ToInt32(columns[0]);
                dto.BeginDate = Convert.ToDateTime(columns[1]);
                dto.EndDate = Convert.ToDateTime(columns[2]);
                dto.IsEnable = bool.Parse(columns[3]);
                periodsFromClient.Add(dto);
            }

            // There must be at least as many posted rows as the largest enable period. For
            // example, a maximum of 14 with 13 rows throws an exception.
            var maxStartPeriod = GetMaxStartPeriod();
            if (periodsFromClient.Count < maxStartPeriod)
            {
                throw new Exception("期间个数不能小于功能启用的最大会计期间！");
            }
            if (ctx.RequestData.ContainsKey("IsSave"))
            {
                isSave = bool.Parse(ctx.RequestData["IsSave"].ToString());
            }

            var periodsFromDB = periodService.GetPeriodInfoList(year);

            // In add mode, before the first save, finding stored periods for this year means the
            // year already exists, so the save is refused.
            if (periodsFromDB.Count > 0 && IsAddState && !isSave)
            {
                throw new Exception("会计期间不能重复!");
            }

            // The function is registered for this URL and business code before any writes. The
            // finally block logs it out whether the save succeeds or throws.
            var mutex = ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>();
            mutex.RegisterFunction(RawUrl, BusinessCode);

            try
            {
                // The create path writes the periods, then adds an AccountYear enum item named and
                // coded by the year. It does this only when the enum exists and no item for the
                // year exists yet.
                if (IsAddState && !isSave)
                {
                    this.Create(periodsFromClient);
                    var enumService = ServiceFactory.getService<IEnumService>();
                    var enumObj = enumService.getEnumByName("AccountYear");
                    var ei = enumService.getEnumItembyEnumNameItemName("AccountYear", year.ToString());
                    if (null == ei)
                    {
                        if (null != enumObj)
                        {
                            // 自动新增AccountYear数据项
                            ei = new EnumItem();
                            ei.Name = ei.Code = year.ToString();
                            ei.Position = 0;
                            ei.CustomUse = false;
                            ei.EnumId = enumObj.Id;

                            enumService.addEnumValue(enumObj.Id, ei);
                        }
                    }
                }
                else
                {
                    // Every other case merges the posted rows into the stored periods.
                    this.Update(periodsFromClient, periodsFromDB, startPeriod);
                }
                isSave = true;
                ctx.ResponseData.Infomation["IsSave"] = true;
                
                //上传修改记录时间
                var dtoLastUpdateTime = accountOptionService.GetAccountInfo(string.Empty, "LastPeriodUpdateTime");
                dtoLastUpdateTime.Value = DateTime.Now.Ticks.ToString();
                accountOptionService.UpdateAccInformation(dtoLastUpdateTime);
                string dsName = TPContext.Current.User.DataSource;
                ServiceFactory.getService<Ufida.T.SM.Interface.ISMRetailService>()
                          .IsOpenBCRetailByDsName(dsName);
                var newRetailService = ServiceFactory.getService<Ufida.T.RE.Interface.INewRetail>();
                newRetailService.NotifyRetailTerminaPeriodChanged();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                mutex.LogoutFunction(RawUrl, BusinessCode);
            }
            // These steps run only after the mutex has been released without an exception.
            isSave = true;
            AjaxEnumService.Refresh();
            ctx.ResponseData.Infomation["IsSave"] = true;
        }
        /// <summary>
        /// Inserts the whole list as new periods.
        /// </summary>
        private void Create(IList<PeriodDTO> periodsFromClient)
        {
            periodService.Creates(periodsFromClient);
        }
        /// <summary>
        /// 更新期间数据
        /// </summary>
        /// <param name="periodsFromClient">从前端获取的数据</param>
        /// <param name="periodsFromDB">数据库中的数据</param>
        private void Update(IList<PeriodDTO> periodsFromClient, IList<PeriodDTO> periodsFromDB, int startPeriod = 0)
        {
            IList<PeriodDTO> dtoList = new List<PeriodDTO>();
            // The enable year and period are read from the account options and guard against
            // changes that reach before the enable point.
            int enableYear = (int)accountOptionService.GetAccValue(typeof(System.Int32), "EnableYear");
            int enablePeriod = (int)accountOptionService.GetAccValue(typeof(System.Int32), "EnablePeriod");
            // Marks each stored period with editableHidden, so the editability check below can
            // read it.
            Rearrange(periodsFromDB);
            foreach (PeriodDTO periodDTO in periodsFromClient)
            {
                PeriodDTO dbPeriod = null;
                // Client rows are matched to stored rows by period number. A client row with no
                // stored match gets a fresh DTO, whose default dates differ from the posted ones,
                // so it is marked Updated.
                foreach (PeriodDTO dto in periodsFromDB)
                {
                    if (dto.CurrentPeriod == Convert.ToInt32(periodDTO.CurrentPeriod))
                    {
                        dbPeriod = dto;
                        break;
                    }
                }
                if (dbPeriod == null)
                {
                    dbPeriod = new PeriodDTO();
                }
                //更改日期
                if (dbPeriod.CurrentYear != Convert.ToInt32(periodDTO.CurrentYear))
                {
                    // Uses currentYear, which SaveAction set to the same year it gave every client
                    // row.
                    dbPeriod.CurrentYear = Convert.ToInt32(currentYear);
                    dbPeriod.Status = DTOStatus.Updated;
                }
                if (dbPeriod.CurrentPeriod != Convert.ToInt32(periodDTO.CurrentPeriod))
                {
                    dbPeriod.CurrentPeriod = Convert.ToInt32(periodDTO.CurrentPeriod);
                    dbPeriod.Status = DTOStatus.Updated;
                }
                if (dbPeriod.BeginDate.Date.CompareTo(Convert.ToDateTime(periodDTO.BeginDate).Date) != 0)
                {
                    dbPeriod.BeginDate = Convert.ToDateTime(periodDTO.BeginDate.Date);
                    dbPeriod.Status = DTOStatus.Updated;
                }
                if (dbPeriod.EndDate.Date.CompareTo(Convert.ToDateTime(periodDTO.EndDate).Date) != 0)
                {
                    dbPeriod.EndDate = Convert.ToDateTime(periodDTO.EndDate.Date);
                    dbPeriod.Status = DTOStatus.Updated;
                }
                // A changed period before the enable point is rejected. For example, with enable
                // year Y and enable period 3, a change to period 2 of Y throws
                // SM_AccountingPeriod_001.
                if (dbPeriod.Status == DTOStatus.Updated)
                {
                    if (dbPeriod.CurrentYear < enableYear || (dbPeriod.CurrentYear == enableYear && dbPeriod.CurrentPeriod < enablePeriod))
                    {
                        throw new BusinessException("SM_AccountingPeriod_001");
                    }
                }
                // A changed period that Rearrange marked "False" throws SM_AccountingPeriod_004.
                if (dbPeriod.Status == DTOStatus.Updated)
                {
                    if (dbPeriod.GetFieldValue("editableHidden") == false.ToString()) //之前名字为termEnable，修改为Editable，含义一样
                    {
                        throw new BusinessException("SM_AccountingPeriod_004");
                    }
                }
                dtoList.Add(dbPeriod);
            }
            // Terminal states are rewritten only when no period carries a state other than eNoStop
            // or eEndLock. Periods below startPeriod become eEndLock and the rest become eNoStop.
            // For example, startPeriod 4 locks periods 1 to 3, and startPeriod 0 leaves every
            // period at eNoStop.
            if (!dtoList.Any(m => ((m.FiTerminalState != (int)PeriodTerminalState.eNoStop && m.FiTerminalState != (int)PeriodTerminalState.eEndLock) 
                                    || (m.BizTerminalState != (int)PeriodTerminalState.eNoStop && m.BizTerminalState != (int)PeriodTerminalState.eEndLock))))
            {
                foreach (var item in dtoList)
                {
                    if (item.CurrentPeriod < startPeriod)
                    {
                        item.FiTerminalState = (int)PeriodTerminalState.eEndLock;
                        item.BizTerminalState = (int)PeriodTerminalState.eEndLock;
                    }
                    else
                    {
                        item.FiTerminalState = (int)PeriodTerminalState.eNoStop;
                        item.BizTerminalState = (int)PeriodTerminalState.eNoStop;
                    }
                }
                // A positive start period is saved as the EnablePeriod account option and also
                // passed to the account service for the current data source.
                if (startPeriod > 0)
                {
                    AccInformationDTO accInformationDTO = accountOptionService.GetAccountInfo("EnablePeriod");
                    accInformationDTO.Value = startPeriod.ToString();
                    accountOptionService.Update(accInformationDTO);
                    var service = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
                    service.UpdateAccountDuration(UserInfo.DataSource, startPeriod);
                }
            }
            // Writes every merged row, including the ones that are unchanged.
            periodService.Updates(dtoList);
        }
        #endregion
        #endregion
        #region 变量声明
        /// <summary>
        /// 会计期间服务接口
        /// </summary>
        private IPeriodService periodService = ServiceFactory.getService<IPeriodService>();

        /// <summary>
        /// 账套选项服务接口
        /// </summary>
        private IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();

        /// <summary>
        /// 功能启用验证
        /// </summary>
        private IFunctionEnable functionService = ServiceFactory.getService<IFunctionEnable>();

        /// <summary>
        /// Plain pair of start and end times held in public fields.
        /// </summary>
        public class DateTimePeriod
        {
            public DateTime StartDateTime;
            public DateTime EndDateTime;
        }
        #endregion
    }


}
