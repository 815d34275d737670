/*
 * A wizard step that decides whether base records are synced and how widely, and maps each source
 * voucher type to a target voucher type. The constructor restores saved choices from etySyncConfig
 * through InitPage. FormRefresh rebuilds the mapping grid from the voucher types of both accounts.
 * OnGoNext writes the choices back in two forms: as "0"/"1" strings on etySyncConfig and as a new
 * ArchivesRegular placed in syncConfigInfo.AA. In the grid, column 0 holds the source type names
 * and column 1 is a combo box of target names; GetDocType turns the chosen pairs into one string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Common;
using System.Data;
using System.Drawing;

namespace Ufida.T.Tool.Sync
{
    public partial class ArchiveOption : FormBase
    {
        /// <summary>
        /// The base constructor stores both config objects first. InitializeComponent must run
        /// before InitPage, because InitPage sets the check box and radio buttons it creates.
        /// </summary>
        public ArchiveOption(SyncConfigInfo syncConfigInfo, SyncConfig etySyncConfig)
            : base(syncConfigInfo, etySyncConfig)
        {
            this.InitializeComponent();
            this.desc = " 第三步：选择基础档案";
            InitPage();            
        }

        /// <summary>
        /// The base runs first, then the grid is rebuilt, so each refresh reads the voucher types
        /// of the accounts currently in syncConfigInfo.
        /// </summary>
        public override void FormRefresh()
        {
            base.FormRefresh();
            this.BindDocType();
        }

        private void BindDocType()
        {
            //绑定来源凭证类别
            DataTable sourceDocServer = LoginControl.GetDocType(this.syncConfigInfo.SourceAcc, this.syncConfigInfo.SourceAcc.AccID);
            DataTable dtDocType = this.GetDataTableTemplate();

            if (sourceDocServer != null)
            {
                if (sourceDocServer.Rows.Count > 0)
                {
                    for (int r = 0; r < sourceDocServer.Rows.Count; r++)
                    {
                        DataRow newRow = dtDocType.NewRow();
                        // The type name is taken from the third column of the table that
                        // LoginControl.GetDocType returns. Each source type becomes one grid row.
                        newRow["来源账套"] = sourceDocServer.Rows[r][2];
                        dtDocType.Rows.Add(newRow);
                    }
                }
            }
            // Binding sets the DataSource to the new table, so the bound rows hold only the source
            // column at this point. The combo column is added after it.
            BindGridView(dataGridView1, dtDocType);

            //绑定目的账套凭证类别               

            DataTable amDocServer = LoginControl.GetDocType(this.syncConfigInfo.AimAcc, this.syncConfigInfo.AimAcc.AccID);

            object[] targetNames = GetAmDocType(amDocServer);

            // A count of 2 means a 目的账套 column is left from an earlier refresh; removing it keeps
            // a second one from being added.
            if (dataGridView1.ColumnCount == 2)
            {
                //清除目的账套列
                dataGridView1.Columns.Remove("目的账套");
            }

            // The column is editable, and its items come from GetAmDocType. Because the first item
            // is always an empty string, the user can leave a row unmapped.
            DataGridViewComboBoxColumn col = new DataGridViewComboBoxColumn();
            col.ReadOnly = false;
            col.Name = "目的账套";
            col.Tag = string.Empty;
            col.HeaderText = "目的账套";
            col.Width = 60;
            col.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            col.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            col.DefaultCellStyle.SelectionForeColor = Color.Black;
            col.DefaultCellStyle.SelectionBackColor = Color.Bisque;
            col.DefaultCellStyle.ForeColor = Color.Black;

            col.Items.AddRange(targetNames);
            col.HeaderCell.Style.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridView1.Columns.Add(col);

            // Each row is preselected with the target type of the same name, ignoring case and
            // surrounding spaces; for example, source " Cash " picks target "cash". Rows with no
            // match keep a null cell.
            string name = string.Empty;
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                if (dataGridView1.Rows[i].Cells[0].Value != null)
                {
                    name = dataGridView1.Rows[i].Cells[0].Value.ToString();
                    if (this.CheckDoctype(targetNames, name))
                    {
                        foreach (object o in targetNames)
                        {
                            if (o.ToString().ToLower().Trim() == name.Trim().ToLower())
                            {
                                dataGridView1.Rows[i].Cells[1].Value = o;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares trimmed, lower-cased text against the ToString of each element and returns at
        /// the first match. An empty array gives false.
        /// </summary>
        public bool CheckDoctype(object[] a, string doctype)
        {

            foreach (object o in a)
            {
                if (o.ToString().ToLower().Trim() == doctype.Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取当前表达式成的在Col中Items集合
        /// </summary>
        private object[] GetAmDocType(DataTable dt)
        {
            // Builds the combo items with an empty string at index 0, followed by the third column
            // of each row. For example, three target types give four items. A null or empty table
            // gives only the empty entry.
            object[] targetNames = null;
            if (dt != null && dt.Rows.Count > 0)
            {
                targetNames = new object[dt.Rows.Count + 1];
                targetNames[0] = string.Empty;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    targetNames[i + 1] = dt.Rows[i][2];
                }
            }
            else
            {
                targetNames = new object[1];
                targetNames[0] = string.Empty;
            }
            return targetNames;
        }

        /// <summary>
        /// A one-column table named 来源账套 with MaxLength 60, which BindDocType fills with one row
        /// per source type.
        /// </summary>
        public DataTable GetDataTableTemplate()
        {
            DataTable dt = new DataTable();
            DataColumn vperiodColumn = new DataColumn("来源账套");
            vperiodColumn.MaxLength = 60;
            vperiodColumn.Caption = "来源账套";
            dt.Columns.Add(vperiodColumn);
            return dt;
        }

        /// <summary>
        /// Turning off the new-row placeholder makes RowCount equal the number of source types,
        /// which the loops in BindDocType and GetDocType depend on. This method also renames the
        /// grid.
        /// </summary>
        private void BindGridView(DataGridView grid, DataTable dt)
        {
            grid.DataSource = dt;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill; //列宽自动填充
            grid.AllowUserToAddRows = false;
            grid.Name = "DataGridView";
        }

        /// <summary>
        /// Joins the mapped rows as "source|target" with commas, then trims the trailing comma.
        /// Rows are skipped when the target is null, empty or exactly equal to the source. For
        /// example, A→B, C→C and D→"" give "A|B". This comparison is case-sensitive, so a
        /// preselected "cash" for "Cash" is still emitted.
        /// </summary>
        private string GetDocType()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < dataGridView1.RowCount; i++)
            {
                if (dataGridView1.Rows[i].Cells[1].Value != null)
                {
                    string yName = dataGridView1.Rows[i].Cells[1].Value.ToString();
                    string sName = dataGridView1.Rows[i].Cells[0].Value.ToString();
                    if (yName != string.Empty && yName != sName)
                    {
                        string doc = sName + "|" + yName + ",";
                        sb.Append(doc);
                    }
                }
            }
            return sb.ToString().TrimEnd(',');
        }

        /// <summary>
        /// Returning false keeps the wizard on this page. The etySyncConfig flags are written
        /// before the check below, so they already hold the new values even when moving on is
        /// refused.
        /// </summary>
        protected override bool OnGoNext()
        {
            ArchivesRegular thisForm_AA = new ArchivesRegular();

            //是否同步基础档案
            thisForm_AA.IsSyncAA = this.cb_BaseDoc.Checked;
            this.etySyncConfig.IsSyncAA = this.cb_BaseDoc.Checked ? "1" : "0";

            //档案同步范围
            thisForm_AA.AASyncRange = this.rad_Only.Checked ? AARange.OnlyRelatedToVouch : AARange.AllRelatedToVouch;
            this.etySyncConfig.AASyncRange = this.rad_Only.Checked ? "0" : "1";

            // When vouchers are not synced, the "only records used by vouchers" range is rejected,
            // because there are no vouchers to decide which records are used.
            if (!this.syncConfigInfo.Doc.IsSyncDoc && rad_Only.Checked)
            {
                //如果不同步凭证，完全不能选择只同步相关凭证的方式，因为无法确定档案相关性
                CommonHelper.WarnMessageBoxOfHasOk("只能选择同步凭证相关的全部档案 ！");
                return false;
            }

            //行业一致性
            thisForm_AA.IsHaveSameIndustry = this.syncConfigInfo.AA.IsHaveSameIndustry;

            thisForm_AA.AADocType = this.GetDocType();

            // The whole AA object is replaced, so only the fields set above carry forward.
            syncConfigInfo.AA = thisForm_AA;
            return true;
        }

        /// <summary>
        /// Any IsSyncAA other than "1" leaves the box unchecked, and any AASyncRange other than
        /// "0", null included, selects the all-records option. The check box is disabled in the
        /// designer, so its state comes only from this config.
        /// </summary>
        public void InitPage()
        {
            //是否同步基础档案
            this.cb_BaseDoc.Checked = this.etySyncConfig.IsSyncAA == "1";

            //档案同步方式
            if (this.etySyncConfig.AASyncRange == "0")
            {
                this.rad_Only.Checked = true;
            }
            else
            {
                this.rad_All.Checked = true;
            }
        }


    }
}
