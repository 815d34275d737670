/*
 * Serves ordinary rest calls. A version-specific parser fills the RestContext, then each parsed
 * call runs in order, with results going to one render opened by Begin and closed by End. A
 * connect test answers directly. Other calls go through authorization unless the context is free
 * or a local session call, and rest service calls then run through the service runner. The first
 * failing call is written as an error and ends the batch.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.EAP.Rest
{

    /// <summary>
    /// Rest请求处理器
    /// </summary>
    public class RestHandler : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Rest调用上下文
        /// </summary>
        public RestContext Context { get; set; }

        /// <summary>
        /// v1 selects RestRequestParserV1 and RestRenderV1, and changes the connect-test answer
        /// from OK to {result: OK}. Any other value, including null from the parameterless
        /// constructor, uses the default parser and render.
        /// </summary>
        public string Version { get; set; }

        public RestHandler()
        {
        }

       

        public RestHandler(string version)
        {
            this.Version = version;
        }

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
            ParseRequest(context);
          
            //对每个调用执行调用
            Context.RestRender.Begin();
            foreach (RestContextCallInfo callInfo in Context.CallInfos)
            {
                try
                {
                    Context.CurrentCallInfo = callInfo;

                    //可能未授权等情况，一次调用失败则直接跳出
                    object methodResult = null;
                    if (Context.CurrentCallInfo.IsConnectTest)
                    {
                        methodResult = "OK";
                        if(Context.Version=="v1")
                        {
                           methodResult = new { result = "OK" };
                        }
                            
                    }
                    else
                    {
                        // For a call that is not a rest service, the authorization result is what
                        // gets written. For a service call, the runner's result replaces it.
                        if (!Context.BaseInfo.IsFree && !Context.BaseInfo.IsLocalSessionCall)
                        {

                            methodResult = RestAuthorizationFactory.GetDefaultRestAuthorization().Invoke(Context);
                        }

                        //执行类型服务ProcessRequst方法
                        if (callInfo.IsRestService)
                        {
                            methodResult = new RestServiceRunner(Context).Run();
                        }

                    }
                    Context.RestRender.Write(methodResult);

                }
                catch (System.Threading.ThreadAbortException tex)
                {
                    //忽略掉ThreadAbortException
                }
                catch (Exception ex)
                {
                    // Results already written for earlier calls stay in the output.
                    Context.RestRender.Write(ex);
                    //在捕获到异常后，终止批量调用
                    break;
                }
            }
            Context.RestRender.End();
        }

        /// <summary>
        /// 解析Rest请求
        /// </summary>
        /// <param name="context">请求的Http上下文</param>
        private void ParseRequest(HttpContext context)
        {
            try
            {
                if (Version == "v1")
                {
                    var renderContent = new RestRequestParserV1(context);
                    renderContent.Parse();
                    Context = renderContent.RestContext;
                }
                else
                {
                    var parser = new RestRequestParser(context);
                    parser.Parse();
                    Context = parser.RestContext;
                }
                // Copied onto the context so that call handling can check for v1.
                Context.Version = Version;
            }
            catch(Exception ex)
            {
                IRestRender render = null;
                if (Version == "v1")
                {
                    render = new RestRenderV1();
                }
                else
                {
                    render = new RestRender();
                }
                // A parse failure is written through a render of its own with status 500, chosen
                // by version since Context may not exist yet.
                render.StatusCode = 500;
                render.Begin();
                render.Write(ex);
                render.End();
            }

        }
    }
}
