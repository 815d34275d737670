/*
 * Exposes web API endpoints that move company accounts between this server and a remote cloud tool
 * service. Each endpoint builds a request from the signed-in user's credentials and the "tctool"
 * system option, then calls the remote service over HTTP. Long-running jobs (restore, history
 * download, history recover) run on background tasks that poll the remote service. They write
 * progress, results or errors into the cache under keys built from the session, user, account or a
 * client-supplied guid. Status endpoints read those entries and delete each one once it holds a
 * final answer, so most results can be read once. Upload endpoints store file paths or backup ids
 * in the session cache for a later Restore call to read.
 */
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Component.SystemManage;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.NetJoin.Utility;
using Ufida.T.EAP.VCache;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.WebSockets;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Messaging;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Xml;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Encrypt;
using Lanmeria.TP.EAP.Cloud.Interface;
using Ufida.T.SM.Interface;
using Lanmeria.TP.Web.Http;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.UIP.WebApi;
namespace Ufida.T.SM.UIP.WebApi
{
    /// <summary>
    /// Every action needs an authorized session except those marked AllowAnonymous. Most actions
    /// still read TPContext.Current.User, so they depend on a current user being present.
    /// </summary>
    [SessionAuthorize]
    class RestoreAccountController : TApiControllerBase
    {
        /// <summary>
        /// Shared by all actions and by the background tasks they start, so entries from polling
        /// loops land in the same log as the request that started them.
        /// </summary>
        private ILog log = LogManager.GetLogger("restoreaccount.log", "RestoreAccountController");
        /// <summary>
        /// Second logger, bound to a separate log file name.
        /// </summary>
        private ILog dlog = LogManager.GetLogger("downloadaccount.log", "DownloadAccount");

        #region 远程账套OSS监听
        /// <summary>
        /// Mirrors the reply envelope returned by the remote GetOssToken call. resultdata is not an
        /// object but a JSON string nested inside the outer JSON, so SerializeData has to
        /// deserialize it a second time.
        /// </summary>
        class JsonObject
        {
            /// <summary>
            /// Status code of the reply; it is copied through unchanged.
            /// </summary>
            public int type;

            public int errorcode;

            public string message = "";

            /// <summary>
            /// Starts as an empty string so the field is never null when a reply leaves it out.
            /// </summary>
            public string resultdata = "";
        }
        /// <summary>
        /// The region and bucket returned to the client come only from GetBucket and GetRegion,
        /// which read the H2 pair.
        /// </summary>
        private const string H2Bucket = "prod-oss-r-bj-tplus-customer";
        private const string H2Region = "oss-cn-beijing";
        private const string H3Bucket = "prod-h3-tcduohuo-oss";
        private const string H3Region = "oss-cn-zhangjiakou";
        public string GetBucket()
        {
            return H2Bucket;
        }
        public string GetRegion()
        {
            return H2Region;
        }
        [HttpGet]
        public object GetOssToken()
        {
            try
            {
                var _params = GetParams();
                var thttp = new THttp();
                var header = new Dictionary<string, string>();
                header.Add("token", _params["tctoken"]);
                // userid and tplustoken are appended without URL encoding, so the values from
                // GetParams go onto the query string as they are.
                var info_api = _params["baseUrl"] + "CloudApp/GetOssToken?userid=" + _params["userid"] + "&tplustoken=" + _params["tplustoken"];
                // The header token is the "userName;password" pair that GetParams builds, not the
                // platform access token, which goes in the query string.
                var output = thttp.Get(info_api, header, 10000);
                log.Warn(_params["userid"] + "调用CloudApp/GetOssToken接口成功！");
                var bucket = GetBucket();
                var region = GetRegion();
                // SerializeData returns text, and it is parsed back into a JObject so Web API
                // serializes it as a JSON object rather than as a quoted string.
                return JsonConvert.DeserializeObject<JObject>(SerializeData(output, bucket, region));
            }
            catch (Exception ex)
            {
                log.Error("获取oss token出错:" + ex.ToString());
                // The same error shape as UploadXml, so the client checks type == 3 for failure on
                // both calls.
                return new { type = 3, message = ex.Message };
            }
        }

