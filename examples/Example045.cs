/*
 * Drives the upgrade tool's old-version backup helper from the command line. It fills the shared
 * static settings on Common and opens both database connections. It then either runs the data and
 * system backups, or checks the backup databases and sets the new version. Every call goes through
 * step, so a call that throws prints where it stopped and the following calls still run.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Ufida.T.Tool.Upgrade.SourceVer.Service;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 045: the old-version backup helper. Input: J158|J159 dataSource [T3|T6 lastVer currentVer], e.g. `J159 127.0.0.1 T6 8.60 8.52`.
    /// Its SQL Server work stops at the connection here (no SQL Server); J158's dialog needs a display (xvfb-run).
    /// </summary>
    public static class Example045
    {
        public static void Run(string[] input)
        {
            // Only the data source comes from the input. The user, password and four catalog names
            // are fixed, and the later Common calls read them from these static fields.
            Common.DataSource = input[1];
            Common.UserId = "sa";
            Common.Password = "";
            Common.DataDbInitialCatalog = "UFDATA_001_2024";
            Common.BakDataDbInitialCatalog = "UFDATA_001_2024_bak";
            Common.SystemDbInitialCatalog = "UFSystem";
            Common.BakSystemDbInitialCatalog = "UFSystem_bak";
            // OpenConn waits its ConnectTimeout (120 s) before it gives up: both connections are tried at once.
            Parallel.Invoke(() => step("connect " + Common.DataDbInitialCatalog, () => { Common.OpenConn(ref Common.DataDbConnection, Common.DataDbInitialCatalog); return "open"; }),
                () => step("connect " + Common.SystemDbInitialCatalog, () => { Common.OpenConn(ref Common.SystemDbConnection, Common.SystemDbInitialCatalog); return "open"; }));
            // Any first argument other than J158 takes the version path, which reads input[2] to
            // input[4]. A shorter input throws outside step and ends the run.
            if (input[0] == "J158")
            {
                ProgressDelegate progress = p => Console.WriteLine("progress {0}% {1}", p.ProgessValue, p.Message);
                step("BackupData", () => { Common.BackupData(progress, new ProgressInfo()); return "done"; });
                step("BackupSysData", () => { Common.BackupSysData(progress, new ProgressInfo()); return "done"; });
                Console.WriteLine("filePath=\"{0}\"", Common.filePath);
                return;
            }
            Common.SourceType = input[2];
            Common.LastVer = input[3];
            Common.CurrentDataVer = Common.CurrentSysVer = input[4];
            step("BakDataExist", () => Common.BakDataExist() + ", backup database " + Common.BakDataDbInitialCatalog);
            step("BakSysDataExist", () => Common.BakSysDataExist() + ", backup database " + Common.BakSystemDbInitialCatalog);
            step("SetNewVer", () => { Common.SetNewVer(input[3]); return "done"; });
        }

        private static void step(string what, Func<object> action)
        {
            try
            {
                Console.WriteLine(what + ": " + action());
            }
            catch (Exception e)
            {
                // Walks the exception's frames from the throw point outward and keeps the first
                // method declared under the Ufida.T.Tool namespace, so the line names the tool
                // method that was running even when a library threw. TargetSite adds the method
                // that actually threw, and only the first line of the message is printed.
                MethodBase at = new StackTrace(e).GetFrames().Select(f => f.GetMethod()).First(m => m.DeclaringType.Namespace.StartsWith("Ufida.T.Tool"));
                Console.WriteLine("{0}: stopped in {1}.{2} at {3}.{4}: {5}: {6}", what, at.DeclaringType.Name, at.Name, e.TargetSite.DeclaringType.Name,
                    e.TargetSite.Name, e.GetType().Name, e.Message.Split('\n')[0]);
            }
        }
    }
}
