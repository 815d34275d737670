/*
 * Finds the service interface, the implementing class and the method for a REST call, using the
 * current call's resource name, method name and arguments. Locate runs LocateInterface and then
 * LocateMethod, and throws EXSV0001 when either finds nothing. Lookup goes through the service
 * tables of ServicesLoader and then through reflection over the interface and the interfaces it
 * inherits. Overloaded methods are resolved by matching parameter names against the supplied
 * arguments.
 */
using Ufida.T.EAP.Aop.Util;
using System;
using System.Collections;
using System.Reflection;
using System.Web;


namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 缺省的服务定位器。
    /// 通过采用缺省的规则定位服务和方法。对URL形式有约束，不够灵活
    /// </summary>
    /// <remarks>
    /// <beforeinfo>
    /// 缺省的规则：
    /// 1。服务类型，包名，方法名：
    /// 包名：全部小写的ResourceName,  方法名：全部小写的MethodName
    /// 类型名结合XML里面的Service定义得到，一般为：包名首字母大写+后缀（Public或CSP或EBP）
    /// </beforeinfo>
    /// </remarks>
    public class RestServiceLocatorV1 : IRestServiceLocator
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public RestServiceLocatorV1(RestContext context)
        {
            this.Context = context;
        }
        #endregion

        #region 属性
        /// <summary>
        /// 得到或设置正在构造的服务的环境上下文信息
        /// </summary>
        public RestContext Context { get; set; }
        #endregion

        #region 方法

        /// <summary>
        /// 得到接口类及服务类，方法信息
        /// </summary>
        /// <returns></returns>
        public ServiceReflectionInfo Locate()
        {
            // The interface type is taken first because the method search runs only on interfaces,
            // never on the class itself.
            ServiceReflectionInfo info = new ServiceReflectionInfo();
            var types = LocateInterface();
            info.InterfaceType = types[0];
            info.ServiceClassType = types[1];

            MethodInfo mi = LocateMethod(info.InterfaceType);
            info.MethodInfo = mi;

            if (info.MethodInfo == null)
            {
                throw new ResxRestException("EXSV0001", "Rest");
            }

            return info;
        }
        /// <summary>
        /// 得到服务接口类及服务实现类。
        /// </summary>
        /// <remarks>返回大小为2的数组（类型），第一个元素是接口类型，第二个元素是服务实现类类型</remarks>
        /// <returns>获取到的类型</returns>
        /// <exception cref="ResxRestException">抛出RESX定义的二进制异常；0001</exception>
        public Type[] LocateInterface()
        {
            Hashtable restServices = ServicesLoader.getRestServices();
            string key = this.Context.CurrentCallInfo.ResourceName;

            ServiceInfo si = null;
            // A key such as "ENI_SM_Service" that is absent from the REST table is tried as
            // "ENI.SM.Service" in the normal table; the IndexOf check needs an underscore after
            // the first character.
            if (restServices.ContainsKey(key))
            {
                si = restServices[key] as ServiceInfo;
            }
            else if (key.IndexOf("_") > 0) //支持ENI_SM_Service 这类请求
            {
                key = key.Replace("_", ".");
                Hashtable normalServices = ServicesLoader.getNormalServices();
                if (normalServices.ContainsKey(key))
                {
                    si = normalServices[key] as ServiceInfo;
                }
            }
            if (si == null) throw new ResxRestException("EXSV0001", "Rest");

            // The interface is found by the name stored in the service entry, and the implementing
            // class comes from that same entry.
            return new Type[] { si.ServiceClassType.GetInterface(si.Name), si.ServiceClassType };
        }
        /// <summary>
        /// 方法实现函数，根据方法名称和参数信息，查找对应的方法体
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <returns></returns>
        public MethodInfo LocateMethod(Type interfaceType)
        {
            // The interface itself is searched first, and the interfaces it inherits are searched
            // only when that search finds nothing.
            MethodInfo meth = LocateMethod(new Type[] { interfaceType });

            if (meth == null)
            {
                Type[] interfaceTypes = interfaceType.GetInterfaces();
                for (int i = 0; i < interfaceTypes.Length; i++)
                {
                    // Any entry equal to the interface already searched is set to null, and the
                    // search loop skips null entries.
                    if (object.Equals(interfaceTypes[i], interfaceType))
                    {
                        interfaceTypes[i] = null;
                    }
                }

                meth = LocateMethod(interfaceTypes);
            }

            return meth;
        }

        private MethodInfo LocateMethod(Type[] interfaceTypes)
        {
            MethodInfo meth = null;

            string v = this.Context.CurrentCallInfo.ResourceName;
            // ResourceName must be non-empty because of this Substring. Only the resource name
            // gets an upper-case first letter: resource "order" with method "Get" tries
            // "GetOrder", then "Get", then "OrderGet".
            v = v.Substring(0, 1).ToUpper() + v.Substring(1);
            string m = this.Context.CurrentCallInfo.MethodName;
            string methodThenResource = m + v;
            string resourceThenMethod = v + m;
            foreach (Type aInterfaceType in interfaceTypes)
            {
                try
                {
                    if (aInterfaceType == null) continue;

                    meth = aInterfaceType.GetMethod(methodThenResource);
                    if (meth == null)
                    {
                        meth = aInterfaceType.GetMethod(m);
                    }
                    if (meth == null)
                    {
                        meth = aInterfaceType.GetMethod(resourceThenMethod);
                    }
                }
                catch
                {//针对重复方法
                    // GetMethod throws when several overloads share a name, so this branch
                    // searches by MethodName alone. An overload with no parameters is kept only as
                    // a fallback, and the first overload whose parameters match the arguments wins
                    // at once.
                    MethodInfo[] mts = aInterfaceType.GetMethods();
                    foreach (MethodInfo temp in mts)
                    {
                        if (temp.Name.Equals(this.Context.CurrentCallInfo.MethodName))
                        {
                            ParameterInfo[] infos = temp.GetParameters();
                            if (infos == null || infos.Length == 0)
                            {
                                if (meth == null)
                                {
                                    meth = temp;
                                }
                            }
                            else if (MatchMethodParas(infos))
                            {
                                meth = temp;
                                break;
                            }
                        }
                    }
                }

                // The interfaces are searched in array order, and the first one that yields a
                // method ends the search.
                if (meth != null) break;
            }

            return meth;
        }

        /// <summary>
        /// Returns true only when every non-out parameter name is a key in the call's Arguments.
        /// For example, (id, out msg) with Arguments {id} matches, while any non-out parameter
        /// fails the match when Arguments is null.
        /// </summary>
        private bool MatchMethodParas(ParameterInfo[] paras)
        {
            bool result = true;
            foreach (ParameterInfo p in paras)
            {
                if (!p.IsOut)
                {
                    if (this.Context.CurrentCallInfo.Arguments == null && paras.Length > 0)
                    {
                        result = false;
                        break;
                    }
                    else if (!this.Context.CurrentCallInfo.Arguments.ContainsKey(p.Name))
                    {
                        result = false;
                        break;
                    }
                }

            }

            return result;
        }
        #endregion
    }
}