        /// <summary>
        /// Adds bucket and region inside the nested resultdata string while keeping the outer
        /// envelope. Example: a reply with resultdata holding {"ak":"x"} comes back with resultdata
        /// holding {"ak":"x","bucket":B,"region":R}. The outer fields are serialized again
        /// unchanged.
        /// </summary>
        private string SerializeData(String json, string bucket, string region)
        {
            JsonObject jo = new JsonObject();
            JavaScriptSerializer json1 = new JavaScriptSerializer();
            jo = json1.Deserialize(json, jo.GetType()) as JsonObject;
            var output = jo.resultdata;
            Dictionary<string, string> outputjson = new Dictionary<string, string>();
            // Dictionary<string,string> means each value inside resultdata must be a string. If
            // the remote reply already has a "bucket" or "region" key, Add throws, and
            // GetOssToken's catch turns that into a type 3 reply.
            outputjson = json1.Deserialize(output, outputjson.GetType()) as Dictionary<string, string>;
            outputjson.Add("bucket", bucket);
            outputjson.Add("region", region);
            var newoutput = json1.Serialize(outputjson);
            jo.resultdata = newoutput;
            return json1.Serialize(jo);
        }
        /// <summary>
        /// 上传xml
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        public object UploadXml(string targetVersion)
        {
            try
            {
                var _params = GetParams();
                log.Warn(_params["userid"] + "开始xml校验，企业版本" + targetVersion);
                // If the form has no "file" part, file is null and the next Load throws. The catch
                // below reports that as type 3.
                var file = HttpContext.Current.Request.Files["file"];
                XmlDocument xml = new XmlDocument();
                xml.Load(file.InputStream);
                // The whole document text is URL-encoded because it travels as a form field value
                // in the POST body.
                string xmlString = HttpUtility.UrlEncode(xml.InnerXml);
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("xmlStr", xmlString);
                var thttp = new THttp();
                var header = new Dictionary<string, string>();
                header.Add("token", _params["tctoken"]);
                var url = _params["baseUrl"] + "CloudApp/UploadXml?targetVersion=" + targetVersion;
                var ret = thttp.Post(url, header, data, 10000);
                // 增加以下isu鉴权相关附加信息：
                BackupFileAdditionalInfo additionalInfo = BackupFileAdditionalInfo.ToObject(xml);
                var resultJson = JsonAdd(ret, additionalInfo);
                log.Warn(string.Format("{0}调用CloudApp/UploadXml接口返回信息：{1}", _params["userid"], resultJson));

                // The id is cached only when present. A later upload without one leaves any
                // earlier cached id in place.
                if (!string.IsNullOrWhiteSpace(additionalInfo.CCBackupId))
                {
                    var uploadService = ServiceFactory.getService<ICacheService>();
                    // Key is session card number, then AccountID, then a fixed suffix. Example:
                    // card "C1" and account "7" give "C17_UploadRdataCCBackupId". A missing card
                    // number contributes an empty prefix.
                    var cacheKey = TPContext.Current.Session["cardno"]?.ToString() + TPContext.Current.User.AccountID + "_UploadRdataCCBackupId";
                    uploadService.Set(cacheKey, additionalInfo.CCBackupId, DataType.Session, CacheLevel.Session);
                } 
                return resultJson;
            }
            catch (Exception ex)
            {
                log.Error("xml校验出错:" + ex.ToString());
                return new { type = 3, message = ex.Message };
            }

        }
        /// <summary>
        /// The remote reply must be a JSON object, or Parse throws. ccfunctions is copied through
        /// only when it contains "BCRetail"; otherwise it is sent as an empty string, so the client
        /// sees a non-empty value only for that case.
        /// </summary>
        private object JsonAdd(string obj, BackupFileAdditionalInfo additionalInfo)
        {
            JObject jsonObj = JObject.Parse(obj);
            jsonObj.Add(new JProperty("ccbackupid", additionalInfo.CCBackupId));
            if (additionalInfo.CCFunctions.Contains("BCRetail"))
            {
                jsonObj.Add(new JProperty("ccfunctions", additionalInfo.CCFunctions));
            }
            else
            {
                jsonObj.Add(new JProperty("ccfunctions", ""));
            }
            // Converts the modified JObject back through text to a plain deserialized object for
            // the response.
            return JsonConvert.DeserializeObject(jsonObj.ToString());
        }
        /// <summary>
        /// General form of the overload above: adds one named property to a JSON object reply. A
        /// key that already exists makes Add throw.
        /// </summary>
        private object JsonAdd(string obj, string key, object value)
        {
            JObject jsonObj = JObject.Parse(obj);
            jsonObj.Add(new JProperty(key, value));
            return JsonConvert.DeserializeObject(jsonObj.ToString());
        }

        [HttpGet]
        public object GetStatus(string guidKey)
        {
            try
            {
                var cachekey = "restore_" + guidKey;
                var cache = ServiceFactory.getService<ICacheService>();
                object result = cache.Get(cachekey);
                // The cast assumes the entry was written by Restore as a fetchResult. Anything
                // else throws, and the catch returns null.
                if (result != null && ((fetchResult)result).type != 2)
                {
                    cache.Delete(cachekey);
                }
                return result;
            }
            catch (Exception ex)
            {
                log.Warn("获取账套恢复状态错误：" + ex.Message);
                log.Warn("获取账套恢复状态错误：" + ex.StackTrace);
                return null;
            }
        }

