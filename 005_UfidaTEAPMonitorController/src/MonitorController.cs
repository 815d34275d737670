/*
 * Serves HTTP GET health checks that run monitor services for Redis, SQL, server nodes, app run
 * status and publishing, and wraps most results in a Result flag plus an Error object whose Code
 * is 0 on success and 1 or 2 on failure. ServiceMonitor dispatches by name to a login probe, an
 * app-store data probe, or a reflective invoker. The invoker looks up an assembly and class by
 * name and runs the class's Execute method inside a simulated user session. SimulateContext must
 * run before the reflective call, and ReleaseContext runs after it in a finally block; both are
 * tied together by the "c_u_i_d" call-context slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;
using System.Text;
using Ufida.T.EAP.Monitor.Interface;
using Ufida.T.SM.DTO;
using Lanmeria.TP.Web.Http;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.DTO;
using System.Reflection;
using Ufida.T.SM.Login.UIP;
using Ufida.T.EAP.Portal.UIP;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Monitor.DTO;
using Ufida.T.EAP.Aop.Server;
using System.Linq.Expressions;
using Ufida.T.MB.UIP;
using Ufida.T.EAP.AopBase;

namespace Ufida.T.EAP.Monitor.Controller
{
    public class MonitorController : TApiControllerBase
    {
        /// <summary>
        /// Fixed account identity: Login passes these values to CheckPassword, and SimulateContext
        /// builds its UserInfo from them.
        /// </summary>
        const string uer = "monitor.user@mail.example";
        const string ppp = "PASSWORD_HASH_PLACEHOLDER";
        const string accNum = "7956";             
        const string dsName = "uftdata190429_007956";
        const string uesrId = "1071";
        /// <summary>
        /// Static fields, so each service and the logger are resolved once, when the class is first
        /// used, and then shared by every request.
        /// </summary>
        private static IRedisMonitor redisMonitor = ServiceFactory.getService<IRedisMonitor>();
        private static ISqlMonitor sqlMonitor = ServiceFactory.getService<ISqlMonitor>();
        private static IMonitor monitor = ServiceFactory.getService<IMonitor>();
        private static INodeMonitor serverMonitor = ServiceFactory.getService<INodeMonitor>();
        private static ILog logSrv = LogManager.GetLogger("monitor.log", "monitorcontroller");
        [HttpGet]
        public IHttpActionResult MonitorRedis() {
            // Redis is checked only on cloud deployments. On other deployments the endpoint
            // reports success with a skip message and empty data, so monitoring does not raise an
            // alert.
            bool cloud = ServerConstants.GetDeploymentType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.Cloud;
            string msg;
            List<object> data;
            bool success;
            if (cloud) {
                MonitorResult result = redisMonitor.Monitor();
                msg = result.Message;
                data = result.Data;
                success = result.Result;
            } else {
                success = true;
                msg = "非cloud版本无需测试redis";
                data = new List<object>();
            }
            object response;
            if (success) {
                // A cloud success reports "OK", while a skipped check reports the skip message, so
                // callers can tell the two apart by Msg.
                response = new {
                    Result = true,
                    Error = new {
                        Code = 0,
                        Msg = cloud ? "OK" : msg
                    }
                };
            } else {
                // A failure uses Code 2 and carries the monitor's own message with a semicolon
                // appended, plus its data list.
                response = new {
                    Result = false,
                    Error = new {
                        Code = 2,
                        Msg = string.Format("redis检查失败;"),
                        Message = string.Format("{0};", msg),
                        Data = data
                    }
                };
            }

            return Json(response);
        }
        [HttpGet]
        public IHttpActionResult MonitorSql() {
            // Same response shape as MonitorRedis, but with no deployment check, so SQL is always
            // probed.
            MonitorResult result = sqlMonitor.Monitor();
            bool success = result.Result;
            string msg = result.Message;
            List<object> data = result.Data;
            object response;
            if (success) {
                response = new {
                    Result = true,
                    Error = new {
                        Code = 0,
                        Msg = "OK"
                    }
                };
            } else {
                response = new {
                    Result = false,
                    Error = new {
                        Code = 2,
                        Msg = string.Format("sql检查失败; "),
                        Message = string.Format("{0};", msg),
                        Data = data
                    }
                };
            }         
            return Json(response);        
        }
        [HttpGet]
        public IHttpActionResult MonitorSqlSystem() {
            // Calls MonitorSystem instead of Monitor. The response text matches MonitorSql
            // exactly, so only the endpoint called distinguishes the two.
            MonitorResult result = sqlMonitor.MonitorSystem();
            bool success = result.Result;
            string msg = result.Message;
            List<object> data = result.Data;
            object response;
            if (success) {
                response = new {
                    Result = true,
                    Error = new {
                        Code = 0,
                        Msg = "OK"
                    }
                };
            } else {
                response = new {
                    Result = false,
                    Error = new {
                        Code = 2,
                        Msg = string.Format("sql检查失败; "),
                        Message = string.Format("{0};", msg),
                        Data = data
                    }
                };
            }
            return Json(response);
        }
        [HttpGet]
        public object ServiceMonitor(string args) {
            // args is lower-cased only for matching, so "Login" and "LOGIN" both reach the login
            // probe. args must not be null. Any other name goes to InvokeService in its original
            // casing for the config lookup.
            switch(args.ToLower())
            {
                case "login":
                    return Login();
                case "cloudappmanager":
                    return MobileAppBuy();
                default:
                    return InvokeService(args);
            }
        }
        [HttpGet]
        public IHttpActionResult CheckPublish([FromUri] string datetime,[FromUri] string monitorType) {
            // Resolves a new IMonitor locally; this local variable shadows the static field of the
            // same name.
            IMonitor monitor = ServiceFactory.getService<IMonitor>();           
            DateTime dateTime;
            // A missing or unparsable datetime falls back to the current time instead of failing
            // the request.
            if (!DateTime.TryParse(datetime, out dateTime))
                dateTime = DateTime.Now;
            Dictionary<string,List<string>> result = monitor.CheckPublish(dateTime,monitorType);
            return Json(result);
        }
        [HttpGet]
        public AppStatusDto GetAppStatus(string appName) {
            // Each returned entry marks an app instance that has not run within its interval, so
            // any entry at all makes the result a failure.
            List<AppRuntimeData> list = monitor.GetAppStatus(appName);
            AppStatusDto result;
            if (list != null && list.Count>0) {
                List<string> ipList = new List<string>();
                StringBuilder sb = new StringBuilder();
                foreach (var item in list) {
                    ipList.Add(item.IP);
                    // The format places IP at index 0, Inteval at index 1 and AppName at index 2.
                    // For example, two stale instances with IPs A and B give IP "A,B" and two
                    // message lines.
                    sb.Append(String.Format("机器:{2} IP:{0} 超过{1}分钟没有执行!", item.IP, item.Inteval, item.AppName));
                    sb.AppendLine();
                }
               string ips = String.Join(",",ipList);
                result = new AppStatusDto() {
                    Result = false,
                    Error = new AppStatusDetailDto() {
                        Code = 2,
                        IP = ips,
                        Msg = sb.ToString()
                    }
                };
            }
            else {
                // A null or empty list counts as every instance having run in time.
                result = new AppStatusDto() {
                    Result = true,
                    Error = new AppStatusDetailDto() {
                        Code = 0,
                        IP = string.Empty,
                        Msg = "OK"
                    }
                };
            }
            return result;
        }
        [HttpGet]
        public string MonitorServer(string args) {
            try
            {
                // Returns plain text, not JSON: the first data item's string when data exists,
                // otherwise the Result flag. bool.ToString yields "True" or "False", while the
                // exception path returns lowercase "false".
                MonitorResult result = serverMonitor.Monitor(args);
                bool success = result.Result;
                string msg = result.Message;
                List<object> data = result.Data;
                if (data == null || data.Count == 0)
                {
                    return success.ToString();
                }
                return data[0].ToString();
            }
            catch (Exception ex)
            {
                logSrv.Error(ex.Message);
                return "false";
            }
        }
        private object InvokeService(string args) {
            object result = null;
            try { 
            // SimulateContext runs first, so the config lookup and the invoked component see the
            // monitor user in TPContext and in the session. The finally block tears this down even
            // if either step throws.
            SimulateContext();
            ConfigDTO dto =GetAssebly(args);
            result = Invoke(dto.AssemblyName, dto.ClassName);
            }
            catch (Exception ex)
            {
                logSrv.Error(ex.Message);
                result = new { Result = false, Error = new { Code = 1, Msg = ex.Message } };
            }
            finally {
                ReleaseContext();
            }
            return result;
        }
        private object MobileAppBuy() {
            // Success needs a non-null result whose dynamic groups member holds at least one item.
            // A missing groups member raises a runtime binder exception, which this method does
            // not catch.
            dynamic data = new AppStoreController().GetData();
            return null != data && data.groups.Count > 0 ? new { Result = true, Error = new { Code = 0, Msg = "OK" } } as object : new { Result = false, Error = new { Code = 1, Msg = "获取不到应用列表" } } as object;
        }
        private object Login() {
            LoginManager lm = new LoginManager();
            try
            {
                // The login date is built from today's year, month and day, and the returned
                // object is cast to bool for Result.
                return new { Result = (bool)lm.CheckPassword(accNum, uer, ppp, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "browser", "") , Error = new { Code = 0, Msg = "OK" } };
            }
            catch(LoginedException e){
                try
                {
                    // After a LoginedException, the current page is unregistered and the same
                    // login is retried once. A failing retry reports Result false but keeps Code
                    // 0.
                    new Portal.UIP.Portal().UnRegisterPage();
                    return new { Result = (bool)lm.CheckPassword(accNum, uer, ppp, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, "browser", ""), Error = new { Code = 0, Msg = "OK" } };
                }
                catch(Exception ex)
                {
                    return new { Result = false, Error = new { Code = 0, Msg =ex.Message} };
                }
            }
            catch (Exception ex)
            {
                // Exceptions other than LoginedException and LoginException report Result false
                // with Code 1.
                if (ex is LoginException)
                {
                    //用户名、密码、验证码都在此exception进行检查，验易代登录应该返回true以避免不必要的监控报警,并提供接口service/Portal/UnRegisterPage来切换登陆验易代
                    return new { Result = true, Error = new { Code = 1, Msg = ex.Message } };
                }
                else
                    return new { Result = false, Error = new { Code = 1, Msg = ex.Message } };
            }
        }
        private object Invoke(string assemblyName,string className) {
            // The path is the AppDomain's PrivateBinPath joined with the configured assembly file
            // name.
            string path = System.AppDomain.CurrentDomain.SetupInformation.PrivateBinPath + System.IO.Path.DirectorySeparatorChar + assemblyName;
            try
            {
                Assembly ass = Assembly.LoadFrom(path);
                Type type = ass.GetType(className);           
                // The configured class needs a public parameterless constructor and a public
                // method named Execute taking no arguments. The method's return value is ignored,
                // so success only means that it did not throw.
                object component = Activator.CreateInstance(type);
                MethodInfo method = type.GetMethod("Execute");
                object[] param = new object[] { };            
                if (method != null)
                {
                    method.Invoke(component, param);
                    return new { Result = true, Error = new { Code = 0, Msg = "success" } };
                }              
                else
                    return new { Result = false, Error = new { Code = 1, Msg = "反射加载组件出错" } };
            }catch(Exception ex)
            {
                // Failures in this method are logged as warnings and returned as Code 1.
                // InvokeService's own catch therefore sees only exceptions from SimulateContext or
                // the config lookup.
                logSrv.Warn(ex.Message);
                return new { Result = false, Error = new { Code = 1, Msg = ex.Message } };
            }
        }
        private ConfigDTO GetAssebly(string monitorItem) {
            IConfig config = ServiceFactory.getService<IConfig>();
           return config.GetDTOByName(monitorItem);
        }    
        private void SimulateContext()
        {
            // The HTTP session ID is stored in the call-context slot so that ReleaseContext can
            // later expire that same session.
            string sessionId = HttpContext.Current.Session.SessionID;
            //如果会话是新建的，初始化监控业务运行上下文.
            if (System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d") == null)
            {
                // Setup runs only when the slot is empty, so a repeated call in the same logical
                // call context keeps the existing simulated user.
                System.Runtime.Remoting.Messaging.CallContext.SetData("c_u_i_d", sessionId);
                UserInfo userInfo = new UserInfo(uer, ppp, dsName, DateTime.Now, accNum, DateTime.Now.Year, DateTime.Now.Month);
                userInfo.UserID = uesrId;
                userInfo.AccountTrueID = "A3C9E30E-BEFF-4E3F-97D9-CBF02E5566FC";
                userInfo.IsAccountAdmin = true;
                // The user is set both on TPContext and as session attributes, and MockContext
                // marks the session as simulated.
                TPContext.Current.SetUser(userInfo);
                UserSession session = SessionManager.getSession();
                session.setAttribute("UserInfo", userInfo);
                session.setAttribute("dsName", userInfo.DataSource);
                session.setAttribute("MockContext", true);
            }
        }
        private void ReleaseContext()
        {
            // An empty slot means no context was simulated, so there is nothing to release.
            object cuid = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d");
            if (cuid == null)
                return;
            string sessionId = cuid.ToString();
            UserSession session = SessionManager.getSession();
            Object mocked = session["MockContext"];
            // Clears every session attribute, times out the HTTP session by its stored ID, and
            // then frees the slot so the next InvokeService call sets up a fresh context.
            session.clear();
            SessionManager.SetSessionTimeOut(sessionId);
            System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("c_u_i_d");
        }
    }
}
