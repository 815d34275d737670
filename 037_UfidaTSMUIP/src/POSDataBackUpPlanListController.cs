/*
 * Server side of the POS backup-plan list page. It fills the grid with every plan returned by
 * IPOSBack.GetBackupPlans, tidies the store-name list, reformats schedule fields for display, and
 * serves Ajax calls that check a plan id or delete a plan. Unlike the standard plan list, it keeps
 * no admin field and does not filter by account. UserInfo.IsAdmin is read only in Init, to create
 * the custom toolbar object and the empty client context. LoadDataAction hands FindPage's table to
 * the client, and the grid gains a StoreNames column.
 */
using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Smart.Web.UI.WebControls;
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.CommonInterface;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    ///     备份计划
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.BackUpRestore_SYS0105")]
    public class POSDataBackUpPlanListController : BaseInfoListController<IEntityService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>
        /// All reads and deletes of POS backup plans go through this service.
        /// </summary>
        private IPOSBack back = ServiceFactory.getService<IPOSBack>();
        /// <summary>
        /// Filled in CollectControls from the view's tips entry.
        /// </summary>
        private PlaceHolder tipContainer;
        private IOperationLogService oprtLog = ServiceFactory.getService<IOperationLogService>();

        private IAccount account = ServiceFactory.getService<IAccount>();
        protected override string PageTitle
        {
            get { return ResourceHelper.GetResourceValue("Account", "Account1188"); }
        }

        public override string MenuTitle
        {
            get { return PageTitle; }
        }

        /// <summary>
        ///     检查ID是否存在
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>true:存在 false:不存在</returns>
        [AjaxMethod]
        public bool CheckExistID(string id)
        {
            return back.CheckExistID(id);
        }

        /// <summary>
        ///  根据条件检索数据
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            // FindPage ignores both of its arguments, so empty strings are passed.
            data.ResponseData.Data = FindPage(string.Empty, string.Empty);
            IsKeepExecuting = false;
        }

        /// <summary>
        /// 删除备份计划
        /// </summary>
        /// <param name="id">备份计划ID</param>
        /// <returns>True  : 成功 False : 失败</returns>
        [AjaxMethod]
        public bool Delete(String id)
        {
            try
            {
                string key = id;
                // Appending string.Empty turns a null id into an empty string, so only a non-empty
                // id deletes the plan and writes a log entry under SYS0106; a null or empty id
                // still returns true.
                if (key + string.Empty != string.Empty)
                {
                    back.DeleteBackupPlan(key);
                    oprtLog.AddLog(BringType.DeleteBringType, "SYS", "SYS0106", ResourceHelper.GetResourceValue("Account", "Account1501"), Status.Success, string.Empty, string.Empty);
                }
                return true;
            }
            catch (Exception)
            {
                // Exceptions from the delete or the log write are swallowed and reported to the
                // client as false.
                return false;
            }
        }
         

        /// <summary>
        ///     获取分页数据
        /// </summary>
        /// <param name="selectedFields">结果集查询列</param>
        /// <param name="whereOql">过滤条件</param>
        /// <returns>数据表格对象</returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            UFTable calverix = null;
            // Plans come from the service without any admin or account filter.
            calverix = back.GetBackupPlans();

            if (calverix != null && calverix.Count > 0)
            {
                // The display text goes into a new string column starttime1, which replaces
                // starttime after the loop under the name startTime, matching the grid column of
                // that name.
                DataColumn dataColumn = new DataColumn();
                dataColumn.ColumnName = "starttime1";
                dataColumn.DataType = typeof(string);
                calverix.DataTable.Columns.Add(dataColumn);

                foreach (DataRow dr in calverix.DataTable.Rows)
                {
                    //经营店
                    dr["StoreNames"] = Convert.ToString(dr["StoreNames"]).Replace(",,", ",");

                    DateTime startDay = Convert.ToDateTime(dr["startday"]);
                    DateTime time = Convert.ToDateTime(dr["starttime"]);
                    // Plans whose scheduleType equals the resource text Account1056 show the
                    // formatted start day followed by the time, such as " 09:30", and have
                    // occursdays cleared; all other plans show only "09:30".
                    if (dr["scheduleType"].ToString() == ResourceHelper.GetResourceValue("Account", "Account1056"))
                    {

                        dr["starttime1"] = TPDateTime.ToString(startDay) + time.ToString(" HH:mm");
                        dr["occursdays"] = string.Empty;
                    }
                    else
                    {
                        // A planPeriod equal to the text of Account1058 clears occursdays, one
                        // equal to Account1059 converts the stored number through GetWeekDay, and
                        // any other period leaves occursdays as stored.
                        if (dr["planPeriod"].ToString() == ResourceHelper.GetResourceValue("Account", "Account1058"))
                        {
                            dr["occursdays"] = string.Empty;

                        }
                        else if (dr["planPeriod"].ToString() == ResourceHelper.GetResourceValue("Account", "Account1059"))
                        {
                            string occur = Convert.ToString(dr["occursdays"]);
                            dr["occursdays"] = GetWeekDay(occur);
                        }
                        dr["starttime1"] = time.ToString("HH:mm");

                    }
                }
                // The removal has to follow the loop, which still reads starttime; a null or empty
                // table skips the whole reshaping and is returned unchanged.
                calverix.DataTable.Columns.Remove("starttime");
                calverix.DataTable.Columns["starttime1"].ColumnName = "startTime";
            }
            return calverix;
        }

        public override IEntityService<Ufida.T.EAP.Domains.DTO> EntityService
        {
            // No entity service is used; rows come from IPOSBack through FindPage.
            get { return null; }
        }


        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);

            // The tips placeholder is read for every user; the dictionary indexer throws if there
            // is no tips entry, and the as cast yields null if the control is not a PlaceHolder.
            tipContainer = viewControls["tips"] as PlaceHolder;

        }
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/BackUpRestore/js/DataBackUpPlanList.js");
            AddJsFile("SM/js/SM-zn-CN.js");
        }
        protected override void Init(ControllerContext context)
        {
            base.Init(context);

            // Only administrators get the custom toolbar object and the empty client context,
            // while InitFunction always runs the base toolbar setup.
            if (UserInfo.IsAdmin)
            {
                UiFunction = new CustomItemUiFunction();//初始化自定义工具栏
                ClientContext = new NonClientContext(); //客户端临时增加无用的客户端方案注册上下文：为了直接从平台ClientApp.js中获取数据过滤方案

            }
        }

        protected override void InitFunction()
        {
            base.InitFunction();
        }

        protected override void InitControl()
        {
            base.InitControl();
        }
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            HasHelpLink = true;
           
        }
        /// <summary>
        /// Rows get check boxes and a row header, and the column list comes from
        /// GenerateSysGridColumns.
        /// </summary>
        protected override void InitGrid()
        {
            //允许生成选择框
            Grid.ShowRowCheckBox = true;
            Grid.RowHeaderVisible = true;//增加RowHeader
            Grid.AfterLoadGrid = "AfterGridLoad";
          
            GenerateSysGridColumns();
        }
        /// <summary>
        /// These empty overrides replace the base behavior with nothing, since none of them calls
        /// the base method.
        /// </summary>
        protected override void RegisterClientEvent()
        {
        }
        public override void SetPageSize()
        {
        }
        protected override void InitCulture()
        {
        }
        protected override void InitColumnSet()
        {
            base.InitColumnSet();
        }
        protected override void SetState()
        {
        }

        /// <summary>
        /// Columns are added in this order, with StoreNames between startTime and state; plan_ID,
        /// startday, ImageButton and isAdmin are hidden.
        /// </summary>
        private void GenerateSysGridColumns()
        {
            GenerateGridColumns("plan_ID", "plan_ID", false);//plan_ID
            GenerateGridColumns("ShowIndex", ResourceHelper.GetResourceValue("Account", "Account1339"));//序号
            GenerateGridColumns("plan_Name", ResourceHelper.GetResourceValue("Account", "Account1340"));//计划名称
            GenerateGridColumns("scheduleType", ResourceHelper.GetResourceValue("Account", "Account1341"));//计划类型
            GenerateGridColumns("planPeriod", ResourceHelper.GetResourceValue("Account", "Account1342"));//周期
            GenerateGridColumns("occursDays", ResourceHelper.GetResourceValue("Account", "Account1343"));//计划日期
            GenerateGridColumns("startday", "startday", false);//start_day
            GenerateGridColumns("startTime", ResourceHelper.GetResourceValue("Account", "Account1344"));//开始时间
            GenerateGridColumns("StoreNames", ResourceHelper.GetResourceValue("Account", "Account1500"));//经营店
            GenerateGridColumns("state", ResourceHelper.GetResourceValue("Account", "Account1345"));//是否启用
            GenerateGridColumns("ImageButton", ResourceHelper.GetResourceValue("Common", "CommonDelete"), false);//删除
            GenerateGridColumns("isAdmin", "isAdmin", false);//是不是管理员
            GenerateGridColumns("saveDays", ResourceHelper.GetResourceValue("Account", "Account1361"));//保留天数
        }

        private void GenerateGridColumns(String columnName, String headerText)
        {
            GenerateGridColumns(columnName, headerText, true);
        }

        /// <summary>
        /// Every column is centered; state renders booleans with the texts 否 and 是, and startTime
        /// is 140 units wide.
        /// </summary>
        private void GenerateGridColumns(String columnName, String headerText, bool isVisibility)
        {
            TextBoxColumn column = new TextBoxColumn();
            column.ColumnName = columnName;
            column.HeaderText = headerText;
            column.Visible = isVisibility;
            column.HorizontalAlign = HorizontalAlign.Center;
            column.VerticalAlign = VerticalAlign.Middle;
            if (columnName == "state")
            {
                column.DataType = "System.Boolean";
                column.BooleanText = "否|是";
            }
            if (columnName == "startTime")
            {
                column.Width = new Unit(140);
            }
            Grid.Columns.Add(column);
        }

        /// <summary>
        /// Maps a stored number to localized text. 1 through 7 each have their own key, and any
        /// other integer such as 0 or 9 falls back to the text for 1. A value that does not parse,
        /// such as an empty string, returns an empty string.
        /// </summary>
        private string GetWeekDay(string occur)
        {
            int i = 1;
            if (int.TryParse(occur, out i))
            {
                switch (i)
                {
                    case 1:
                        return ResourceHelper.GetResourceValue("Account", "Account1366");
                    case 2:
                        return ResourceHelper.GetResourceValue("Account", "Account1371");
                    case 3:
                        return ResourceHelper.GetResourceValue("Account", "Account1372");
                    case 4:
                        return ResourceHelper.GetResourceValue("Account", "Account1373");
                    case 5:
                        return ResourceHelper.GetResourceValue("Account", "Account1374");
                    case 6:
                        return ResourceHelper.GetResourceValue("Account", "Account1375");
                    case 7:
                        return ResourceHelper.GetResourceValue("Account", "Account1376");
                    default:
                        return ResourceHelper.GetResourceValue("Account", "Account1366");
                }
            }
            return string.Empty;
        }
    }
}