        [HttpPost]
        public object Restore(string cacc_name, string url, string guidKey, string targetVersion, string ccbackid)
        {
            var cachekey = "restore_" + guidKey;
            var cache = ServiceFactory.getService<ICacheService>();
            try
            {
                // Without a backup id, the server-side retail data path stored by UploadRdataFile
                // is removed from the session cache. The path is only logged, and the key is
                // deleted only when it held a value.
                if (string.IsNullOrWhiteSpace(ccbackid))
                {
                    var uploadService = ServiceFactory.getService<ICacheService>();
                    var cacheKey = TPContext.Current.Session["cardno"]?.ToString() + TPContext.Current.User.AccountID + "_UploadRdataFile";
                    var filePath = uploadService.Get(cacheKey, DataType.Session, CacheLevel.Session)?.ToString();
                    log.Warn("Restore.fileName:" + filePath);
                    if (!string.IsNullOrWhiteSpace(filePath))
                        uploadService.Delete(cacheKey, DataType.Session, CacheLevel.Session);
                }
                var _params = GetParams();
                log.Warn(_params["userid"] + "开始版本升级，企业版本" + targetVersion);
                var file = HttpContext.Current.Request.Files["file"];
                XmlDocument xml = new XmlDocument();
                xml.Load(file.InputStream);
                string xmlString = HttpUtility.UrlEncode(xml.InnerXml);
                Dictionary<string, string> data = new Dictionary<string, string>();
                data.Add("url", url);
                data.Add("xmlStr", xmlString);
                data.Add("guid", guidKey);
                var thttp = new THttp();
                var header = new Dictionary<string, string>();
                header.Add("token", _params["tctoken"]);
                var cardNo = TPContext.Current.Session["cardno"];
                // The remote region code comes from the card number. When none is stored, it falls
                // back to one of two fixed codes chosen by IsDalrevikType for that card. A missing
                // session card number makes cardNo.ToString() throw, which the outer catch reports
                // as type 3.
                string regionNo = ServiceFactory.getService<IAccount>().GetRegionCodeByCard(cardNo.ToString());
                if (string.IsNullOrWhiteSpace(regionNo))
                {
                    var isDalrevikType = ServiceFactory.getService<IAccountService>().IsDalrevikType(cardNo.ToString());
                    regionNo = isDalrevikType ? "dalrevik" : "aliyun4";
                }
                   
                // Only cacc_name is URL-encoded. targetVersion, regionNo and cardNo go into the
                // query string as they are.
                var apiurl = _params["baseUrl"] + "CloudApp/Restore?cacc_name=" + HttpUtility.UrlEncode(cacc_name) + "&targetVersion=" + targetVersion + "&regionNo=" + regionNo
                    + "&cardNo=" + cardNo;
                var ret = thttp.Post(apiurl, header, data, 10000);
                log.Warn(_params["userid"] + "首次调用CloudApp/Restore接口返回信息：" + ret);
                var result = Newtonsoft.Json.JsonConvert.DeserializeObject<fetchResult>(ret);
                // Captured on the request thread so the background task can put it into
                // CallContext before calling services.
                var sessionid = TPContext.Current.User.SessionID;
                // Fire-and-forget poll loop. result, ret, thttp, header and data are captured by
                // the closure and shared with the code below. The first poll comes only after a
                // 30-second sleep, so the Set after Task.Run normally writes the first reply
                // before any background update. Example: first reply type 2, the request returns
                // type 2, and the task polls until a reply of another type is cached.
                Task.Run(() =>
                {
                    CallContext.SetData("c_u_i_d", sessionid);
                    try
                    {
                        // If the first reply is already final, the loop never runs and the task
                        // only writes the final log line.
                        while (result.type == 2)
                        {
                            System.Threading.Thread.Sleep(30000);
                            ret = thttp.Post(apiurl, header, data, 10000);
                            result = Newtonsoft.Json.JsonConvert.DeserializeObject<fetchResult>(ret);
                            cache.Set(cachekey, result);
                            log.Warn(_params["userid"] + "调用CloudApp/Restore接口返回信息：" + ret);
                        }
                        log.Warn(_params["userid"] + "最终调用CloudApp/Restore接口返回信息：" + ret);
                    }
                    catch (Exception ex)
                    {
                        // A failed poll or parse is turned into a type 3 result in the cache, so
                        // GetStatus reports the error once and then deletes it.
                        result = new fetchResult() { type = 3, message = ex.Message };
                        cache.Set(cachekey, result);
                        log.Error("账套恢复异步任务过程中出现错误:" + ex.ToString());
                    }
                });
                cache.Set(cachekey, result);
                return result;
            }
            catch (Exception ex)
            {
                log.Error("账套恢复过程中出现错误:" + ex.ToString());
                // Errors before or during the first round trip are cached under the same guid key,
                // so a client polling GetStatus sees them too.
                var result = new fetchResult() { type = 3, message = ex.Message };
                cache.Set(cachekey, result);
                return result;
            }

        }

