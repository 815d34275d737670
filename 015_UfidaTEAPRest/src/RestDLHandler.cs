/*
 * Describes one service method. The Method query value is split at its last dot into interface and
 * method names, and the service locator resolves the type. Each same-named public method of that
 * type and of its interfaces is reported with its non-out parameter names and types. Parse must
 * run first, because it builds the Context and render that both the error path and Invoke use.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Rest
{

    /// <summary>
    /// Rest请求处理器
    /// </summary>
    public class RestDLHandler : IHttpHandler, IRequiresSessionState
    {

        /// <summary>
        /// Rest调用上下文
        /// </summary>
        public RestContext Context { get; set; }

        /// <summary>
        /// 是否可重用
        /// </summary>
        public bool IsReusable
        {
            // Context holds per-request state, so a new handler is used for each request.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 处理Rest请求
        /// </summary>
        /// <param name="context">请求的Http上下文</param>
        public void ProcessRequest(HttpContext context)
        {
            // Parse creates the render before its own check can throw, so the error path can write
            // through it. The return keeps Invoke from running on a half-built context.
            try
            {
                Parse(context);
            }
            catch (Exception ex)
            {
                Context.RestRender.Begin();
                Context.RestRender.Write(ex);
                Context.RestRender.End();
                return;
            }
          
            //对每个调用执行调用
            Context.RestRender.Begin();
            // A thread abort is swallowed here instead of being written as an error; the runtime
            // raises it again at the end of the catch block. Any other exception is written in
            // place of the result before End.
            try
            {

                //可能未授权等情况，一次调用失败则直接跳出
                Context.RestRender.Write(Invoke());

            }
            catch (System.Threading.ThreadAbortException tex)
            {
                //忽略掉ThreadAbortException
            }
            catch (Exception ex)
            {
                Context.RestRender.Write(ex);
            }
            Context.RestRender.End();
        }

        /// <summary>
        /// 解析Rest请求
        /// </summary>
        /// <param name="context">请求的Http上下文</param>
        private void Parse(HttpContext context)
        {
           
            Context = new RestContext();
            Context.RestRender = new RestRender();
            Context.RestRender.IsMultil = false;
            // Example: Method=Order.Detail.Get gives InterfaceName Order.Detail and MethodName
            // Get. A missing value, or one with no dot, throws EXSV0001 with its text from the
            // Rest resource file.
            string resturl = context.Request["Method"];
            if (string.IsNullOrEmpty(resturl) || resturl.IndexOf(".") == -1)
            {
                throw new ResxRestException("EXSV0001", "Rest");
            }
            Context.BaseInfo = new RestContextBaseInfo();
            Context.CurrentCallInfo = new RestContextCallInfo();
            Context.CurrentCallInfo.MethodParamValue = resturl;
            Context.CurrentCallInfo.MethodName = resturl.Substring(resturl.LastIndexOf(".") + 1);
            Context.CurrentCallInfo.InterfaceName= resturl.Substring(0, resturl.LastIndexOf("."));
        }



        /// <summary>
        /// 内部执行方法
        /// </summary>
        /// <returns></returns>
        private object Invoke()
        {
            // The matched type is the first element of the locator's array; a null type ends the
            // request with an exception.
            Type[] inter = new RestServiceLocator(Context).LocateInterface();
            Type t = inter[0];
            Type filter = inter[1];
            if (t == null)
                throw new Exception("找不到匹配的服务接口");
            List<MethodInfo> methods = new List<MethodInfo>();

            // Matching is exact and case-sensitive, and all overloads are kept. For an interface
            // type, GetMethods lists only its own members, so methods of the interfaces it extends
            // are gathered through GetInterfaces.
            MethodInfo[] mis = t.GetMethods();
            foreach (MethodInfo m in mis)
            {
                if (m.Name.Equals(Context.CurrentCallInfo.MethodName))
                {
                    methods.Add(m);
                }
            }
            Type[] infters = t.GetInterfaces();
            foreach (Type intert in infters)
            {
                mis = intert.GetMethods();
                foreach (MethodInfo m in mis)
                {
                    if (m.Name.Equals(Context.CurrentCallInfo.MethodName))
                    {
                        methods.Add(m);
                    }
                }
            }
            if (methods.Count == 0)
                throw new Exception("找不到匹配的方法名");

            // Built as dynamic so that Methods.Add and Args.Add bind at runtime to the ArrayList
            // and Dictionary inside the anonymous objects.
            dynamic ret = new
            {
                Name = GetOutsideInterceName(t.FullName),
                Descript = t.FullName,
                Methods = new System.Collections.ArrayList(),
            };

            foreach (MethodInfo standmethod in methods)
            {
                dynamic method = new
                {
                    Name = Context.CurrentCallInfo.MethodName,
                    Args = new Dictionary<string,string>(),
                };
                ParameterInfo[] parameters = standmethod.GetParameters();
                foreach (ParameterInfo pi in parameters)
                {
                    // Out parameters are left out and ref parameters stay. Example: Add(string
                    // name, out int id) gives Args {name: System.String}.
                    if (!pi.IsOut)
                    {
                        method.Args.Add(pi.Name, pi.ParameterType.FullName);
                    }
                }
                ret.Methods.Add(method);
            }
            return ret;

        }




        /// <summary>
        /// rest调用路径通过解析接口名称获取对外部署名称
        /// </summary>
        /// <param name="interfaceName">接口类型全名</param>
        /// <returns></returns>
        private string GetOutsideInterceName(string interfaceName)
        {
            interfaceName = interfaceName.Replace("Ufida.T", "lanmeria").Replace(".Interface.", ".");
            string[] nameParts = interfaceName.Split(new char[] { '.' });
            if (nameParts.Length > 0)
            {
                var s = nameParts[nameParts.Length - 1];
                if (s.Substring(0, 1) == "I")
                {
                    s = s.Substring(1);
                }
                s = s.Replace("Service", "").Replace("Services", "");
                nameParts[nameParts.Length - 1] = s;
                return String.Join(".", nameParts);
            }
            return interfaceName;
        }


    }
}
