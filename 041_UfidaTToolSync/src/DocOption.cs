/*
 * Provides the wizard step where the user picks which vouchers to copy from the source ledger to
 * the target ledger: by accounting period or by date range, by voucher type, and by voucher-number
 * list, plus a numbering rule and an extra option. The constructor restores earlier choices from
 * etySyncConfig. FormRefresh reloads the period dropdown, the type list and the date bounds from
 * the source ledger. OnGoNext packs the choices into a DocRegular on syncConfigInfo and writes the
 * flags back to etySyncConfig as "1"/"0" strings. When syncing is switched on, it then runs
 * checkCanSyncDoc, which compares the two ledgers and keeps their option datasets in aimDs and
 * sourDs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;


namespace Ufida.T.Tool.Sync
{
    public class DocOption : FormBase
    {
        /// <summary>
        /// InitializeComponent must run first, because InitPage writes to controls that it creates.
        /// </summary>
        public DocOption(SyncConfigInfo syncConfigInfo, SyncConfig etySyncConfig)
            : base(syncConfigInfo, etySyncConfig)
        {
            InitializeComponent();
            this.desc = " 第二步：选择凭证";
            InitPage();
        }
        #region 初始化页面
        /// <summary>
        /// Turns the stored string flags into control states. IsSyncDoc and DocOtherRegular count
        /// as on only for "1". DocCodeRegular "0" selects the same-code rule, and any other value,
        /// null included, selects renumbering. With no stored config, the designer defaults stay:
        /// syncing on, same code, period mode.
        /// </summary>
        private void InitPage()
        {
            if (this.etySyncConfig != null)
            {
                this.ch_Doc.Checked = this.etySyncConfig.IsSyncDoc == "1";
                if (this.etySyncConfig.DocCodeRegular == "0")
                {
                    this.rad_SameCode.Checked = true;
                }
                else
                {
                    this.rad_NewCode.Checked = true;
                }
                this.cb_OtherItem.Checked = this.etySyncConfig.DocOtherRegular == "1";
            }
        }

        /// <summary>
        /// Reruns the load logic with null sender and args, so the lists and date bounds are
        /// rebuilt from the source ledger each time this step is refreshed.
        /// </summary>
        public override void FormRefresh()
        {
            base.FormRefresh();
            DocOption_Load(null, null); 
        }
        private void DocOption_Load(object sender, EventArgs e)
        {
            // Only the first row's currentyear is read as the source ledger's current year.
            DataTable dt = LoginControl.GetPerionByLoginTime(this.syncConfigInfo.SourceAcc); //现年数据
            if (dt == null)
            {
                CommonHelper.WarnMessageBoxOfHasOk("系统参数读取错误！");
                return;
            }
            int sySourceYear = int.Parse(dt.Rows[0]["currentyear"].ToString()); //来源账套现年
            DataTable dtCurrntYear;
            DataSet ds = LoginControl.GetDocSystemConfigInfo(this.syncConfigInfo.SourceAcc, sySourceYear.ToString()); //系统参数读取

            if (ds == null)
            {
                CommonHelper.WarnMessageBoxOfHasOk("系统参数读取错误！");
                return;
            }
            // Table 0 of the config dataset carries a year. If it equals the source current year,
            // the period rows come from table 1, otherwise from table 2. Table 3 supplies the
            // voucher types as id/name pairs.
            int dtYear = int.Parse(ds.Tables[0].Rows[0]["currentyear"].ToString());
            if (sySourceYear == dtYear)
            {
                dtCurrntYear = ds.Tables[1];
            }
            else
            {
                dtCurrntYear = ds.Tables[2];
            }
            BindDropDownPeriod(cb_Perid, dtCurrntYear);
            this.ch_listTypes.DataSource = ds.Tables[3];
            this.ch_listTypes.DisplayMember = "name";
            this.ch_listTypes.ValueMember = "id";
            DateTime loginTime = TPDateTime.ToDateTime(this.syncConfigInfo.AimAcc.LoginTime);
            IList<PeriodDTO> list_Period = LoginControl.GetPeriodList(this.syncConfigInfo.SourceAcc, sySourceYear);
            DateTime endDate = DateTime.Now;
            DateTime beginTimo = DateTime.Now;
            // Scans every period row for the earliest begindate and the latest enddate. For
            // example, rows for Jan 1–31 and Dec 1–31 of one year give a range of Jan 1 to Dec 31.
            // With no rows, both bounds stay at DateTime.Now.
            for (int i = 0; i < dtCurrntYear.Rows.Count; i++)
            {
                if (i == 0)
                {
                    beginTimo = TPDateTime.DBToDateTime(dtCurrntYear.Rows[i]["begindate"]);
                    endDate = TPDateTime.DBToDateTime(dtCurrntYear.Rows[i]["enddate"]);
                }
                else
                {
                    if (beginTimo > TPDateTime.DBToDateTime(dtCurrntYear.Rows[i]["begindate"]))
                    {
                        beginTimo = TPDateTime.DBToDateTime(dtCurrntYear.Rows[i]["begindate"]);
                    }
                    if (endDate < TPDateTime.DBToDateTime(dtCurrntYear.Rows[i]["enddate"]))
                    {
                        endDate = TPDateTime.DBToDateTime(dtCurrntYear.Rows[i]["enddate"]);
                    }
                }
            }
            // Looks for the source-ledger period whose inclusive range holds the target login
            // time. If none contains it, period stays 0 and the dropdown keeps its default item.
            int period = 0;
            foreach (PeriodDTO dto in list_Period)
            {
                // Start and end are both inclusive. The login time comes from the target
                // ledger, but the periods come from the source ledger.
                if (dto.BeginDate <= loginTime &&
                    dto.EndDate >= loginTime)
                {
                    period = dto.CurrentPeriod;
                    break;
                }
            }
            // Builds the same "year.period" text that BindDropDownPeriod shows, so that assigning
            // Text selects a matching item. Year 2023 with period 3 gives "2023.03", and period 11
            // gives "2023.11".
            if (period > 0)
                this.cb_Perid.Text = sySourceYear + "." + (period < 10 ? "0" + period : period.ToString());
            // DateTimePicker rejects a MaxDate below its current MinDate. Setting Max first works
            // when the new range moves later, but throws when it moves earlier. The catch then
            // sets Min first, which works for that case.
            try
            {
                dt_StarTime.MaxDate = endDate;
                dt_StarTime.MinDate = beginTimo;
                dt_EndTime.MaxDate = endDate;
                dt_EndTime.MinDate = beginTimo;
            }
            catch
            {
                dt_StarTime.MinDate = beginTimo;
                dt_StarTime.MaxDate = endDate;
                dt_EndTime.MinDate = beginTimo;
                dt_EndTime.MaxDate = endDate;
            }
            // Keeps the pickers and the period combo mutually exclusive. A disabled combo means
            // date mode was chosen, so the pickers are enabled. Otherwise period mode is restored.
            if (!cb_Perid.Enabled)
            {
                dt_EndTime.Enabled = true;
                dt_StarTime.Enabled = true;
            }
            else
            {
                dt_EndTime.Enabled = false;
                dt_StarTime.Enabled = false;
                cb_Perid.Enabled = true;
            }
            // The target login date is shown in a picker only when it falls within that picker's
            // bounds. Otherwise the picker keeps its current value.
            DateTime aimTime = TPDateTime.ToDateTime(this.syncConfigInfo.AimAcc.LoginTime);
            if (aimTime <= dt_EndTime.MaxDate && aimTime >= dt_EndTime.MinDate)
            {
                dt_EndTime.Text = this.syncConfigInfo.AimAcc.LoginTime;
            }
            if (aimTime <= dt_StarTime.MaxDate && aimTime >= dt_StarTime.MinDate)
            {
                dt_StarTime.Text = this.syncConfigInfo.AimAcc.LoginTime;
            }
        }

        /// <summary>
        /// 绑定 会计期间 下拉列表
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="dt"></param>
        private void BindDropDownPeriod(ComboBox cb, DataTable dt)
        {
            // Each row becomes a KeyValueInfo whose key is the row id and whose text is
            // "currentyear.Currentperiod". Any period text whose length is not 2 gets a leading
            // "0", so "3" becomes "03" and "12" stays "12". A null or empty table binds an empty
            // list.
            string strPeriod = string.Empty;
            List<KeyValueInfo> list = new List<KeyValueInfo>();
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    strPeriod = dt.Rows[i]["Currentperiod"].ToString();
                    strPeriod = (strPeriod.Length == 2 ? strPeriod : "0" + strPeriod);
                    strPeriod = dt.Rows[i]["currentyear"].ToString() + "." + strPeriod;
                    list.Add(new KeyValueInfo(dt.Rows[i]["id"].ToString(), strPeriod));
                }
            }
            cb.DataSource = list;
            cb.DisplayMember = "value";
            cb.ValueMember = "key";
        }

        /// <summary>
        /// 凭证号校验
        /// </summary>
        public void CheckCode()
        {
            // Runs on every text change. The error mark is cleared when the box is blank or
            // syncing is off, and set only when non-blank text fails CheckDocCode.
            if (this.txt_DocCode.Text.Trim() != string.Empty &&ch_Doc.Checked)
            {
                if (!CheckDocCode(this.txt_DocCode.Text.Trim()))
                {
                    errorProvider1.SetError(txt_DocCode, "凭证号填写错误，格式 11-23,19,001,004-007！");
                    return;
                }
                errorProvider1.SetError(txt_DocCode, string.Empty);
            }
            else
            {
                errorProvider1.SetError(txt_DocCode, string.Empty);
            }
        }

        /// <summary>
        /// 检查是否可以同步凭证
        /// </summary>
        /// <param name="docRegular"></param>
        /// <returns></returns>
        public bool checkCanSyncDoc(DocRegular docRegular)
        {
            // Runs its checks in order: source year, read permission on the source, add permission
            // on the target, matching system options, voucher code format, then the chosen period
            // or date range. The first failure shows a warning and returns false.
            DataTable aDT;
            DataTable sDT;
            string msg = string.Empty;
            int period;
            int syncPeriod;
            DataTable tDTYears = LoginControl.GetPerionByLoginTime(syncConfigInfo.SourceAcc); //现年数据
            if (tDTYears == null)
            {
                CommonHelper.WarnMessageBoxOfHasOk("系统参数读取错误！");
                return false;
            }
            int currentYear = int.Parse(tDTYears.Rows[0]["currentyear"].ToString()); //来源账套现年
            if (!LoginControl.CheckDocCanRead(syncConfigInfo.SourceAcc))
            {
                CommonHelper.WarnMessageBoxOfHasOk("登陆用户【" + syncConfigInfo.SourceAcc.UserName + "】在来源账套上无凭证查看权限，无法同步凭证！");
                return false;
            }
            if (!LoginControl.CheckDocCanAdd(this.syncConfigInfo.AimAcc))
            {
                CommonHelper.WarnMessageBoxOfHasOk("登陆用户【" + syncConfigInfo.AimAcc.UserName + "】在目的账套上无凭证添加权限，无法同步凭证！");
                return false;
            }
            // Both ledgers' option datasets are fetched for the source ledger's current year and
            // stored in fields. Later steps read tables 0 to 4 of them by index.
            this.aimDs = LoginControl.GetAccountInfo(this.syncConfigInfo.AimAcc, currentYear);
            this.sourDs = LoginControl.GetAccountInfo(this.syncConfigInfo.SourceAcc, currentYear);
            if (sourDs == null || aimDs == null)
            {
                CommonHelper.WarnMessageBoxOfHasOk("读取来源账套和目的账套系统选项错误，无法同步凭证！");
                return false;
            }
            aDT = aimDs.Tables[0];
            sDT = sourDs.Tables[0];
            // A non-empty result lists every option difference, and any difference blocks the
            // sync.
            msg = getDifItem(aDT, sDT);//系统参数对比
            if (msg != string.Empty)
            {
                msg += "不能同步凭证";
                CommonHelper.WarnMessageBoxOfHasOk(msg);
                return false;
            }

            aDT = aimDs.Tables[1];
            sDT = sourDs.Tables[1];
            if (aDT == null || sDT == null || aDT.Rows.Count == 0 || sDT.Rows.Count == 0)
            {
                CommonHelper.WarnMessageBoxOfHasOk("读取凭证编码格式错误");
                return false;
            }
            // Applies only when the target row's isautocreate is "0". The message shows this is
            // manual numbering, under which renumbering by the target rule is refused. period and
            // syncPeriod are reused here to hold the target and source serialnolength values.
            // Target 3 with source 4 fails, because 3 < 4.
            if (aDT.Rows[0]["isautocreate"].ToString() == "0")
            {
                if (docRegular.DocNewCode == DocNewCodeRegular.AimAccountCodeRegular)
                {
                    CommonHelper.WarnMessageBoxOfHasOk("目的账套凭证编码为【手工编号】，同步方式不能再选择【按目的账套规则重新编号】，请重新选择！");
                    return false;
                }
                period = int.Parse(aDT.Rows[0]["serialnolength"].ToString());
                syncPeriod = int.Parse(sDT.Rows[0]["serialnolength"].ToString());
                if (period < syncPeriod)
                {
                    CommonHelper.WarnMessageBoxOfHasOk(string.Format("来源账套凭证编码长度：{0} 大于目的账套的编码长度 {1}，不能同步！", syncPeriod, period));
                    return false;
                }
            }
            // Period mode. SDPeriod "2023.05" splits into two parts, giving syncPeriod 5. Text
            // that does not split into exactly two parts skips all period checks. Only the period
            // part is used, and the year compared is the source current year.
            aDT = aimDs.Tables[3];
            if (this.radioButton1.Checked)
            {
                string[] oldSDPeriod = docRegular.SDPeriod.Split('.');
                if (oldSDPeriod.Length == 2)
                {
                    aDT = aimDs.Tables[2];
                    syncPeriod = int.Parse(oldSDPeriod[1]);
                    // Table 2's first row holds the target's year and period. In the same year, an
                    // earlier selected period is refused and the period rows come from table 3.
                    // Otherwise they come from table 4.
                    if (aDT.Rows[0]["currentyear"].ToString() == currentYear.ToString())
                    {
                        period = int.Parse(aDT.Rows[0]["currentperiod"].ToString());
                        if (syncPeriod < period)
                        {
                            CommonHelper.WarnMessageBoxOfHasOk("选择的会计期间小于目的账套的启用期间，请重新选择！");
                            return false;
                        }
                        aDT = aimDs.Tables[3];
                    }
                    else
                    {
                        aDT = aimDs.Tables[4];
                    }
                    // The match is done as text on syncPeriod.ToString(), so 5 matches a
                    // currentperiod value of "5". A matching row with FiTerminalState "1" is
                    // refused, which the message reports as already month-end closed.
                    for (int i = 0; i < aDT.Rows.Count; i++)
                    {
                        if (syncPeriod.ToString() == aDT.Rows[i]["currentperiod"].ToString())
                        {
                            if (aDT.Rows[i]["FiTerminalState"].ToString() == "1")
                            {
                                CommonHelper.WarnMessageBoxOfHasOk("选择的会计期间在目的账套中已经月结，请重新选择！");
                                return false;
                            }
                        }
                    }
                }
            }
            else
            {
                // Date mode. The start date's year decides, against table 2, whether table 3 or
                // table 4 supplies the periods. The allowed range runs from the first row's
                // begindate to the last row's enddate, and both picked dates must lie inside it.
                DateTime startDate = this.dt_StarTime.Value;
                DateTime endDate = this.dt_EndTime.Value;
                currentYear = int.Parse(startDate.ToString("yyyy"));
                aDT = aimDs.Tables[2];
                if (aDT.Rows[0]["currentyear"].ToString() == currentYear.ToString())
                {
                    aDT = aimDs.Tables[3];
                }
                else
                {
                    aDT = aimDs.Tables[4];
                }
                DateTime minTime = TPDateTime.DBToDateTime(aDT.Rows[0]["begindate"]);
                int rowCount = aDT.Rows.Count - 1;
                DateTime maxTime = TPDateTime.DBToDateTime(aDT.Rows[rowCount]["enddate"]);
                if (startDate < minTime || startDate > maxTime)
                {
                    CommonHelper.WarnMessageBoxOfHasOk("选择的开始日期不正确，请重新选择！");
                    return false;
                }
                if (endDate < minTime || endDate > maxTime)
                {
                    CommonHelper.WarnMessageBoxOfHasOk("选择的结束日期不正确，请重新选择！");
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// 系统选项对比，如果有不能继续同步
        /// </summary>
        /// <param name="adt"></param>
        /// <param name="sdt"></param>
        /// <returns></returns>
        public string getDifItem(DataTable adt, DataTable sdt)
        {
            // With equal row counts, rows are paired by index. Values are compared only where the
            // trimmed Name matches, and rows whose names differ are skipped. Unequal counts are
            // reported as a multi-currency mismatch: more target rows means only the target uses
            // multiple currencies. An empty string means no difference.
            StringBuilder sb = new StringBuilder();
            int adtCount = adt.Rows.Count;
            int sdtCount = sdt.Rows.Count;
            if (adtCount == sdtCount)
            {
                string aimValue = string.Empty;
                string sourceValue = string.Empty;
                for (int i = 0; i < adt.Rows.Count; i++)
                {
                    if (adt.Rows[i]["Name"].ToString().Trim() == sdt.Rows[i]["Name"].ToString().Trim())
                    {
                        aimValue = adt.Rows[i]["Value"].ToString().Trim();
                        sourceValue = sdt.Rows[i]["Value"].ToString().Trim();
                        if (aimValue != sourceValue)
                        {
                            sb.Append(string.Format("来源账套和目的账套的[{0}]精度分别为{1},{2} 不同;", adt.Rows[i]["Caption"].ToString(), sourceValue, aimValue));
                        }
                    }
                }
            }
            else if (adtCount > sdtCount)
            {
                sb.Append("来源账套未启用多币种，目的账套启用了多币种;");
            }
            else
            {
                sb.Append("来源账套启用了多币种，目的账套未启用多币种;");
            }
            return sb.ToString();
        }
        /// <summary>
        /// 凭证号计划满足规则 ：格式  bbb-aaa
        /// </summary>
        /// <param name="strDocCode"></param>
        /// <returns></returns>
        private bool CheckDocCode(string strDocCode)
        {
            // Splits the text on commas. Each part must be a number or exactly two numbers joined
            // by "-". "11-23,19,001,004-007" passes. "1-2-3", "5-", "1,,2" and "1, 2" fail,
            // because of too many parts, an empty side, an empty part and an embedded space.
            if (string.IsNullOrEmpty(strDocCode))
            {
                return true;
            }
            string[] arr = strDocCode.Split(',');
            if (arr.Length >= 0)
            {
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr[i].IndexOf('-') != -1)
                    {
                        string[] sys = arr[i].Split('-');
                        if (sys.Length == 2)
                        {
                            if (!IsNumber(sys[0]) || !IsNumber(sys[1]))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!IsNumber(arr[i]))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 判断 只能为数字
        /// </summary>
        /// <param name="strNumber"></param>
        /// <returns></returns>
        private bool IsNumber(string strNumber)
        {
            // The pattern accepts any run of digits, leading zeros included ("001" passes).
            // Letters, signs and spaces fail.
            return QuickValidate("^[1-9]*[0-9]*$", strNumber);
        }

        /// <summary>
        /// The pattern would also match an empty string, so a zero-length value is rejected before
        /// matching.
        /// </summary>
        public static bool QuickValidate(string _express, string _value)
        {
            Regex myRegex = new Regex(_express);
            if (_value.Length == 0)
            {
                return false;
            }
            return myRegex.IsMatch(_value);
        }

        #endregion
        #region 后续事件

        /// <summary>
        /// 重写 OnGoNext 方法
        /// 对各个控制进行校验
        /// </summary>
        /// <returns></returns>
        protected override bool OnGoNext()
        {
            // The etySyncConfig flags are written before any validation, so they keep the new
            // choices even when this step refuses to advance.
            DocRegular Doc = new DocRegular();
            Doc.IsSyncDoc = this.ch_Doc.Checked;
            this.etySyncConfig.IsSyncDoc = this.ch_Doc.Checked ? "1" : "0";
            this.etySyncConfig.DocOtherRegular = this.cb_OtherItem.Checked ? "1" : "0";
            Doc.IsHaveOtherItem = this.cb_OtherItem.Checked;
            // Same-code maps to the enum's zero value, and renumbering maps to
            // AimAccountCodeRegular. The stored string mirrors this as "0" or "1".
            Doc.DocNewCode = this.rad_SameCode.Checked ? 0 : DocNewCodeRegular.AimAccountCodeRegular;
            this.etySyncConfig.DocCodeRegular = this.rad_SameCode.Checked ? "0" : "1";
            // Only the active mode's range is filled: SDPeriod in period mode, or the start and
            // end dates in date mode.
            if (this.radioButton1.Checked)
            {
                Doc.SDPeriod = this.cb_Perid.Text.Trim();
            }

            if (this.radioButton2.Checked)
            {
                Doc.SDStartTime = this.dt_StarTime.Value;
                Doc.SDEndTime = this.dt_EndTime.Value;
                if (Doc.SDStartTime > Doc.SDEndTime)
                {
                    CommonHelper.WarnMessageBoxOfHasOk("开始日期不能大于结束日期，请重新选择！");
                    return false;
                }
            }
			// Uses the same rule as CheckCode. An empty number box or syncing switched off skips
			// the check.
			if (this.txt_DocCode.Text.Trim() != string.Empty && ch_Doc.Checked)
            {
                if (!CheckDocCode(this.txt_DocCode.Text.Trim()))
                {
                    errorProvider1.SetError(this.txt_DocCode, "凭证号填写错误，格式 11-23,19,001,004-007！");
                    return false;
                }
                else
                {
                    errorProvider1.SetError(this.txt_DocCode, string.Empty);
                }
            }
            Doc.SDDocType = GetDocTypeIDs(this.ch_listTypes);
            Doc.SDDocCode = this.txt_DocCode.Text.Trim();
            // The DocRegular is stored before checkCanSyncDoc runs, so it stays assigned even if
            // the ledger checks fail.
            this.syncConfigInfo.Doc = Doc;
            if (ch_Doc.Checked)
            {
                if (!checkCanSyncDoc(Doc))  //判断是否满足同步凭证条件
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 获取 选中凭证 类别的 string
        /// </summary>
        /// <param name="lb"></param>
        /// <returns></returns>
        private string GetDocTypeIDs(CheckedListBox lb)
        {
            // The items are DataRowViews because the list is bound to a DataTable. Checked ids 1
            // and 3 give "1,3", and no checks give an empty string.
            string ret = string.Empty;
            for (int i = 0; i < lb.Items.Count; i++)
			{
                if (lb.GetItemChecked(i))
                {
                    ret = ret + ((DataRowView)lb.Items[i]).Row["id"].ToString() + ",";
                }
            }
            return ret.TrimEnd(',');
        }

        private void txt_DocCode_TextChanged(object sender, EventArgs e)
        {
            CheckCode();
        }

        /// <summary>
        /// Switches to period mode. OnGoNext reads the radio state rather than the Enabled flags.
        /// </summary>
        private void radioButton1_Click(object sender, EventArgs e)
        {
            dt_EndTime.Enabled = false;
            dt_StarTime.Enabled = false;
            this.cb_Perid.Enabled = true;
        }

        /// <summary>
        /// Switches to date-range mode by enabling the pickers and disabling the period combo.
        /// </summary>
        private void radioButton2_Click(object sender, EventArgs e)
        {
            dt_EndTime.Enabled = true;
            dt_StarTime.Enabled = true;
            this.cb_Perid.Enabled = false;
        }
        #endregion

        #region 界面
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing); 
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器 修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DocOption));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ch_listTypes = new System.Windows.Forms.CheckedListBox();
            this.txt_DocCode = new System.Windows.Forms.TextBox();
            this.cb_Perid = new System.Windows.Forms.ComboBox();
            this.dt_EndTime = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.dt_StarTime = new System.Windows.Forms.DateTimePicker();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rad_NewCode = new System.Windows.Forms.RadioButton();
            this.rad_SameCode = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.cb_OtherItem = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.ch_Doc = new System.Windows.Forms.CheckBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ch_listTypes);
            this.groupBox1.Controls.Add(this.txt_DocCode);
            this.groupBox1.Controls.Add(this.cb_Perid);
            this.groupBox1.Controls.Add(this.dt_EndTime);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.dt_StarTime);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.ForeColor = System.Drawing.Color.DodgerBlue;
            this.groupBox1.Location = new System.Drawing.Point(226, 40);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(419, 181);
            this.groupBox1.TabIndex = 13;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "凭证同步范围";
            // 
            // ch_listTypes
            // 
            this.ch_listTypes.CheckOnClick = true;
            this.ch_listTypes.FormattingEnabled = true;
            this.ch_listTypes.Location = new System.Drawing.Point(104, 67);
            this.ch_listTypes.Name = "ch_listTypes";
            this.ch_listTypes.Size = new System.Drawing.Size(120, 68);
            this.ch_listTypes.TabIndex = 10;
            // 
            // txt_DocCode
            // 
            this.txt_DocCode.Location = new System.Drawing.Point(105, 146);
            this.txt_DocCode.Name = "txt_DocCode";
            this.txt_DocCode.Size = new System.Drawing.Size(242, 21);
            this.txt_DocCode.TabIndex = 8;
            this.txt_DocCode.TextChanged += new System.EventHandler(this.txt_DocCode_TextChanged);
            // 
            // cb_Perid
            // 
            this.cb_Perid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_Perid.FormattingEnabled = true;
            this.cb_Perid.Location = new System.Drawing.Point(105, 14);
            this.cb_Perid.Name = "cb_Perid";
            this.cb_Perid.Size = new System.Drawing.Size(109, 20);
            this.cb_Perid.TabIndex = 7;
            // 
            // dt_EndTime
            // 
            this.dt_EndTime.Location = new System.Drawing.Point(236, 41);
            this.dt_EndTime.Name = "dt_EndTime";
            this.dt_EndTime.Size = new System.Drawing.Size(110, 21);
            this.dt_EndTime.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.ForeColor = System.Drawing.Color.Black;
            this.label1.Location = new System.Drawing.Point(219, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(11, 12);
            this.label1.TabIndex = 5;
            this.label1.Text = "-";
            // 
            // dt_StarTime
            // 
            this.dt_StarTime.Location = new System.Drawing.Point(104, 41);
            this.dt_StarTime.Name = "dt_StarTime";
            this.dt_StarTime.Size = new System.Drawing.Size(110, 21);
            this.dt_StarTime.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.ForeColor = System.Drawing.Color.Black;
            this.label3.Location = new System.Drawing.Point(43, 151);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(41, 12);
            this.label3.TabIndex = 3;
            this.label3.Text = "凭证号";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(40, 75);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "凭证类别";
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.ForeColor = System.Drawing.Color.Black;
            this.radioButton2.Location = new System.Drawing.Point(27, 46);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new System.Drawing.Size(71, 16);
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "凭证日期";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.Click += new System.EventHandler(this.radioButton2_Click);
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.ForeColor = System.Drawing.Color.Black;
            this.radioButton1.Location = new System.Drawing.Point(27, 20);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new System.Drawing.Size(71, 16);
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "会计期间";
            this.radioButton1.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.Click += new System.EventHandler(this.radioButton1_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rad_NewCode);
            this.groupBox2.Controls.Add(this.rad_SameCode);
            this.groupBox2.ForeColor = System.Drawing.Color.DodgerBlue;
            this.groupBox2.Location = new System.Drawing.Point(225, 231);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(419, 69);
            this.groupBox2.TabIndex = 14;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "凭证编号规则";
            // 
            // rad_NewCode
            // 
            this.rad_NewCode.AutoSize = true;
            this.rad_NewCode.ForeColor = System.Drawing.Color.Black;
            this.rad_NewCode.Location = new System.Drawing.Point(27, 44);
            this.rad_NewCode.Name = "rad_NewCode";
            this.rad_NewCode.Size = new System.Drawing.Size(155, 16);
            this.rad_NewCode.TabIndex = 1;
            this.rad_NewCode.Text = "按目的账套规则重新编号";
            this.rad_NewCode.UseVisualStyleBackColor = true;
            // 
            // rad_SameCode
            // 
            this.rad_SameCode.AutoSize = true;
            this.rad_SameCode.Checked = true;
            this.rad_SameCode.ForeColor = System.Drawing.Color.Black;
            this.rad_SameCode.Location = new System.Drawing.Point(27, 21);
            this.rad_SameCode.Name = "rad_SameCode";
            this.rad_SameCode.Size = new System.Drawing.Size(107, 16);
            this.rad_SameCode.TabIndex = 0;
            this.rad_SameCode.TabStop = true;
            this.rad_SameCode.Text = "同来源凭证编号";
            this.rad_SameCode.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cb_OtherItem);
            this.groupBox3.ForeColor = System.Drawing.Color.DodgerBlue;
            this.groupBox3.Location = new System.Drawing.Point(226, 315);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(419, 43);
            this.groupBox3.TabIndex = 15;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "其他选项";
            // 
            // cb_OtherItem
            // 
            this.cb_OtherItem.AutoSize = true;
            this.cb_OtherItem.ForeColor = System.Drawing.Color.Black;
            this.cb_OtherItem.Location = new System.Drawing.Point(29, 20);
            this.cb_OtherItem.Name = "cb_OtherItem";
            this.cb_OtherItem.Size = new System.Drawing.Size(180, 16);
            this.cb_OtherItem.TabIndex = 0;
            this.cb_OtherItem.Text = "生成凭证字号到目的账套摘要";
            this.cb_OtherItem.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("宋体", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label4.Location = new System.Drawing.Point(504, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(110, 24);
            this.label4.TabIndex = 16;
            this.label4.Text = "同步凭证";
            this.label4.Visible = false;
            // 
            // ch_Doc
            // 
            this.ch_Doc.AutoSize = true;
            this.ch_Doc.Checked = true;
            this.ch_Doc.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ch_Doc.Location = new System.Drawing.Point(228, 13);
            this.ch_Doc.Name = "ch_Doc";
            this.ch_Doc.Size = new System.Drawing.Size(72, 16);
            this.ch_Doc.TabIndex = 17;
            this.ch_Doc.Text = "同步凭证";
            this.ch_Doc.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(-12, -130);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(204, 514);
            this.pictureBox1.TabIndex = 18;
            this.pictureBox1.TabStop = false;
            // 
            // DocOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(680, 420);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.ch_Doc);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Name = "DocOption";
            this.Text = "OptionControl";
            this.Controls.SetChildIndex(this.groupBox3, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.groupBox1, 0);
            this.Controls.SetChildIndex(this.label4, 0);
            this.Controls.SetChildIndex(this.ch_Doc, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }


        /// <summary>
        /// Filled by checkCanSyncDoc. Table 0 holds option rows with Name, Value and Caption. Table
        /// 1 holds the code format row with isautocreate and serialnolength. Table 2 holds a
        /// currentyear/currentperiod row. Tables 3 and 4 hold period rows with currentperiod,
        /// FiTerminalState, begindate and enddate.
        /// </summary>
        private DataSet aimDs = null;
        private DataSet sourDs = null;
        private IContainer components;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox3;
        private DateTimePicker dt_StarTime;
        private Label label3;
        private Label label2;
        private RadioButton radioButton2;
        private RadioButton radioButton1;
        private RadioButton rad_NewCode;
        private RadioButton rad_SameCode;
        private CheckBox cb_OtherItem;
        private TextBox txt_DocCode;
        private ComboBox cb_Perid;
        private DateTimePicker dt_EndTime;
        private Label label1;
        private Label label4;
        private CheckBox ch_Doc;
        private CheckedListBox ch_listTypes;
        private ErrorProvider errorProvider1;
        private PictureBox pictureBox1;
        #endregion
    }
}
