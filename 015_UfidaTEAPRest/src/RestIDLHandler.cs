/*
 * Describes a whole service interface. The Interface query value names it, the service locator
 * resolves the type, and each public method of that type and of its interfaces is returned with
 * its name and non-out parameters. It follows the same Parse-then-Invoke order and single render
 * as the method describer, but without filtering by method name.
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
    public class RestIDLHandler : IHttpHandler, IRequiresSessionState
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
            // through it. The return keeps Invoke from running.
            try
            {
                Parse(context);
            }
            catch (System.Exception ex)
            {
                Context.RestRender.Begin();
                Context.RestRender.Write(ex);
                Context.RestRender.End();
                return;
            }
          
            //对每个调用执行调用
            Context.RestRender.Begin();
            // A thread abort is swallowed instead of being written as an error; any other
            // exception is written in place of the result before End.
            try
            {

                //可能未授权等情况，一次调用失败则直接跳出
                Context.RestRender.Write(Invoke());

            }
            catch (System.Threading.ThreadAbortException tex)
            {
                //忽略掉ThreadAbortException
            }
            catch (System.Exception ex)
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
            // The value is taken whole as the interface name, with no dot split; an empty value
            // throws.
            string resturl = context.Request["Interface"];
            if (string.IsNullOrEmpty(resturl))
            {
                throw new Exception("请提供接口名称");
            }
            Context.BaseInfo = new RestContextBaseInfo();
            Context.CurrentCallInfo = new RestContextCallInfo();
            Context.CurrentCallInfo.InterfaceName = resturl;

        }



        /// <summary>
        /// 内部执行方法
        /// </summary>
        /// <returns></returns>
        private object Invoke()
        {
            Type[] inter = new RestServiceLocator(Context).LocateInterface();
            Type t = inter[0];
            Type filter = inter[1];
            if (t == null)
                throw new Exception("找不到匹配的接口");
            List<MethodInfo> methods = new List<MethodInfo>();
            // No name filter is applied, so every method is listed, overloads included. For an
            // interface type, GetMethods returns only declared members, so those of extended
            // interfaces come through GetInterfaces.
            MethodInfo[] mis = t.GetMethods();
            foreach (MethodInfo m in mis)
            {
                
                methods.Add(m);
                
            }
            Type[] infters = t.GetInterfaces();
            foreach (Type intert in infters)
            {
                mis = intert.GetMethods();
                foreach (MethodInfo m in mis)
                {
                    
                    methods.Add(m);
                    
                }
            }
            // An interface that neither declares nor inherits any method ends here with an error.
            if (methods.Count == 0)
                throw new Exception("找不到匹配的方法名");

            // Name is the type's full name as it stands, not the outward name the method describer
            // builds.
            dynamic ret = new
            {
                Name = t.FullName,
                Methods = new System.Collections.ArrayList(),
            };
            foreach (MethodInfo standmethod in methods)
            {
                dynamic method = new
                {
                    Name = standmethod.Name,
                    Args = new Dictionary<string, string>(),
                };
                ParameterInfo[] parameters = standmethod.GetParameters();
                foreach (ParameterInfo pi in parameters)
                {
                    // Out parameters are omitted and ref ones kept. Args maps each parameter name
                    // to the full name of its type.
                    if (!pi.IsOut)
                    {
                        method.Args.Add(pi.Name, pi.ParameterType.FullName);
                    }
                }
                ret.Methods.Add(method);
            }
            return ret;

        }


        
    }
}
