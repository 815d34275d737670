using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Logging;
using Ufida.T.Stubs;

namespace Ufida.T.EAP.Aop
{
    /// <summary>
    /// The service registry: returns the class in the program's loaded assemblies that implements the
    /// service interface. A platform service that no class implements is answered by the stand-in.
    /// </summary>
    public static partial class ServiceFactory
    {
        private static readonly ConcurrentDictionary<Type, Type> Implementations = new ConcurrentDictionary<Type, Type>();
        private static readonly ConcurrentDictionary<Type, object> Registered = new ConcurrentDictionary<Type, object>();
        private static readonly ILog Log = LogManager.GetLogger("ServiceFactory");
        private static volatile bool binLoaded;
        private static readonly object binLock = new object();

        static ServiceFactory()
        {
            ServiceStandIn.Log = s => Log.Info(s);
            ServiceStandIn.Refused = m => new Ufida.T.EAP.ErrorInfo.BusinessException(m + ": not bought");
            // the modules' to-be-audited services are plug-ins: the platform's dispatch answers for them
            Registered[typeof(Ufida.T.PRT.Interface.IToBeAudit)] = new Ufida.T.PRT.ToBeAuditDispatcher();
            // the modules' partner-merge plug-ins: a merge runs them all
            Registered[typeof(Ufida.T.AA.Interface.IReplacePartnerService)] = new Ufida.T.AA.Interface.ReplacePartnerDispatcher();
            // a drill-through: the source report's own IReportAssociate answers it
            Registered[typeof(Ufida.T.BAP.BusinessApplication.Report.IReportAssociate)] = new Ufida.T.BAP.BusinessApplication.Report.ReportAssociateDispatcher();
            // Type.GetType("Namespace.Type") without its assembly (051's warning counts): the type among the program's assemblies
            AppDomain.CurrentDomain.TypeResolve += (s, e) => ProgramTypes().Where(t => t.FullName == e.Name).Select(t => t.Assembly).FirstOrDefault();
        }

        /// <summary>The bare call the BEs make as an AOP hook (its type argument is lost): nothing to return.</summary>
        public static IServiceObject getService() { return null; }

        /// <summary>Runs the action on a pool thread (the caller's user goes with it, in a session of its own).</summary>
        public static System.Threading.Tasks.Task Async(Action action)
        {
            Ufida.T.EAP.DataStruct.Context.UserInfo user = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User;
            return System.Threading.Tasks.Task.Run(() =>
            {
                System.Runtime.Remoting.Messaging.CallContext.SetData(Session.SessionManager.SessionSlot, Guid.NewGuid().ToString());
                Ufida.T.EAP.DataStruct.Context.TPContext.Current.SetUser(user);
                action();
            });
        }

        public static T getService<T>()
        {
            return (T)getService(typeof(T));
        }

        /// <summary>The host:port form: the service as the host at that port publishes it (Server.ServerHost, .NET Remoting over TCP); without a port, this process's.</summary>
        public static T getService<T>(CallParas paras)
        {
            if (paras == null || paras.Port <= 0) return getService<T>();
            return (T)new Server.RemoteService(typeof(T), paras.Host, paras.Port).GetTransparentProxy();
        }

        public static object getService(Type serviceType)
        {
            object instance;
            if (Registered.TryGetValue(serviceType, out instance)) return instance;
            Type impl = Implementations.GetOrAdd(serviceType, FindImplementation);
            if (impl != null) return Activator.CreateInstance(impl);
            return serviceType.IsInterface ? ServiceStandIn.Create(serviceType) : null;
        }

        /// <summary>By name: the full name of a service interface or class, or "X_Service": the interface IX, else the I…Service of namespace *.X.Interface.</summary>
        public static object getService(string serviceName)
        {
            Type type = FindType(serviceName);
            string baseName = serviceName.EndsWith("_Service") ? serviceName.Substring(0, serviceName.Length - 8) : null;
            if (type == null && baseName != null) type = ProgramTypes().Where(t => t.IsInterface).OrderBy(t => t.Name == "I" + baseName ? 0 : 1).FirstOrDefault(t => t.Name == "I" + baseName || t.Namespace != null && t.Namespace.EndsWith("." + baseName + ".Interface") && t.Name.EndsWith("Service"));
            return type == null ? null : getService(type);
        }

        /// <summary>Lets a host or a test name the instance that answers a service.</summary>
        public static void Register(Type serviceType, object instance)
        {
            if (instance == null) { object old; Registered.TryRemove(serviceType, out old); }
            else Registered[serviceType] = instance;
        }

        /// <summary>The program's assemblies: those loaded, and every assembly of its bin folder.</summary>
        public static IEnumerable<Assembly> ProgramAssemblies()
        {
            // loaded once, under a lock: another thread asking meanwhile waits for all of the bin
            if (!binLoaded)
            {
                lock (binLock)
                {
                    if (!binLoaded)
                    {
                        string bin = AppDomain.CurrentDomain.RelativeSearchPath;
                        if (string.IsNullOrEmpty(bin)) bin = AppDomain.CurrentDomain.BaseDirectory;
                        foreach (string path in bin.Split(';').Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, "Ufida.T.*.dll")))
                        {
                            try { Assembly.Load(AssemblyName.GetAssemblyName(path)); }
                            catch (Exception e) { Log.Warn("cannot load " + path, e); }
                        }
                        binLoaded = true;
                    }
                }
            }
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic);
        }

        public static IEnumerable<Type> ProgramTypes()
        {
            foreach (Assembly assembly in ProgramAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type t in types) yield return t;
            }
        }

        public static Type FindType(string fullName)
        {
            return Type.GetType(fullName, false) ?? ProgramTypes().FirstOrDefault(t => t.FullName == fullName);
        }

        private static Type FindImplementation(Type serviceType)
        {
            if (!serviceType.IsInterface && !serviceType.IsAbstract) return serviceType;
            return ProgramTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && serviceType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.Assembly.FullName).ThenBy(t => t.FullName)
                .FirstOrDefault();
        }
    }

    /// <summary>Where a service runs: host and port of another process of the program.</summary>
    public class CallParas
    {
        public CallParas() { }
        public CallParas(string host, int port) { Host = host; Port = port; }
        public CallParas(string hostWithPort)
        {
            string[] parts = (hostWithPort ?? "").Split(':');
            Host = parts[0];
            if (parts.Length > 1) { int port; int.TryParse(parts[1], out port); Port = port; }
        }
        public string Host { get; set; }
        public int Port { get; set; }
    }
}
