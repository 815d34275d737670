/*
 * Reports this server's company list to a remote receiver over HTTP. SendData either takes a
 * caller's list or uses the companies in the static config item, which the constructor reloads on
 * each construction. In a Market deployment each company with an organization id is sent alone to
 * its region's site; otherwise the whole list goes to the tplussite option value. The inner
 * PublishData adds version prefixes, splits companies into batches of 20 through GenerateSubItem,
 * fills each batch with the site's URL, host and port, and issues one GET per batch with the batch
 * as JSON in a header. GetHostUrl, IsIP and IsInnerIP decide which site address the current web
 * request can offer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Script.Serialization;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Utility;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.CommonInterface.Tenant;
namespace Ufida.T.EAP.NetJoin.BE
{
    /// <summary>
    /// IP上报服务
    /// </summary>
    public class IPReporter
    {
        /// <summary>
        /// Fetched once per process by the first constructor and shared by later instances.
        /// </summary>
        private static PatchBuildInfo compInfo = null;
        
        private Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger("NetJoinIPReporter.log", typeof(IPReporter).ToString());
        /// <summary>
        /// Shared by all instances and overwritten by every constructor, so the latest construction
        /// decides the config that SendData, PublishData and InitSubItem read.
        /// </summary>
        private static ConfigItem item = new ConfigItem();
        public IPReporter()
        {
            item = ConfigManager.GetInstance(true).GetConfig(true);
            if (compInfo == null)
            {
                compInfo = compileSrv.GetPatchBuildInfo();
            }
        }
        /// <summary>
        /// In C#, field initializers run before the constructor body, so this is already set when
        /// the constructor calls GetPatchBuildInfo, even though it is declared below it.
        /// </summary>
        private IBuildInfo compileSrv = ServiceFactory.getService<IBuildInfo>();

        /// <summary>
        /// 获取部署类型
        /// </summary>
        /// <returns></returns>
        private DeploymentType GetDeployment()
        {
            return ServerConstants.GetDeploymentType();                       
        }

        /// <summary>
        /// 外部上报数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public string SendData(List<EnterpriseInfo> list)
        {
            return this.PublishData(list);
        }

        /// <summary>
        /// 向代理发送环境数据
        /// </summary>
        public string SendData()
        {
            this.log.Warn("Begin Issure");
            this.log.Warn("item.TPServer.Enterprise.Count:" + item.TPServer.Enterprise.Count.ToString());
            // Uses the config loaded at construction, not a fresh read.
            List<EnterpriseInfo> totalEnterprise = item.TPServer.Enterprise;
            return PublishData(totalEnterprise);
        }

        private string PublishData(List<EnterpriseInfo> list)
        {
            string outUrl = ServiceFactory.getService<ISystemOptionService>().GetValue("tplussite");
            string ret = string.Empty;
            // Market deployments route per company to the region of its cloud account, and ret
            // keeps only the last company's result; companies with an empty EntId are skipped, so
            // an empty or all-skipped list returns string.Empty.
            if (ServerConstants.GetDeploymentType() == DeploymentType.Market)
            {
                IAccount accountComp = ServiceFactory.getService<IAccount>();
                foreach (var item in list)
                {
                    // A new one-element list each time, which makes the inner PublishData choose
                    // IPReciver2.
                    List<EnterpriseInfo> tags = new List<EnterpriseInfo>();
                    if (!string.IsNullOrEmpty(item.EntId))
                    {
                        AccountStruct acc = accountComp.GetCloudAccountByOrgId(item.EntId);
                        this.log.Warn("orgid=" + item.EntId + ";regionCode:" + acc.RegionDomain);
                        // A company with no RegionDomain is published to tplussite.
                        string regionUrl = outUrl;
                        if (!string.IsNullOrEmpty(acc.RegionDomain))
                        {
                            regionUrl = "https://" + acc.RegionDomain + "/tplus/";
                        }
                        tags.Add(item);
                        this.log.Warn("orgid=" + item.EntId + ";regionCode:" + acc.RegionDomain + " outUrl:"+regionUrl);

                        ret = this.PublishData(regionUrl, tags);
                        this.log.Warn("ret=" + ret);
                    }
                }

            }
            else
            {
                ret = this.PublishData(outUrl, list);
            }
            return ret;
        }

        private string PublishData(string outUrl,List<EnterpriseInfo> list)
        {
            try
            {
                string uploadIpUrl = string.Empty;
                // Exactly one company selects IPReciver2; zero, several or a null list use
                // IPReciver.
                if (list != null && list.Count == 1)
                {
                    uploadIpUrl = item.TPServer.IPReciver2;
                }
                else
                {
                    uploadIpUrl = item.TPServer.IPReciver;
                }
                // Stays "true" when the list is empty, because no request is sent; otherwise it
                // ends as the last batch's response.
                string ret = "true";
                ConfigItem startItem = ConfigManager.GetInstance(true).GetConfig(true);
                // The caller's list is attached to a freshly read config, and SetCurrentVersionNo
                // then edits those same EnterpriseInfo objects in place; a null list fails there
                // and ends in the catch with an empty result.
                startItem.TPServer.Enterprise = list;
                SetCurrentVersionNo(startItem);
                Dictionary<string, string> dHeader = new Dictionary<string, string>();
                if (startItem.TPServer.Enterprise.Count > 0)
                {
                    THttp theHttp = new THttp();
                    JavaScriptSerializer jSerial = new JavaScriptSerializer();
                    // Batches hold at most 20 companies: 45 companies give batches of 20, 20 and
                    // 5, so three GETs.
                    List<TransmitObject> itemList = this.GenerateSubItem(startItem.TPServer.Enterprise);
                    this.log.Warn("itemList.Count:" + itemList.Count.ToString());
                   
                    string hostName = string.Empty;
                    string urlSite = string.Empty;
                    int hostPort = 80;

                        // With no site configured, the current request's address is used when
                        // running inside a web request; otherwise a fixed fallback site on port 80
                        // is used.
                        if (string.IsNullOrEmpty(outUrl))
                        {
                            if (HttpContext.Current != null)
                            {
                                urlSite = GetHostUrl();
                                hostName = HttpContext.Current.Request.Url.Host;
                                hostPort = HttpContext.Current.Request.Url.Port;
                            }
                            else
                            {
                                urlSite = "http://proxy01.cloudhost.example/Tplus/";
                                hostName = "proxy01.cloudhost.example";
                                hostPort = 80;
                            }
                        }
                        else
                        {
                            urlSite = outUrl;
                            // Parsed from the unmodified text, so a malformed value throws
                            // UriFormatException and the method returns string.Empty through the
                            // catch.
                            Uri u = new Uri(outUrl);
                            urlSite = urlSite.Replace("\\", "/");
                            if (!urlSite.EndsWith("/"))
                            {
                                urlSite = urlSite + "/";
                            }
                            hostName = u.Host;
                            // Uri.Port is the site's explicit port, else its scheme's default
                            // (80 for http, 443 for https).
                            hostPort = u.Port;
                        }                   
                    
                    string dataText = string.Empty;                    
                    // These assignments overwrite the values InitSubItem set, so every batch
                    // advertises the same site; the login URL is the site plus view/login.html.
                    foreach (TransmitObject data in itemList)
                    {
                        data.CanDirectConnect = true;
                        data.CanConnectUrl = urlSite;
                        data.LoginUrl = urlSite + "view/login.html";
                        data.NativeHost = hostName;
                        data.NativePort = hostPort;

                        dataText = jSerial.Serialize(data);
                        // Headers are rebuilt per batch so each request carries only its own JSON
                        // payload; authInfo is a fixed value passed through TSecurity.MD5.
                        dHeader = new Dictionary<string, string>();
                        dHeader.Add("tplusserver", dataText);
                        dHeader.Add("authInfo", TSecurity.MD5("<auth-key>"));
                        this.log.Warn("uploadIpUrl:" + uploadIpUrl);
                        this.log.Warn("data:" + dataText);
                        // Requests run one after another; an exception in any batch jumps to the
                        // catch, so earlier batches have already been sent while the method
                        // returns string.Empty.
                        ret = theHttp.Get(uploadIpUrl, dHeader);
                        this.log.Warn("result:" + ret);
                    }

                }
                return ret;
            }
            catch (Exception te)
            {
                this.log.Error(te.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Prefixes the version flag to any ProductVersion or TplusVersionNo that starts with a
        /// digit, and leaves values starting with anything else unchanged; with a flag of "V",
        /// "17.0" becomes "V17.0". A null version makes Regex.IsMatch throw.
        /// </summary>
        private void SetCurrentVersionNo(ConfigItem item)
        {
            string versionFlag = GetVersionFlag();
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("^[0-9]");
            foreach (EnterpriseInfo ent in item.TPServer.Enterprise)
            {
                if (reg.IsMatch(ent.ProductVersion))
                {
                    ent.ProductVersion = versionFlag + ent.ProductVersion;
                }
                if (reg.IsMatch(ent.TplusVersionNo))
                {
                    ent.TplusVersionNo = versionFlag + ent.TplusVersionNo;
                }
            }
        }
        private string GetVersionFlag()
        {
            dynamic productlineEnvContext = ServerConstants.GetProductlineEnvContext();
            return productlineEnvContext.versionFlag;
        }

        /// <summary>
        /// 获取地址,如果是云环境获取时使用当前websit站点地址
        /// </summary>
        /// <returns></returns>
        public static string GetHostUrl()
        {
            // Fallback used when the request host is a private or loopback IPv4 address, or a name
            // with no dot after its first character such as localhost; HttpContext.Current must be
            // non-null here.
            string url = "http://proxy01.cloudhost.example/tplus/";
            
            string domain = HttpContext.Current.Request.Url.Host;
            if (IsIP(domain))
            {
                if (!IsInnerIP(domain))
                {
                    url = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + (HttpContext.Current.Request.ApplicationPath == "/" ? "" : HttpContext.Current.Request.ApplicationPath) + "/";
                }
            }
            else
            {
                // Names like "server01" have no dot and keep the fallback.
                if (domain.ToLower() != "localhost" && domain.IndexOf('.') > 0)
                {
                    url = HttpContext.Current.Request.Url.Scheme + "://" + HttpContext.Current.Request.Url.Authority + (HttpContext.Current.Request.ApplicationPath == "/" ? "" : HttpContext.Current.Request.ApplicationPath) + "/";
                }
            }

            return url;
        }


        private static Int64 GetIpNum(string ipAddress)
        {
            string[] ip = ipAddress.Split('.');
            Int64 a = Convert.ToInt32(ip[0]);
            Int64 b = Convert.ToInt32(ip[1]);
            Int64 c = Convert.ToInt32(ip[2]);
            Int64 d = Convert.ToInt32(ip[3]);
            Int64 ipNum = a * 256 * 256 * 256 + b * 256 * 256 + c * 256 + d;
            return ipNum;
        }

        /// <summary>
        /// 判断用户端IP是否为内网IP
        /// </summary>
        /// <param name="userIp">用户端IP，字符串形式</param>
        /// <returns>是否为内网IP</returns>
        private static bool IsInner(Int64 userIp, Int64 begin, Int64 end)
        {
            // Both bounds are inclusive.
            return (userIp >= begin) && (userIp <= end);
        }
        public static bool IsInnerIP(string ipAddress)
        {
            Int64 userIp = GetIpNum(ipAddress);

            Int64 aBegin = GetIpNum("10.0.0.0");
            Int64 aEnd = GetIpNum("10.255.255.255");

            Int64 bBegin = GetIpNum("172.16.0.0");
            Int64 bEnd = GetIpNum("172.31.255.255");

            Int64 cBegin = GetIpNum("192.168.0.0");
            Int64 cEnd = GetIpNum("192.168.255.255");
            return IsInner(userIp, aBegin, aEnd) || IsInner(userIp, bBegin, bEnd) || IsInner(userIp, cBegin, cEnd) || ipAddress.Equals("127.0.0.1");
        }

        /// <summary>
        /// Accepts any text IPAddress.Parse takes, IPv4 or IPv6; a parse exception means false.
        /// </summary>
        public static bool IsIP(string data)
        {
            bool isIp = false;

            try
            {
                IPAddress ip = IPAddress.Parse(data);
                isIp = true;
            }
            catch
            {

            }

            return isIp;
        }

        /// <summary>
        /// Splits companies into TransmitObjects of at most 20, each built fresh by InitSubItem; an
        /// empty list yields an empty result.
        /// </summary>
        private List<TransmitObject> GenerateSubItem(List<EnterpriseInfo> totalEnterprise)
        {
            TransmitObject mainObject = InitSubItem();
            List<TransmitObject> itemList = new List<TransmitObject>();
            int subCount = 0;
            int totalIndex = 0;
            
            List<EnterpriseInfo> list = new List<EnterpriseInfo>();
            this.log.Warn("totalItem:" + totalEnterprise.Count.ToString());
            foreach (var item in totalEnterprise)
            {
                try
                {
                    list.Add(item);
                    subCount++;
                    totalIndex++;
                    // totalIndex flushes the final partial batch: with 45 companies the flushes
                    // happen at 20, 40 and 45.
                    if (subCount >= 20 || totalIndex >= totalEnterprise.Count)
                    {
                        mainObject.TPServer.Enterprise = list;
                        itemList.Add(mainObject);
                        subCount = 0;
                        list = new List<EnterpriseInfo>();
                        mainObject = InitSubItem();
                    }
                }
                catch (Exception ex)
                {
                    this.log.Error(ex.Message);
                }
            }

            return itemList;
        }

        /// <summary>
        /// Builds a batch envelope from the static config item.
        /// </summary>
        private TransmitObject InitSubItem()
        {
            TransmitObject mainObject = new TransmitObject();
            mainObject.CanConnectUrl = string.Empty;
            mainObject.CanDirectConnect = false;
            mainObject.ComType = item.Proxy.ComType;
            mainObject.LoginUrl = item.TPServer.LoginUrl;
            mainObject.NativeAppName = item.TPServer.NativeAppName;
            mainObject.NativeDomain = item.TPServer.NativeDomain;
            mainObject.NativeHost = item.TPServer.NativeHost;
            mainObject.NativePort = item.TPServer.NativePort;
            mainObject.TPServer.MAC = item.TPServer.Identifier;
            mainObject.Domain = item.TPServer.Domain;
            string host = string.Empty;
            if (GetDeployment() == DeploymentType.Market && HttpContext.Current != null)
            {
                host = HttpContext.Current.Request.Url.Host;
            }
            mainObject.NativeHost = (host.Length > 0) ? host : mainObject.NativeHost;
            mainObject.NativeDomain = host.Length > 0 ? host : mainObject.NativeDomain;
            mainObject.LoginUrl = (host.Length > 0) ? "http://" + host + "/" : mainObject.NativeHost;
            return mainObject;
        }
    }
}