        /// <summary>
        /// Builds the four values used by GetOssToken, UploadXml and Restore: "tplustoken"
        /// (platform access token from the user's name and password), "userid", "tctoken" and
        /// "baseUrl". A missing Password or userName dynamic field makes ToString throw, and each
        /// caller's catch handles that.
        /// </summary>
        private Dictionary<string, string> GetParams()
        {
            Dictionary<string, string> _params = new Dictionary<string, string>();
            UserInfo info = TPContext.Current.User as UserInfo;
            var cloudService = ServiceFactory.getService<ICloudService>();
            var pswd = info.GetDynamicFieldValue("Password").ToString();
            var userName = info.GetDynamicFieldValue("userName").ToString();
            // 取TPlus开放platform的Token
            var userTokenDto = cloudService.GetTokenByPassword(userName, pswd, true);
            _params.Add("tplustoken", userTokenDto.AccessToken);
            _params.Add("userid", info.UserID);
            // Header token for the remote service in the form name;password. Example: user "u1"
            // with password "p1" gives "u1;p1".
            var tctoken = userName + ";" + pswd;
            _params.Add("tctoken", tctoken);
            var sysOptionService = ServiceFactory.getService<ISystemOptionService>();
            // Callers append paths such as "CloudApp/Restore" directly, so the stored option must
            // end with a path separator.
            var baseUrl = sysOptionService.GetValue("tctool");
            _params.Add("baseUrl", baseUrl);
            return _params;
        }

        [HttpGet]
        public string GetVersion()
        {
            var sysOptionService = ServiceFactory.getService<IBuildInfo>();
            return sysOptionService.GetPatchBuildInfo().PatchVersion;
        }

        [HttpGet]
        public bool IsDalrevikType()
        {
            var accountService = ServiceFactory.getService<IAccountService>();
            return accountService.IsDalrevikType("");
        }

        [HttpPost]
        [System.Web.Http.AllowAnonymous]
        public object SendMail([System.Web.Http.FromBody] dynamic msg)
        {
            fetchResult result = new fetchResult();
            try
            {
                var sysOptionService = ServiceFactory.getService<ISystemOptionService>();
                var emails = sysOptionService.GetValue("restoreEmail");
                string txtContent = HttpUtility.UrlDecode(msg["msg"]);
                var accountService = ServiceFactory.getService<IAccountService>();
                var emailArr = emails.Split(';');
                foreach (var email in emailArr)
                {
                    accountService.SendMailForFail(txtContent, email);
                }
                result.type = 1;
                result.message = "发送成功！";
                return result;
            }
            catch (Exception ex)
            {
                log.Error("发邮件过程中出现错误:" + ex.ToString());
                result.type = 3;
                result.message = ex.Message;
                return result;
            }
        }

        [HttpGet]
        [System.Web.Http.AllowAnonymous]
        public object GetRestoreStatus(string accountId)
        {
            var json1 = new JavaScriptSerializer();
            var cachekey = accountId + "_RestoreStatus";
            var cache = ServiceFactory.getService<ICacheService>();
            dynamic result = cache.Get(cachekey);
            // result is dynamic, so IsNullOrWhiteSpace binds at runtime and throws if the cached
            // value is not a string.
            if (result != null && !string.IsNullOrWhiteSpace(result))
            {
                var dicResult = new Dictionary<string, object> { };
                dicResult = json1.Deserialize<Dictionary<string, object>>(result);
                cache.Delete(cachekey);
                return dicResult;
            }
            return result;
        }

        [HttpGet]
        public void RestoreAccount(string accountId)
        {
            log.Warn("RestoreAccount:begin:accountId:" + accountId);
            var cache = ServiceFactory.getService<ICacheService>();
            var cachekey = accountId + "_RestoreAccount";
            var restoreAccount = cache.Get(cachekey);
            log.Warn(string.Format("RestoreAccount:restoreAccount:{0}", restoreAccount == null));
            if (restoreAccount == null)
            {
                //存起帐套状态
                cache.Set(cachekey, "true");
                var cachekey2 = accountId + "_RestoreStatus";
                var json1 = new JavaScriptSerializer();
                try
                {
                    // An empty placeholder first, so GetRestoreStatus returns the empty string
                    // rather than null while the restore is running.
                    cache.Set(cachekey2, string.Empty);
                    var ctr = new CreateAccountController();
                    // Synchronous call into another controller. The serialized return value is
                    // what GetRestoreStatus later hands back.
                    var result = ctr.RestoreAccountById(accountId);
                    string resultStr = json1.Serialize(result);
                    cache.Set(cachekey2, resultStr);

                }
                catch (Exception ex)
                {
                    // Failure uses type 0 here, not type 3 as in the other actions, so clients of
                    // GetRestoreStatus must test for 0.
                    var resultStr = json1.Serialize(new { type = 0, message = "账套恢复错误：" + ex.Message });
                    cache.Set(cachekey2, resultStr);
                }
            }
        }

        [HttpGet]
        public bool RestoreRetailData(string rdataPath, string backupId, string dsName, string accountName, string taxCate)
        {
            var retailAccountService = ServiceFactory.getService<ISMRetailAccountService>();
            retailAccountService.CCAccountCloudUploadRestore(rdataPath, backupId, dsName, accountName, taxCate);
            return true;
        }

