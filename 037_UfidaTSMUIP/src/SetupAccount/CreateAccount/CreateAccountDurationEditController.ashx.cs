/*
 * Drives the accounting-period step of account creation: a grid of periods for one fiscal year,
 * with header fields for the year, the number of periods (12 to 16), the year's start and end
 * dates and the first enabled period. Every Ajax action first calls PrepareData, which copies
 * posted header values and any posted period rows into instance fields. Each action then rebuilds
 * or adjusts accPeriodList, mostly through IPeriodService, and all of them but NextStepAction
 * return it as a table from FindPage. FindPage runs Rearrange, which disables the periods before
 * the enabled one and flags which rows stay editable, so enablePeriodValue must be set before
 * FindPage runs. NextStepAction stores the final list, the chosen year and the enabled period
 * through AccountValue for the later account-creation steps.
 */
using Lanmeria.EAP.TSystem.Utility;
using Lanmeria.EAP.TSystem.Web.ReportWeb.Message;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.TSMIF;
using Ufida.T.Tool.InjectAttribute;
using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.SM.UIP.SetupAccount.CreateAccount
{
    /// <summary>
    /// 创建帐套会计时段控制器
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.CreateAccountDurationEdit")]
    public class CreateAccountDurationEditController : ReadonlyListController<IEntityService<EAP.Domains.DTO>, EAP.Domains.DTO>
    {
        #region 声明控件
        //控件
        Button prevStep;
        Button nextStep;
        Button cancel;
        Label startDateLabel;
        Label endDateLabel;
        Label yearListLabel;
        Label periodListLabel;
        Label enablePeriodListLabel;
        Label startAccountDayLabel;
        /// <summary>
        /// Header date pickers for the fiscal year's range; InitPeriodControl defaults them to the
        /// server's current calendar year.
        /// </summary>
        DateDropDown startDate;
        DateDropDown endDate;
        DropDownList yearList;
        DropDownList enablePeriodList;
        DropDownList periodList;

        /// <summary>
        /// Day-of-month choices, bound to 1 to 31 but hidden by InitControlVisibleByVersionType;
        /// PrepareData still reads a posted StartDay value.
        /// </summary>
        DropDownList startAccountDayList;
        #endregion 声明控件

        /// <summary>
        /// 会计期间
        /// </summary>
        public override IEntityService<EAP.Domains.DTO> EntityService
        {
            // There is no entity service here: grid rows come only from FindPage, which turns
            // accPeriodList into a table.
            get { return null; }
        }


        /// <summary>
        /// Builds period lists for most Ajax actions; NextStepAction and PeriodEndDateChangedAction
        /// are the only actions that don't call it.
        /// </summary>
        IPeriodService periodService = EAP.Aop.ServiceFactory.getService<IPeriodService>();
        IAccountOptionService accountOptionService = EAP.Aop.ServiceFactory.getService<IAccountOptionService>();
        IFunctionEnable functionService = EAP.Aop.ServiceFactory.getService<IFunctionEnable>();

        #region 属性
        /// <summary>
        /// 年份
        /// </summary>
        string yearValue;
        /// <summary>
        /// 会计时段数
        /// </summary>
        string periodValue;
        /// <summary>
        /// 开始日期
        /// </summary>
        string startDateValue;
        /// <summary>
        /// 结束日期
        /// </summary>
        string endDateValue;
        /// <summary>
        /// 启用时段
        /// </summary>
        string enablePeriodValue;


        /// <summary>
        /// Set by PrepareData from a posted StartDay, clamped to the number of days in the month
        /// built from yearValue and enablePeriodValue.
        /// </summary>
        string startDayValue;

        /// <summary>
        /// 当前服务器年份
        /// </summary>
        protected int currentYear;
        /// <summary>
        /// 判断结束日期是否可以修改
        /// </summary>
        bool endDateCanEdit;

        /// <summary>
        /// 会计时段列表
        /// </summary>
        IList<PeriodDTO> accPeriodList;
        #endregion 属性

        protected override void SetState()
        {
            
            
        }

        protected override string PageTitle
        {
            // The title comes from the Account resource set; MenuTitle reuses it, and InitGrid
            // uses the same key for the period-number column header.
            get { return ResourceHelper.GetResourceValue("Account", "Account2022"); }
        }

        public override string MenuTitle
        {
            get { return PageTitle; }
        }

        protected override void Init(ControllerContext context)
        {
            // base.Init runs first, so the two assignments below are the values left in place
            // afterwards.
            base.Init(context);
            this.UiFunction = new CustomItemUiFunction();
            this.ClientContext = new NonClientContext();
        }

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            // Each lookup uses the view control id as the key; `as` yields null for a control of
            // another type, and InitCulture and InitControl would then fail on first use.
            base.CollectControls(viewControls);

            enablePeriodListLabel = viewControls["enablePeriodListLabel"] as Label;
            enablePeriodList = viewControls["enablePeriodList"] as DropDownList;

            yearListLabel = viewControls["yearListLabel"] as Label;
            periodListLabel = viewControls["periodListLabel"] as Label;
            yearList = viewControls["yearList"] as DropDownList;
            periodList = viewControls["periodList"] as DropDownList;

            startDateLabel = viewControls["startDateLabel"] as Label;
            startDate = viewControls["startDate"] as DateDropDown;
            endDateLabel = viewControls["endDateLabel"] as Label;
            endDate = viewControls["endDate"] as DateDropDown;

            startAccountDayLabel = viewControls["startAccountDayLabel"] as Label;
            startAccountDayList = viewControls["startAccountDayList"] as DropDownList;

            prevStep = viewControls["prevStep"] as Button;
            nextStep = viewControls["nextStep"] as Button;

            cancel = viewControls["cancel"] as Button;
        }
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            HasHelpLink = false;
        }
        /// <summary>
        /// 导入页面需要的js文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/SetupAccount/CreateAccount/js/CreateAccountDurationEdit.js");
            AddStyleFile("~/SM/SetupAccount/style/Style.css");
        }

        /// <summary>
        /// 文化配置
        /// </summary>
        protected override void InitCulture()
        {
            // Each caption is looked up by key in the Account or Common resource set.
            yearListLabel.Text = GetGlobalResourceObject("Account", "Account2023").ToString();
            this.enablePeriodListLabel.Text = GetGlobalResourceObject("Account", "Account2024").ToString();
            startAccountDayLabel.Text = this.GetGlobalResourceObject("Account", "Account20253").ToString();
            periodListLabel.Text = GetGlobalResourceObject("Account", "Account2034").ToString();
            startDateLabel.Text = GetGlobalResourceObject("Account", "Account20252").ToString();
            endDateLabel.Text = GetGlobalResourceObject("Account", "Account20262").ToString();

            cancel.Text = GetGlobalResourceObject("Common", "CommonCancel").ToString();
            prevStep.Text = GetGlobalResourceObject("Account", "Account1292").ToString();
            nextStep.Text = GetGlobalResourceObject("Account", "Account1293").ToString();
        }



        public override void SetPageSize()
        {
        }

        protected override void InitColumnSet()
        {
        }
        protected override Unit GridHeight
        {
            get { return Unit.Pixel(338); }
        }

        protected override void InitControl()
        {
            base.InitControl();
            // InitControlVisibleByVersionType only sets visibility and InitPeriodControl only
            // binds data and defaults, so their order does not change the result.
            InitControlVisibleByVersionType();
            InitPeriodControl();
        }

        protected override void InitGrid()
        {
            Grid.ShowRowCheckBox = false;
            Grid.RowHeaderVisible = false;
            // The grid accepts edits, but the period-number and start-date columns are read-only,
            // so the end date is the only visible editable cell; BodyValueChanged is the handler
            // name given for value changes.
            Grid.ReadOnly = false;
            Grid.OnValueChange = "BodyValueChanged";

            // Column keys must match the DataTable columns that FindPage adds: periodNumber,
            // startDate, endDate and editable.
            TongColumn periodNumberCol = new TongColumn("periodNumber", GetGlobalResourceObject("Account", "Account2022").ToString());
            periodNumberCol.ReadOnly = true;

            DateColumn startDateCol = new DateColumn("startDate", GetGlobalResourceObject("Account", "Account2025").ToString());
            startDateCol.ReadOnly = true;
            startDateCol.ColumnType = "DateDropDown";
            startDateCol.DataType = "System.DateTime";

            DateColumn endDateCol = new DateColumn("endDate", GetGlobalResourceObject("Account", "Account2026").ToString());
            endDateCol.DataType = "System.DateTime";
            endDateCol.ColumnType = "DateDropDown";

            //0.1 用于标识当前行是否允许编辑
            TongColumn editable = new TongColumn("editable", "editable");
            // Hidden but kept in the grid data, so each row's true/false edit flag from FindPage
            // travels with the row.
            editable.Visible = false;

            Grid.Columns.Add(periodNumberCol);
            Grid.Columns.Add(startDateCol);
            Grid.Columns.Add(endDateCol);
            Grid.Columns.Add(editable);
        }

        /// <summary>
        /// 初始化Grid数据
        /// </summary>
        /// <param name="selectedFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            // Builds a fresh table from accPeriodList on every call; both arguments go unused and
            // all periods go into a single page.
            UFTable pagedDataTable = new UFTable();
            pagedDataTable.DataTable = new DataTable();
            // Rearrange must run before the rows are written, because it sets IsEnable and the
            // editableHidden field read below; it needs a non-null accPeriodList and an
            // enablePeriodValue that parses as an integer.
            Rearrange(accPeriodList);
            DataColumn periodNumberColumn = new DataColumn("periodNumber");
            DataColumn startDateColumn = new DataColumn("startDate");
            DataColumn endDateColumn = new DataColumn("endDate");
            //添加一列用于判断是否允许编辑
            DataColumn editableColumn = new DataColumn("editable");
            pagedDataTable.DataTable.Columns.Add(periodNumberColumn);
            pagedDataTable.DataTable.Columns.Add(startDateColumn);
            pagedDataTable.DataTable.Columns.Add(endDateColumn);
            pagedDataTable.DataTable.Columns.Add(editableColumn);

            foreach (PeriodDTO item in accPeriodList)
            {
                DataRow dr = pagedDataTable.DataTable.NewRow();
                dr["periodNumber"] = item.CurrentPeriod.ToString();
                dr["startDate"] = TPDateTime.ToString(item.BeginDate);
                dr["endDate"] = TPDateTime.ToString(item.EndDate);
                // Rearrange stores canEdit.ToString(), which is "True" or "False"; lower-casing
                // gives "true" or "false" in the editable column.
                dr["editable"] = item.GetFieldValue("editableHidden").ToString().ToLower();
                pagedDataTable.DataTable.Rows.Add(dr);
            }
            return pagedDataTable;
        }

        /// <summary>
        /// 启用时段之前的期间置为不启用，并标记各期间是否允许编辑
        /// </summary>
        /// <param name="dtoList"></param>
        private void Rearrange(IList<PeriodDTO> dtoList)
        {
            // Walks backwards from the second-to-last period so each decision can see the period
            // after it: a period is disabled when it lies before the enabled period or when its
            // successor is already disabled. With 12 periods and enablePeriodValue 4, periods 1 to
            // 3 become disabled and 4 to 11 keep their flags; the last entry is not changed by
            // this loop.
            for (int i = dtoList.Count - 2; i >= 0; i--)
            {
                if (!dtoList[i + 1].IsEnable || dtoList[i].CurrentPeriod < Convert.ToInt32(enablePeriodValue))
                {
                    dtoList[i].IsEnable = false;
                }
            }
            foreach (PeriodDTO item in dtoList)
            {
                // A row is editable only when it is enabled and has neither closing flag set;
                // PrepareData sets both closing flags on posted rows before the enabled period, so
                // those rows come out read-only. FindPage reads the stored value back under the
                // same field name.
                bool canEdit = !item.IsBizTerminalClosing && !item.IsFITerminalClosing && item.IsEnable;
                if (!canEdit)
                {
                    endDateCanEdit = false;
                }
                //后面有用到这个标识
                item.SetFieldValue("editableHidden", canEdit.ToString());
            }
        }

        /// <summary>
        /// 初始化年份、会计期间控件
        /// </summary>
        private void InitControlVisibleByVersionType()
        {
            // Every header label and control is shown except the start-day label and list.
            this.startDateLabel.Visible = true;
            this.endDateLabel.Visible = true;
            this.yearListLabel.Visible = true;
            this.periodListLabel.Visible = true;
            this.enablePeriodListLabel.Visible = true;
            this.startAccountDayLabel.Visible = false;
            this.startDate.Visible = true;
            this.endDate.Visible = true;
            this.yearList.Visible = true;
            this.enablePeriodList.Visible = true;
            this.periodList.Visible = true;
            this.startAccountDayList.Visible = false;
        }

        /// <summary>
        /// 绑定年份和会计时段列表
        /// </summary>
        private void InitPeriodControl()
        {
            List<int> yearDataSource = new List<int>();
            // Years 1950 to 2049 inclusive, with the server's current year selected; a current
            // year outside that range would match no item.
            for (int i = 1950; i <= 2049; i++)
            {
                yearDataSource.Add(i);
            }
            this.yearList.DataSource = yearDataSource;
            this.yearList.DataBind();
            yearList.SelectedValue = DateTime.Now.Year.ToString();

            List<int> periodDataSource = new List<int>();
            // Period counts 12 to 16, with 12 selected as the default.
            for (int i = 12; i < 17; i++)
            {
                periodDataSource.Add(i);
            }

            this.periodList.DataSource = periodDataSource;
            this.periodList.DataBind();
            periodList.SelectedValue = 12.ToString();

            //开始日期默认当年的第一天，结束日期为当年最后一天
            this.startDate.Date = TPDateTime.ToDateTime(DateTime.Now.ToString("yyyy") + "-01-01");
            // Taking the first of January, adding one year and subtracting one day gives 31
            // December of the current year.
            this.endDate.Date = TPDateTime.ToDateTime(DateTime.Now.ToString("yyyy") + "-01-01").AddYears(1).AddDays(-1);
            //默认建账会计期
            List<int> enablePeriodDataSource = new List<int>();
            // Enabled-period choices run from 1 to the selected period count, which here is the
            // default of 12.
            for (int i = 1; i < Convert.ToInt32(periodList.SelectedValue) + 1; i++)
            {
                enablePeriodDataSource.Add(i);
            }
            this.enablePeriodList.DataSource = enablePeriodDataSource;
            this.enablePeriodList.DataBind();
            // Index Month - 1 selects the current month's number; for example, in June index 5
            // selects period 6. The list has 12 entries, so every month has a matching index.
            enablePeriodList.SelectedIndex = DateTime.Now.Month - 1;

            List<int> startAccountDayDataSource = new List<int>();
            for (int i = 1; i <= 31; i++)
            {
                startAccountDayDataSource.Add(i);
            }
            this.startAccountDayList.DataSource = startAccountDayDataSource;
            this.startAccountDayList.DataBind();
        }

        /// <summary>
        /// Left empty: FindPage returns every period in one table, so there is no page to move
        /// between.
        /// </summary>
        protected override void RenderPagingControl()
        {
        }

        /// <summary>
        /// 读取页面提交的表头数据及会计时段列表
        /// </summary>
        /// <param name="ctx"></param>
        private void PrepareData(AjaxActionContext ctx)
        {
            // Year and EnablePeriod are read without a key check, so every action must post both;
            // the other header fields are optional and are left unchanged when they are absent.
            yearValue = ctx.RequestData["Year"].ToString();
            if (ctx.RequestData.ContainsKey("Period") && ctx.RequestData["Period"] != null)
            {
                periodValue = ctx.RequestData["Period"].ToString();
            }
            if (ctx.RequestData.ContainsKey("StartDate") && ctx.RequestData["StartDate"] != null)
            {
                // The posted EndDate is never read. For example, a start of 1 April gives an end
                // of 31 March of the following year.
                startDateValue = ctx.RequestData["StartDate"].ToString();
                //结束日期为开始日期一年后的前一天
                endDateValue = TPDateTime.ToString(TPDateTime.ToDateTime(startDateValue).AddYears(1).AddDays(-1));
            }
            enablePeriodValue = ctx.RequestData["EnablePeriod"].ToString();
            if (ctx.RequestData.ContainsKey("StartDay") && ctx.RequestData["StartDay"] != null)
            {
                startDayValue = ctx.RequestData["StartDay"].ToString();
                if (!string.IsNullOrEmpty(startDayValue))
                {
                    // This clamp treats enablePeriodValue as a month number. For example, a
                    // StartDay of 31 with enabled period 2 in a non-leap year becomes 28.
                    int maxDay = GetMaxDate(Convert.ToDateTime(yearValue + "-" + enablePeriodValue + "-1"));
                    if (int.Parse(startDayValue) > maxDay)
                    {
                        startDayValue = maxDay.ToString();
                    }
                }
            }
            if (ctx.RequestData.ContainsKey("PeriodList") && ctx.RequestData["PeriodList"] != null)
            {
                // PeriodList is a serialized string array. Each entry holds the period number,
                // begin date, end date and enable flag, separated by commas in that order, as the
                // loop below splits it.
                string[] periodRows = (string[])JsonHelper.AjaxProDeSerialize(ctx.RequestData["PeriodList"].ToString(), typeof(string[]));
                int rowCount = periodRows.Length;
                // CurrentRow marks the edited row. Every posted row is parsed, so the rows after
                // CurrentRow stay in accPeriodList.
                if (ctx.RequestData.ContainsKey("CurrentRow") && ctx.RequestData["CurrentRow"] != null)
                {
                    rowCount = int.Parse(ctx.RequestData["CurrentRow"].ToString());
                }
                // Both values are parsed once, and every rebuilt DTO gets this year as its
                // CurrentYear.
                int year = int.Parse(yearValue);
                int enablePeriod = int.Parse(enablePeriodValue);
                IList<PeriodDTO> periods = new List<PeriodDTO>();
                for (int i = 0; i < periodRows.Length; i++)
                {
                    string[] fields = periodRows[i].Split(new char[] { ',' });
                    PeriodDTO period = new PeriodDTO();
                    period.CurrentYear = year;
                    period.CurrentPeriod = Convert.ToInt32(fields[0]);
                    period.BeginDate = Convert.ToDateTime(fields[1]);
                    period.EndDate = Convert.ToDateTime(fields[2]);
                    // bool.Parse accepts "true" or "false" in any letter case and throws on any
                    // other text.
                    period.IsEnable = bool.Parse(fields[3]);
                    //启用时段之前的期间视为已结账
                    if (period.CurrentPeriod < enablePeriod)
                    {
                        // Because these two flags are set, Rearrange later marks these rows as not
                        // editable.
                        period.IsBizTerminalClosing = true;
                        period.IsFITerminalClosing = true;
                    }
                    periods.Add(period);
                }
                // accPeriodList is replaced only when PeriodList is posted; otherwise it keeps its
                // current value.
                accPeriodList = periods;
            }
        }

        /// <summary>
        /// 返回表头数据
        /// </summary>
        /// <param name="ctx"></param>
        private void RenderHeadData(AjaxActionContext ctx)
        {
            // Echoes the header values that PrepareData read or derived, including the end date
            // computed from the start date; StartDay is not sent back.
            ctx.ResponseData.Infomation["Year"] = yearValue;
            ctx.ResponseData.Infomation["EnablePeriod"] = enablePeriodValue;
            ctx.ResponseData.Infomation["StartDate"] = startDateValue;
            ctx.ResponseData.Infomation["EndDate"] = endDateValue;
            ctx.ResponseData.Infomation["Period"] = periodValue;
        }

        /// <summary>
        /// 取所在月份的最后一天
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DateTime GetLastDate(DateTime dt)
        {
            // DaysInMonth accounts for leap years, so a February date in a leap year gives day 29.
            return new DateTime(dt.Year, dt.Month, DateTime.DaysInMonth(dt.Year, dt.Month));
        }

        /// <summary>
        /// 加载会计时段列表
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext ctx)
        {
            // Period and StartDate must be posted, because periodValue, startDateValue and the
            // derived endDateValue come only from them; any posted PeriodList is replaced by the
            // generated list.
            PrepareData(ctx);

            var accPeriodDtos = periodService.GenerateAccPeriods(int.Parse(yearValue), int.Parse(periodValue), DateTime.Parse(startDateValue), DateTime.Parse(endDateValue));
            accPeriodList = accPeriodDtos;
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
        }

        /// <summary>
        /// 保存会计时段数据，并跳转到一下页面
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void NextStepAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);
            // Null means no PeriodList was posted, so this step saves only a list the page sent,
            // never a freshly generated one.
            if (accPeriodList == null)
            {
                LogManager.GetLogger("CreateAccount.log", "AccountManagerPageController").Warn("暂存会计期间设置失败，内容为空");
                throw new Exception("会计期间不能为空！");
            }
            //用于创建帐套逻辑
            AccountValue.SaveAccount(AccountEnum.AccountDurationModel, accPeriodList);

            // GetAccount must return an AccountStruct here; Duration receives the enabled period
            // number, not the period count.
            var account = (AccountStruct)AccountValue.GetAccount(AccountEnum.BaseModel);
            account.Year = int.Parse(yearValue);
            account.Duration = int.Parse(enablePeriodValue);
            AccountValue.SaveAccount(AccountEnum.BaseModel, account);
        }

        /// <summary>
        /// 切换会计时段数
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void PeriodChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);

            var accPeriodDtos = periodService.GenerateAccPeriods(int.Parse(yearValue),
                Convert.ToInt32(periodValue), Convert.ToDateTime(startDateValue), Convert.ToDateTime(endDateValue));
            accPeriodList = accPeriodDtos;

            //当启用会计时段大于会计时段数时，重新计算默认启用会计时段
            if (int.Parse(periodValue) < int.Parse(enablePeriodValue))
            {
                int enableIndex = 0;
                foreach (PeriodDTO period in accPeriodList)
                {
                    DateTime periodBeginDate = period.BeginDate;
                    DateTime periodEndDate = period.EndDate;
                    DateTime now = DateTime.Now;
                    // The time of day is dropped so that a period whose end date is today still
                    // contains today.
                    DateTime currentDate = new DateTime(now.Year, now.Month, now.Day);
                    if (periodBeginDate <= currentDate && periodEndDate >= currentDate)
                    {
                        enableIndex++;
                        break;
                    }
                    else
                    {
                        enableIndex++;
                    }
                }
                enablePeriodValue = enableIndex.ToString();
            }
            // FindPage runs after the recalculation, so Rearrange disables periods against the new
            // enabled period.
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
            ctx.ResponseData.Infomation["EnablePeriod"] = enablePeriodValue;
        }

        /// <summary>
        /// 切换年度
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void YearChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);
            // Changing the year resets the range to that calendar year and overrides the end date
            // that PrepareData derived from the posted start date; both dates are sent back to the
            // page.
            startDateValue = TPDateTime.ToString(new DateTime(int.Parse(yearValue), 1, 1));
            // GetLastDate of 1 December gives 31 December of the chosen year.
            endDateValue = TPDateTime.ToString(GetLastDate(new DateTime(int.Parse(yearValue), 12, 1)));
            accPeriodList = periodService.GenerateAccPeriods(int.Parse(yearValue), Convert.ToInt32(periodValue),
                TPDateTime.ToDateTime(startDateValue), TPDateTime.ToDateTime(endDateValue));
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
            ctx.ResponseData.Infomation["EndDate"] = endDateValue;
            ctx.ResponseData.Infomation["StartDate"] = startDateValue;
        }

        /// <summary>
        /// 切换起始/结束日期
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void YearDateChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);
            // endDateValue comes from PrepareData as the start date plus one year minus one day,
            // so only the start date drives the range; the new end date is returned for the page
            // to show.
            accPeriodList = periodService.GenerateAccPeriods(int.Parse(yearValue),
                Convert.ToInt32(periodValue), TPDateTime.ToDateTime(startDateValue), TPDateTime.ToDateTime(endDateValue));
            ctx.ResponseData.Infomation["EndDate"] = endDateValue;
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
        }

        /// <summary>
        /// 在会计时段末期间发生变化时
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void PeriodEndDateChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);

            // CurrentRow is the period number whose end date was edited; DTOs are matched against
            // it through CurrentPeriod.
            int CurrentRowNum = int.Parse(ctx.RequestData["CurrentRow"].ToString());
            DateTime RowEndDate = DateTime.Parse(ctx.RequestData["RowEndDate"].ToString());
            IDictionary<string, DateTimePeriod> Periods = new Dictionary<string, DateTimePeriod>();
            // The remaining periodValue - CurrentRow periods are spread from the day after the
            // edited end date to the year end. For example, with 12 periods and row 3 edited, 9
            // ranges are computed under the keys "0" to "8".
            DateTimeArithmetic(RowEndDate.AddDays(1), TPDateTime.ToDateTime(endDateValue), (Convert.ToInt32(periodValue) - CurrentRowNum), Periods);

            int j = 0;
            // The periods after the edited row take the computed ranges in list order, so the
            // posted rows must be sorted by period number; the edited row and the rows before it
            // keep their posted dates.
            foreach (PeriodDTO dto in accPeriodList)
            {
                if (dto.CurrentPeriod > CurrentRowNum)
                {
                    dto.BeginDate = Periods[j.ToString()].StartDateTime;
                    dto.EndDate = Periods[j.ToString()].EndDateTime;
                    j++;
                }
            }

            //最后一个时段的结束日期与年度结束日期保持一致
            accPeriodList[accPeriodList.Count - 1].EndDate = DateTime.Parse(endDateValue);
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);
        }

        /// <summary>
        /// 启用会计时段发生变化
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void EnablePeriodChangedAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);

            // The list is regenerated from the header values, then FindPage applies the new
            // enabled period through Rearrange, and RenderHeadData echoes every header field.
            accPeriodList = periodService.GenerateAccPeriods(int.Parse(yearValue), Convert.ToInt32(periodValue),
                TPDateTime.ToDateTime(startDateValue), TPDateTime.ToDateTime(endDateValue));

            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);

            RenderHeadData(ctx);

        }

        /// <summary>
        /// 将自然日期按会计日期均匀分配
        /// </summary>
        /// <param name="StartDateTime"></param>
        /// <param name="EndDateTime"></param>
        /// <param name="PeriodNumber"></param>
        /// <param name="DP"></param>
        private void DateTimeArithmetic(DateTime StartDateTime, DateTime EndDateTime, int PeriodNumber, IDictionary<string, DateTimePeriod> DP)
        {
            // MidDateTime is the day before the first period, which is the previous period's end;
            // its day of the month decides where each later period ends.
            DateTime MidDateTime = StartDateTime.AddDays(-1);//临时中间值，用于计算日期
            DateTime RealStartDate = StartDateTime;//保留起始日期，用于计算日期

            // mm counts the calendar months from start to end; dd counts the days from the start
            // of the last period (the start plus PeriodNumber - 1 months) through the end,
            // inclusive. Both must leave room for a last period of at least two days.
            int mm = (EndDateTime.Year - StartDateTime.Year) * 12 + EndDateTime.Month - StartDateTime.Month;
            int dd = (EndDateTime - StartDateTime.AddMonths(PeriodNumber - 1)).Days + 1;

            // For example, a start of 26 March, an end of 31 December and PeriodNumber 9 give mm =
            // 9 and dd = 36 (26 November to 31 December), so the loop runs.
            if (mm >= (PeriodNumber - 1) && dd >= 2)
            {
                for (int i = 0; i < PeriodNumber; i++)
                {
                    DateTimePeriod PeriodDTO = new DateTimePeriod();
                    //当原会计日与自然日相同
                    if (MidDateTime.Day == DateTime.DaysInMonth(MidDateTime.Year, MidDateTime.Month))
                    {
                        //加上offset 之后的日期是否没有超结束年月
                        if (GetLastDate(RealStartDate.AddMonths(i)) <= EndDateTime)
                        {
                            PeriodDTO.StartDateTime = RealStartDate.AddMonths(i);
                            PeriodDTO.EndDateTime = GetLastDate(RealStartDate.AddMonths(i));
                            DP.Add(i.ToString(), PeriodDTO);
                        }
                        else
                        {
                            PeriodDTO.StartDateTime = RealStartDate.AddMonths(i);
                            PeriodDTO.EndDateTime = EndDateTime;
                            DP.Add(i.ToString(), PeriodDTO);
                        }
                    }
                    else
                    {
                        // Otherwise each period starts the day after the previous one ends, and
                        // ends on MidDateTime's day of the month, i + 1 months after MidDateTime.
                        PeriodDTO.StartDateTime = RealStartDate;
                        //当会计日超现有月份日时
                        if (GetMaxDate(MidDateTime.AddMonths(i + 1)) < MidDateTime.Day)
                        {
                            //加上offset 之后的日期是否没有超结束年月
                            if (GetLastDate(MidDateTime.AddMonths(i + 1)) <= EndDateTime)
                            {
                                PeriodDTO.EndDateTime = GetLastDate(MidDateTime.AddMonths(i + 1));
                            }
                            else
                            {
                                PeriodDTO.EndDateTime = EndDateTime;
                            }
                        }
                        else
                        {
                            // For example, MidDateTime on 25 March gives 26 March to 25 April,
                            // then 26 April to 25 May, and so on; any end past EndDateTime is
                            // replaced by EndDateTime.
                            if (new DateTime(MidDateTime.AddMonths(i + 1).Year, MidDateTime.AddMonths(i + 1).Month, MidDateTime.Day) <= EndDateTime)
                            {
                                PeriodDTO.EndDateTime = new DateTime(MidDateTime.AddMonths(i + 1).Year, MidDateTime.AddMonths(i + 1).Month, MidDateTime.Day);
                            }
                            else
                            {
                                PeriodDTO.EndDateTime = EndDateTime;
                            }
                        }
                        // Advancing RealStartDate keeps the periods contiguous after a period
                        // shortened to a month end.
                        RealStartDate = PeriodDTO.EndDateTime.AddDays(1);
                        DP.Add(i.ToString(), PeriodDTO);
                    }
                }
            }
            else
            {
                //当末期间比起始日期的日期加上会计时段数还早时
                DateTimePeriod PeriodDTO = new DateTimePeriod();
                // When there is no room, the last period takes the final two days, and the rest
                // are computed by the recursive call over a range ending two days earlier with one
                // period fewer. The recursion adds the lower keys, so DP ends up holding keys 0 to
                // PeriodNumber - 1.
                PeriodDTO.StartDateTime = EndDateTime.AddDays(-1);
                PeriodDTO.EndDateTime = EndDateTime;
                DP.Add((PeriodNumber - 1).ToString(), PeriodDTO);
                DateTimeArithmetic(StartDateTime, EndDateTime.AddDays(-2), PeriodNumber - 1, DP);
            }
        }

        /// <summary>
        /// Returns the day count of dt's month; PrepareData uses it to clamp StartDay and
        /// DateTimeArithmetic uses it to detect months shorter than the period day.
        /// </summary>
        private int GetMaxDate(DateTime dt)
        {
            return DateTime.DaysInMonth(dt.Year, dt.Month);
        }

        /// <summary>
        /// 切换会计时段数
        /// </summary>
        /// <param name="ctx"></param>
        [AjaxAction]
        public void PeriodChangedNewAction(AjaxActionContext ctx)
        {
            PrepareData(ctx);

            int year = int.Parse(yearValue);
            int period = int.Parse(periodValue);
            DateTime startDate = DateTime.Parse(startDateValue);
            DateTime endDate = DateTime.Parse(endDateValue);
            // CurrentRow and RowEndDate must be posted; the posted PeriodList supplies the
            // accPeriodList that the service receives as its base list.
            int currentRow = int.Parse(ctx.RequestData["CurrentRow"].ToString());
            DateTime currentEndDate = Convert.ToDateTime(ctx.RequestData["RowEndDate"]);
            IDictionary<string, object> pViewModel = new Dictionary<string, object>();
            pViewModel.Add("ChengedPeriodEndDate", currentEndDate);
            // The service receives the number of periods after the edited row (for example, 9 when
            // row 3 of 12 changed) and the edited end date under the key ChengedPeriodEndDate.
            accPeriodList = periodService.GeneratePeriodsWhenEndDateChange(accPeriodList, year,
                period - currentRow, currentRow, startDate, endDate, pViewModel);

            // Only whole days are compared, so an end date that differs from the year end only in
            // its time of day is left as returned; otherwise the last period is forced to end on
            // the year end.
            if (accPeriodList[accPeriodList.Count - 1].EndDate.Subtract(endDate).Days != 0)
            {
                accPeriodList[accPeriodList.Count - 1].EndDate = endDate;
            }

            foreach (PeriodDTO dto in accPeriodList)
            {
                dto.Status = EAP.Domains.DTOStatus.New;
            }

            currentYear = year;
            ctx.ResponseData.Data = FindPage(string.Empty, string.Empty);//事件相应最终还是通过FindPage
        }





        /// <summary>
        /// A plain start/end pair that DateTimeArithmetic fills and PeriodEndDateChangedAction
        /// copies into the period DTOs.
        /// </summary>
        public class DateTimePeriod
        {
            public DateTime StartDateTime;
            public DateTime EndDateTime;
        }
    }
}
