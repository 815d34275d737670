using System.ComponentModel;
namespace Ufida.T.Tool.Sync
{
    partial class ArchiveOption
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArchiveOption));
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rad_All = new System.Windows.Forms.RadioButton();
            this.rad_Only = new System.Windows.Forms.RadioButton();
            this.cb_BaseDoc = new System.Windows.Forms.CheckBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rad_All);
            this.groupBox2.Controls.Add(this.rad_Only);
            this.groupBox2.ForeColor = System.Drawing.Color.DodgerBlue;
            this.groupBox2.Location = new System.Drawing.Point(219, 48);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(419, 69);
            this.groupBox2.TabIndex = 18;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "档案同步范围";
            // 
            // rad_All
            // 
            this.rad_All.AutoSize = true;
            this.rad_All.ForeColor = System.Drawing.Color.Black;
            this.rad_All.Location = new System.Drawing.Point(27, 44);
            this.rad_All.Name = "rad_All";
            this.rad_All.Size = new System.Drawing.Size(155, 16);
            this.rad_All.TabIndex = 1;
            this.rad_All.Text = "同步凭证相关的全部档案";
            this.rad_All.UseVisualStyleBackColor = true;
            // 
            // rad_Only
            // 
            this.rad_Only.AutoSize = true;
            this.rad_Only.Checked = true;
            this.rad_Only.ForeColor = System.Drawing.Color.Black;
            this.rad_Only.Location = new System.Drawing.Point(27, 21);
            this.rad_Only.Name = "rad_Only";
            this.rad_Only.Size = new System.Drawing.Size(143, 16);
            this.rad_Only.TabIndex = 0;
            this.rad_Only.TabStop = true;
            this.rad_Only.Text = "只同步凭证用到的档案";
            this.rad_Only.UseVisualStyleBackColor = true;
            // 
            // cb_BaseDoc
            // 
            this.cb_BaseDoc.AutoSize = true;
            this.cb_BaseDoc.Checked = true;
            this.cb_BaseDoc.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_BaseDoc.Enabled = false;
            this.cb_BaseDoc.Location = new System.Drawing.Point(219, 12);
            this.cb_BaseDoc.Name = "cb_BaseDoc";
            this.cb_BaseDoc.Size = new System.Drawing.Size(96, 16);
            this.cb_BaseDoc.TabIndex = 20;
            this.cb_BaseDoc.Text = "同步基础档案";
            this.cb_BaseDoc.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(-5, -105);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(204, 490);
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(219, 132);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(419, 236);
            this.tabControl1.TabIndex = 22;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.dataGridView1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(411, 210);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "凭证类别对应";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(6, 6);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(399, 199);
            this.dataGridView1.TabIndex = 0;
            // 
            // ArchiveOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(680, 420);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.cb_BaseDoc);
            this.Controls.Add(this.groupBox2);
            this.Name = "ArchiveOption";
            this.Text = "ArchiveOption";
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.cb_BaseDoc, 0);
            this.Controls.SetChildIndex(this.pictureBox1, 0);
            this.Controls.SetChildIndex(this.tabControl1, 0);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rad_All;
        private System.Windows.Forms.RadioButton rad_Only;
        private System.Windows.Forms.CheckBox cb_BaseDoc;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.DataGridView dataGridView1;
    }
}
