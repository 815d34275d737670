/*
 * Dialog that checks whether a server drive has room for a database backup and records the chosen
 * path in Common.filePath. The constructor reads free megabytes per drive from xp_fixeddrives,
 * lists the drives, sums the file sizes that sp_helpfile reports for the connected database,
 * starts on the drive of its last listed file and compares. Common.filePath is cleared first and
 * set only when the required size fits, so callers read SizeIsEnough and filePath after
 * construction or after the dialog closes. Retry repeats the check and closes on success, while
 * Cancel clears the path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Collections;

namespace Ufida.T.Tool.Upgrade.SourceVer.Service
{
	public class DiskSpaceForm : System.Windows.Forms.Form
	{
		private string filePath="";
		public SqlConnection DataDbConnection;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cboLetter;
		private System.Windows.Forms.Label lblDiskSize;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label lblDataSize;
		private System.Windows.Forms.Button btnRetry;
		private System.Windows.Forms.Button btnCancel;
		private double dataSizeMB;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		/// <summary>
		/// Maps each drive letter to its free space in MB, stored as the string the procedure
		/// returned.
		/// </summary>
		private Hashtable diskSize = new Hashtable();
		public bool SizeIsEnough;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public DiskSpaceForm(SqlConnection dataDbConnection)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			DataDbConnection = dataDbConnection;
			getDiskSize();
			Common.filePath ="";
			foreach (DictionaryEntry item in diskSize)
			{
				cboLetter.Items.Add(item.Key);
			}
			GetDataInfo();
			SizeCompare();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cboLetter = new System.Windows.Forms.ComboBox();
			this.lblDiskSize = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.lblDataSize = new System.Windows.Forms.Label();
			this.btnRetry = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(88, 39);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(83, 12);
			this.label1.TabIndex = 0;
			this.label1.Text = "磁盘空间大小:";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 10);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(113, 12);
			this.label2.TabIndex = 1;
			this.label2.Text = "数据库服务端盘符：";
			// 
			// cboLetter
			// 
			this.cboLetter.FormattingEnabled = true;
			this.cboLetter.Location = new System.Drawing.Point(135, 10);
			this.cboLetter.Name = "cboLetter";
			this.cboLetter.Size = new System.Drawing.Size(42, 20);
			this.cboLetter.TabIndex = 2;
			this.cboLetter.SelectedIndexChanged += new System.EventHandler(this.cboLetter_SelectedIndexChanged);
			// 
			// lblDiskSize
			// 
			this.lblDiskSize.AutoSize = true;
			this.lblDiskSize.Location = new System.Drawing.Point(177, 39);
			this.lblDiskSize.Name = "lblDiskSize";
			this.lblDiskSize.Size = new System.Drawing.Size(0, 12);
			this.lblDiskSize.TabIndex = 3;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(88, 66);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(83, 12);
			this.label3.TabIndex = 4;
			this.label3.Text = "需要空间大小:";
			// 
			// lblDataSize
			// 
			this.lblDataSize.AutoSize = true;
			this.lblDataSize.Location = new System.Drawing.Point(177, 66);
			this.lblDataSize.Name = "lblDataSize";
			this.lblDataSize.Size = new System.Drawing.Size(0, 12);
			this.lblDataSize.TabIndex = 5;
			// 
			// btnRetry
			// 
			this.btnRetry.Location = new System.Drawing.Point(102, 97);
			this.btnRetry.Name = "btnRetry";
			this.btnRetry.Size = new System.Drawing.Size(75, 23);
			this.btnRetry.TabIndex = 6;
			this.btnRetry.Text = "重试";
			this.btnRetry.UseVisualStyleBackColor = true;
			this.btnRetry.Click += new System.EventHandler(this.btnRetry_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(213, 97);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "取消";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(271, 39);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(17, 12);
			this.label4.TabIndex = 8;
			this.label4.Text = "MB";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(271, 66);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(17, 12);
			this.label5.TabIndex = 9;
			this.label5.Text = "MB";
			// 
			// DiskSpaceForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(347, 132);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRetry);
			this.Controls.Add(this.lblDataSize);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lblDiskSize);
			this.Controls.Add(this.cboLetter);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DiskSpaceForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DiskSpaceForm";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.DiskSpaceForm_FormClosed);
			this.Load += new System.EventHandler(this.DiskSpaceForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void DiskSpaceForm_Load(object sender, System.EventArgs e)
		{

		}		

		private void SizeCompare()
		{
			// A letter missing from the table yields null, which Convert.ToInt32 turns into 0, so
			// that drive counts as too small. The required size must be strictly below the free
			// space.
			double fileSizeMB= Convert.ToInt32(diskSize[cboLetter.Text]);
			this.lblDiskSize.Text= fileSizeMB.ToString("f0");
			if (dataSizeMB<fileSizeMB)
			{
				// Keeps the database file's path but swaps in the chosen drive letter, e.g.
				// D:\data\x.mdf on drive E gives E:\data\x.mdf.
				Common.filePath = cboLetter.Text + filePath.Substring(1);
				SizeIsEnough =true ;
			}
			else
				SizeIsEnough=false;
		}

		private void btnRetry_Click(object sender, System.EventArgs e)
		{
			getDiskSize();
			SizeCompare();
			if (SizeIsEnough)
				this.Close();
		}
		
		private void GetDataInfo()
		{
			SqlCommand cmd = DataDbConnection.CreateCommand();
			cmd.CommandText="sp_helpfile";
			SqlDataReader dr = cmd.ExecuteReader();
			long dbLen=0;
			
			while(dr.Read())
			{
				// After the loop this holds the last file listed, whose drive and folder become
				// the default backup location.
				filePath = dr["filename"].ToString();
				dbLen+= Convert.ToInt32(Regex.Replace(dr["size"].ToString(), " KB",""));
			}
			dr.Close();

			cboLetter.Text=filePath.Substring(0,1);
			// Integer division comes before doubling: 3000 KB becomes 2 MB and a requirement of 4
			// MB.
			dataSizeMB=(dbLen/1024)*2;
			this.lblDataSize.Text= dataSizeMB.ToString("f0");
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			Common.filePath = "";
			this.Close();
		}

		private void DiskSpaceForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{

		}

		private void cboLetter_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			double fileSizeMB= Convert.ToInt32(diskSize[this.cboLetter.Text]);
			this.lblDiskSize.Text= fileSizeMB.ToString("f0");		
		}

		/// <summary>
		/// 从扩展存储过程xp_fixeddrives得到系统磁盘空间。
		/// </summary>
		private void getDiskSize(bool registered = false)
		{
			SqlCommand cmd = DataDbConnection.CreateCommand();
			try
			{
                cmd.CommandText = "master..xp_fixeddrives";
				SqlDataReader dr = cmd.ExecuteReader();
				
				diskSize.Clear();
				while(dr.Read())
				{
                    diskSize.Add(dr[0].ToString(), dr[1].ToString());
				}
				dr.Close();
			}
			catch (Exception)
			{
				// The first failure registers xp_fixeddrives and tries once more with registered
				// set, so a second failure propagates instead of repeating.
				if (registered) throw;
				cmd.CommandText="EXEC master..sp_addextendedproc xp_fixeddrives ,@dllname ='xpstar.dll'";
				cmd.ExecuteNonQuery();
				this.getDiskSize(true);
			}
		}
	}
}