        [HttpPost]
        public object UploadRdataFile(string url, string guidkey)
        {
            try
            {
                var templatePath = HttpContext.Current.Server.MapPath("~") + @"\Templates";
                // The root gets a trailing separator so the prefix test cannot match a sibling
                // folder whose name only starts with "Templates".
                var templateRoot = Path.GetFullPath(templatePath).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var filePath = Path.GetFullPath(Path.Combine(templatePath, guidkey + "_RData.zip"));
                // The check runs on the fully resolved path, so relative segments inside guidkey
                // are already collapsed when compared.
                if (!filePath.StartsWith(templateRoot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("guidkey");
                }
                using (WebClient webClient = new WebClient())
                {
                    // Order matters: Base64 is decoded first, then the result is URL-decoded.
                    url = HttpUtility.UrlDecode(url.DecodeBase64());
                    if (!url.StartsWith("http://") && !url.StartsWith("https://"))
                    {
                        throw new ArgumentException("url");
                    }
                    // An existing file with the same name is overwritten.
                    webClient.DownloadFile(url, filePath);
                }
                log.Warn("UploadRdataFile.OSS下载零售数据完毕");
                var uploadService = ServiceFactory.getService<ICacheService>();
                // Same card-plus-account key that Restore reads and deletes when it gets no backup
                // id.
                var cacheKey = TPContext.Current.Session["cardno"]?.ToString() + TPContext.Current.User.AccountID + "_UploadRdataFile";
                log.Warn("UploadRdataFile.fileName:" + filePath);
                uploadService.Set(cacheKey, filePath, DataType.Session, CacheLevel.Session);
                return new { type = 1, message = "" };
            }
            catch (Exception ex)
            {
                log.Error("UploadRdataFile:" + ex.Message);
                return new { type = 3, message = ex.Message };
            }
        }

        [HttpGet]
        [System.Web.Http.AllowAnonymous]
        public object DownloadHistoryAccount(string dsName, string accountDate)
        {
            var cache = ServiceFactory.getService<ICacheService>();
            var cachekey = GenerateCacheKey(dsName, accountDate);
            try
            {
                //校验备份应用
                var accountService = ServiceFactory.getService<IAccount>();
                accountService.CheckRecoverDate(dsName, accountDate);

                string tctool_api = string.Empty;

                var json1 = new JavaScriptSerializer();
                var info = TPContext.Current.User as UserInfo;
                var account = accountService.GetAccountByDSName(dsName);
                var thttp = new THttp();
                var header = new Dictionary<string, string>();
                // The token here comes from the UserInfo UserName and Password properties, not
                // from the dynamic fields GetParams reads.
                var tctoken = info.UserName + ";" + info.Password;
                header.Add("token", tctoken);
                var sysOptionService = ServiceFactory.getService<ISystemOptionService>();
                var baseUrl = sysOptionService.GetValue("tctool");
                log.Warn("DownloadHistoryAccount:baseUrl:" + baseUrl);
                var sessionid = TPContext.Current.User.SessionID;
                Task.Run(() =>
                {
                    CallContext.SetData("c_u_i_d", sessionid);
                    try
                    {
                        // dsName and accountDate go into the query string without encoding.
                        tctool_api = baseUrl + "cloudapp/downloadDb?dsName=" + dsName + "&downloadTime=" + accountDate;
                        var output = thttp.Get(tctool_api, header, 10000);
                        log.Warn("DownloadHistoryAccount:result:" + output);
                        var dataList = json1.Deserialize<Dictionary<string, object>>(output);
                        // Any type other than "1" on the start call is a failure. A missing "type"
                        // key throws KeyNotFoundException, which the catch records under "_error".
                        if (dataList["type"] != null && dataList["type"].ToString() != "1")
                        {
                            string errmessage = dataList["message"].ToString();
                            cache.Set(cachekey + "_error", "数据库创建备份失败:" + errmessage);
                            log.Warn("DownloadHistoryAccount:数据库创建备份:" + dataList["message"].ToString());
                            return;
                        }
                        var resultdata = dataList["resultdata"] as Dictionary<string, object>;
                        // The start call's resultdata.content is the remote task id that the
                        // status query needs.
                        var id = resultdata["content"].ToString();

                        tctool_api = baseUrl + "cloudapp/describeTaskStatus?id=" + id + "&taskName=downloaddb";
                        var ret = thttp.Get(tctool_api, header, 10000);
                        log.Warn("DownloadHistoryAccount:ret:" + ret);
                        var ret_dataList = json1.Deserialize<Dictionary<string, object>>(ret);
                        if (ret_dataList["type"] != null && ret_dataList["type"].ToString() != "1")
                        {
                            string errmessage = ret_dataList["message"].ToString();
                            cache.Set(cachekey + "_error", "获取备份任务列表状态失败:" + errmessage);
                            log.Error("DownloadHistoryAccount:获取备份任务列表状态:" + ret_dataList["message"].ToString());
                            return;
                        }
                        var ret_resultdata = ret_dataList["resultdata"] as Dictionary<string, object>;
                        var status = ret_resultdata["status"].ToString();

                        log.Warn("status:" + status);

                        // Counts milliseconds slept. With 10000 added per round, the limit of
                        // 7200000 is reached after 720 rounds, about two hours, and the task fails
                        // with a timeout stored under "_error".
                        var time = 0;
                        while (status != "2")
                        {
                            if (time >= 7200000)
                            {
                                log.Warn("DownloadHistoryAccount超时:" + time);
                                throw new Exception("历史账套下载操作超时！");
                            }
                            System.Threading.Thread.Sleep(10000);
                            time += 10000;
                            string apiret = thttp.Get(tctool_api, header, 10000);
                            log.Warn("DownloadHistoryAccount:apiret:" + apiret);
                            var apiret_dataList = json1.Deserialize<Dictionary<string, object>>(apiret);
                            // Inside the loop only type "3" aborts. Any other type falls through
                            // and is read as a normal status reply.
                            if (apiret_dataList["type"] != null && apiret_dataList["type"].ToString() == "3")
                            {
                                string errmessage = apiret_dataList["message"].ToString();
                                cache.Set(cachekey + "_error", "获取备份任务列表状态失败:" + errmessage);
                                log.Error("DownloadHistoryAccount:获取备份任务列表状态:" + ret_dataList["message"].ToString());
                                return;
                            }
                            var apiretresultdata = apiret_dataList["resultdata"] as Dictionary<string, object>;
                            status = apiretresultdata["status"].ToString();
                            log.Warn("status:" + status);
                            if (status == "2")
                            {
                                // The download url sits at resultdata.content.url. It is cached
                                // only when a poll inside the loop sees status "2", so a status
                                // that is already "2" on the first query skips the loop and caches
                                // no url.
                                var jsonstr = apiret_dataList["resultdata"] as Dictionary<string, object>;
                                var contentdata = (jsonstr["content"] as Dictionary<string, object>)["url"].ToString();
                                cache.Set(cachekey + "_url", contentdata);
                            }
                        }
                        var service = ServiceFactory.getService<IOperationLogService>();
                        // The operation log entry is written only when the loop ends with status
                        // "2". Early returns and exceptions skip it.
                        service.AddLogInf(BringType.Query, "SYS", "SYS100020", "备份历史账套", Status.Success, "", string.Format("备份账套  账套编码:{0}，账套名称:{1}，账套时间：{2}:", account.AccountNum, account.AccountName, accountDate));
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("DownloadHistoryAccount:调用接口链接：{0},错误信息:{1}，堆栈信息：{2}", tctool_api, ex.Message, ex.StackTrace));
                        cache.Set(cachekey + "_error", "账套备份失败：" + ex.Message);
                    }
                });
                return new { type = 1, message = "" };
            }
            catch (Exception ex)
            {
                log.Warn("DownloadHistoryAccount:备份历史账套失败：" + ex.Message + ex.StackTrace);
                // Also written under the "_error" key, so a client polling GetResult sees setup
                // failures as well as background ones.
                cache.Set(cachekey + "_error", "账套备份失败：" + ex.Message);
                return new { type = 0, message = "备份历史账套失败：" + ex.Message };
            }
        }

