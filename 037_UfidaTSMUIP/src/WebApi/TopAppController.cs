/*
 * Manages "top apps" through ITopAppService, whose methods return string dictionaries that this
 * controller turns into anonymous JSON envelopes. Those envelopes use code "200" or "500" as
 * strings, with the HTTP result itself always being JSON. Keys such as "error", "result",
 * "queryid" and "status" choose which envelope is built. GetTopApp and GetAddTopAppResult first
 * check that their argument is non-empty and parses as a GUID. AddTopApp submits an app ID and
 * returns the service's query ID; GetTopAppInfos lists entries and HideTopApp hides one. In every
 * action, an exception becomes code "500" with the exception message.
 */
using Lanmeria.TP.Web.Http;
using System;
using System.Web.Http;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.UIP.WebApi
{
    public class TopAppController : TApiControllerBase
    {
        /// <summary>
        /// The key is validated in order, first for being empty and then for being a GUID, before
        /// any service call; for example, "abc" passes the first check and fails the second.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetTopApp(string appKey)
        {
            // 验证AppKey
            if (string.IsNullOrEmpty(appKey))
            {
                var r_1 = Json(new
                {
                    code = "500",
                    message = "应用Key不能为空"
                });
                return r_1;
            }
            // 判断是不是GUID
            if (!this.IsValid(appKey))
            {
                var r_0 = Json(new
                {
                    code = "500",
                    message = "应用Key不是有效的值"
                });
                return r_0;
            }
            try
            {
                var dic = ServiceFactory.getService<ITopAppService>();
                var appinfoResul = dic.GetTopApp(appKey);
                // 返回多个值，如果存在错误，返回错误信息
                if (appinfoResul != null && appinfoResul.Count > 0)
                {
                    if (appinfoResul.ContainsKey("error"))
                    {
                        var e = Json(new
                        {
                            code = "500",
                            message = appinfoResul["error"],
                        });
                        return e;
                    }
                    else
                    {
                        // 定义DTO传值
                        var appinfoDTO = new AppInfoDTO();
                        if (appinfoResul.ContainsKey("appname"))
                        {
                            appinfoDTO.appname = appinfoResul["appname"];
                        }
                        if (appinfoResul.ContainsKey("appdesc"))
                        {
                            appinfoDTO.appdesc = appinfoResul["appdesc"];
                        }
                        var Info = Json(new
                        {
                            code = "200",
                            data = appinfoDTO
                        });
                        return Info;
                    }
                }
                else
                {
                    var noappInfo = Json(new
                    {
                        code = "500",
                        message = "没有找到应用Key对应的信息",
                    });
                    return noappInfo;
                }
            }
            catch (Exception ex)
            {
                var noappInfo = Json(new
                {
                    code = "500",
                    message = ex.Message,
                });
                return noappInfo;
            }
        }

        /// <summary>
        /// The body is checked for null before appID is read, so a request with no body gets the
        /// "empty ID" message instead of an exception.
        /// </summary>
        [HttpPost]
        public IHttpActionResult AddTopApp([FromBody]Body body)
        {
            // 验证AppID
            if (body == null || string.IsNullOrEmpty(body.appID))
            {
                var r_1 = Json(new
                {
                    code = "500",
                    message = "应用ID不能为空"
                });
                return r_1;
            }

            try
            {
                var svc = ServiceFactory.getService<ITopAppService>();
                // The returned dictionary is indexed without a null check; if the service returns
                // null, the lookup throws and the catch turns it into code "500".
                var dic = svc.AddTopAppByID(body.appID);
                var result = string.Empty;
                if (dic.ContainsKey("result"))
                {
                    result = dic["result"];
                }
                var queryId = string.Empty;
                if (dic.ContainsKey("queryid"))
                {
                    queryId = dic["queryid"];
                }
                // Only the exact, case-sensitive string "ok" counts as success; for example, "OK"
                // or a missing "result" key (left as the empty string) goes to the error branch.
                if (result == "ok")
                {
                    var e = Json(new
                    {
                        code = "200",
                        message = result,
                        data = queryId
                    });
                    return e;
                }
                else
                {
                    // When the service gives no "error" key, the failure envelope carries an empty
                    // message.
                    var err = string.Empty;
                    // 错误信息
                    if (dic.ContainsKey("error"))
                    {
                        err = dic["error"];
                    }
                    var result_1 = Json(new
                    {
                        code = "500",
                        message = err
                    });
                    return result_1;
                }
            }
            catch (Exception e)
            {
                var r_0 = Json(new
                {
                    code = "500",
                    message = e.Message
                });
                return r_0;
            }
        }

        /// <summary>
        /// Polls a result by an ID that must be non-empty and parse as a GUID, with the same two
        /// checks, in the same order, as GetTopApp.
        /// </summary>
        [HttpGet]
        public IHttpActionResult GetAddTopAppResult(string Id)
        {
            if (string.IsNullOrEmpty(Id))
            {
                var r_1 = Json(new
                {
                    code = "500",
                    message = "参数不能为空"
                });
                return r_1;
            }
            if (!this.IsValid(Id))
            {
                var r_0 = Json(new
                {
                    code = "500",
                    message = "参数不是有效的值"
                });
                return r_0;
            }
            try
            {
                var svc = ServiceFactory.getService<ITopAppService>();
                var dic = svc.GetAddTopAppResult(Id);
                if (dic != null)
                {
                    // 错误
                    if (dic.ContainsKey("error"))
                    {
                        var error = Json(new
                        {
                            code = "500",
                            message = dic["error"]
                        });
                        return error;
                    }
                    else if (dic.ContainsKey("status"))
                    {
                        var status = dic["status"];
                        var result = Json(new
                        {
                            code = "200",
                            message = "查询成功",
                            data = status
                        });
                        return result;
                    }
                    else
                    {
                        // A dictionary without "status", like a null dictionary below, still
                        // yields code "200" with only a retry message and no data, so callers
                        // cannot treat "200" as meaning data is present.
                        var exProvestatus = Json(new
                        {
                            code = "200",
                            message = "没有找到对应的结果状态,请重试！"
                        });
                        return exProvestatus;
                    }
                }
                else
                {
                    var exProvestatus = Json(new
                    {
                        code = "200",
                        message = "没有找到对应的结果,请重试！"
                    });
                    return exProvestatus;
                }
            }
            catch (Exception e)
            {
                var r_1 = Json(new
                {
                    code = "500",
                    message = e.Message
                });
                return r_1;
            }
        }

        [HttpGet]
        public IHttpActionResult GetTopAppInfos()
        {
            try
            {
                var svc = ServiceFactory.getService<ITopAppService>();
                var topappList = svc.GetTopAppAuthList();

                // The service's list is passed through as data unchanged.
                var result = Json(new
                {
                    code = "200",
                    message = "ok",
                    data = topappList
                });
                return result;
            }
            catch (Exception e)
            {
                var err = Json(new
                {
                    code = "500",
                    message = e.Message,
                });
                return err;
            }
        }

        [HttpGet]
        public IHttpActionResult HideTopApp(string appID)
        {
            try
            {
                // 验证AppID
                if (string.IsNullOrEmpty(appID))
                {
                    var r_1 = Json(new
                    {
                        code = "500",
                        message = "应用Key不能为空"
                    });
                    return r_1;
                }
                var dic = ServiceFactory.getService<ITopAppService>();
                dic.HideTopApp(appID);

                // On success, data is always 1.
                var result = Json(new
                {
                    code = "200",
                    message = "ok",
                    data = 1
                });
                return result;
            }
            catch (Exception e)
            {
                var err = Json(new
                {
                    code = "500",
                    message = e.Message,
                });
                return err;
            }
        }

        /// <summary>
        /// Uses the Guid constructor as a parser: the string is accepted when it has 32 hex digits
        /// in one of the layouts the constructor allows, such as with or without hyphens or in
        /// braces. Any exception it throws yields false; for example, "1234" returns false.
        /// </summary>
        private bool IsValid(string appKey)
        {
            // 判断是不是GUID
            try
            {
                new Guid(appKey);
            }
            catch
            {
                return false;
            }
            return true;
        }

        #region dto
        /// <summary>
        /// Holds only the app name and description copied from the service dictionary; it is sent
        /// as the data of the GetTopApp reply.
        /// </summary>
        public class AppInfoDTO
        {
            public string appname { get; set; }
            public string appdesc { get; set; }
        }

        /// <summary>
        /// Model bound from the POST body for AddTopApp; only appID is read.
        /// </summary>
        public class Body
        {
            public string appID { get; set; }
        }
        #endregion
    }
}
