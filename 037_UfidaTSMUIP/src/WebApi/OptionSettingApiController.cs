/*
 * Serves the option settings page as a Web API controller. The read methods load account options
 * through IAccountOptionService, map each one in parallel to an AccInformationView, and apply
 * version-based visibility, enum drop-down data and per-option middleware. The save methods write
 * the edited views back, run the option expression steps, and then clear a fixed series of local
 * and remote caches so that voucher entry, enums, business contexts and privileges pick up the new
 * values. SetAccInfos also brackets its work with IMutex registrations keyed on the request URI,
 * and it syncs marketing data when certain options are on.
 */
using Lanmeria.TP.Web.Http;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Log;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.WebController;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.DTO.AccountInfo;
using Ufida.T.SM.IndustryType.Interface;
using Ufida.T.SM.Interface.AccountOption;
using Ufida.T.UIP.Base.ExceptionHandler;
using Ufida.T.UIP.UAUIPrivilige;

namespace Ufida.T.SM.UIP.WebApi
{
    /// <summary>
    /// 选项设置服务接口层
    /// </summary>
    public class OptionSettingApiController : TApiControllerBase
    {
        /// <summary>
        /// Shared by every action of this controller. Only the save methods write to it, and only
        /// for failures they absorb or turn into a JSON result.
        /// </summary>
        private ILog _logger = Ufida.T.EAP.Logging.LogManager.GetLogger("OptionSettingApiController");