        [HttpGet]
        [System.Web.Http.AllowAnonymous]
        public object RecoverDbHistoryAccount(string dsName, string accountDate)
        {
            var cache = ServiceFactory.getService<ICacheService>();
            var cachekey = GenerateCacheKey(dsName, accountDate);
            try
            {
                var accountSrv = ServiceFactory.getService<IAccount>();
                //校验恢复应用
                accountSrv.CheckRecoverDate(dsName, accountDate);

                string tctool_api = string.Empty;

                var json1 = new JavaScriptSerializer();
                var info = TPContext.Current.User as UserInfo;
                var accountStruct = accountSrv.GetAccountByDSName(dsName);
                var account = accountSrv.GetAccountById(accountStruct.AccountID.ToString());
                var thttp = new THttp();
                var header = new Dictionary<string, string>();
                var tctoken = info.UserName + ";" + info.Password;
                header.Add("token", tctoken);
                var sysOptionService = ServiceFactory.getService<ISystemOptionService>();
                var baseUrl = sysOptionService.GetValue("tctool");
                log.Warn("RecoverDbHistoryAccount:baseUrl:" + baseUrl);
                var sessionid = TPContext.Current.User.SessionID;
                Task.Run(() =>
                {
                    CallContext.SetData("c_u_i_d", sessionid);
                    try
                    {
                        // Saved before it is overwritten. The finally block reads the saved state
                        // back from the cache rather than from a local variable.
                        cache.Set(cachekey + "_cstate", (int)account.CState);
                        accountSrv.UpdateAccountState(account.AccountID.ToString(), 108);
                        tctool_api = baseUrl + "cloudapp/recoverDb?dsName=" + dsName + "&recoverTime=" + accountDate;
                        var output = thttp.Get(tctool_api, header, 10000);
                        log.Warn("RecoverDbHistoryAccount:result:" + output);
                        var dataList = json1.Deserialize<Dictionary<string, object>>(output);
                        // As in the download flow, any type other than "1" on the start call ends
                        // the task. finally still resets the account state.
                        if (dataList["type"] != null && dataList["type"].ToString() != "1")
                        {
                            string errmessage = dataList["message"].ToString();
                            cache.Set(cachekey + "_rerror", "恢复账套失败:" + errmessage);
                            log.Warn("RecoverDbHistoryAccount:恢复账套:" + dataList["message"].ToString());
                            return;
                        }
                        var resultdata = dataList["resultdata"] as Dictionary<string, object>;
                        var id = resultdata["content"].ToString();

                        tctool_api = baseUrl + "cloudapp/describeTaskStatus?id=" + id + "&taskName=recoverdb";
                        var ret = thttp.Get(tctool_api, header, 10000);
                        log.Warn("RecoverDbHistoryAccount:ret:" + ret);
                        var ret_dataList = json1.Deserialize<Dictionary<string, object>>(ret);
                        if (ret_dataList["type"] != null && ret_dataList["type"].ToString() != "1")
                        {
                            string errmessage = ret_dataList["message"].ToString();
                            cache.Set(cachekey + "_rerror", "获取备份任务列表状态失败:" + errmessage);
                            log.Error("RecoverDbHistoryAccount:获取备份任务列表状态:" + ret_dataList["message"].ToString());
                            return;
                        }
                        var ret_resultdata = ret_dataList["resultdata"] as Dictionary<string, object>;
                        var status = ret_resultdata["status"].ToString();

                        log.Warn("status:" + status);

                        var time = 0;
                        while (status != "2")
                        {
                            if (time >= 7200000)
                            {
                                log.Warn("RecoverDbHistoryAccount超时:" + time);
                                throw new Exception("恢复历史账套操作超时！");
                            }
                            System.Threading.Thread.Sleep(10000);
                            time += 10000;
                            string apiret = thttp.Get(tctool_api, header, 10000);
                            log.Warn("RecoverDbHistoryAccount:apiret:" + apiret);
                            var apiret_dataList = json1.Deserialize<Dictionary<string, object>>(apiret);
                            // Inside the loop only type "3" aborts. Any other value is treated as
                            // a status reply.
                            if (apiret_dataList["type"] != null && apiret_dataList["type"].ToString() == "3")
                            {
                                string errmessage = apiret_dataList["message"].ToString();
                                cache.Set(cachekey + "_rerror", "获取备份任务列表状态失败:" + errmessage);
                                log.Error("DownloadHistoryAccount:获取备份任务列表状态:" + ret_dataList["message"].ToString());
                                return;
                            }
                            var apiretresultdata = apiret_dataList["resultdata"] as Dictionary<string, object>;
                            status = apiretresultdata["status"].ToString();
                            log.Warn("status:" + status);
                            if (status == "2")
                            {
                                // On completion, the remote reply's message, not a url, is stored
                                // for GetRecoverResult.
                                cache.Set(cachekey + "_rsuccess", apiret_dataList["message"].ToString());
                            }
                        }
                        var service = ServiceFactory.getService<IOperationLogService>();
                        service.AddLogInf(BringType.Query, "SYS", "SYS100020", "恢复历史账套", Status.Success, "", string.Format("恢复历史账套  账套编码:{0}，账套名称:{1}，账套时间：{2}:", account.AccountNum, account.AccountName, accountDate));
                    }
                    catch (Exception ex)
                    {
                        log.Error(string.Format("RecoverDbHistoryAccount:调用接口链接：{0},错误信息:{1}，堆栈信息：{2}", tctool_api, ex.Message, ex.StackTrace));
                        cache.Set(cachekey + "_rerror", "账套恢复失败：" + ex.Message);
                        // The failure is recorded first. The rethrow ends the task in a faulted
                        // state after finally has reset the account state.
                        throw;
                    }
                    finally
                    {
                        // Runs on success, early return and exception alike, so the account does
                        // not stay in state 108 after the task ends.
                        var beState = cache.Get(cachekey + "_cstate");
                        if (beState != null && !string.IsNullOrWhiteSpace(beState.ToString()))
                        {
                            accountSrv.UpdateAccountState(account.AccountID.ToString(), int.Parse(beState.ToString()));
                        }
                        else
                        {
                            //兼容异常情况
                            accountSrv.UpdateAccountState(account.AccountID.ToString(), 1);
                        }
                    }
                });
                return new { type = 1, message = "" };
            }
            catch (Exception ex)
            {
                log.Warn("RecoverDbHistoryAccount:恢复历史账套失败：" + ex.Message + ex.StackTrace);
                cache.Set(cachekey + "_rerror", "账套恢复失败：" + ex.Message);
                return new { type = 0, message = "恢复历史账套失败：" + ex.Message };
            }
        }

