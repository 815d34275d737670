/*
 * Loads a process-wide configuration object, a static ConfigItem, from an XML file and from
 * runtime services, then fills in its proxy, web-app, local-server, enterprise and domain
 * sections. The file is read once into the static configString. Each Read* method re-parses that
 * string under syncRoot and writes its section into the shared item. LoadConfig chooses which
 * readers run from the CloudServer and Debug flags, so ReadSummaryConfig must run first. In the
 * non-cloud and debug modes, GetServerAndPort then asks the BossService URL for the remote host
 * and port, and AnalyseRemoteHost resolves that host to an IP, with a fixed host and port as
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.DataStruct.Context;
using System.IO;
using Ufida.T.EAP.NetJoin.DTO;
using System.Xml;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop.Util;
using System.Web.Script.Serialization;
using Ufida.T.EAP.NetJoin.Utility;
using System.Net;
using Ufida.T.EAP.DALREVIK.Interface;
using Ufida.T.EAP.Aop;
using System.Threading;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.EAP.NetJoin.BE
{
    /// <summary>
    /// 配置管理
    /// 
    /// </summary>
    
    public class ConfigManager
    {
        /// <summary>
        /// Shared by the static helpers and the instance methods alike, because the config state is
        /// static.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(ConfigManager));
        /// <summary>
        /// The lazily created singleton, guarded by syncRoot inside GetInstance.
        /// </summary>
        private static ConfigManager instance = null;
        /// <summary>
        /// The shared configuration every reader fills in. Any ConfigManager instance, and the
        /// static helpers, read and write this same object, and a null value is the signal to
        /// reload.
        /// </summary>
        private static ConfigItem item = null;
        /// <summary>
        /// Cached result of GetNetFolder. Once set it never changes, even if WebApp.DataFolder
        /// does.
        /// </summary>
        private static string path = string.Empty;
        /// <summary>
        /// Cached result of GetNetFolder2, with the same one-time rule as path.
        /// </summary>
        private static string path2 = string.Empty;
        /// <summary>
        /// The whole XML file joined into one string by Init. While it is non-empty the file is not
        /// read again, so later edits on disk are not seen.
        /// </summary>
        private static string configString = string.Empty;
        /// <summary>
        /// A single lock shared by GetInstance and the Read* methods. Monitor locks are re-entrant,
        /// so readers that lock again while GetInstance already holds the lock on the same thread
        /// do not deadlock.
        /// </summary>
        private static object syncRoot = new object();
        /// <summary>
        /// Only the first call's loadEnterprise has any effect; later calls return the existing
        /// instance and ignore the argument.
        /// </summary>
        public static ConfigManager GetInstance(bool loadEnterprise = true)
        {
            lock (syncRoot)
            {
                if (instance == null)
                {
                    instance = new ConfigManager(loadEnterprise);
                }
                return instance;
            }
        }
        /// <summary>
        /// Only drops the parsed item. configString stays cached, so the next GetConfig rebuilds
        /// everything from the same text, not from a fresh read of the file.
        /// </summary>
        public void ClearConfig()
        {
            item = null;
        }
        /// <summary>
        /// Makes sure item exists before any reader touches it, then loads the file text only on
        /// the first call. Because item is created before the file check, a missing file still
        /// leaves a non-null, empty item, so GetConfig will not try again.
        /// </summary>
        private void Init()
        {
            if (item == null)
            {
                item = new Ufida.T.EAP.NetJoin.DTO.ConfigItem();
            }
            if (string.IsNullOrEmpty(configString))
            {
                string configPath = ConfigPath();
                XmlDocument doc = new XmlDocument();

                StringBuilder sbdoc = new StringBuilder("");
                if (item == null)
                {
                    item = new ConfigItem();
                }

                // Throws when the file is missing. LoadConfig catches and logs this, so the caller
                // gets the empty item.
                if (!File.Exists(ConfigPath()))
                {
                    throw new Exception("配置文件不存在！");
                }

                // Encoding.Default is the system's ANSI code page, so the file is decoded the same
                // way as the machine's legacy text files.
                using (StreamReader loReader = new StreamReader(configPath, Encoding.Default))
                {
                    string xString = string.Empty;
                    // Reading runs to the end of the file; a blank line adds nothing. Lines are
                    // joined with no separator.
                    while ((xString = loReader.ReadLine()) != null)
                    {
                        sbdoc.Append(xString);
                    }
                }
                configString = sbdoc.ToString();
            }
        }

        /// <summary>
        /// Loads only when item is null, which means on first use or after ClearConfig. Otherwise
        /// it returns the cached object, and loadEnterprise is ignored.
        /// </summary>
        public ConfigItem GetConfig(bool loadEnterprise = true)
        {
            if (item == null)
            {
                 LoadConfig(loadEnterprise);
            }

            return item;
        }

        /// <summary>
        /// The constructor is public. Extra instances do not reload while item is set, because they
        /// share the static state.
        /// </summary>
        public ConfigManager(bool loadEnterprise = true)
        {
            if (item == null)
            {
                LoadConfig(loadEnterprise);
            }
        }
        /// <summary>
        /// The JSON shape returned by the BossService URL, for example {"ip":"…","port":"8992"}.
        /// JavaScriptSerializer fills these public fields by name, and port stays a string until
        /// Convert.ToInt32 turns it into a number.
        /// </summary>
        private class ProxyServer
        {
            public string ip = string.Empty;
            public string port = string.Empty;
        }
       /// <summary>
       /// Replaces item.Proxy.RemotHost and RemotPort with the values served at BossService. It
       /// makes one request, up to five retries, then a DNS flush and one last request.
       /// AnalyseRemoteHost then turns the host into an IP.
       /// </summary>
       private  void GetServerAndPort()
        {
            //如果从远程服务器获取失败，则取本地默认的值
            try
            {
                // An empty BossService keeps the host and port read from the file. It also skips
                // AnalyseRemoteHost.
                if (string.IsNullOrEmpty(item.Proxy.BossService)) return;


                // The 3000 passed to THttp.Get is used as the request timeout. If this first
                // request throws, control jumps to the outer catch and the fixed fallback host and
                // port are applied.
                string result = new THttp().Get(item.Proxy.BossService, 3000);
                JavaScriptSerializer jScript = new JavaScriptSerializer();
                log.Warn("GetServerAndPort:" + result);
                ProxyServer proxyServer = jScript.Deserialize(result, typeof(ProxyServer)) as ProxyServer;
                
                // index bounds the retry loop to at most five extra requests, made back to back
                // with no delay. The loop ends early once a response deserializes to a non-null
                // ProxyServer.
                bool sucess = false;
                int index = 5;
                while ((proxyServer == null || result.Length<1)&& !sucess&&index>0)
                {
                   
                    try
                    {
                        result = new THttp().Get(item.Proxy.BossService, 3000);
                        proxyServer = jScript.Deserialize(result, typeof(ProxyServer)) as ProxyServer;
                        if (proxyServer != null)
                        {
                            sucess = true;
                        }
                    }
                    catch(Exception ex) { log.Error("GetServerAndPort" + ex.Message); }
                    index--;
                 }
               
                // Convert.ToInt32 returns 0 for a null port and throws for text that is not a
                // number. A throw reaches the outer catch, which replaces the host with the
                // fallback as well.
                if (proxyServer != null)
                { 
                    log.Warn(proxyServer.ip + ":" + proxyServer.port);
                    item.Proxy.RemotHost = proxyServer.ip;
                    item.Proxy.RemotPort = Convert.ToInt32(proxyServer.port);
                }
                else
                {
                    // This is the last attempt after the retries fail. If it also yields nothing,
                    // the host and port read from the file stay in place and are only resolved
                    // below.
                    try
                    {
                        log.Warn("FlushDns and IPRenew");
                        LocalNetWorkHelper.FlshDNS();
                        result = new THttp().Get(item.Proxy.BossService, 3000);
                        proxyServer = jScript.Deserialize(result, typeof(ProxyServer)) as ProxyServer;
                        if (proxyServer != null)
                        {
                            log.Warn(proxyServer.ip + ":" + proxyServer.port);
                            item.Proxy.RemotHost = proxyServer.ip;
                            item.Proxy.RemotPort = Convert.ToInt32(proxyServer.port);
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error(ex.Message);
                        log.Error(ex.StackTrace);
                    }
                }
                // Runs on every path that reaches here, including when the file's own host is
                // kept. That host is then converted to an IP address.
                AnalyseRemoteHost(ref item);
            }
            catch (Exception e)
            {
                // The fallback used when the whole lookup fails. The same host and port are also
                // the last resort in AnalyseRemoteHost.
                item.Proxy.RemotHost = "203.0.113.70";
                item.Proxy.RemotPort = 8992;
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
            
        }

        /// <summary>
        /// Runs the readers in the order the flags require, because ReadSummaryConfig sets
        /// IsCloudServer and IsDebug, which pick the branch. Any exception that escapes a reader
        /// stops the remaining steps. The exception is only logged, so item may be partly filled.
        /// </summary>
        private void LoadConfig(bool loadEnterprise=true)
        {
            try
            {

                Init();

                ReadSummaryConfig();
                // For a cloud deployment that is not in debug mode, only the web-app section is
                // read. No proxy, local-server or BossService lookup runs.
                if (item.IsCloudServer && !item.IsDebug) //直接仅使用net文件夹，无需忧郁推送及端口端口信息
                {
                    ReadWebAppConfig();
                }
                else if (item.IsDebug)//debug模式下，需要真实读取配置，且从推送IP和地址对应表里获取推送IP端口
                {
                    // Debug mode reads every section. ReadLocalServerConfig gets its default of
                    // true here, so enterprises are loaded whatever value the caller passed.
                    ReadWebAppConfig();
                    ReadProxyConfig();
                    ReadLocalServerConfig();
                    GetServerAndPort();
                }
                else
                {
                    // This is the ordinary on-premise path. ReadProxyConfig must come before
                    // GetServerAndPort, because the latter reads item.Proxy.BossService and
                    // overwrites the host and port the former set.
                    ReadProxyConfig();
                    ReadLocalServerConfig(loadEnterprise);
                    GetServerAndPort();
                }

                // Copies the final, possibly resolved, host and port into the Domain* fields. The
                // two sets then agree after the lookup and the DNS step.
                item.Proxy.DomainRemoteHost = item.Proxy.RemotHost;
                item.Proxy.DomainRemotePort = item.Proxy.RemotPort;
                log.Warn(item.Proxy.RemotHost);
                log.Warn(item.Proxy.RemotPort);
                log.Warn(item.Proxy.HeartBeat);
                log.Warn(item.WebApp.LightAppHost);
                if (item.TPServer != null && item.TPServer.Domain != null)
                {
                    log.Warn("tplusdomain:" + item.TPServer.Domain.UserDomain);
                    log.Warn("lanmeriaUser:" + item.TPServer.Domain.LanmeriaUser);
                    // Only shows whether a token exists, as asterisks, so the token value never
                    // reaches the log.
                    log.Warn("Token:" + (string.IsNullOrEmpty(item.TPServer.Domain.Token) ? string.Empty : "******"));
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
        }

        /// <summary>
        /// Constants.getAbsolutePath turns the site-relative path into a file-system path.
        /// </summary>
        private static string ConfigPath()
        {
            return Constants.getAbsolutePath("/config/NetJoinConfig.xml");
        }


        /// <summary>
        /// Sets IsCloudServer and IsDebug from the CloudServer and Debug elements. An element's
        /// text counts as true when it parses to an integer greater than zero, so "2" is true, "0"
        /// is false, and "yes" is logged and treated as false. A missing element leaves the current
        /// value. XML parse errors are not caught here; they propagate to LoadConfig.
        /// </summary>
        private void ReadSummaryConfig()
        {

            lock (syncRoot)
            {
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(configString);
                    XmlElement rootNode = doc.DocumentElement; ;

                   

                    XmlNode node = rootNode.SelectSingleNode("CloudServer");
                    if (node != null)
                    {
                        //标识当前是否是部署在云服务器上
                        try
                        {
                            item.IsCloudServer = Convert.ToInt32(node.InnerText) > 0 ? true : false;
                        }
                        catch (Exception e) {
                            log.Error(e.Message);
                            log.Error(e.StackTrace);
                            item.IsCloudServer = false;
                        }
                        if (item.IsCloudServer)
                        {
                            // For cloud mode this starts a fresh WebAppConfig carrying only the
                            // DataBase and DataFolder attributes. ReadWebAppConfig later reuses
                            // this object rather than replacing it, so these attributes survive.
                            item.WebApp = new WebAppConfig();
                            if (node.Attributes != null && node.Attributes["DataBase"] != null)
                            {

                                item.WebApp.DataBase = node.Attributes["DataBase"].Value;
                            }
                            if (node.Attributes != null && node.Attributes["DataFolder"] != null)
                            {
                                item.WebApp.DataFolder = node.Attributes["DataFolder"].Value;
                            }
                        }
                    }

                    //是否开启Debug模式
                    node = rootNode.SelectSingleNode("Debug");
                    if (node != null)
                    {
                        try
                        {
                            item.IsDebug = Convert.ToInt32(node.InnerText) > 0 ? true : false;
                        }
                        catch (Exception e) 
                        {
                            log.Error(e.Message);
                            log.Error(e.StackTrace);
                            item.IsDebug = false;
                        }
                       
                    }
                    
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    doc = null;
                }
            }
        }

        /// <summary>
        /// Fills the web-app section from WebApp/DataHttp, WebApp/LightAppHost, WebApp/CSP/Domain
        /// and WebApp/CSP/APIS. It works on the existing item.WebApp when there is one. A missing
        /// element leaves its field unchanged. If parsing throws, the final assignment to
        /// item.WebApp is skipped, but changes already made to an existing object remain.
        /// </summary>
        private void ReadWebAppConfig()
        {
            lock (syncRoot)
            {
                WebAppConfig webApp = item.WebApp != null ? item.WebApp : new WebAppConfig();

                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(configString);
                    XmlElement rootNode = doc.DocumentElement; ;
                    XmlNode node = rootNode.SelectSingleNode("WebApp/DataHttp");
                    if (node != null)
                    {
                        try
                        {
                            webApp.DataHttp = Convert.ToString(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            log.Error(e.Message);
                            log.Error(e.StackTrace);
                            webApp.DataHttp = "http://cloudproxy01.service.example/";
                        }
                       
                    }
                    //安装获取LightHost,不用在登录session是获取

                    node = rootNode.SelectSingleNode("WebApp/LightAppHost");
                    // SelectSingleNode returns null when the element is absent; LightAppHost then
                    // stays as it was.
                    if (node != null && String.Compare(node.Name, "LightAppHost", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        webApp.LightAppHost = node.InnerText;
                    }

                   //日志服务的域名
                    node = rootNode.SelectSingleNode("WebApp/CSP/Domain");
                    // CSPAPI is created on demand, either here or for APIS below, so it stays null
                    // when neither element exists.
                    if (node != null)
                    {
                        if (webApp.CSPAPI == null)
                        {
                            webApp.CSPAPI = new WebAppConfig.CSP();
                            
                        }
                        try
                        {
                            webApp.CSPAPI.Domain = Convert.ToString(node.InnerText);
                        }
                        catch (Exception e)
                        {
                            log.Error(e.Message);
                            log.Error(e.StackTrace);
                            webApp.CSPAPI.Domain = "https://www.service.example";
                        }
                    }
                    //额外的API获取
                    node = rootNode.SelectSingleNode("WebApp/CSP/APIS");

                    string Name = string.Empty;
                    string URL = string.Empty;
                    // APIS maps each child's name attribute to its text. Children without a name
                    // attribute are ignored, and for a repeated name the first one wins. For
                    // example, <a name="log">u1</a><a name="log">u2</a> gives log → u1. The new
                    // dictionary replaces any earlier APIS.
                    Dictionary<string, string> APIS = new Dictionary<string, string>();
                    // When the APIS element is absent, the APIS stay as they were.
                    if (node != null)
                    {
                        if (webApp.CSPAPI == null)
                        {
                            webApp.CSPAPI = new WebAppConfig.CSP();
                        }
                        foreach (XmlNode chilNode in node.ChildNodes)
                        {
                            if (chilNode.Attributes != null && chilNode.Attributes["name"] != null)
                            {
                                Name = chilNode.Attributes["name"].Value.ToString();
                                URL = chilNode.InnerText.ToString();

                                if (!APIS.ContainsKey(Name))
                                {
                                    APIS.Add(Name, URL);
                                }
                            }
                        }
                        webApp.CSPAPI.APIS = APIS;
                    }

                   

                  
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    doc = null;
                }
                item.WebApp = webApp;

            }
        }

        /// <summary>
        /// Builds a fresh ProxyConfig from the children of the Proxy element and only then swaps it
        /// into item.Proxy. Any failure that is not caught per field, such as a missing Proxy
        /// element or a RemotPort that is not a number, is logged and leaves the earlier item.Proxy
        /// untouched.
        /// </summary>
        private void ReadProxyConfig()
        {


            lock (syncRoot)
            {
                ProxyConfig cfg = new ProxyConfig();
                XmlDocument doc = new XmlDocument();
                try
                {
                    doc.LoadXml(configString);
                    XmlElement rootNode = doc.DocumentElement; ;


                    // Every child is checked against every name, so for a repeated element the
                    // last one wins.
                    foreach (XmlNode node in rootNode.SelectSingleNode("Proxy").ChildNodes)
                    {
                       
                        if (String.Compare(node.Name, "BossService", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            cfg.BossService = node.InnerText;
                        }
                        if (String.Compare(node.Name, "RemotHost", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            cfg.RemotHost = node.InnerText;
                        }
                        // From here on the names are matched with the default culture-sensitive,
                        // case-sensitive comparison. So <remotport> is ignored, while <remothost>
                        // is still accepted above.
                        if (String.Compare(node.Name, "RemotPort") == 0)
                        {
                            cfg.RemotPort = Convert.ToInt32(node.InnerText);
                        }
                        if (String.Compare(node.Name, "HeartBeats") == 0)
                        {
                            cfg.HeartBeat = Convert.ToInt32(node.InnerText);
                        }
                        if (String.Compare(node.Name, "DomainRemoteHost") == 0)
                        {
                            cfg.DomainRemoteHost = Convert.ToString(node.InnerText);
                        }
                        if (String.Compare(node.Name, "DomainRemotPort") == 0)
                        {
                            cfg.DomainRemotePort = Convert.ToInt32(node.InnerText);
                        }
                        if (String.Compare(node.Name, "CommunicationType") == 0)
                        {
                            try
                            {
                                // Only the exact lowercase text "tcp", after trimming, selects
                                // TCP. "TCP" or any other value gives HTTP.
                                cfg.ComType = node.InnerText.Trim() == "tcp" ? CommunicationType.TCP : CommunicationType.HTTP;
                            }
                            catch (Exception e)
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                cfg.ComType = CommunicationType.TCP;
                            }

                        }
                        if (String.Compare(node.Name, "SocksPorxyHost") == 0)
                        {
                            try
                            {
                                cfg.SocksPorxyHost = Convert.ToString(node.InnerText);
                            }
                            catch (Exception e) {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                cfg.SocksPorxyHost = string.Empty;
                            }
                        }
                        if (String.Compare(node.Name, "SocksPorxyPort") == 0)
                        {
                            try
                            {
                                cfg.SocksPorxyPort = Convert.ToInt32(node.InnerText);
                            }
                            catch (Exception e)
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                cfg.SocksPorxyPort = 1080;
                            }
                        }
                        if (String.Compare(node.Name, "HttpPorxyHost") == 0)
                        {
                            try
                            {
                                cfg.HttpPorxyHost = Convert.ToString(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                cfg.HttpPorxyHost = string.Empty;
                            }
                        }
                        if (String.Compare(node.Name, "HttpPorxyPort") == 0)
                        {
                            try
                            {
                                cfg.HttpPorxyPort = Convert.ToInt32(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                cfg.HttpPorxyPort = 808;
                            }
                        }
                        if (String.Compare(node.Name, "PorxyUser") == 0)
                        {
                            try
                            {
                                cfg.SocksPorxyUser = Convert.ToString(node.InnerText);
                            }
                            catch(Exception e)
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                cfg.SocksPorxyUser=string.Empty;
                            }
                        }
                        if (String.Compare(node.Name, "PorxyPassword") == 0)
                        {
                            try
                            {
                                cfg.SocksPorxyPassword = Convert.ToString(node.InnerText);
                            }
                            catch (Exception e)
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);    
                                cfg.SocksPorxyPassword=string.Empty;
                            }
                        }
                    }


                    // Runs after the loop, so whatever the DomainRemoteHost and DomainRemotPort
                    // elements held is replaced by the plain host and port.
                    cfg.DomainRemoteHost = cfg.RemotHost;
                    cfg.DomainRemotePort = cfg.RemotPort;
                    item.Proxy = cfg;

                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
               
            }
        }

        /// <summary>
        /// Builds a new TPServerDTO from TPServer/Tplus plus runtime services, then stores it in
        /// the static item and lets GetTplusServerInfo override it with live host data. The local
        /// variable named item hides the static field, which is why the last two lines write
        /// ConfigManager.item explicitly.
        /// </summary>
        private void ReadLocalServerConfig(bool loadEnterprise =true)
        {

            // Called outside the try, so a failure to get build info propagates to LoadConfig and
            // nothing in this section is assigned.
            PatchBuildInfo buildInfo = ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>().GetPatchBuildInfo();
            TPServerDTO item = new TPServerDTO();

            lock (syncRoot)
            {
                XmlDocument doc = new XmlDocument();
                // LoadXml is also outside the try, so malformed XML propagates instead of being
                // logged here.
                doc.LoadXml(configString);
                XmlElement rootNode = doc.DocumentElement; ;
                try
                {

                    // If TPServer/Tplus is missing, SelectSingleNode returns null and the loop
                    // throws. The catch logs it, enterprise loading is skipped, and the mostly
                    // empty DTO is still assigned below.
                    foreach (XmlNode node in rootNode.SelectSingleNode("TPServer/Tplus").ChildNodes)
                    {
                        if (String.Compare(node.Name, "NativeHost", StringComparison.OrdinalIgnoreCase) == 0 && node != null)
                        {
                            item.NativeHost = node.InnerText;
                        }
                        if (String.Compare(node.Name, "NativePort", StringComparison.OrdinalIgnoreCase) == 0 && node != null)
                        {
                            item.NativePort = Convert.ToInt32(node.InnerText);
                        }
                        if (String.Compare(node.Name, "NativeAppName", StringComparison.OrdinalIgnoreCase) == 0 && node != null)
                        {
                            item.NativeAppName = Convert.ToString(node.InnerText);
                        }

                        if (String.Compare(node.Name, "NativeDomain", StringComparison.OrdinalIgnoreCase) == 0 && node != null)
                        {
                            item.NativeDomain = Convert.ToString(node.InnerText);
                        }
                        if (String.Compare(node.Name, "LoginUrl", StringComparison.OrdinalIgnoreCase) == 0 && node != null)
                        {
                            item.LoginUrl = Convert.ToString(node.InnerText);
                        }

                        if (String.Compare(node.Name, "HostRefresh", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                // If HostRefresh is not a number it falls back to 120, and
                                // Interval below falls back to 30.
                                item.HostRefresh = Convert.ToInt32(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                item.HostRefresh = 120;
                            }
                        }
                        if (String.Compare(node.Name, "Interval", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                item.Interval = Convert.ToInt32(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                item.Interval = 30;
                            }
                        }
                        if (String.Compare(node.Name, "IPReciver", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                item.IPReciver = Convert.ToString(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                item.IPReciver = "http://webapp.service.example/TPlus/api/v1/host";
                            }
                        }
                        if (String.Compare(node.Name, "IPReciver2", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                item.IPReciver2 = Convert.ToString(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                item.IPReciver2 = "http://webapp.service.example/TPlus2/api/v1/direct";
                            }
                        }
                        if (String.Compare(node.Name, "IPGetter", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                item.IPGetter = Convert.ToString(node.InnerText);
                            }
                            catch (Exception e) 
                            {
                                log.Error(e.Message);
                                log.Error(e.StackTrace);
                                item.IPReciver = "http://up.service.example/cloudapi/iprender.aspx";
                            }
                        }

                        //获取客户Key
                        try
                        {

                        
                        // The customer key lookup sits inside the loop, so it is made once per
                        // child element. With no children, Identifier stays unset.
                        ISystemRunTime iSystemRunTime = ServiceFactory.getService<ISystemRunTime>();
                        item.Identifier = iSystemRunTime.GetCustomerKey(); 

                        }
                        catch (Exception e) 
                        {
                            log.Error(e.Message);
                            log.Error(e.StackTrace);
                        }
                    }

                    // Enterprise and domain loading depend on database and domain services.
                    // loadEnterprise=false skips both, and GetTplusServerInfo still sets Domain
                    // afterwards.
                    if (loadEnterprise)
                    {
                        //AIO2.0账套修改为动态加载
                        item.Enterprise = GetEnterpriseInfo(buildInfo, rootNode);
                        item.Domain = GetDomainInfo();
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                    log.Error(ex.StackTrace);
                }
            }
            // This happens after the lock is released. ReadLocalServerConfig returns here even if
            // the parsing above failed.
            ConfigManager.item.TPServer = item;
            GetTplusServerInfo(ref ConfigManager.item);
        }

        /// <summary>
        /// Prefers the domain manager's dictionary, but only when it holds all three keys:
        /// lanmeriaUser, accessToken and domainAll. Otherwise it falls back to the TPServer/Domain
        /// element in the cached configString, with names matched case-sensitively. Port is set
        /// last, so any earlier exception leaves it unset. Errors are logged and a partly filled
        /// object is returned.
        /// </summary>
        public static TplusDomain GetDomainInfo()
        {
            TplusDomain domain = new TplusDomain();
            try
            {
                var domainReader = ServiceFactory.getService<IDomainManager>();
                Dictionary<string,string> domainInfo = domainReader.GetDomainInfor();
                if (domainInfo != null && domainInfo.Count > 0 && domainInfo.ContainsKey("lanmeriaUser") && domainInfo.ContainsKey("accessToken")&&domainInfo.ContainsKey("domainAll"))
                {
                    
                    domain.LanmeriaUser = domainInfo["lanmeriaUser"];
                    domain.Token = domainInfo["accessToken"];
                    domain.UserDomain = domainInfo["domainAll"];
                }
                else
                {
                    XmlDocument doc = new XmlDocument();
                    // This reads the static configString, so an empty string, meaning the config
                    // was never loaded, makes LoadXml throw. The catch then returns an empty
                    // domain.
                    doc.LoadXml(configString);
                    foreach (XmlNode node in doc.DocumentElement.SelectSingleNode("TPServer/Domain").ChildNodes)
                    {
                        if (String.Compare(node.Name, "UserDomain") == 0 && node != null)
                        {
                            domain.UserDomain = Convert.ToString(node.InnerText);
                        }
                        if (String.Compare(node.Name, "LanmeriaUser") == 0 && node != null)
                        {
                            domain.LanmeriaUser = Convert.ToString(node.InnerText);
                        }
                        if (String.Compare(node.Name, "Token") == 0 && node != null)
                        {
                            domain.Token = Convert.ToString(node.InnerText);
                        }
                    }
                }
                domain.Port = GetWebServerPort();
            }
            catch (Exception e) { log.Error(e.Message); log.Error(e.StackTrace); }
            return domain;
        }

        public static string GetWebServerPort()
        {
            var iSystemRunTime = ServiceFactory.getService<ISystemRunTime>();
            return iSystemRunTime.GetWebServerPort();
        }
        /// <summary>
        /// Takes the enterprise list from the database through GetOpendEnterpriseInfo. When that
        /// list is empty, including in every SaaS deployment, it falls back to the
        /// TPServer/Enterprises/Enterprise entries in the XML. Each fallback entry gets the product
        /// flag and versions from compInfo, and entries without an EntId are dropped.
        /// </summary>
        private List<EnterpriseInfo> GetEnterpriseInfo(PatchBuildInfo compInfo, XmlElement element)
        {
            List<EnterpriseInfo> entList = new List<EnterpriseInfo>();        
            // Blocks until the database session can be opened or 20 attempts have passed, so that
            // the account query below does not run against a server that is still starting.
            CheckDBServer();
            entList = GetOpendEnterpriseInfo(compInfo.PatchVersion);

            //如果获取账套信息为空则取默认值
            if (entList.Count < 1)
            {
                foreach (XmlNode node in element.SelectNodes("TPServer/Enterprises/Enterprise"))
                {
                    XmlNode childNode = null;
                    if (node != null)
                    {
                        EnterpriseInfo item = new EnterpriseInfo();

                        childNode = node.SelectSingleNode("EntId");
                        if (childNode != null)
                        {
                            item.EntId = childNode.InnerText;
                        }
                        childNode = node.SelectSingleNode("Token");
                        if (childNode != null)
                        {
                            item.Token = Convert.ToString(childNode.InnerText);
                        }
                        childNode = node.SelectSingleNode("AppKey");
                        if (childNode != null)
                        {
                            item.Appkey = Convert.ToString(childNode.InnerText);
                        }

                        item.TplusVersion = compInfo.CurrentProduct.ProductFlag;
                        item.TplusVersionNo = compInfo.PatchVersion;
                        item.ProductVersion = compInfo.ProductVersion;

                        if(!string.IsNullOrEmpty(item.EntId))
                        {
                            entList.Add(item);
                        }
                    }
                }
            }
            return entList;
        }
        /// <summary>
        /// Tries up to 20 times to open and immediately close a session, sleeping one second after
        /// each failure, so the worst case is about 20 seconds. On success, break runs the finally,
        /// which closes the session, and leaves the loop before the sleep. It never throws, so
        /// callers go on even when every attempt fails.
        /// </summary>
        public static void CheckDBServer()
        {
            bool connectSuccess = false;
            int index = 0;
            Ufida.T.EAP.Dal.DBSession sess = null;
            while (!connectSuccess && index < 20)
            {
                try
                {
                    index++;
                    sess = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
                    connectSuccess = true;
                    break;
                }
                catch (Exception e)
                {
                    connectSuccess = false;
                    log.Warn(e.Message);
                    log.Warn(e.StackTrace);
                }
                finally
                {
                    if (sess != null)
                    {
                        sess.close();
                    }
                }
                Thread.Sleep(1000);
            }
        }
        /// <summary>
        /// 获取开通账套信息
        /// </summary>
        /// <returns></returns>
        public List<EnterpriseInfo> GetOpendEnterpriseInfo(string version)
        {
            // A SaaS deployment returns an empty list, which makes the caller fall back to the
            // enterprises listed in the XML.
            TPDeployment.DeploymentType serverType = ServerConstants.GetDeploymentType();
            if (serverType == TPDeployment.DeploymentType.SaaS) //OutPremise
            {
                //在SaaS环境下，不再从数据库取账套列表信息，而是从数据库端取
                return new List<EnterpriseInfo>();
            }
            return GetEnterpriseInfo(version);
        }
        /// <summary>
        /// Maps each tuple from GetAccountOrgInfo to an EnterpriseInfo: Item1 becomes EntId, Item2
        /// Token and Item3 OrgUniqueInfo. Every entry shares the single appKey returned through
        /// ref. If the loop throws partway, the entries added so far are still returned after the
        /// error is logged.
        /// </summary>
        public List<EnterpriseInfo> GetEnterpriseInfo(string version)
        {
            string appKey = string.Empty;
            List<EnterpriseInfo> entList = new List<EnterpriseInfo>();
            try
            {
                List<Tuple<string, string, string>> entCollection = ServiceFactory.getService<ICSPService>().GetAccountOrgInfo(version, ref appKey);
                
                PatchBuildInfo compInfo = ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>().GetPatchBuildInfo();
               
                foreach (Tuple<string, string, string> ent in entCollection)
                {
                    EnterpriseInfo entInfo = new EnterpriseInfo();
                    entInfo.EntId = ent.Item1;
                    entInfo.Appkey = appKey;
                    entInfo.Token = ent.Item2;
                    entInfo.OrgUniqueInfo = ent.Item3;
                    entInfo.TplusVersion = compInfo.CurrentProduct.ProductFlag;
                    entInfo.TplusVersionNo = compInfo.PatchVersion;
                    entInfo.ProductVersion = compInfo.ProductVersion;
                    entList.Add(entInfo);
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
            return entList;
        }

        /// <summary>
        /// Replaces a host name in item.Proxy.RemotHost with its first DNS address. An IP literal
        /// is kept as it is. It makes up to five attempts with no delay between them. A null host
        /// fails TryParse, and Dns.GetHostEntry then throws, so it also ends up in the fallback.
        /// After five failures the fixed fallback host and port 8992 are applied.
        /// </summary>
        private void AnalyseRemoteHost(ref ConfigItem item)
        {
            log.Warn("Remoute SocketServer:" + item.Proxy.RemotHost + ":" + item.Proxy.RemotPort.ToString());

            IPAddress ip;
            bool sucess = false;
            for (int i = 5; !sucess && i > 0; i--)
            {
                try
                {
                    if (!IPAddress.TryParse(item.Proxy.RemotHost, out ip))
                    {
                        IPHostEntry ipe = Dns.GetHostEntry(item.Proxy.RemotHost);
                        item.Proxy.RemotHost = ipe.AddressList[0].ToString();
                    }
                    sucess = true;
                }
                catch (System.Net.Sockets.SocketException se)
                {
                    log.Error("item.Proxy.RemotHost:"+item.Proxy.RemotHost);
                    log.Error("Net ParseError NativeErrorCode:" + se.NativeErrorCode.ToString()+" "+se.Message);
                    log.Error("Net ParseError SocketErrorCode：" + se.SocketErrorCode.ToString()+" "+se.StackTrace);
                }
                catch (Exception ex)
                {
                    log.Error("item.RemotHost" + ex.GetType().ToString());
                    log.Error(ex.GetType());
                }
            }
            if (!sucess)
            {
                item.Proxy.RemotHost = "203.0.113.70";
                item.Proxy.RemotPort = 8992;
            }

        }
        /// <summary>
        /// Overrides the TPServer fields from the runtime's host info. host is applied only when
        /// non-empty and port whenever its key exists. LoginUrl is filled from url only when it is
        /// empty. Then Domain is reloaded through GetDomainInfo. The TPServer passed in must
        /// already be non-null, or the catch logs the failure and the final log line throws.
        /// </summary>
        public static void GetTplusServerInfo(ref ConfigItem communicateConfig)
        {

            
            try
            {
                ISystemRunTime iSystemService = ServiceFactory.getService<ISystemRunTime>();
                Dictionary<string, string> hostInfo = iSystemService.GetHostInfo();

                if (hostInfo.Count > 0)
                {
                    if (hostInfo.ContainsKey("host") && !string.IsNullOrEmpty(hostInfo["host"]))
                    {
                        communicateConfig.TPServer.NativeHost = hostInfo["host"];
                    }
                    if (hostInfo.ContainsKey("port"))
                    {
                        int port = Convert.ToInt32(hostInfo["port"]);
                        communicateConfig.TPServer.NativePort = port;
                    }
                    if (hostInfo.ContainsKey("url"))
                    {
                        if (communicateConfig.TPServer.LoginUrl.Length < 1)
                        {
                            communicateConfig.TPServer.LoginUrl = hostInfo["url"];
                        }
                        if (communicateConfig.TPServer.NativeAppName.Length < 1 && communicateConfig.TPServer.LoginUrl.Length>0)
                        {
                            string result = communicateConfig.TPServer.LoginUrl.Replace("\\", "/").Replace("http://", "");
                            int index = result.IndexOf("/");
                            string nativeApp = result.Substring(index + 1);
                            index = nativeApp.IndexOf("/");
                            string finalNativeApp = nativeApp.Substring(0, index);
                            communicateConfig.TPServer.NativeAppName = finalNativeApp;

                        }
                    }
                }
                communicateConfig.TPServer.Domain = GetDomainInfo();

            }
            catch (Exception e) {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
            log.Warn("communicateConfig.NativePort:" + communicateConfig.TPServer.NativePort.ToString());
        }
        /// <summary>
        /// 不读取域名信息，不读取token信息
        /// </summary>
        /// <param name="communicateConfig"></param>
        public static void GetTplusServerInfoWithNoDomainToken(ref ConfigItem communicateConfig)
        {


            try
            {
                
                ISystemRunTime iSystemService = ServiceFactory.getService<ISystemRunTime>();
                Dictionary<string, string> hostInfo = iSystemService.GetHostInfo();

                if (hostInfo.Count > 0)
                {
                    if (hostInfo.ContainsKey("host") && !string.IsNullOrEmpty(hostInfo["host"]))
                    {
                        communicateConfig.TPServer.NativeHost = hostInfo["host"];
                    }
                    if (hostInfo.ContainsKey("port"))
                    {
                        int port = Convert.ToInt32(hostInfo["port"]);
                        communicateConfig.TPServer.NativePort = port;
                    }
                    if (hostInfo.ContainsKey("url"))
                    {
                        if (communicateConfig.TPServer.LoginUrl.Length < 1)
                        {
                            communicateConfig.TPServer.LoginUrl = hostInfo["url"];
                        }
                        if (communicateConfig.TPServer.NativeAppName.Length < 1 && communicateConfig.TPServer.LoginUrl.Length > 0)
                        {
                            string result = communicateConfig.TPServer.LoginUrl.Replace("\\", "/").Replace("http://", "");
                            int index = result.IndexOf("/");
                            string nativeApp = result.Substring(index + 1);
                            index = nativeApp.IndexOf("/");
                            string finalNativeApp = nativeApp.Substring(0, index);
                            communicateConfig.TPServer.NativeAppName = finalNativeApp;

                        }
                    }
                }
                if (communicateConfig.TPServer.Domain == null)
                {
                    communicateConfig.TPServer.Domain = new TplusDomain();
                }
                communicateConfig.TPServer.Domain.Port = GetWebServerPort();

            }
            catch (Exception e)
            {
                log.Error(e.Message);
                log.Error(e.StackTrace);
            }
            log.Warn("communicateConfig.NativePort:" + communicateConfig.TPServer.NativePort.ToString());
        }
        /// <summary>
        /// Rebuilds the proxy section from the cached configString, not from the file on disk, and
        /// asks the BossService URL again. It then re-syncs the Domain* fields. Any runtime changes
        /// made to item.Proxy are lost, because ReadProxyConfig replaces the whole object.
        /// </summary>
        public ConfigItem RefreshRemotHostInfo()
        {
            ReadProxyConfig();
            GetServerAndPort();
            SetDomainRemoteHost();
            return item;
        }
        /// <summary>
        /// This copy is needed because ReadProxyConfig's own copy ran before GetServerAndPort
        /// changed the host and port.
        /// </summary>
        private void SetDomainRemoteHost()
        {
                item.Proxy.DomainRemoteHost = item.Proxy.RemotHost;
                item.Proxy.DomainRemotePort = item.Proxy.RemotPort;
        }
        /// <summary>
        /// 获取txt文件夹路径
        /// </summary>
        /// <returns></returns>
        public string GetNetFolder()
        {
            // Relies on item.WebApp having been filled in. For example, DataFolder "net" resolves
            // "Data\net\" against the application root, and that result is kept for the life of
            // the process.
            if (string.IsNullOrEmpty(path))
            {
                path = Constants.getAbsolutePath("Data\\" + item.WebApp.DataFolder + "\\");
            }
            return path;
        }
        /// <summary>
        /// 获取txt文件夹路径
        /// </summary>
        /// <returns></returns>
        public string GetNetFolder2()
        {
            // Uses the same folder with "bak" appended. For example, DataFolder "net" gives
            // "Data\netbak\", which is also cached once.
            if (string.IsNullOrEmpty(path2))
            {
                path2 = Constants.getAbsolutePath("Data\\" + item.WebApp.DataFolder + "bak\\");
            }
            return path2;
        }
    }
	
}