        /// <summary>
        /// Builds the whole option list for the settings page. The JSON carries State "200", the
        /// views in no set order, and OtherData for the client. Any failure instead gives State
        /// "500" and a message.
        /// </summary>
        public IHttpActionResult GetAccInfos()
        {
            try
            {
                var accinfoSrv = ServiceFactory.getService<IAccountOptionService>();
                // The filter text is passed through to the service unchanged. Options with other
                // OptionType values never reach the view.
                var accinfos = accinfoSrv.GetAccountInfoList(" OptionType in (0,1,2,10)  ").ToList();

                // 获取客户端版本版本号(旗舰版，财务专家版...)
                var userInfo = TPContext.Current.User as UserInfo;
                // Read once here and captured by the parallel body. This avoids reading TPContext
                // on worker threads.
                var versionType = userInfo.VersionType;

                // Parallel.ForEach adds views from several threads, so a thread-safe bag is used.
                // Its enumeration order is not the source order, so Models comes back unsorted.
                var models = new ConcurrentBag<AccInformationView>();
                // CallContext.GetData/SetData values do not flow to the thread-pool threads
                // Parallel.ForEach uses. The value is read on the request thread and then set
                // again inside each iteration, so services called from the body see it.
                var cuid = CallContext.GetData("c_u_i_d");
                Parallel.ForEach(accinfos, s =>
                {
                    CallContext.SetData("c_u_i_d", cuid);
                    try
                    {
                        var view = new AccInformationView();
                        view.Name = s.Name;
                        view.ParentName = s.ParentName;
                        view.Value = s.Value;
                        view.Caption = s.Caption;
                        view.Default = s.Default;
                        view.ShowIndex = s.ShowIndex.GetValueOrDefault();
                        view.ClassName = s.ClassName;
                        view.Component = s.Component;
                        view.Description = s.Description;
                        view.JsExpressionName = s.JsExpressionName;
                        view.OptionType = s.OptionType;
                        view.IsVisible = s.IsVisible;


                        //选项显隐受版本限制
                        if (s.OptionType == 0)
                        {
                            // Only OptionType 0 is filtered by version. Other types keep the
                            // stored IsVisible as is.
                            if (!string.IsNullOrEmpty(s.AllowVersions))
                            {
                                // RemoveEmptyEntries drops blanks. For example, "X,,Y" becomes
                                // ["X","Y"], and a client version whose ToString() is "Y" matches.
                                // The option is then visible only if the stored IsVisible is also
                                // true.
                                var allowVersions = s.AllowVersions.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                view.IsVisible = allowVersions.Any(a => a == versionType.ToString()) && s.IsVisible;
                            }
                            else
                            {
                                // A type-0 option with null or empty AllowVersions is always
                                // hidden, whatever its stored IsVisible says.
                                view.IsVisible = false;
                            }
                        }
                        view.IsEnable = s.IsEnable;

                        // Each comma-separated enum type name adds one inner list to DataSources,
                        // in the same order as the names. For example, "E1,E2" gives two lists.
                        // Each list holds {text, value} pairs sorted by Position.
                        if (!string.IsNullOrEmpty(s.EnumNames))
                        {
                            IEnumService enumSrv = ServiceFactory.getService<IEnumService>();
                            var enumTypeNames = s.EnumNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                            var dataSources = new List<object>();
                            foreach (var item in enumTypeNames)
                            {
                                dataSources.Add(enumSrv.getEnumValuesByName(item).OrderBy(o => o.Position).Select(e => new
                                {
                                    text = e.Name,
                                    value = e.Code
                                }).ToList());
                            }
                            view.DataSources = dataSources;
                        }

                        // The middleware is looked up by option name and may be null, in which
                        // case nothing runs. It gets the view inside the context and runs before
                        // the view is added. Any change it makes to the view therefore shows in
                        // the response.
                        if (s.OptionType == 0)
                        {
                            var context = new GetAccMiddlewareContext() { ViewModel = view };
                            var accInfoMiddleware = accinfoSrv.GetMiddlewareInvork(view.Name);
                            accInfoMiddleware?.Invoke(context);
                        }
                        models.Add(view);
                    }
                    catch (BusinessException ex)
                    {
                        // The handler's DetailMessage and the original message are both put into
                        // the rethrown text. The text is prefixed with the option caption so the
                        // user can tell which option failed.
                        StringBuilder sb = new StringBuilder();
                        var handler = new Ufida.T.UIP.BusinessExceptionHandler(ex);
                        sb.AppendLine(handler.GetBusinessException().DetailMessage);
                        throw new Exception($"【{s.Caption}】：{sb} {ex.Message}");
                    }
                    catch (Exception e)
                    {
                        // Wraps any other failure the same way, keeping only the caption and the
                        // message.
                        throw new Exception($"【{s.Caption}】：{e.Message}");
                    }
                });

                // Tells the client whether the user holds the "AddAndUpdate" right on "SYS0404",
                // alongside the version and account fields.
                var hasPrvg = UAUIPriviligeControl.HavePrevilige("SYS0404", "AddAndUpdate");
                var otherData = new { VersionTypeName = userInfo.VersionType.ToString(), VersionState = userInfo.OpenCloudAppState, AccoutId = userInfo.OrgId, HasPrvg = hasPrvg , ProductlineType = ServerConstants.GetProductlineType().ToString() };
                return Json(new { State = "200", Models = models, OtherData = otherData });
            }
            catch (AggregateException e)
            {
                // Parallel.ForEach gathers every exception thrown in its body into one
                // AggregateException. For example, options captioned A and B failing give
                // "【A】：m1;【B】：m2", though the order between them is not fixed.
                return Json(new { State = "500", Message = string.Join(";", e.InnerExceptions.Select(s => s.Message)) });
            }
            catch (Exception ex)
            {
                // Catches failures outside the parallel loop, such as the service lookup, the list
                // query or the privilege check.
                return Json(new { State = "500", Message = ex.Message });
            }
        }


        /// <summary>
        /// Returns the service's JS expressions as raw JSON with no State wrapper. There is no
        /// try/catch, so exceptions go to the Web API pipeline.
        /// </summary>
        public IHttpActionResult GetAccInfoExpressions()
        {
            var jsExpressions = ServiceFactory.getService<IAccountOptionService>().GetAccInfoJsExpressions();
            return Json(jsExpressions);
        }