        /// <summary>
        /// Key shared by the history download and recover flows and their result endpoints,
        /// combining current user name, data source name and date. Example: user "u1", dsName "d1",
        /// date "X" gives "downloadhistoryaccount_u1_d1_X". The suffixes "_error", "_url",
        /// "_rerror", "_rsuccess" and "_cstate" are appended to it.
        /// </summary>
        private string GenerateCacheKey(string dsName, string accountDate)
        {
            var info = TPContext.Current.User as UserInfo;
            var key = "downloadhistoryaccount_" + info.UserName + "_" + dsName + "_" + accountDate;
            return key;
        }

        [HttpGet]
        [System.Web.Http.AllowAnonymous]
        public object GetResult(string dsName, string accountDate)
        {
            var cachekey = GenerateCacheKey(dsName, accountDate);
            var cache = ServiceFactory.getService<ICacheService>();
            var errorMessage = cache.Get(cachekey + "_error");
            var fileUrl = cache.Get(cachekey + "_url");
            if (errorMessage != null && !string.IsNullOrWhiteSpace(errorMessage.ToString()))
            {
                cache.Delete(cachekey + "_error");
                log.Warn("GetErrorResult:result:" + errorMessage?.ToString());
                return new { errorMessage, renderResult = string.Empty };
            }
            if (fileUrl != null && !string.IsNullOrWhiteSpace(fileUrl.ToString()))
            {
                cache.Delete(cachekey + "_url");
                log.Warn("GetUrlResult:result:" + fileUrl?.ToString());
                return new { errorMessage = string.Empty, renderResult = fileUrl };
            }
            return new { errorMessage = string.Empty, renderResult = string.Empty };
        }

