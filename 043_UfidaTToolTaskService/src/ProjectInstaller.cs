/*
 * Picked up through RunInstaller by the /i and /u paths in Program, it installs one automatically
 * started service running as LocalSystem. Its name is built from Program.ProductName and
 * VersionNum exactly as TaskService builds ServiceName, so the same arguments must be used at
 * install and run time.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;


namespace Ufida.T.Tool.TaskService {
	/// <summary>
	/// ProjectInstaller 的摘要说明。
	/// </summary>
	[RunInstaller(true)]
	public class ProjectInstaller : System.Configuration.Install.Installer
	{
		private System.ComponentModel.IContainer components;
		public System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
		public ProjectInstaller()
		{
			// 该调用是设计器内部所必需的。
			InitializeComponent();
		}
		private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
		{
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region 组件设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            ServiceInstaller serviceInstaller1 = new ServiceInstaller();
            //
            // serviceInstaller1
            // 
            serviceInstaller1.Description = "Tplus 任务调度服务 ";
            serviceInstaller1.DisplayName = Program.ProductName + "TaskService" + Program.VersionNum; 
            serviceInstaller1.ServiceName = serviceInstaller1.DisplayName;
            serviceInstaller1.StartType = ServiceStartMode.Automatic;
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            //
            // ProjectInstaller
            //
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            serviceInstaller1});
            this.AfterInstall += new InstallEventHandler(this.ProjectInstaller_AfterInstall);
        }
		#endregion

	}
}