        /// <summary>
        /// 保存选项设置
        /// </summary>
        /// <param name="views"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public IHttpActionResult SetAccInfos([FromBody] List<AccInformationView> views)
        {
            // Resolved before the try so the finally block can always undo the registrations
            // below.
            IMutex mutex = ServiceFactory.getService<IMutex>();
            try
            {

                // Swaps the URI's registration from "SYS040401" to "SYS0404" while the save runs.
                // The finally block swaps it back. A MutexException raised here is reported as
                // State 2.
                mutex.LogoutFunction(this.Request.RequestUri.AbsoluteUri, "SYS040401");
                mutex.RegisterFunction(this.Request.RequestUri.AbsoluteUri, "SYS0404");

                var accinfoSrv = ServiceFactory.getService<IAccountOptionService>();
                // Only a true Success runs the post-processing below. When Success is false, the
                // cache clearing, operation log and State 0 reply below still run.
                var result = accinfoSrv.Update(views);
                if (result.Success)
                {
                    try
                    {
                        var opExpressionSrv = ServiceFactory.getService<IOptExpressionService>();
                        //选项初始化操作
                        opExpressionSrv.ExecuteOptionOperator();
                        // ExecuteOptionOperator runs on every successful update. The expression
                        // step and the ISYSAccInformationService update run only when the service
                        // reports changed options.
                        if (result.UpdatedAccInfos?.Count > 0)
                        {
                            //选项js表达式处理
                            opExpressionSrv.ExcuteOptExpressions(result.UpdatedAccInfos);
                            ServiceFactory.getService<ISYSAccInformationService>().Update(result.UpdatedAccInfos);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrowing sends the error to the outer handlers, so a failure here
                        // skips all cache clearing and returns State 1 or 3.
                        throw ex;
                    }
                }

                //清除录入界面缓存的结算方式信息
                UserInfo user = TPContext.Current.User as UserInfo;
                // Clears the settlement-method and enum caches and then the account option cache
                // for this user's data source. This lets voucher entry screens see the new option
                // values without a restart.
                VoucherHelper.Refresh();
                ServiceFactory.getService<IVoucherService>().SyncRefreshVoucherGridButton();
                //需要清除枚举下拉缓存，否则会造成添加凭证时不能更新结算方式
                AjaxEnumService.Refresh();
                accinfoSrv.ClearAccountInfoCache(user.DataSource);
                //清除凭证下的所有业务类型缓存，保证业务类型中的选项能够及时更新
                BusinessContext.ClearBusinessContext();
                // Clears the privilege cache for the data source and resyncs the option cache.
                // This runs after the business contexts are cleared, so rebuilt contexts read
                // fresh option values.
                ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>().ClearCacheIncludeCacheManager(user.DataSource);
                ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().SynCache();

                // Outside private installs, the task server's async-task and task ports each keep
                // their own option cache. Each is cleared through a remote service proxy.
                if (ServerConstants.GetDeploymentType() != Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.PrivateInstallType)
                {
                    try
                    {
                        (ServiceFactory.getService<IAccountOptionService>(new CallParas(ServerConstants.taskServer + ":" + ServerConstants.AsyncTaskPort.ToString()))).ClearAccountInfoCache(user.DataSource);
                        (ServiceFactory.getService<IAccountOptionService>(new CallParas(ServerConstants.taskServer + ":" + ServerConstants.TaskPort.ToString()))).ClearAccountInfoCache(user.DataSource);
                    }
                    catch (Exception ex)
                    {
                        // A failed remote clear is only logged. The save has already been
                        // committed and still reports State 0.
                        _logger.Error("清除调度和异步任务服务缓存出错", ex);
                    }
                }

                try
                {
                    // FindLast takes the last view with each name, so a duplicate later in the
                    // list wins. A missing option yields null, which the null-conditional treats
                    // as not "1".
                    var isMultiMarketing = views.FindLast(e => e.Name.Equals("IsMultiMarketing"));
                    var isFranchise = views.FindLast(e => e.Name.Equals("APP_Lanmeria_Franchise"));
                    // If either option is "1", the two archive tables are resynced in full. This
                    // runs on every save that has the option on, not only when its value changes.
                    if (isMultiMarketing?.Value == "1" || isFranchise?.Value == "1")
                    {
                        Ufida.T.AA.Interface.ISyncDataCommonService syncDataCommonService = ServiceFactory.getService<Ufida.T.AA.Interface.ISyncDataCommonService>();
                        syncDataCommonService.NewSingleArchiveSyncTableAllSolution("MarketingOrganDTO");
                        syncDataCommonService.NewSingleArchiveSyncTableAllSolution("UserGroupDTO");
                        _logger.Warn("同步用户变更数据至CC成功");
                    }
                }
                catch (Exception ex)
                { 
                    // A sync failure is logged with its stack trace and does not change the reply.
                    _logger.Error($"同步用户变更数据至CC失败，error：{ex.Message},stack:{ex.StackTrace}"); 
                }

                // Records the save in the operation log under the same function code used for the
                // mutex.
                OperationLog.AddLog("SYS0404", "OptionSettings");

                // The save methods reply with numeric States: 0 for success, 1 for a business
                // error, 2 for a mutex conflict and 3 for any other failure. The read methods
                // reply with the strings "200" and "500".
                return Json(new { State = 0, Message = string.Empty });
            }
            catch (BusinessException ex)
            {
                StringBuilder sb = new StringBuilder();

                // For this error code the service packs one message per item into Variables. Each
                // one is shown on its own line.
                if (ex.ErrorCode == "CreateCount_WhenErrorGoOn")
                {
                    foreach (var item in ex.Variables)
                    {
                        sb.AppendLine(item);
                    }
                }
                else
                {
                    // Otherwise the exception's own DetailMessage is preferred. The handler is
                    // used only to build one when that is blank.
                    if (!string.IsNullOrWhiteSpace(ex.DetailMessage))
                    {
                        sb.AppendLine(ex.DetailMessage);
                    }
                    else
                    {
                        var handler = new Ufida.T.UIP.BusinessExceptionHandler(ex);
                        sb.AppendLine(handler.GetBusinessException().DetailMessage);
                    }

                }
                return Json(new { State = 1, Message = sb.ToString() });
            }
            catch (MutexException e)
            {
                this._logger.Error("", e);
                return Json(new { State = 2, Message = e.MutexMessage });
            }
            catch (Exception e)
            {
                this._logger.Error("", e);
                // The factory chooses a handler for the exception's runtime type, and that handler
                // supplies the user-facing message.
                IExceptionHandler handler = ExceptionHandlerFactory.GetExceptionHandler(e);
                string message = handler.GetMessage();
                return Json(new { State = 3, Message = message });
            }
            finally
            {
                // Runs on success and on every caught failure. It restores the "SYS040401"
                // registration for the URI.
                mutex.LogoutFunction(this.Request.RequestUri.AbsoluteUri, "SYS0404");
                mutex.RegisterFunction(this.Request.RequestUri.AbsoluteUri, "SYS040401");
            }
        }

        /// <summary>
        /// Same mapping as the parameterless GetAccInfos, but only for options whose ParentName
        /// equals parentName. A null parentName matches nothing because of the non-null check. This
        /// overload returns no OtherData.
        /// </summary>
        public IHttpActionResult GetAccInfos(string parentName)
        {
            try
            {
                var accinfoSrv = ServiceFactory.getService<IAccountOptionService>();
                var accinfos = accinfoSrv.GetAccountInfoList(" OptionType in (0,1,2,10) ").ToList();

                // 获取客户端版本版本号(旗舰版，财务专家版...)
                var userInfo = TPContext.Current.User as UserInfo;
                var versionType = userInfo.VersionType;

                var models = new ConcurrentBag<AccInformationView>();
                var cuid = CallContext.GetData("c_u_i_d");
                Parallel.ForEach(accinfos, s =>
                {
                    // The check runs inside the parallel body, so every option is still iterated
                    // and non-matching ones are simply skipped.
                    if (s.ParentName != null && s.ParentName == parentName)
                    {
                        CallContext.SetData("c_u_i_d", cuid);
                        try
                        {
                            var view = new AccInformationView();
                            view.Name = s.Name;
                            view.ParentName = s.ParentName;
                            view.Value = s.Value;
                            view.Caption = s.Caption;
                            view.Default = s.Default;
                            view.ShowIndex = s.ShowIndex.GetValueOrDefault();
                            view.ClassName = s.ClassName;
                            view.Component = s.Component;
                            view.Description = s.Description;
                            view.JsExpressionName = s.JsExpressionName;
                            view.OptionType = s.OptionType;
                            view.IsVisible = s.IsVisible;

                            //选项显隐受版本限制
                            if (s.OptionType == 0)
                            {
                                if (!string.IsNullOrEmpty(s.AllowVersions))
                                {
                                    var allowVersions = s.AllowVersions.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                    view.IsVisible = allowVersions.Any(a => a == versionType.ToString()) && s.IsVisible;
                                }
                                else
                                {
                                    view.IsVisible = false;
                                }
                            }
                            view.IsEnable = s.IsEnable;

                            if (!string.IsNullOrEmpty(s.EnumNames))
                            {
                                IEnumService enumSrv = ServiceFactory.getService<IEnumService>();
                                var enumTypeNames = s.EnumNames.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                var dataSources = new List<object>();
                                foreach (var item in enumTypeNames)
                                {
                                    dataSources.Add(enumSrv.getEnumValuesByName(item).OrderBy(o => o.Position).Select(e => new
                                    {
                                        text = e.Name,
                                        value = e.Code
                                    }).ToList());
                                }
                                view.DataSources = dataSources;
                            }

                            if (s.OptionType == 0)
                            {
                                var context = new GetAccMiddlewareContext() { ViewModel = view };
                                var accInfoMiddleware = accinfoSrv.GetMiddlewareInvork(view.Name);
                                accInfoMiddleware?.Invoke(context);
                            }
                            models.Add(view);
                        }
                        catch (BusinessException ex)
                        {
                            StringBuilder sb = new StringBuilder();
                            var handler = new Ufida.T.UIP.BusinessExceptionHandler(ex);
                            sb.AppendLine(handler.GetBusinessException().DetailMessage);
                            throw new Exception($"【{s.Caption}】：{sb} {ex.Message}");
                        }
                        catch (Exception e)
                        {
                            throw new Exception($"【{s.Caption}】：{e.Message}");
                        }
                    }
                });

                // Unlike the parameterless overload, the views are sorted here. A null ShowIndex
                // was already turned into 0, so such options sort first.
                return Json(new { State = "200", Models = models.OrderBy(t => t.ShowIndex) });
            }
            catch (AggregateException e)
            {
                return Json(new { State = "500", Message = string.Join(";", e.InnerExceptions.Select(s => s.Message)) });
            }
            catch (Exception ex)
            {
                return Json(new { State = "500", Message = ex.Message });
            }
        }


        /// <summary>
        /// 保存选项设置
        /// </summary>
        /// <param name="views"></param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public IHttpActionResult SetAccInfosNoMutext([FromBody] List<AccInformationView> views)
        {
            // No registration is made before the save here. The object is needed only for the
            // finally block, which leaves the URI in the same final state as SetAccInfos.
            IMutex mutex = ServiceFactory.getService<IMutex>();
            try
            {                
                var accinfoSrv = ServiceFactory.getService<IAccountOptionService>();
                var result = accinfoSrv.Update(views);
                if (result.Success)
                {
                    try
                    {
                        var opExpressionSrv = ServiceFactory.getService<IOptExpressionService>();
                        //选项初始化操作
                        opExpressionSrv.ExecuteOptionOperator();
                        if (result.UpdatedAccInfos?.Count > 0)
                        {
                            //选项js表达式处理
                            opExpressionSrv.ExcuteOptExpressions(result.UpdatedAccInfos);
                            ServiceFactory.getService<ISYSAccInformationService>().Update(result.UpdatedAccInfos);
                        }
                    }
                    catch (Exception ex)
                    {
                        // As in SetAccInfos, a post-processing failure skips the cache clearing
                        // and is reported as State 1 or 3.
                        throw ex;
                    }
                }

                Ufida.T.EAP.DataStruct.Context.UserInfo user = (TPContext.Current.User as Ufida.T.EAP.DataStruct.Context.UserInfo);
                //清除录入界面缓存的结算方式信息
                VoucherHelper.Refresh();
                ServiceFactory.getService<IVoucherService>().SyncRefreshVoucherGridButton();

                //需要清除枚举下拉缓存，否则会造成添加凭证时不能更新结算方式
                AjaxEnumService.Refresh();

                accinfoSrv.ClearAccountInfoCache(user.DataSource);

                //清除凭证下的所有业务类型缓存，保证业务类型中的选项能够及时更新
                Ufida.T.BAP.Base.BusinessContext.ClearBusinessContext();
                //清除角色缓存
                ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>().ClearCacheIncludeCacheManager(user.DataSource);
                ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().SynCache();

                // The remote task-server caches are cleared only outside private installs, and
                // failures are only logged.
                if (ServerConstants.GetDeploymentType() != Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.PrivateInstallType)
                {
                    try
                    {
                        (ServiceFactory.getService<IAccountOptionService>(new CallParas(ServerConstants.taskServer + ":" + ServerConstants.AsyncTaskPort.ToString()))).ClearAccountInfoCache(user.DataSource);
                        (ServiceFactory.getService<IAccountOptionService>(new CallParas(ServerConstants.taskServer + ":" + ServerConstants.TaskPort.ToString()))).ClearAccountInfoCache(user.DataSource);
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("清除调度和异步任务服务缓存出错", ex);
                    }
                }

                OperationLog.AddLog("SYS0404", "OptionSettings");
                return Json(new { State = 0, Message = string.Empty });
            }

            catch (BusinessException ex)
            {
                StringBuilder sb = new StringBuilder();

                if (ex.ErrorCode == "CreateCount_WhenErrorGoOn")
                {
                    foreach (var item in ex.Variables)
                    {
                        sb.AppendLine(item);
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(ex.DetailMessage))
                    {
                        sb.AppendLine(ex.DetailMessage);
                    }
                    else
                    {
                        var handler = new Ufida.T.UIP.BusinessExceptionHandler(ex);
                        sb.AppendLine(handler.GetBusinessException().DetailMessage);
                    }

                }
                return Json(new { State = 1, Message = sb.ToString() });
            }
            catch (MutexException e)
            {
                this._logger.Error("", e);
                return Json(new { State = 2, Message = e.MutexMessage });
            }
            catch (Exception e)
            {
                this._logger.Error("", e);
                IExceptionHandler handler = ExceptionHandlerFactory.GetExceptionHandler(e);
                string message = handler.GetMessage();
                return Json(new { State = 3, Message = message });
            }
            finally
            {
                // Runs on every path. It unregisters "SYS0404" and registers "SYS040401" for this
                // URI even though this method registered nothing.
                mutex.LogoutFunction(this.Request.RequestUri.AbsoluteUri, "SYS0404");
                mutex.RegisterFunction(this.Request.RequestUri.AbsoluteUri, "SYS040401");
            }
        }

        /// <summary>
        /// 根据行业类型编码获取行业类型
        /// </summary>
        /// <param name="industryTypeCode"></param>
        /// <returns></returns>
        public IHttpActionResult GetIndustryType(string industryTypeCode)
        {
            // Looks up the industry type by its code and returns only its StepLength as the JSON
            // body.
            var industryTypeSrv = ServiceFactory.getService<IIndustryType>();
            var indutryTypeEntity = industryTypeSrv.GetIndustryTypeByCode(industryTypeCode);
            return Json(indutryTypeEntity.StepLength);
        }

    }
}
