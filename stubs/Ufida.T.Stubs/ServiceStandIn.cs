// Stand-in: answers any platform service interface that no class of this repo implements.
// It writes the call and its arguments to the log and returns the empty value of the return type
// (a new DTO, an empty list or table, "", 0, false). Licence, purchase, trial, expiry and seat
// questions answer "not bought / expired / over the limit": never a value that lets a check pass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Ufida.T.Stubs
{
    public class ServiceStandIn : RealProxy
    {
        /// <summary>Where the calls are written; the platform points it at its log.</summary>
        public static Action<string> Log = s => System.Diagnostics.Trace.WriteLine(s);

        /// <summary>The platform's "refused" error: a void purchase check (Handle...BuyInfo...) throws it (not bought).</summary>
        public static Func<string, Exception> Refused;

        // A bool question whose name says "expired / over the limit" answers true; every other
        // licence question (bought, can create, authorised...) answers the empty value: false, 0, null.
        private static readonly string[] RefusedWhenTrue = { "Excessive", "Exprise", "Expire", "Overdue", "OverLimit", "Exceed" };

        private readonly Type serviceType;

        private ServiceStandIn(Type serviceType) : base(serviceType)
        {
            this.serviceType = serviceType;
        }

        public static object Create(Type serviceType)
        {
            return new ServiceStandIn(serviceType).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo method = (MethodInfo)call.MethodBase;
            if (method.DeclaringType == typeof(object))
            {
                if (method.Name == "GetType") return new ReturnMessage(serviceType, null, 0, call.LogicalCallContext, call);
                if (method.Name == "GetHashCode") return new ReturnMessage(GetHashCode(), null, 0, call.LogicalCallContext, call);
                if (method.Name == "Equals") return new ReturnMessage(ReferenceEquals(GetTransparentProxy(), call.Args[0]), null, 0, call.LogicalCallContext, call);
                return new ReturnMessage(serviceType.FullName + " (stand-in)", null, 0, call.LogicalCallContext, call);
            }
            Log(string.Format("stand-in {0}.{1}({2})", serviceType.FullName, method.Name,
                string.Join(", ", (call.Args ?? new object[0]).Select(a => a == null ? "null" : a.ToString()))));
            if (method.ReturnType == typeof(void) && method.Name.Contains("BuyInfo") && Refused != null)
                return new ReturnMessage(Refused(method.Name), call);
            ParameterInfo[] ps = method.GetParameters();
            object[] outArgs = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                outArgs[i] = ps[i].ParameterType.IsByRef ? EmptyOf(ps[i].ParameterType.GetElementType()) : call.Args[i];
            }
            object ret = method.ReturnType == typeof(bool) && RefusedWhenTrue.Any(w => method.Name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)
                ? (object)true : EmptyOf(method.ReturnType);
            return new ReturnMessage(ret, outArgs, outArgs.Length, call.LogicalCallContext, call);
        }

        /// <summary>The empty value of a type: "", 0, false, an empty array, list, table or a new object.</summary>
        public static object EmptyOf(Type type)
        {
            if (type == typeof(void)) return null;
            if (type == typeof(string)) return string.Empty;
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.FullName.StartsWith("System.Tuple`")) return Activator.CreateInstance(type, type.GetGenericArguments().Select(EmptyOf).ToArray());
            if (type == typeof(DataSet)) { DataSet ds = new DataSet(); ds.Tables.Add(); return ds; }
            if (type.IsGenericType && type.IsInterface)
            {
                Type[] args = type.GetGenericArguments();
                Type def = type.GetGenericTypeDefinition();
                if (args.Length == 2 && (def == typeof(IDictionary<,>) || def == typeof(IReadOnlyDictionary<,>)))
                    return Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(args));
                if (args.Length == 1) return Activator.CreateInstance(typeof(List<>).MakeGenericType(args));
            }
            if (type == typeof(IList) || type == typeof(IEnumerable) || type == typeof(ICollection)) return new ArrayList();
            if (type == typeof(IDictionary)) return new Hashtable();
            if (type.IsAbstract || type.IsInterface || type == typeof(object)) return null;
            ConstructorInfo ctor = type.GetConstructor(Type.EmptyTypes);
            return ctor == null ? null : ctor.Invoke(null);
        }
    }
}
