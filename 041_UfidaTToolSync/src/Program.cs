// Written for the tool (not in the repo): its start. The missing step 1 (login) is the command line:
//   Ufida.T.Tool.Sync.exe <源服务器 主机:端口> <源账套号> <目的服务器> <目的账套号> <用户> <密码> <登录日期 yyyy-MM-dd> [autorun]
// Without arguments it asks the mode (OfflineModeSelect); import opens OfflineImportForm. autorun syncs without the wizard pages.
using System;
using System.Windows.Forms;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            LocalPubFun.OnTool = true;
            Application.EnableVisualStyles();
            if (args.Length < 7)
            {
                OfflineModeSelect select = new OfflineModeSelect();
                if (select.ShowDialog() != DialogResult.OK) return;
                if (select.SelectedMode == 2) Application.Run(new OfflineImportForm());
                else CommonHelper.WarnMessageBoxOfHasOk(select.SelectedMode == 1 ? "离线导出未提供。" : "请在命令行给出源、目的账套及登录信息。");
                return;
            }
            Func<int, AccInfo> acc = i => new AccInfo { ServerIP = args[i], Acc = args[i + 1], AccID = args[i + 1], UserName = args[4], UserPwd = args[5], LoginTime = args[6] };
            SyncConfigInfo config = new SyncConfigInfo { SourceAcc = acc(0), AimAcc = acc(2), SyncTaskID = Guid.NewGuid().ToString() };
            // 登录失败如向导的其他错误一样提示
            foreach (AccInfo login in new[] { config.SourceAcc, config.AimAcc })
            {
                if (!LocalPubFun.SimulationLogin(login))
                {
                    CommonHelper.WarnMessageBoxOfHasOk("账套" + login.Acc + "登录失败");
                    return;
                }
            }
            SyncConfig saved = SyncConfigOperate.GetSyncConfig();
            if (args.Length > 7 && args[7] == "autorun")
            {
                Application.Run(new SyncProgress(config, saved, true));
                return;
            }
            SyncController controller = new SyncController(config, saved);
            controller.Show(0);
            Application.Run(controller.CurrentForm);
        }
    }
}
