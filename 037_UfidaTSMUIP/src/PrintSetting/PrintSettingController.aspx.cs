/*
 * ASP.NET page that lists print settings in a grid and saves edits posted back through AjaxPro.
 * OnInit caches the grid from CurGrid, then Page_Load builds the grid's columns and binds
 * GetTable's result. LoadTableData copies the service's print-set rows into the shape StructTable
 * defines, blanks repeated parent-menu names and replaces stored passwords with a mask. SubmitData
 * deserializes the client's JSON list and swaps any masked password back to the stored value read
 * again from the service. It then saves every item as a modified DTO. InitAjax registers the type
 * so client script can call the AjaxMethod members.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Ufida.T.SM.UIP.Base;
using System.Data;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Smart.Web.UI.WebControls;
using AjaxPro;
using Ufida.T.EAP.PrintSetting.Interface;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.PrintSetting.DTO;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.UIP.PrintSetting
{
    /// <summary>
    /// 打印设置
    /// </summary>
    [AjaxNamespace("PrintSetting")]
    public class PrintSettingController : BasePage
    {
        /// <summary>
        /// Set once in OnInit from CurGrid and used by Page_Load, so OnInit must run before
        /// Page_Load.
        /// </summary>
        private TongGrid grid;
        /// <summary>
        /// grid
        /// </summary>
        public virtual TongGrid CurGrid
        {
            get
            {
                return null;
            }
        }
        #region 自定义类
        /// <summary>
        /// 打印设置项
        /// </summary>
        private class PrintSettingItem
        {
            //打印单ID
            public string ID = string.Empty;
            //凭证ID
            public string voucherInfoID = string.Empty;
            //名称
            public string Title = string.Empty;
            //是否控制重复打印
            public bool isControl;
            //重复打印密码
            public string PassWord = string.Empty;
            //确认密码
            public string CPassWord = string.Empty;
            //最大打印次数
            public int MaxPrintNum = 0;
            //编辑状态
            public string EditState = string.Empty;
            // 打印时机
            public string PrintOccasion = string.Empty;
        }
        #endregion

        #region 全局变量
        /// <summary>
        /// 打印设置Service
        /// </summary>
        private IPrintSetting printService = ServiceFactory.getService<IPrintSetting>();

        /// <summary>
        /// 已保存密码在界面上的占位值
        /// </summary>
        private const string StoredPasswordMask = "******";
        #endregion

        #region Constructor
        public PrintSettingController()
        {
            
        }
        #endregion

        #region 页面事件重载
        /// <summary>
        /// 页面初始化事件
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Cached here rather than in Page_Load because InitGridStruct and the data binding
            // both act on this field.
            grid = this.CurGrid;
        }
       
        /// <summary>
        /// 页面加载方法
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitAjax();
        }

        /// <summary>
        /// 页面加载方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Columns are rebuilt on every load, and the data source is set afterwards so the rows
            // bind to the new column set.
            InitGridStruct(grid);
            grid.DataSource = GetTable();
        }
        #endregion
        #region 初始化

        /// <summary>
        /// 加载Grid数据
        /// </summary>
        [AjaxMethod]
        public DataTable GetTable()
        {
            // Any failure while loading the data gives an empty table, so the grid shows no rows
            // instead of the request failing.
            try
            {
                DataTable table = LoadTableData();
                return table;
            }
            catch (Exception)
            {

                return new DataTable();
            }

        }

        /// <summary>
        /// 初始化AJAX
        /// </summary>
        public void InitAjax()
        {
            // Registering the page type is what lets client script call GetTable and SubmitData.
            Utility_RWS.RegisterTypeForAjax(typeof(PrintSettingController));
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        /// <returns></returns>
        private DataTable LoadTableData()
        {

            DataTable returnTable = StructTable();
            DataTable table = printService.GetPrintSetTable();
            // Tracks the last parent-menu name written, so only the first row of each consecutive
            // run shows it. Rows A, A, B, A give "A", "", "B", "A", because the check compares
            // only against the previous row.
            string SupMenuName = string.Empty;
            foreach (DataRow dr in table.Rows)
            {
                DataRow row = returnTable.NewRow();
                if (SupMenuName == dr["supMenuName"].ToString())
                {
                    row["SupMenuName"] = "";
                }
                else
                {
                    SupMenuName = dr["supMenuName"].ToString();
                    row["SupMenuName"] = SupMenuName;
                }
                row["ID"] = Convert.ToString(dr["id"]);
                row["voucherInfoID"] = Convert.ToString(dr["voucherInfoid"]);
                row["voucherInfoName"] = Convert.ToString(dr["voucherInfoName"]);
                row["Title"] = Convert.ToString(dr["title"]);
                row["PrintOccasion"] = dr["PrintOccasion"];
                bool isControl = Convert.ToBoolean(dr["iscontrol"]);
                row["isControl"] = Convert.ToBoolean(dr["iscontrol"]);
                // A null or zero maximum shows as blank. For example, DBNull gives "", 0 gives ""
                // and 5 gives "5".
                row["MaxPrintNum"] = Convert.IsDBNull(dr["maxPrintNum"]) ? string.Empty : Convert.ToString(dr["maxPrintNum"]) == "0" ? string.Empty : Convert.ToString(dr["maxPrintNum"]);
                // When control is off, the password and hidden-password cells are never assigned
                // and stay null in the row.
                if (isControl)
                {
                    string storedPassword = Convert.ToString(dr["Password"]);
                    // A non-empty stored password such as "abc" becomes "******" in both the
                    // password and confirm cells. An empty stored password stays empty.
                    string shownPassword = string.IsNullOrEmpty(storedPassword) ? string.Empty : StoredPasswordMask;
                    row["PassWord"] = shownPassword;
                    row["CPassWord"] = shownPassword;
                    //界面显示密码框，使用占位符
                    row["hidePassWord"] = string.Empty;
                    row["hideCPassWord"] = string.Empty;
                }
                // Every loaded row starts as unchanged.
                row["EditState"] = "NOCHANGE";
                returnTable.Rows.Add(row);


            }
            return returnTable;

        }

        /// <summary>
        /// 保存数据
        /// </summary>
        /// <returns></returns>

        [AjaxMethod]
        public bool SubmitData(object data)
        {
            string json = data.ToString();
            // An empty payload returns false without reaching the service. A deserialization or
            // save error is caught below and also returns false, and a save happens only when the
            // whole list converts.
            if (json.Length > 0)
            {
                try
                {
                    List<PrintSettingItem> printSetList = AjaxPro.JavaScriptDeserializer.DeserializeFromJson(json, typeof(List<PrintSettingItem>)) as List<PrintSettingItem>;
                    List<PrintSettingDTO> dtoList = new List<PrintSettingDTO>();
                    PrintSettingDTO dto = new PrintSettingDTO();
                    // Filled on demand, at most once per call, so a submit with no masked
                    // passwords makes no second read of the print sets.
                    Dictionary<string, string> storedPasswords = null;

                    foreach (PrintSettingItem item in printSetList)
                    {
                        dto = new PrintSettingDTO();
                        dto.Id = item.ID;
                        dto.Title = item.Title;
                        dto.IsControl = item.isControl;
                        string password = item.PassWord;
                        // An unchanged mask means the user did not edit the password. The stored
                        // value for this ID is put back, and a null ID is looked up as "". If no
                        // stored value is found, the password becomes empty.
                        if (password == StoredPasswordMask)
                        {
                            if (storedPasswords == null)
                            {
                                storedPasswords = LoadStoredPasswords();
                            }
                            string storedPassword;
                            password = storedPasswords.TryGetValue(item.ID ?? string.Empty, out storedPassword) && storedPassword != null ? storedPassword : string.Empty;
                        }
                        // A password equal to this fixed string of zeros is saved as empty. Any
                        // other value, the restored one included, is saved as it is.
                        dto.Password = password.Equals("000000000000000000") ? string.Empty : password;
                        dto.MaxPrintNum = item.MaxPrintNum;
                        dto.VoucherInfoID = item.voucherInfoID;
                        // The voucher info name is filled from the item's Title, because the
                        // posted item has no separate name field.
                        dto.VoucherInfoName = item.Title;
                        dto.PrintOccasion = item.PrintOccasion;
                        // Every submitted item is marked Modified, whatever its EditState, so the
                        // service is asked to update each one.
                        dto.Status = Ufida.T.EAP.Domains.DTOStatus.Modified;
                        dtoList.Add(dto);

                    }
                    // All items go to the service in a single call after the whole list has been
                    // built.
                    printService.SavePrintSets(dtoList);
                    return true;
                }
                catch (Exception)
                {

                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 读取已保存的打印密码
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> LoadStoredPasswords()
        {
            // Maps ID to stored password from a fresh read of the print-set table. If an ID
            // repeats, the first row's password is kept and later ones are ignored.
            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (DataRow dr in printService.GetPrintSetTable().Rows)
            {
                string id = Convert.ToString(dr["id"]);
                if (!result.ContainsKey(id))
                {
                    result[id] = Convert.ToString(dr["Password"]);
                }
            }
            return result;
        }

        /// <summary>
        /// 初始化Grid定义
        /// </summary>
        /// <param name="grid"></param>
        private void InitGridStruct(TongGrid grid)
        {
            // Clearing first lets this run on each load without duplicating columns.
            grid.Clear();

            //ID 
            TextBoxColumn ID = new TextBoxColumn("ID", "ID");
            ID.Width = 50;
            ID.Visible = false;
            grid.AddColumn(ID);
            //凭证ID
            TextBoxColumn voucherInfoID = new TextBoxColumn("voucherInfoID", "voucherInfoID");
            voucherInfoID.Width = 50;
            voucherInfoID.Visible = false;
            grid.AddColumn(voucherInfoID);
            //父菜单名称
            TextBoxColumn SupMenuName = new TextBoxColumn("SupMenuName", ResourceHelper.GetResourceValue("SM", "SM_VoucherAuding_SupName"));
            SupMenuName.MaxLength = 100;
            SupMenuName.Width = 80;
            SupMenuName.Sizeable = true;
            SupMenuName.AllowNull = false;
            grid.AddColumn(SupMenuName);
            //打印单名称
            TextBoxColumn Title = new TextBoxColumn("Title", ResourceHelper.GetResourceValue("Voucher", "Voucher8095"));
            Title.MaxLength = 100;
            Title.Width = 110;
            Title.Sizeable = true;
            Title.AllowNull = false;
            grid.AddColumn(Title);

            //是否重复打印
            CheckBoxColumn isControl = new CheckBoxColumn();
            isControl.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8138");
            isControl.Name = "isControl";
            isControl.Sizeable = true;
            isControl.Width = 50;
            grid.AddColumn(isControl);

            #region NumTetxt
            // Limited to whole numbers from 0 to 999 with at most three digits, which matches the
            // int MaxPrintNum on the posted item.
            NumTextColumn MaxPrintNum = new NumTextColumn();
            MaxPrintNum.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8139");
            MaxPrintNum.Name = "MaxPrintNum";
            MaxPrintNum.Width = 105;
            MaxPrintNum.Visible = true;
            MaxPrintNum.MaxValue = "999";
            MaxPrintNum.MinValue = "0";
            MaxPrintNum.MaxLength = 3;
            MaxPrintNum.Precision = 0;
            grid.AddColumn(MaxPrintNum);
            #endregion NumTetxt

            //重复打印密码
            TextBoxColumn PassWord = new TextBoxColumn();
            PassWord.Title = ResourceHelper.GetResourceValue("Account", "Account1316");
            PassWord.Name = "PassWord";
            PassWord.Width = 100;
            PassWord.Visible = true;
            PassWord.MaxLength = 18;
            PassWord.Format = "password";
            grid.AddColumn(PassWord);
            PassWord.TextMode = TextBoxMode.Password;

            //数据库存储的密码如果是空的，不显示密码框，看起来大list更合理
            TextBoxColumn hidePassWord = new TextBoxColumn();
            hidePassWord.Title = string.Empty;
            hidePassWord.Name = "hidePassWord";
            hidePassWord.Width = 1;
            hidePassWord.Visible = false;
            grid.AddColumn(hidePassWord);

            // 确认密码 
            TextBoxColumn CPassWord = new TextBoxColumn();
            CPassWord.Title = ResourceHelper.GetResourceValue("Account", "Account1317");
            CPassWord.Name = "CPassWord";
            CPassWord.Width = 100;
            CPassWord.Visible = true;
            CPassWord.MaxLength = 18;
            CPassWord.Format = "password";
            CPassWord.TextMode = TextBoxMode.Password;
            grid.AddColumn(CPassWord);

            //数据库存储的密码如果是空的，不显示密码框，看起来大list更合理
            TextBoxColumn hideCPassWord = new TextBoxColumn();
            hideCPassWord.Title = string.Empty;
            hideCPassWord.Name = "hideCPassWord";
            hideCPassWord.Width = 1;
            hideCPassWord.Visible = false;
            grid.AddColumn(hideCPassWord);

            //打印时机
            RefComboColumn PrintOccasion = new RefComboColumn("PrintOccasion", "打印时机");
            PrintOccasion.AllowNull = false;
            PrintOccasion.AllowEdit = false;
            PrintOccasion.EnumName = "PrintOccasion";
            PrintOccasion.RefShowField = "Name";
            PrintOccasion.AllowInput = false;
            PrintOccasion.FieldType = "DTO";
            PrintOccasion.EnumItems = AjaxEnumService.getEnum("PrintOccasion").Items;
            PrintOccasion.IDColumn = "IDPrintOccasion";
            PrintOccasion.Visible = true;
            grid.AddColumn(PrintOccasion);

            //打印时机ID
            TextBoxColumn IDPrintOccasion = new TextBoxColumn("IDPrintOccasion", "打印时机");
            IDPrintOccasion.Visible = false;
            grid.AddColumn(IDPrintOccasion);

            //打印模板设置链接
            LinkColumn PrintModelSet = new LinkColumn("PrintModelSet", "模板设置");
            PrintModelSet.Name = "PrintModelSet";
            PrintModelSet.OnClientClick = "mylinkClick";
            PrintModelSet.LinkText = "打印模板设置";
            grid.AddColumn(PrintModelSet);

            TextBoxColumn EditState = new TextBoxColumn();
            EditState.Title = string.Empty;
            EditState.Name = "NOCHANGE";
            EditState.Width = 1;
            EditState.Visible = false;
            grid.AddColumn(EditState);
            grid.Height = 540;
            grid.Width = 750;
            grid.ColumnSizeable = true;
            // These strings name client-side script functions that handle grid and combo events,
            // so they must match the names defined in the page's script.
            grid.OnRowDblClicked = "TongGird_OnRowDblClicked";
            grid.OnRowClick = "OnRowClick";
            grid.OnRowClicked = "OnRowClicked";
            grid.OnValueChange = "OnValueChange";
            grid.ProviderType = 0;
            grid.OnRefCboClick = "OnRefCboClick";
            grid.OnComboDropDown = "OnComboDropDown";
            grid.OnComboClick = "OnComboClick";
            // Adds a dropdown list to the form under RefComboBox's default list ID, 120 pixels
            // wide.
            DropDownComboList defaultList = new DropDownComboList();
            defaultList.ID = RefComboBox.DefaultDropDownComboListID;
            defaultList.DropDownWidth = 120;
            Form.Controls.Add(defaultList);

        }


        /// <summary>
        /// 创建表结构
        /// </summary>
        /// <returns></returns>
        private DataTable StructTable()
        {
            // Column names must match those LoadTableData writes and the grid columns' names for
            // the values to bind. isControl is typed bool for the checkbox, while MaxPrintNum is a
            // string so a blank can stand in for zero or null.
            DataTable table = new DataTable();
            DataColumn col1 = new DataColumn("ID", typeof(string));
            table.Columns.Add(col1);
            DataColumn col2 = new DataColumn("voucherInfoID", typeof(string));
            table.Columns.Add(col2);
            DataColumn col3 = new DataColumn("voucherInfoName", typeof(string));
            table.Columns.Add(col3);
            DataColumn col4 = new DataColumn("Title", typeof(string));
            table.Columns.Add(col4);
            DataColumn col5 = new DataColumn("PrintOccasion", typeof(string));
            table.Columns.Add(col5);
            DataColumn col6 = new DataColumn("isControl", typeof(bool));
            table.Columns.Add(col6);
            DataColumn col7 = new DataColumn("MaxPrintNum", typeof(string));
            table.Columns.Add(col7);
            DataColumn col8 = new DataColumn("PassWord", typeof(string));
            table.Columns.Add(col8);
            DataColumn col9 = new DataColumn("hidePassWord", typeof(string));
            table.Columns.Add(col9);

            DataColumn col10 = new DataColumn("CPassWord", typeof(string));
            table.Columns.Add(col10);

            DataColumn col11 = new DataColumn("hideCPassWord", typeof(string));
            table.Columns.Add(col11);

            DataColumn col12 = new DataColumn("EditState", typeof(string));
            table.Columns.Add(col12);
            // 父菜单名称 
            DataColumn col13 = new DataColumn("SupMenuName", typeof(string));
            table.Columns.Add(col13);
            return table;
        }
        #endregion

    }
}
