/*
 * Server side of the backup-plan list page. It builds the grid columns, loads plan rows through
 * the IBack service, reformats their schedule fields for display, and serves Ajax calls for
 * checking a plan id and deleting plans. The isAdmin field, taken from UserInfo.IsAdmin in Init,
 * InitTemplateInfo and Delete, selects between two modes. Administrators get every plan, a custom
 * Add/Edit/Delete/Exit toolbar and no column set. Other users get only the plans of the account
 * from IAccount.GetModifyAccount, plus the base toolbar and column set. LoadDataAction hands
 * FindPage's table to the client, since EntityService yields null.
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
    public class DataBackUpPlanListController : BaseInfoListController<IEntityService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>
        /// Service for reading and deleting backup plans; every data call on this page goes through
        /// it.
        /// </summary>
        private IBack back = ServiceFactory.getService<IBack>();
        private PlaceHolder tipContainer;
        /// <summary>
        /// Cached admin flag read by FindPage, CollectControls, InitFunction and InitColumnSet; it
        /// is assigned in Init, InitTemplateInfo and Delete.
        /// </summary>
        private bool isAdmin;
        private IOperationLogService oprtLog = ServiceFactory.getService<IOperationLogService>();

        private IAccount account = ServiceFactory.getService<IAccount>();
       
        protected override String PageTitle
        {
            get { return ResourceHelper.GetResourceValue("Account", "Account1188"); }
        }

        public override String MenuTitle
        {
            get { return PageTitle; }
        }

        /// <summary>
        ///     检查ID是否存在
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>true:存在 false:不存在</returns>
        [AjaxMethod]
        public Boolean CheckExistID(String id)
        {
            return back.CheckExistID(id);
        }

        /// <summary>
        ///     根据条件检索数据
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            // FindPage ignores both of its arguments, so empty strings are passed.
            data.ResponseData.Data = FindPage(String.Empty, String.Empty);
            IsKeepExecuting = false;
        }

        /// <summary>
        ///     删除备份计划
        /// </summary>
        /// <param name="id">备份计划ID</param>
        /// <returns>True  : 成功 False : 失败</returns>
        [AjaxMethod]
        public Boolean Delete(String id)
        {
            try
            {
                String key = id;
                // Re-reading the admin flag here also updates the field that FindPage consults.
                isAdmin = UserInfo.IsAdmin;
                if (isAdmin)
                {
                    back.DeleteBackupPlan(key);
                }
                else
                {
                    // The account number is read from the first row of the account table before
                    // the id is checked, so if that table has no rows this line throws and Delete
                    // returns false.
                    string cacc_num = account.GetModifyAccount().DataTable.Rows[0]["cAcc_num"].ToString();
                    // Appending string.Empty turns a null id into an empty string, so null and
                    // empty ids both skip deletion and logging yet still return true.
                    if (key + string.Empty != string.Empty)
                    {
                        // When the plan id matches more than one row, DeleteBackupPlans is called
                        // with the current account number as well; a single match goes through
                        // DeleteBackupPlan with the id alone.
                        if (back.GetBackupPlans(key).DataTable.Rows.Count > 1)
                        {
                            back.DeleteBackupPlans(key, cacc_num); 
                        }
                        else
                        {
                            back.DeleteBackupPlan(key); 
                        }
                        // Only the non-admin path writes this operation log entry under SYS0105.
                        oprtLog.AddLog(BringType.DeleteBringType, "SYS", "SYS0105", ResourceHelper.GetResourceValue("Account", "Account1346"), Status.Success, string.Empty, string.Empty);
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // Any exception, whether from the account lookup, the delete or the log write, is
                // swallowed and reported to the client as false.
                return false;
            }
        }


        /// <summary>
        ///     获取分页数据
        /// </summary>
        /// <param name="selectedFields">结果集查询列</param>
        /// <param name="whereOql">过滤条件</param>
        /// <returns>数据表格对象</returns>
        public override UFTable FindPage(String selectedFields, String whereOql)
        {
            UFTable calverix = null;
            // Administrators get all plans; other users get only the plans for their account
            // number, which is converted to int here.
            if (isAdmin)
            {
                calverix = back.GetBackupPlan();
            }
            else
            {
                int accNum = Convert.ToInt32(account.GetModifyAccount().DataTable.Rows[0]["cAcc_num"]);
                calverix = back.GetBackupPlans(accNum);
            }

            if (calverix != null && calverix.Count > 0)
            {
                // The display text goes into a new string column starttime1, which replaces
                // starttime at the end under the name startTime and so lines up with the grid
                // column of that name.
                DataColumn dataColumn = new DataColumn();
                dataColumn.ColumnName = "starttime1";
                dataColumn.DataType = typeof(string);
                calverix.DataTable.Columns.Add(dataColumn);

                foreach (DataRow dr in calverix.DataTable.Rows)
                {

                    DateTime startDay = Convert.ToDateTime(dr["startday"]);
                    DateTime time = Convert.ToDateTime(dr["starttime"]);
                    // Plans whose scheduleType equals the resource text Account1056 show the start
                    // day followed by the time, e.g. a time of 09:30 gives the formatted day plus
                    // " 09:30", and their occursdays is cleared; all other plans show only
                    // "09:30".
                    if (dr["scheduleType"].ToString() == ResourceHelper.GetResourceValue("Account", "Account1056"))
                    {

                        dr["starttime1"] = TPDateTime.ToString(startDay) + time.ToString(" HH:mm");
                        dr["occursdays"] = string.Empty;
                    }
                    else
                    {
                        // For other schedule types, a planPeriod equal to the text of Account1058
                        // clears occursdays, one equal to Account1059 turns the stored number into
                        // display text through GetWeekDay, and any other period keeps occursdays
                        // as stored.
                        if (dr["planPeriod"].ToString() == ResourceHelper.GetResourceValue("Account", "Account1058"))
                        {
                            dr["occursdays"] = string.Empty;

                        }
                        else if (dr["planPeriod"].ToString() == ResourceHelper.GetResourceValue("Account", "Account1059"))
                        {
                            String occur = Convert.ToString(dr["occursdays"]);
                            dr["occursdays"] = GetWeekDay(occur);
                        }
                        dr["starttime1"] = time.ToString("HH:mm");

                    }
                }
                // The removal must follow the loop, which still reads starttime from each row; the
                // whole reshaping runs only when rows exist, so a null or empty table is returned
                // unchanged.
                calverix.DataTable.Columns.Remove("starttime");
                calverix.DataTable.Columns["starttime1"].ColumnName = "startTime";
            }
            return calverix;
        }

        public override IEntityService<Ufida.T.EAP.Domains.DTO> EntityService
        {
            // No entity service is used; rows come from IBack through FindPage instead.
            get { return null; }
        }


        protected override void CollectControls(Dictionary<String, Control> viewControls)
        {
            base.CollectControls(viewControls);

            if (isAdmin)
            {
                // Only administrators pick up the tips placeholder; for other users tipContainer
                // stays null.
                tipContainer = viewControls["tips"] as PlaceHolder; 

            }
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
            isAdmin = UserInfo.IsAdmin;

            if (isAdmin)
            {
                // InitFunction casts UiFunction to CustomItemUiFunction for administrators, so it
                // relies on the object created here.
                UiFunction = new CustomItemUiFunction();//初始化自定义工具栏
                ClientContext = new NonClientContext(); //客户端临时增加无用的客户端方案注册上下文：为了直接从平台ClientApp.js中获取数据过滤方案
                // Clearing ColumnSetName pairs with InitColumnSet, which skips the base column set
                // for administrators.
                ColumnSetName = string.Empty;
            }
        }

        protected override void InitFunction()
        {
            //管理员
            if (isAdmin)
            {
                // Adds four toolbar items in this order: Add with shortcut N, Edit with shortcut
                // I, Delete, and Exit, each enabled, visible and raising an event.
                CustomItemUiFunction function = UiFunction as CustomItemUiFunction;
                function.AddItem(new ToolbarItemInfo
                {
                    Id = "Add",
                    Enable = true,
                    Visible = true,
                    HasEvent = true,
                    ShortKey = "N",
                    Text = GetGlobalResourceObject("Common", "CommonNewAdd").ToString()
                });
                function.AddItem(new ToolbarItemInfo
                {
                    Id = "Edit",
                    Enable = true,
                    Visible = true,
                    HasEvent = true,
                    ShortKey = "I",
                    Text = GetGlobalResourceObject("Common", "CommonModify").ToString()
                });
                function.AddItem(new ToolbarItemInfo
                {
                    Id = "Delete",
                    Enable = true,
                    Visible = true,
                    HasEvent = true,
                    Text = GetGlobalResourceObject("Common", "CommonDelete").ToString()
                });
                function.AddItem(new ToolbarItemInfo
                {
                    Id = "Exit",
                    Enable = true,
                    Visible = true,
                    HasEvent = true,
                    Text = GetGlobalResourceObject("Account", "Account1272").ToString()
                });
            }
            else
            {
                base.InitFunction();
            }
        }

        protected override void InitControl()
        {
            base.InitControl();
           
        }
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            HasHelpLink = true;
            // isAdmin is refreshed only when UserInfo is present; otherwise the value set in Init
            // is kept.
            if (UserInfo != null)
            {
                isAdmin = UserInfo.IsAdmin;
            }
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
            if (!isAdmin)
            {
                base.InitColumnSet();
            }
        }
        protected override void SetState()
        {
        }

        /// <summary>
        /// Columns are added in this order; plan_ID, startday, ImageButton and isAdmin are hidden
        /// and the rest are visible.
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
        /// Every column is centered; the state column renders booleans with the texts 否 and 是, and
        /// startTime is 140 units wide.
        /// </summary>
        private void GenerateGridColumns(String columnName, String headerText, Boolean isVisibility)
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
        /// Maps a stored number to localized text. 1 through 7 each have their own resource key,
        /// and any other integer such as 9 falls back to the same text as 1. A value that does not
        /// parse, such as an empty string, returns an empty string. TryParse overwrites the initial
        /// 1.
        /// </summary>
        private String GetWeekDay(String occur)
        {
            Int32 i = 1;
            if (Int32.TryParse(occur, out i))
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
            return String.Empty;
        }
    }
}
