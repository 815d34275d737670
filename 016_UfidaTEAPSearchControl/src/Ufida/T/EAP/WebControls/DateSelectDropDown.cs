/*
 * Renders a date-range picker made of two date boxes joined by a dash label, plus a combo box of
 * quick ranges such as today, this week or last year. The child controls are built on demand
 * through EnsureChildControls, and at that point InitiDate turns LoginDate into start and end date
 * strings for every quick range. OnPreRender publishes those strings as page-level script
 * variables and then sizes the children. Render follows the markup with a script call that hands
 * the rendered element to clsDateSelectDropDown. Date, Value and Text1 work on the first box, and
 * Date2, Value2 and Text2 work on the second.
 */
using System;
using System.ComponentModel;
using Lanmeria.EAP.TSystem.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Globalization;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.EAP.WebControls
{
    /// <summary>
    /// 日期选择控件
    /// </summary>
    public class DateSelectDropDown : Lanmeria.EAP.TSystem.Web.UI.WebControls.CompositeControl
    {
        #region 构造函数
        /// <summary>
        /// Leaves LoginDate at the DateTime.Now taken when the instance is created.
        /// </summary>
        public DateSelectDropDown()
        {
        }

        /// <summary>
        /// LoginDate is the day the quick ranges are computed from. Set it before the child
        /// controls exist, because InitiDate runs only while they are built.
        /// </summary>
        public DateSelectDropDown(DateTime LoginDate)
        {
            _loginDate = LoginDate;
        }
        #endregion

        #region 成员变量

        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Label leb = null;
        /// <summary>
        /// The combo is public so callers can reach it, but it stays null until the child controls
        /// are created.
        /// </summary>
        public RefComboBox sel = null;
        private DropDownComboList ddl = null;

        private DateDropDown dateDrop1 = null;
        private DateDropDown dateDrop2 = null;

        /// <summary>
        /// Only the obsolete ControlWidth property reads or writes this field; ApplyLayout sizes
        /// everything from Width instead.
        /// </summary>
        private int controlWidth = 137;


        [Browsable(false)]
        [System.Obsolete("已经弃用")]
        private int labelWidth = 148;
        /// <summary>
        /// When false, ApplyLayout hides the combo with display:none, but the combo is still
        /// created and rendered.
        /// </summary>
        private bool selVisible = true;

        private bool enableHTC = true;
        private bool readOnly = false;

		/// <summary>
		/// Reads the first box's text without calling EnsureChildControls, so the child controls
		/// must already exist or the access hits a null box.
		/// </summary>
		public string Text1 {
			get { return dateDrop1.Text; }
		}

		/// <summary>
		/// Same precondition as Text1, for the second box.
		/// </summary>
		public string Text2 {
			get { return dateDrop2.Text; }
		}

        #endregion
        #region 公共属性

        [Browsable(false)]
        [System.Obsolete("已经弃用")]
        public int ControlWidth
        {
            get
            {
                return controlWidth;
            }
            set
            {
                controlWidth = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            set
            {
                // The children are created first so the flag can be pushed down to both date
                // boxes. AddAttributesToRender also reads the flag and adds a readonly attribute
                // to the outer element.
                EnsureChildControls();
                readOnly = value;
                dateDrop1.ReadOnly = readOnly;
                dateDrop2.ReadOnly = readOnly;
            }
        }

        public bool EnableHTC
        {
            get
            {
                return enableHTC;
            }
            set
            {
                enableHTC = value;
            }
        }

        public bool SelVisible
        {
            get
            {
                return selVisible;
            }
            set
            {
                selVisible = value;
            }
        }

        /// <summary>
        /// Read by addCss, where an empty value or "/" selects the embedded stylesheet. addCss
        /// rewrites this property in place when it expands a leading ~/ or adds a missing trailing
        /// slash.
        /// </summary>
        [Category("样式"),
        Description("样式文件路径")]
        public string SkinPath
        {
            get
            {
                return skinPath;
            }
            set
            {
                skinPath = value;
            }
        }

        [Category("样式")]
        public string SkinName
        {
            get
            {
                return skinName;
            }
            set
            {
                skinName = value;
            }
        }

        [Category("样式")]
        public string SelSkinName
        {
            get
            {
                return selskinName;
            }
            set
            {
                selskinName = value;
            }
        }

        /// <summary>
        /// 日期控件的值改变时触发的事件
        /// </summary>
        public string OnValueChange
        {
            // Holds the name of a client-side function. AddAttributesToRender wraps it as a
            // handler string, so onDateChanged becomes "return onDateChanged(this,event)".
            get
            {
                return onValueChange;
            }
            set
            {
                onValueChange = value;
            }

        }
        #endregion


        /// <summary>
        /// Date and Date2 return this fallback when a box holds a value that is not a DateTime. It
        /// is parsed once on first use and cached in _minDate.
        /// </summary>
        private DateTime minDate
        {
            get
            {
                if (!_minDate.HasValue)
                {
                    _minDate = DateTime.Parse("1899-12-30 00:00:00");
                }
                return _minDate.Value;
            }
        }
        #region 属性:Date
        /// <summary>
        /// 选中的日期
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public DateTime? Date
        {
            get
            {
                // Makes sure the box exists first. A null value means no date, and any value that
                // cannot be cast is reported as minDate instead of throwing.
                EnsureChildControls();
                if (dateDrop1.Value == null)
                    return null;

                try
                {
                    // This is an unboxing cast, so only a boxed DateTime succeeds; a date held as
                    // a string lands in the catch.
                    return (DateTime)dateDrop1.Value;
                }
                catch
                {
                    return minDate;
                }
            }
            set
            {
                EnsureChildControls();
                // A null value is passed through and clears the box.
                dateDrop1.Value = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public DateTime? Date2
        {
            get
            {
                // Follows the same rules as Date, applied to the second box.
                EnsureChildControls();
                if (dateDrop2.Value == null)
                    return null;

                try
                {
                    return (DateTime)dateDrop2.Value;
                }
                catch
                {
                    return minDate;
                }
            }
            set
            {
                EnsureChildControls();
                dateDrop2.Value = value;
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public object Value
        {
            get
            {
                EnsureChildControls();
                // Returns the boxed DateTime? from Date, so an empty box reads as null.
                return Date;
            }
            set
            {
                EnsureChildControls();
                // Null and the empty string both concatenate to an empty string, so either one
                // goes to the box unchanged and clears it.
                if (value + string.Empty == string.Empty)
                {
                    dateDrop1.Value = value;
                    return;
                }
                try
                {
                    // A DateTime is stored as it is. Anything else goes through its ToString and
                    // then DateTime.Parse under the current culture.
                    if (value is DateTime)
                    {
                        Date = (DateTime)value;
                    }
                    else
                    {
                        Date = DateTime.Parse(value.ToString());
                    }
                }
                catch (Exception)
                {
                    // A value that does not parse, such as "abc", empties the box instead of
                    // raising an exception.
                    dateDrop1.Value = string.Empty;
                }
            }
        }

        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Localizable(true)]
        public object Value2
        {
            get
            {
                EnsureChildControls();
                return Date2;
            }
            set
            {
                EnsureChildControls();
                // Follows the same rules as Value, applied to the second box through Date2.
                if (value + string.Empty == string.Empty)
                {
                    dateDrop2.Value = value;
                    return;
                }
                try
                {
                    if (value is DateTime)
                    {
                        Date2 = (DateTime)value;
                    }
                    else
                    {
                        Date2 = DateTime.Parse(value.ToString());
                    }
                }
                catch (Exception)
                {
                    dateDrop2.Value = string.Empty;
                }
            }
        }


        #endregion
        /// <summary>
        /// Only InitiDate reads this value. Changing it after the child controls exist leaves the
        /// quick-range strings as they were.
        /// </summary>
        public DateTime LoginDate
        {
            get
            {
                return _loginDate;
            }
            set
            {
                _loginDate = value;
            }
        }

        #region 快捷选项使用日期
        /// <summary>
        /// Each field holds the current date as a short date string until InitiDate replaces all of
        /// them from LoginDate. Names ending in 1 are range starts and names ending in 2 are range
        /// ends. OnPreRender copies them into script variables with the same names.
        /// </summary>
        public string today1 = DateTime.Now.ToShortDateString();
        public string yesterday1 = DateTime.Now.ToShortDateString();
        public string thisweek1 = DateTime.Now.ToShortDateString();
        public string thisweek2 = DateTime.Now.ToShortDateString();
        public string preweek1 = DateTime.Now.ToShortDateString();
        public string preweek2 = DateTime.Now.ToShortDateString();
        public string thismonth1 = DateTime.Now.ToShortDateString();
        public string thismonth2 = DateTime.Now.ToShortDateString();
        public string premonth1 = DateTime.Now.ToShortDateString();
        public string premonth2 = DateTime.Now.ToShortDateString();
        public string thisquarter1 = DateTime.Now.ToShortDateString();
        public string thisquarter2 = DateTime.Now.ToShortDateString();
        public string prequarter1 = DateTime.Now.ToShortDateString();
        public string prequarter2 = DateTime.Now.ToShortDateString();
        public string thisyear1 = DateTime.Now.ToShortDateString();
        public string thisyear2 = DateTime.Now.ToShortDateString();
        public string preyear1 = DateTime.Now.ToShortDateString();
        public string preyear2 = DateTime.Now.ToShortDateString();
        public string lastthreedays1 = DateTime.Now.ToShortDateString();
        public string lastthreedays2 = DateTime.Now.ToShortDateString();
        public string lastsevendays1 = DateTime.Now.ToShortDateString();
        public string lastsevendays2 = DateTime.Now.ToShortDateString();
        public string lastfourteendays1 = DateTime.Now.ToShortDateString();
        public string lastfourteendays2 = DateTime.Now.ToShortDateString();
        #endregion
        #region 方法
        /// <summary>
        /// Called from CreateChildControls. It computes the quick-range strings first, then builds
        /// the children and places them in a single-row table.
        /// </summary>
        private void CreateControlHierarchy()
        {
            // Must run before OnPreRender reads the quick-range fields, which otherwise keep their
            // construction-time values.
            InitiDate();

            leb = new Label();
            sel = new RefComboBox();
            ddl = new DropDownComboList();
            dateDrop1 = new DateDropDown();
            dateDrop2 = new DateDropDown();

            sel.ID = "sel";
            sel.DropDownPanelID = "DropDownComboList";
            sel.AllowAdd = false;
            leb.ID = "leb";
            dateDrop1.ID = "dd1";
            dateDrop2.ID = "dd2";
            dateDrop1.RenderInitScript = true;
            dateDrop2.RenderInitScript = true;

            sel.EnableViewState = false;

            EnableViewState = false;

            leb.Text = "-";
            leb.CssClass = "vch-label";
            leb.Style.Add(HtmlTextWriterStyle.Margin, "1px");
            leb.Style.Add(HtmlTextWriterStyle.Padding, "0px");
            leb.Width = Unit.Pixel(8);

            // An unset SelSkinName falls back to the Ufida skin.
            sel.Skin = SelSkinName == string.Empty ? "Ufida" : SelSkinName;
            sel.Style[HtmlTextWriterStyle.Padding] = "0px";

            // Items are added only when the combo has none, so the quick-range list is not
            // appended twice.
            if (sel.EnumItems == null || sel.EnumItems.Count < 1)
            {
                AddItems();
            }

            TableRow row;
            TableCell cell;

            // The table is kept in a field because ApplyLayout sets its width later.
            table = new Table();
            table.CellPadding = 0;
            table.CellSpacing = 0;

            row = new TableRow();
            table.Rows.Add(row);

            cell = new TableCell();

            // Cells are added left to right: first date box, dash, second date box, combo.
            // ApplyLayout relies on the dash label sitting directly inside a TableCell.
            cell = new TableCell();
            row.Cells.Add(cell);
            cell.Controls.Add(dateDrop1);

            cell = new TableCell();
            row.Cells.Add(cell);
            cell.Controls.Add(leb);

            cell = new TableCell();
            row.Cells.Add(cell);
            cell.Controls.Add(dateDrop2);

            cell = new TableCell();
            row.Cells.Add(cell);
            cell.Controls.Add(sel);

            this.Controls.Add(table);
        }

        /// <summary>
        /// The outer layout table. CreateControlHierarchy builds it and ApplyLayout resizes it.
        /// </summary>
        private Table table;

        /// <summary>
        /// Called from OnPreRender, outside design mode only. It sizes the table and children from
        /// Width, hides the combo when SelVisible is false, and gives every child the control's own
        /// TabIndex.
        /// </summary>
        private void ApplyLayout()
        {
            // The date boxes get 37% each and the combo gets 28% of the width less 20 pixels. For
            // example, a Width of 300 gives w = 298, a combo of floor(278 * 0.28) = 77 and date
            // boxes of floor(278 * 0.37) = 102. Width is overwritten with w, so each call narrows
            // it by 2. Without a Width of at least 22 the widths are left as they are.
            int w = (int)(this.Width.Value - 2);

            if (w >= 20)
            {
                this.Width = w;
                table.Width = this.Width;
                int selWidth = int.Parse(Math.Floor((w - 20) * 0.28).ToString());
                sel.Width = Unit.Pixel(selWidth);
            }

            if (!this.SelVisible)
            {// 隐藏下拉列表
                sel.Style[HtmlTextWriterStyle.Display] = "none";
            }

            // 修正间距
            ((TableCell)(leb.Parent)).Width = Unit.Pixel(10);
            this.leb.Style[HtmlTextWriterStyle.Margin] = "2px";
            if (w >= 20)
            {
                Unit dateControlWidth = Unit.Pixel(int.Parse(Math.Floor((w - 20) * 0.37).ToString()));
                dateDrop1.Width = dateControlWidth;
                dateDrop2.Width = dateControlWidth;
            }
            // All three inputs share one tab index, so the browser tabs through them in document
            // order.
            sel.TabIndex = base.TabIndex;
            dateDrop1.TabIndex = base.TabIndex;
            dateDrop2.TabIndex = base.TabIndex;
        }

        /// <summary>
        /// Adds attributes to the outer element: the width as a bare number, readonly when ReadOnly
        /// is set, and a handler string when OnValueChange names a function.
        /// </summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            // ApplyLayout has already run during OnPreRender, so a Width of 300 has become 298 by
            // now and the attribute reads "298".
            writer.AddAttribute(HtmlTextWriterAttribute.Width, Width.Value.ToString());

            if (ReadOnly)
            {
                writer.AddAttribute("readonly", "readonly");
            }
            if (!string.IsNullOrEmpty(OnValueChange))
            {
                writer.AddAttribute("OnValueChange", "return " + OnValueChange + "(this,event)");
            }
        }

        /// <summary>
        /// Derives each quick range's start and end from LoginDate and formats them as strings.
        /// Weeks run Monday to Sunday, and quarters start in January, April, July and October.
        /// </summary>
        private void InitiDate()
        {

            // Only the today, yesterday and last-N-days values written in this block are final.
            // The week, month, quarter and year values are written again further down.
            this.today1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.yesterday1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(-1), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            this.thisweek1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.thisweek2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            this.thismonth1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.thismonth2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.premonth1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.premonth2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            this.thisquarter1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.thisquarter2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            this.thisyear1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.thisyear2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            // Each window includes LoginDate itself, so three days start two days back, seven days
            // start six back and fourteen days start thirteen back.
            this.lastthreedays1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(-2), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.lastthreedays2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.lastsevendays1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(-6), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.lastsevendays2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.lastfourteendays1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(-13), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.lastfourteendays2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            System.TimeSpan ts = new System.TimeSpan();
            int days;
            //本周
            days = (int)LoginDate.DayOfWeek - 1;
            // DayOfWeek counts Sunday as 0. Subtracting one and mapping Sunday to 6 gives the
            // number of days back to Monday: a Wednesday (3) steps back 2 and a Sunday steps back
            // 6.
            if (days == -1)
                days = 6;
            ts = new System.TimeSpan(days, 0, 0, 0);
            this.thisweek1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.Subtract(ts), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            days = (int)LoginDate.DayOfWeek - 0;
            // This is the number of days forward to Sunday. A Wednesday adds 7 - 3 = 4, and a
            // Sunday adds 0 and ends on itself.
            if (days != 0)
                days = 7 - days;
            ts = new System.TimeSpan(days, 0, 0, 0);
            this.thisweek2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.Add(ts), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            //本月
            this.thismonth1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(1 - LoginDate.Day), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            // Moving one month ahead and then stepping back that date's day number lands on this
            // month's last day. From 15 March, 15 April minus 15 gives 31 March. From 31 January,
            // the clamped end of February minus its day gives 31 January.
            this.thismonth2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddMonths(1).AddDays(0 - LoginDate.AddMonths(1).Day), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            // premonth1 is the first of the previous month. premonth2 steps back LoginDate's own
            // day number to reach the previous month's last day.
            this.premonth1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddMonths(-1).AddDays(1 - LoginDate.AddMonths(-1).Day), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.premonth2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(0 - LoginDate.Day), Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            // This is the first month of the quarter. For May, 5 - (4 % 3) = 4, so the quarter
            // runs from 1 April to 30 June, the day before date plus three months.
            days = LoginDate.Month - (LoginDate.Month - 1) % 3;


            DateTime date = new DateTime(LoginDate.Year, days, 1);
            DateTime date1 = date.AddMonths(3);
            DateTime LastQuarDay = date1.AddDays(-1);

            this.thisquarter1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(date, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.thisquarter2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LastQuarDay, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            //本年
            DateTime curYearFirstDay = new DateTime(LoginDate.Year, 1, 1);
            // The year bounds are fixed calendar dates, so month lengths play no part.
            DateTime curYearLastDay = new DateTime(LoginDate.Year, 12, 31);
            this.thisyear1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(curYearFirstDay, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);
            this.thisyear2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(curYearLastDay, Ufida.T.EAP.DataStruct.TPDateTime.ToStringStyle.DateStyle);

            // Weekday number with Sunday counted as 7 instead of 0, so Monday through Sunday run 1
            // to 7.
            int week = System.Convert.ToInt32(LoginDate.DayOfWeek) != 0 ? System.Convert.ToInt32(LoginDate.DayOfWeek) : 7;


            //上周
            this.preweek1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(System.Convert.ToInt32(1 - week) - 7));
            // preweek1 steps back to this week's Monday (1 - week days) and then 7 more; for a
            // Wednesday (week 3) that is -9 days. preweek2 adds 6 to that Monday to reach the
            // Sunday. The previous-week, previous-quarter and previous-year strings use the
            // TPDateTime.ToString overload that takes no style argument.
            this.preweek2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(System.Convert.ToInt32(1 - week) - 7).AddDays(6));
            //上季度
            this.prequarter1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddDays(1 - LoginDate.Day).AddMonths(-3 - (LoginDate.Month - 1) % 3));
            // prequarter1 goes to the first of the month, then back 3 months plus the month's
            // offset within its quarter, so May gives 1 January and January gives 1 October of the
            // prior year. prequarter2 moves to the quarter's first month, then to that month's
            // first day, then back one day, so May gives 31 March.
            this.prequarter2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(LoginDate.AddMonths(0 - (LoginDate.Month - 1) % 3).AddDays(1 - LoginDate.AddMonths(0 - (LoginDate.Month - 1) % 3).Day).AddDays(-1));
            //去年
            this.preyear1 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(DateTime.Parse(LoginDate.ToString("yyyy-01-01")).AddYears(-1));
            // preyear1 is 1 January of this year moved back one year. preyear2 is the day before 1
            // January, which is 31 December of the previous year.
            this.preyear2 = Ufida.T.EAP.DataStruct.TPDateTime.ToString(DateTime.Parse(LoginDate.ToString("yyyy-01-01")).AddDays(-1));
        }


        /// <summary>
        /// Fills the combo with fourteen entries, taking display names from the Common resources.
        /// Each non-empty value matches the prefix of a pair of script variables written in
        /// OnPreRender, and the last, user-defined entry has an empty value.
        /// </summary>
        private void AddItems()
        {
            string name = string.Empty;
            string value = string.Empty;

            name = ResourceHelper.GetResourceValue("Common", "CommonToday");
            value = "today";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonYesterday");
            value = "yesterday";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonLastThreeDays");
            value = "lastthreedays";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonThisWeek");
            value = "thisweek";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonPreWeek");
            value = "preweek";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "Commonlastsevendays");
            value = "lastsevendays";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "Commonlastfourteendays");
            value = "lastfourteendays";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonThisMonth");
            value = "thismonth";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonPreMonth");
            value = "premonth";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonThisQuarter");
            value = "thisquarter";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonPreQuarter");
            value = "prequarter";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonThisYear");
            value = "thisyear";
            sel.AddItem(name, value);

            name = ResourceHelper.GetResourceValue("Common", "CommonPreYear");
            value = "preyear";
            sel.AddItem(name, value);


            name = ResourceHelper.GetResourceValue("Common", "CommonUserDefine");
            value = "";
            sel.AddItem(name, value);
        }

        /// <summary>
        /// Registers the common resources and publishes every quick-range string as a page-level
        /// script variable. This happens before the design-mode check, so the variables are written
        /// even in the designer. Layout is applied only at runtime, after the base handler.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            BasePage.regCommonRes(this);
            // logindate and today2 repeat today1, and yesterday2 repeats yesterday1, because those
            // ranges cover a single day.
            string script = " var logindate='" + today1 + "';" +
                            "var today1='" + today1 + "'; " +
                            "var today2='" + today1 + "'; " +
                            "var yesterday1='" + yesterday1 + "'; " +
                            "var yesterday2='" + yesterday1 + "'; " +
                            "var thisweek1='" + thisweek1 + "'; " +
                            "var thisweek2='" + thisweek2 + "';    " +
                            "var thismonth1='" + thismonth1 + "';    " +
                            "var thismonth2='" + thismonth2 + "';    " +
                            "var premonth1='" + premonth1 + "';    " +
                            "var premonth2='" + premonth2 + "';    " +
                            "var thisquarter1='" + thisquarter1 + "'; " +
                            "var thisquarter2='" + thisquarter2 + "';    " +
                            "var thisyear1='" + thisyear1 + "';    " +
                            "var thisyear2='" + thisyear2 + "'; " +
                            "var lastthreedays1='" + lastthreedays1 + "';" +
                            "lastthreedays2='" + lastthreedays2 + "'; " +
                            "var lastsevendays1='" + lastsevendays1 + "';" +
                            "var lastsevendays2='" + lastsevendays2 + "'; " +
                            "var lastfourteendays1='" + lastfourteendays1 + "'; " +
                            "var lastfourteendays2='" + lastfourteendays2 + "'; " +
                            "var preweek1='" + preweek1 + "'; " +
                            "var preweek2='" + preweek2 + "'; " +
                            "var prequarter1='" + prequarter1 + "'; " +
                            "var prequarter2='" + prequarter2 + "'; " +
                            "var preyear1='" + preyear1 + "'; " +
                            "var preyear2='" + preyear2 + "';";
            // The type and the key Datanow are fixed, so every instance on a page registers its
            // block under the same key.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(DateDropDown), "Datanow", script, true);
            if (DesignMode)
            {
                return;
            }
            base.OnPreRender(e);
            ApplyLayout();
        }

        /// <summary>
        /// 添加CSS
        /// </summary>
        /// <param name="cssName">css唯一名称</param>
        /// <param name="cssRes">css所在的程序集资源</param>
        private void addCss(string cssName, string cssRes)
        {
            // With no SkinPath, or just "/", the stylesheet URL is the embedded resource cssRes,
            // served through the WebVoucher type's assembly. Otherwise the URL is built as
            // SkinPath, SkinName, then cssName.css.
            string cssPath = string.Empty;

            if (SkinPath + string.Empty == string.Empty || SkinPath == "/")
            {
                cssPath = this.Page.ClientScript.GetWebResourceUrl(typeof(Ufida.T.EAP.Voucher.WebComponent.WebVoucher), cssRes);
            }
            else
            {
                // The normalising steps write back into SkinPath and SkinName, so later calls see
                // the rewritten values. For example, ~/Skins under application path /app becomes
                // /app/Skins/, and an empty SkinName becomes Default, giving
                // /app/Skins/Default/name.css.
                if (SkinPath.StartsWith("~"))
                {
                    SkinPath = SkinPath.Replace("~/", this.Page.Request.ApplicationPath + "/");
                }
                if (!SkinPath.EndsWith("/"))
                {
                    SkinPath = SkinPath + "/";
                }
                if (SkinName + string.Empty == string.Empty)
                {
                    SkinName = "Default";
                }
                cssPath = SkinPath + SkinName + "/" + cssName + ".css";
            }

            // The stylesheet is registered under DateSelectDropDown plus cssName, which gives one
            // key per stylesheet name.
            Ufida.T.EAP.Voucher.WebComponent.BasePage.addCss(this.Page, "DateSelectDropDown" + cssName, string.Empty,
                                                             cssPath);
        }

        /// <summary>
        /// Registers the language resource script before the base load handler runs.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            BasePage.regLangugeResourceJS(this);

            base.OnLoad(e);
        }

        /// <summary>
        /// Runs on the first EnsureChildControls call, whether that comes from a property accessor
        /// here or from the framework.
        /// </summary>
        protected override void CreateChildControls()
        {
            CreateControlHierarchy();
        }

        /// <summary>
        /// The inline script comes after the markup, so the element with this control's ClientID
        /// already exists when clsDateSelectDropDown is called with it as this.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            writer.Write("<script>clsDateSelectDropDown.call(document.getElementById('" + this.ClientID + "'));</script>");
        }
        #endregion

        private string skinPath = string.Empty;
        private string skinName = string.Empty;
        private string selskinName = string.Empty;
        /// <summary>
        /// 事件
        /// </summary>
        private string onValueChange = string.Empty;

        /// <summary>
        /// Taken when the instance is created. Without the LoginDate constructor or setter, the
        /// ranges are based on the server time at construction.
        /// </summary>
        private DateTime _loginDate = DateTime.Now;
        private DateTime? _minDate;

    }
}