        [HttpGet]
        [System.Web.Http.AllowAnonymous]
        public object GetRecoverResult(string dsName, string accountDate)
        {
            var cachekey = GenerateCacheKey(dsName, accountDate);
            var cache = ServiceFactory.getService<ICacheService>();
            var errorMessage = cache.Get(cachekey + "_rerror");
            var renderResult = cache.Get(cachekey + "_rsuccess");
            if (errorMessage != null && !string.IsNullOrWhiteSpace(errorMessage.ToString()))
            {
                cache.Delete(cachekey + "_rerror");
                log.Warn("GetRecoverErrorResult:result:" + errorMessage?.ToString());
                return new { errorMessage, renderResult = string.Empty };
            }
            if (renderResult != null && !string.IsNullOrWhiteSpace(renderResult.ToString()))
            {
                cache.Delete(cachekey + "_rsuccess");
                log.Warn("GetRecoverUrlResult:result:" + renderResult?.ToString());
                return new { errorMessage = string.Empty, renderResult };
            }
            return new { errorMessage = string.Empty, renderResult = string.Empty };
        }

        [HttpGet]
        [System.Web.Http.AllowAnonymous]
        public HttpResponseMessage GetDownloadXmlUrl(string dsName, string accountDate, string url)
        {
            Regex regex = new Regex("hins[\\s\\S]*?\\.");//注意这里命名空间是System.Text.RegularExpressions
            Match match = regex.Match(url);
            string urlFileName = match.Value.TrimEnd('.');
            log.Warn("url文件名:" + match.Value.TrimEnd('.'));
            var files = new List<string>();
            var cloudService = ServiceFactory.getService<IAccount>();
            // A stored version for this download, when present, replaces the version number in the
            // description.
            var version = cloudService.GetCloudDownloadDBVersion(dsName, accountDate);
            var back = ServiceFactory.getService<IBack>();
            var accountXml = back.GetAdditionalInfo(dsName);
            if (!string.IsNullOrWhiteSpace(version))
                accountXml.VersionNum = version;
            var xmlFilePath = AppDomain.CurrentDomain.BaseDirectory + @"Templates\";
            if (!Directory.Exists(xmlFilePath))
            {
                Directory.CreateDirectory(xmlFilePath);
            }
            // Path.GetFileName drops any directory part of dsName, so the XML is always written
            // directly in Templates. A same-named file from an earlier call is overwritten.
            var xml = xmlFilePath + Path.GetFileName(dsName) + ".xml";
            XmlDocument doc = new XmlDocument();
            var accXmlResult = accountXml.ToString();
            doc.LoadXml(accXmlResult);
            doc.Save(xml);
            files.Add(xml);
            var fileList = new ArrayList();
            fileList.Add(xml);
            // Compression gets the path list and the target zip path. The response then streams
            // that zip under the same name.
            back.Compression(fileList, xmlFilePath + urlFileName + "_附加信息.zip");
            return GetFileFromWebApi(xmlFilePath + urlFileName + "_附加信息.zip", urlFileName + "_附加信息.zip");
        }

        /// <summary>
        /// Streams the file at filePath as an attachment named downloadName. The FileStream is
        /// handed to StreamContent and stays open until the response is sent. If the file cannot be
        /// opened, the error is logged and an empty 204 NoContent response is returned instead of
        /// an error status.
        /// </summary>
        public HttpResponseMessage GetFileFromWebApi(string filePath, string downloadName)
        {
            try
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open);
                HttpResponseMessage result = new HttpResponseMessage(HttpStatusCode.OK);
                result.Content = new StreamContent(fileStream);
                result.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                result.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = downloadName };
                return result;
            }
            catch (Exception ex)
            {
                log.Warn("下载xml出错：" + ex.Message + ex.StackTrace);
                return new HttpResponseMessage(HttpStatusCode.NoContent);
            }
        }

        #endregion
    }
}
