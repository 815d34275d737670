/*
 * Asks at startup which of three modes to run and reports the choice in SelectedMode after the
 * dialog closes. The OK and exit buttons close the dialog through their DialogResult, and
 * OnClosing maps the checked radio button to the mode number.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Ufida.T.Tool.Sync
{
    /// <summary>
    /// 启动时的模式选择窗口: 在线同步 / 离线导出 / 离线导入
    /// </summary>
    public class OfflineModeSelect : Form
    {
        private System.Windows.Forms.RadioButton rbOnline;
        private System.Windows.Forms.RadioButton rbExport;
        private System.Windows.Forms.RadioButton rbImport;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;

        /// <summary>0 在线 1 导出 2 导入</summary>
        public int SelectedMode = 0;

        public OfflineModeSelect()
        {
            this.InitializeUI();
        }

        private void InitializeUI()
        {
            this.Text = "畅捷通T+同步工具 - 选择运行模式";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Size = new System.Drawing.Size(380, 220);
            this.ShowInTaskbar = false;

            var lblTip = new System.Windows.Forms.Label();
            lblTip.Text = "请选择本次运行模式：";
            lblTip.Location = new System.Drawing.Point(20, 18);
            lblTip.AutoSize = true;
            this.Controls.Add(lblTip);

            this.rbOnline = new System.Windows.Forms.RadioButton();
            this.rbOnline.Text = "在线同步（默认，与原有功能相同）";
            this.rbOnline.Location = new System.Drawing.Point(35, 50);
            this.rbOnline.AutoSize = true;
            // Online is checked by default, so confirming without a change gives mode 0.
            this.rbOnline.Checked = true;
            this.Controls.Add(this.rbOnline);

            this.rbExport = new System.Windows.Forms.RadioButton();
            this.rbExport.Text = "离线导出（在源服务器导出同步包）";
            this.rbExport.Location = new System.Drawing.Point(35, 80);
            this.rbExport.AutoSize = true;
            this.Controls.Add(this.rbExport);

            this.rbImport = new System.Windows.Forms.RadioButton();
            this.rbImport.Text = "离线导入（在目标服务器导入同步包）";
            this.rbImport.Location = new System.Drawing.Point(35, 110);
            this.rbImport.AutoSize = true;
            this.Controls.Add(this.rbImport);

            this.btnOk = new System.Windows.Forms.Button();
            this.btnOk.Text = "确定";
            // Because the button's DialogResult is OK, clicking it closes a modal dialog with OK;
            // Enter triggers it through AcceptButton.
            this.btnOk.DialogResult = DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(160, 145);
            this.Controls.Add(this.btnOk);
            this.AcceptButton = this.btnOk;

            this.btnCancel = new System.Windows.Forms.Button();
            this.btnCancel.Text = "退出";
            // Exit closes with Cancel, and so does Esc through CancelButton.
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(250, 145);
            this.Controls.Add(this.btnCancel);
            this.CancelButton = this.btnCancel;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The mode comes from the radio buttons only when the dialog closes with OK. The three
            // buttons share the form as their container, so checking one clears the others.
            if (this.DialogResult == DialogResult.OK)
            {
                if (this.rbExport.Checked) this.SelectedMode = 1;
                else if (this.rbImport.Checked) this.SelectedMode = 2;
                else this.SelectedMode = 0;
            }
            else
            {
                // Any other close, including exit, Esc or the title bar, gives 0, the same value
                // as online. A caller can tell exit from online only through DialogResult.
                this.SelectedMode = 0;
            }
            base.OnClosing(e);
        }
    }
}
