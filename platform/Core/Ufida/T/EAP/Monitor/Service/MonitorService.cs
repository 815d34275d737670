/*
 * Health checks behind the monitor interfaces. SqlMonitor runs one query on the system data source
 * and, in the full check, a trivial query on each account's data source, recording a "dsName:
 * message" text for each failure. NodeMonitor opens a TCP connection to the web or task port, and
 * both classes build their result through NodeMonitor.Result. MonitorService reports overdue
 * schedules and recently written assemblies. MonitorConfig reads a named monitor's assembly and
 * class from the system data source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Monitor.DTO;
using Ufida.T.EAP.Monitor.Interface;
using Ufida.T.Platform;
using Ufida.T.SM.Interface;

namespace Ufida.T.EAP.Monitor.Service
{
    /// <summary>
    /// SQL监控：在系统数据源及各账套数据源(EAP_Account的DsName)上各执行一次查询，失败的数据源及原因放在Data中
    /// </summary>
    public class SqlMonitor : ISqlMonitor
    {
        public MonitorResult Monitor()
        {
            List<object> failed = new List<object>();
            // If reading the account list fails, that failure is recorded and no account data
            // source is checked.
            DataTable accounts = Query(DBSessionFactory.SystemDataSource, "select DsName from EAP_Account order by cAcc_Num", failed);
            if (accounts != null)
            {
                foreach (DataRow dr in accounts.Rows)
                {
                    // The returned table is discarded; only whether the query throws matters.
                    Query(Convert.ToString(dr["DsName"]), "select 1", failed);
                }
            }
            return NodeMonitor.Result(failed);
        }

        public MonitorResult MonitorSystem()
        {
            List<object> failed = new List<object>();
            Query(DBSessionFactory.SystemDataSource, "select 1", failed);
            return NodeMonitor.Result(failed);
        }

        private static DataTable Query(string dsName, string sql, List<object> failed)
        {
            DBSession session = DBSessionFactory.getDBSession(dsName);
            try
            {
                return session.findDataTable(sql);
            }
            catch (Exception ex)
            {
                failed.Add(dsName + ": " + ex.Message);
                return null;
            }
            finally
            {
                // The session is closed on success and on failure alike, after the table has been
                // read.
                session.close();
            }
        }
    }

    /// <summary>
    /// 节点监控：本机的web应用(args为web，设置WebHost、WebPort)与任务服务(args为task，设置TaskServer、TaskPort)，端口连得上即正常
    /// </summary>
    public class NodeMonitor : INodeMonitor
    {
        public MonitorResult Monitor(string args)
        {
            string host;
            int port;
            // A null args becomes empty and falls to the unknown-node case, and letter case is
            // ignored, so "WEB" checks the web port.
            switch ((args ?? string.Empty).ToLower())
            {
                case "web":
                    host = Settings.Get("WebHost", "127.0.0.1");
                    port = ServerConstants.WebPort;
                    break;
                case "task":
                    host = ServerConstants.taskServer;
                    port = ServerConstants.TaskPort;
                    break;
                default:
                    return Result(new List<object> { "未知节点" + args });
            }
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // Only a successful connect counts; no data is sent, and the connection closes
                    // on leaving the using block.
                    client.Connect(host, port);
                }
                return Result(new List<object>());
            }
            catch (SocketException ex)
            {
                return Result(new List<object> { host + ":" + port + " " + ex.Message });
            }
        }

        internal static MonitorResult Result(List<object> failed)
        {
            // An empty list gives Result true and an empty Message, while failures "a" and "b"
            // give "a;b".
            return new MonitorResult { Result = failed.Count == 0, Message = string.Join(";", failed), Data = failed };
        }
    }

    /// <summary>
    /// 应用监控：应用节点为本机的任务服务，其计划任务过了执行时间一分钟以上仍未执行的为超时；
    /// 发布检查：本机程序目录中给定时间之后更新(发布)的程序集
    /// </summary>
    public class MonitorService : IMonitor
    {
        public List<AppRuntimeData> GetAppStatus(string appName)
        {
            List<AppRuntimeData> late = new List<AppRuntimeData>();
            DataTable schedules;
            try
            {
                // Any exception from the task service is reported as a single late entry for
                // appName with Inteval 0.
                schedules = ServiceFactory.getService<IScheduleManage>().GetSchedules(true);
            }
            catch (Exception)
            {
                //任务服务没有应答
                late.Add(new AppRuntimeData { AppName = appName, IP = ServerConstants.taskServer, Inteval = 0 });
                return late;
            }
            foreach (DataRow dr in schedules.Rows)
            {
                // A null or empty appName checks every schedule; otherwise only rows whose name
                // matches exactly are checked.
                if (!string.IsNullOrEmpty(appName) && Convert.ToString(dr["name"]) != appName) continue;
                // A row is late only when nextTime is more than a minute in the past, and a DBNull
                // or non-date nextTime is skipped; a task due 3.5 minutes ago gets Inteval 3,
                // because the cast truncates.
                if (dr["nextTime"] is DateTime && ((DateTime)dr["nextTime"]).AddMinutes(1) < DateTime.Now)
                {
                    late.Add(new AppRuntimeData { AppName = Convert.ToString(dr["name"]), IP = ServerConstants.taskServer, Inteval = (int)(DateTime.Now - (DateTime)dr["nextTime"]).TotalMinutes });
                }
            }
            return late;
        }

        public Dictionary<string, List<string>> CheckPublish(DateTime dateTime, string monitorType)
        {
            // RelativeSearchPath can list several folders separated by ";", and the base directory
            // is used when it is empty.
            string bin = AppDomain.CurrentDomain.RelativeSearchPath;
            if (string.IsNullOrEmpty(bin)) bin = AppDomain.CurrentDomain.BaseDirectory;
            // Counts files matching Ufida.T.*.dll whose last write time is at or after dateTime;
            // folders that don't exist are skipped, and the names are sorted.
            List<string> files = bin.Split(';').Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, "Ufida.T.*.dll"))
                .Where(f => File.GetLastWriteTime(f) >= dateTime).Select(Path.GetFileName).OrderBy(f => f).ToList();
            // Returns one entry, keyed by this machine's web host and port.
            return new Dictionary<string, List<string>> { { Settings.Get("WebHost", "127.0.0.1") + ":" + ServerConstants.WebPort, files } };
        }
    }

    /// <summary>
    /// 自定义监控项：系统数据源EAP_MonitorConfig中按名称所配的程序集与类；没有配置的名称为null
    /// </summary>
    public class MonitorConfig : IConfig
    {
        public ConfigDTO GetDTOByName(string name)
        {
            // The system session is closed in finally even when the query throws, and the
            // exception still reaches the caller.
            DBSession session = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            try
            {
                // A null name is queried as an empty string.
                DataTable dt = session.findDataTable("select AssemblyName,ClassName from EAP_MonitorConfig where Name=@name", new SqlParameter("@name", name ?? ""));
                // When several rows share the name, only the first is used.
                return dt.Rows.Count == 0 ? null : new ConfigDTO { AssemblyName = Convert.ToString(dt.Rows[0]["AssemblyName"]), ClassName = Convert.ToString(dt.Rows[0]["ClassName"]) };
            }
            finally
            {
                session.close();
            }
        }
    }
}
