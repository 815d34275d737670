/*
 * Hosts scheduled jobs and remote service calls in one process. Start reads the schedule rows from
 * the config file, publishes a ServiceDispatcher on a local TCP channel, and starts a loop thread.
 * Every 200 ms that thread queues each due schedule's Exec onto the thread pool. ScheduleManage
 * works on the Current host's Schedules and Logs tables under their locks, or forwards to the task
 * service when this process hosts none. On the client side, RemoteService turns each interface
 * call into ServiceDispatcher.Invoke, which finds the type and method by assembly-qualified names
 * and calls the local service.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Xml.Linq;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Scheduling;
using Ufida.T.SM.Interface;

namespace Ufida.T.EAP.Aop.Server
{
    /// <summary>
    /// The task service's host (plainest form): publishes this process's services over .NET Remoting (TCP on
    /// 127.0.0.1:port, reached by ServiceFactory.getService&lt;T&gt;(CallParas)) and runs the scheduled units of its
    /// config file when due. Config: &lt;schedules&gt;&lt;schedule id="1" name=".." type="unit's full class name"
    /// timeStr="2|time of day|from date|to date" /&gt;..; "2" runs daily at that time, between the optional dates.
    /// </summary>
    public class ServerHost
    {
        private static readonly ILog log = LogManager.GetLogger("ServerHost");
        public static ServerHost Current { get; private set; }
        private readonly string name, configFile;
        private readonly int port;
        private TcpServerChannel channel;
        private Thread loop;
        private volatile bool running;
        /// <summary>
        /// Run, Exec and ScheduleManage lock these tables before use; other code touching them
        /// while the host runs should take the same lock.
        /// </summary>
        public DataTable Schedules = new DataTable("Schedules"), Logs = new DataTable("ScheduleLogs");

        public ServerHost(string name, int port, string configFile)
        {
            this.name = name; this.port = port; this.configFile = configFile;
            Schedules.Columns.Add("id", typeof(int)); Schedules.Columns.Add("name"); Schedules.Columns.Add("type");
            Schedules.Columns.Add("timeStr"); Schedules.Columns.Add("nextTime", typeof(DateTime));
            Logs.Columns.Add("name"); Logs.Columns.Add("beginTime", typeof(DateTime)); Logs.Columns.Add("endTime", typeof(DateTime)); Logs.Columns.Add("result");
        }

        /// <summary>
        /// A config path that does not exist as given is tried under the current directory with its
        /// leading slashes removed, so "/Schedules.config" becomes that directory's
        /// Schedules.config. Current is set only after the channel and the dispatcher are up.
        /// </summary>
        public void Start(string[] args)
        {
            // 配置文件在程序目录下（Main 把当前目录设为程序目录）
            string file = File.Exists(configFile) ? configFile : Path.Combine(Directory.GetCurrentDirectory(), configFile.TrimStart('/', '\\'));
            // Each schedule needs id and timeStr: the int cast throws on a missing id, and
            // NextTime throws on a null timeStr. A kind other than "2" stores no nextTime, so that
            // row runs only through Exec.
            foreach (XElement e in XDocument.Load(file).Root.Elements("schedule"))
                Schedules.Rows.Add((int)e.Attribute("id"), (string)e.Attribute("name"), (string)e.Attribute("type"), (string)e.Attribute("timeStr"), NextTime((string)e.Attribute("timeStr"), DateTime.Now));
            // bindTo limits the listener to local callers, and TypeFilterLevel.Full lets the
            // binary formatter accept full object graphs as arguments.
            channel = new TcpServerChannel(new Hashtable { { "name", name }, { "port", port }, { "bindTo", "127.0.0.1" } },
                new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
            ChannelServices.RegisterChannel(channel, false);
            ServiceDispatcher.Publish();
            Current = this; running = true;
            loop = new Thread(Run) { Name = name };
            loop.Start();
            log.Info(name + " listens on 127.0.0.1:" + port + ", " + Schedules.Rows.Count + " schedules of " + file);
        }

        public void Stop()
        {
            running = false;
            // Join waits for the loop to see running false, at most about one 200 ms sleep later;
            // jobs already queued on the thread pool are not waited for.
            loop?.Join();
            ChannelServices.UnregisterChannel(channel);
            if (Current == this) Current = null;
        }

        private void Run()
        {
            while (running)
            {
                lock (Schedules)
                    foreach (DataRow row in Schedules.Rows)
                        if (row["nextTime"] is DateTime t && t <= DateTime.Now)
                        {
                            // nextTime moves on before the job is queued, so the next poll does
                            // not queue it again. It moves on from the due time, not from now, so
                            // after the host was down each missed day yields a run, one per poll,
                            // until nextTime passes now.
                            row["nextTime"] = NextTime((string)row["timeStr"], t);
                            // The name is copied to a local so the queued lambda runs this row's
                            // schedule. Exec looks the row up again by name and takes the first
                            // match if names repeat.
                            string unit = (string)row["name"];
                            ThreadPool.QueueUserWorkItem(o => Exec(unit));
                        }
                Thread.Sleep(200);
            }
        }

        /// <summary>The first run after the given time; none ("2" is the only kind; past the to-date).</summary>
        public static object NextTime(string timeStr, DateTime after)
        {
            string[] p = timeStr.Split('|');
            if (p[0] != "2") return DBNull.Value;
            TimeSpan at = TimeSpan.Parse(p[1]);
            DateTime t = after.Date + at;
            if (p.Length > 2 && p[2] != "" && t < DateTime.Parse(p[2])) t = DateTime.Parse(p[2]).Date + at;
            while (t <= after) t = t.AddDays(1);
            return p.Length > 3 && p[3] != "" && t.Date > DateTime.Parse(p[3]) ? DBNull.Value : t;
        }

        /// <summary>Runs the unit of the schedule now and writes the run to the log.</summary>
        public void Exec(string scheduleName)
        {
            DataRow row;
            // An unknown name leaves row null; the resulting failure happens inside the try, so it
            // is still logged as a run.
            lock (Schedules) row = Array.Find(Schedules.Select(), r => (string)r["name"] == scheduleName);
            DateTime begin = DateTime.Now;
            string result = "OK";
            try
            {
                Type type = ServiceFactory.FindType((string)row["type"]);
                // The type must derive from SchedulingUnit and have a public parameterless
                // constructor; otherwise the cast or CreateInstance throws and the message becomes
                // the run's result.
                if (type == null) throw new TypeLoadException("没有找到计划任务的类 " + row["type"]);
                ((SchedulingUnit)Activator.CreateInstance(type)).run();
            }
            catch (Exception ex)
            {
                result = ex.Message;
                log.Error("计划任务 " + scheduleName + " 出错", ex);
            }
            lock (Logs) Logs.Rows.Add(scheduleName, begin, DateTime.Now, result);
            log.Info("计划任务 " + scheduleName + ": " + result);
        }
    }

    /// <summary>The host's schedules, as 037 reads and runs them (through ServiceFactory's host:port form); outside the task service, the task service's.</summary>
    public class ScheduleManage : IScheduleManage
    {
        public DataTable GetSchedules(bool isAll)
        {
            ServerHost host = ServerHost.Current;
            if (host == null) return TaskServer().GetSchedules(isAll);
            // Returns a copy so callers can read it after the lock is released; isAll is not used
            // here.
            lock (host.Schedules) return host.Schedules.Copy();
        }

        public DataTable GetScheduleLog(string scheduleName)
        {
            ServerHost host = ServerHost.Current;
            if (host == null) return TaskServer().GetScheduleLog(scheduleName);
            lock (host.Logs)
            {
                // Clone gives the columns only; the rows of the named schedule are then imported,
                // or every row when the name is null or empty.
                DataTable dt = host.Logs.Clone();
                foreach (DataRow r in host.Logs.Rows)
                    if (string.IsNullOrEmpty(scheduleName) || (string)r["name"] == scheduleName) dt.ImportRow(r);
                return dt;
            }
        }

        public void ExecSchedule(string scheduleName)
        {
            if (ServerHost.Current == null) TaskServer().ExecSchedule(scheduleName);
            else ServerHost.Current.Exec(scheduleName);
        }

        /// <summary>A process that hosts no schedules (the web app) asks the task service's.</summary>
        private static IScheduleManage TaskServer() { return ServiceFactory.getService<IScheduleManage>(new CallParas(ServerConstants.taskServer + ":" + ServerConstants.TaskPort)); }
    }

    /// <summary>What the host publishes: calls onto the services of its process (the registry's classes).</summary>
    public class ServiceDispatcher : MarshalByRefObject
    {
        public const string Uri = "Services";
        private static bool published;

        internal static void Publish()
        {
            lock (typeof(ServiceDispatcher))
                if (!published) { RemotingServices.Marshal(new ServiceDispatcher(), Uri); published = true; }
        }

        public object Invoke(string serviceType, string method, string[] signature, object[] args)
        {
            Type type = ServiceFactory.FindType(serviceType);
            // The signature's assembly-qualified names pick the exact overload. Unwrapping
            // TargetInvocationException hands the service's own exception back to the caller.
            try { return type.GetMethod(method, Array.ConvertAll(signature, Type.GetType)).Invoke(ServiceFactory.getService(type), args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// A null lease keeps the marshaled dispatcher alive for the life of the process; with the
        /// default lease it would be disconnected after sitting idle.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }
    }

    /// <summary>The client side: a proxy of the service interface whose calls go to the host at tcp://host:port.</summary>
    public class RemoteService : RealProxy
    {
        private static TcpClientChannel client;
        private readonly string url;
        private readonly Type serviceType; // Mono's GetProxiedType() gives __ComObject for an interface

        public RemoteService(Type serviceType, string host, int port) : base(serviceType)
        {
            this.serviceType = serviceType;
            url = "tcp://" + host + ":" + port + "/" + ServiceDispatcher.Uri;
            lock (typeof(RemoteService))
                if (client == null) ChannelServices.RegisterChannel(client = new TcpClientChannel("tcp client", null), false);
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            try
            {
                ServiceDispatcher dispatcher = (ServiceDispatcher)Activator.GetObject(typeof(ServiceDispatcher), url);
                // Only the type name, method name, parameter type names and arguments travel, so
                // arguments and results must be serializable; the ReturnMessage carries no out
                // arguments back.
                object ret = dispatcher.Invoke(serviceType.AssemblyQualifiedName, call.MethodName, Array.ConvertAll((Type[])call.MethodSignature, t => t.AssemblyQualifiedName), call.Args);
                return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
            }
            catch (Exception e)
            {
                // Exceptions from the call or from the remote service are returned in the message,
                // so the proxy rethrows them where the caller made the call.
                return new ReturnMessage(e, call);
            }
        }
    }
}
