/*
 * Runs one call: it picks the v1 or the default locator by context version and gets the service
 * instance for the interface from ServiceFactory. It then builds the argument array by parameter
 * name and invokes the method.
 */
using System;
using System.Reflection;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 服务执行器：定位服务及方法，由注册表取得服务实例，按参数名反序列化参数后调用；无返回值的方法返回"--Void"
    /// </summary>
    public class RestServiceRunner
    {
        public RestServiceRunner(RestContext context)
        {
            this.Context = context;
        }

        public RestContext Context { get; set; }

        public object Run()
        {
            IRestServiceLocator locator = this.Context.Version == "v1" ? new RestServiceLocatorV1(this.Context) : new RestServiceLocator(this.Context);
            ServiceReflectionInfo info = locator.Locate();
            object service = ServiceFactory.getService(info.InterfaceType);
            ParameterInfo[] paras = info.MethodInfo.GetParameters();
            object[] args = new object[paras.Length];
            for (int i = 0; i < paras.Length; i++)
            {
                // ref and out parameters are typed by their element type.
                Type type = paras[i].ParameterType.IsByRef ? paras[i].ParameterType.GetElementType() : paras[i].ParameterType;
                string value = null;
                // out parameters are never read from the arguments; a missing or out value-type
                // parameter gets its default, such as 0 for int, and a missing reference-type one
                // stays null.
                if (!paras[i].IsOut && this.Context.CurrentCallInfo.Arguments != null && this.Context.CurrentCallInfo.Arguments.TryGetValue(paras[i].Name, out value))
                {
                    args[i] = RestSerializer.DeSerialize(value, type);
                }
                else if (type.IsValueType)
                {
                    args[i] = Activator.CreateInstance(type);
                }
            }
            object result = info.MethodInfo.Invoke(service, args);
            // Void methods return the --Void marker, which RestRender writes as a null value.
            return info.MethodInfo.ReturnType == typeof(void) ? "--Void" : result;
        }
    }
}
