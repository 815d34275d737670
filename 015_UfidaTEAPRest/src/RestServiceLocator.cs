/*
 * Resolves the current call to the service interface, its implementing class and the method to
 * invoke. Locate first finds the service by interface name, then picks the method from the
 * arguments present in the call. It fails with EXSV0001 when the method search finds nothing.
 */
using System;
using System.Collections;
using System.Reflection;
using Ufida.T.EAP.Aop.Util;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 缺省服务定位器：接口名为对外部署名称(如lanmeria.EAP.Mutex)，在普通服务及REST服务中查找；
    /// 方法按名称查找(含继承的接口)，重名时取参数都已提供的重载中参数最多的一个
    /// </summary>
    public class RestServiceLocator : IRestServiceLocator
    {
        public RestServiceLocator(RestContext context)
        {
            this.Context = context;
        }

        public RestContext Context { get; set; }

        public ServiceReflectionInfo Locate()
        {
            ServiceReflectionInfo info = new ServiceReflectionInfo();
            Type[] types = LocateInterface();
            info.InterfaceType = types[0];
            info.ServiceClassType = types[1];
            info.MethodInfo = LocateMethod(info.InterfaceType);
            if (info.MethodInfo == null)
            {
                throw new ResxRestException("EXSV0001", "Rest");
            }
            return info;
        }

        public Type[] LocateInterface()
        {
            string key = this.Context.CurrentCallInfo.InterfaceName;
            // Normal services are searched first; the REST services are consulted only when the
            // name is not found there.
            ServiceInfo si = ServicesLoader.getNormalServices()[key] as ServiceInfo ?? ServicesLoader.getRestServices()[key] as ServiceInfo;
            if (si == null) throw new ResxRestException("EXSV0001", "Rest");
            return new Type[] { si.ServiceClassType.GetInterface(si.Name), si.ServiceClassType };
        }

        public MethodInfo LocateMethod(Type interfaceType)
        {
            RestContextCallInfo callInfo = this.Context.CurrentCallInfo;
            MethodInfo found = null, best = null;
            // The interface itself is searched before the interfaces it inherits, so on an equal
            // fit its own method wins.
            ArrayList types = new ArrayList(interfaceType.GetInterfaces());
            types.Insert(0, interfaceType);
            foreach (Type t in types)
            {
                foreach (MethodInfo m in t.GetMethods())
                {
                    // The name comparison is case-sensitive.
                    if (m.Name != callInfo.MethodName) continue;
                    if (found == null) found = m;
                    // An overload qualifies when every non-out parameter has an argument of the
                    // same name, so a parameterless one always qualifies, and the qualifying
                    // overload with the most supplied parameters wins: Save(a) and Save(a, b) with
                    // arguments a and b pick Save(a, b), and with only a they pick Save(a).
                    if (Array.TrueForAll(m.GetParameters(), p => p.IsOut || (callInfo.Arguments != null && callInfo.Arguments.ContainsKey(p.Name)))
                        && (best == null || Given(m) > Given(best))) best = m;
                }
            }
            // When no overload qualifies, the first name match is returned, and the runner fills
            // the missing arguments.
            return best ?? found;
        }

        /// <summary>重载所用的参数数(out参数不由调用方提供)</summary>
        private static int Given(MethodInfo m)
        {
            return Array.FindAll(m.GetParameters(), p => !p.IsOut).Length;
        }
    }
}
