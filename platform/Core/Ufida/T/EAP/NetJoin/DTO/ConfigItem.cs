/*
 * Serializable settings and report objects for the network-join channel: ConfigItem groups the
 * web-app, proxy, local-server and cloud-server sections, and TransmitObject extends it with a
 * communication type and domain details for the report. TPServer and CldServer start as empty
 * instances and TPServer.Enterprise as an empty list. WebApp, Proxy and every Domain property
 * start null, so readers must check them before use.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.NetJoin.DTO
{
    /// <summary>
    /// An enum field in a newly created object defaults to TCP (value 0), not NoneCommunication.
    /// </summary>
    public enum CommunicationType { TCP, HTTP, NoneCommunication }

    /// <summary>NetJoin 配置（NetJoinConfig.xml），及上报给云端的服务器地址</summary>
    [Serializable]
    public class ConfigItem
    {
        public bool IsCloudServer { get; set; }
        public bool IsDebug { get; set; }
        public WebAppConfig WebApp { get; set; }
        public ProxyConfig Proxy { get; set; }
        public TPServerDTO TPServer { get; set; } = new TPServerDTO();
        public CldServerConfig CldServer { get; set; } = new CldServerConfig();
        /// <summary>
        /// NativeHost, NativePort and LoginUrl also exist on TPServerDTO; the two sets are
        /// independent properties, so setting one copy does not change the other.
        /// </summary>
        public string NativeHost { get; set; }
        public int NativePort { get; set; }
        public string LoginUrl { get; set; }
        public bool CanDirectConnect { get; set; }
        public string CanConnectUrl { get; set; }
    }

    /// <summary>上报的数据：一批账套及本服务器的访问地址</summary>
    [Serializable]
    public class TransmitObject : ConfigItem
    {
        /// <summary>
        /// Separate from ProxyConfig.ComType; nothing here keeps the two in step.
        /// </summary>
        public CommunicationType ComType { get; set; }
        public string NativeAppName { get; set; }
        public string NativeDomain { get; set; }
        public TplusDomain Domain { get; set; }
    }

    /// <summary>云端：服务器登记库（AA_Project 所在数据源，空为控制库）</summary>
    [Serializable]
    public class CldServerConfig
    {
        public string DataBase { get; set; }
    }

    [Serializable]
    public class WebAppConfig
    {
        public string DataBase { get; set; }
        public string DataFolder { get; set; }
        public string DataHttp { get; set; }
        public string LightAppHost { get; set; }
        /// <summary>
        /// CSP is nested, so outside code names it WebAppConfig.CSP; its APIS dictionary has no
        /// initializer and starts null.
        /// </summary>
        public CSP CSPAPI { get; set; }

        [Serializable]
        public class CSP
        {
            public string Domain { get; set; }
            public Dictionary<string, string> APIS { get; set; }
        }
    }

    /// <summary>中转服务器（BossService 给出其地址）、心跳及代理</summary>
    [Serializable]
    public class ProxyConfig
    {
        public string BossService { get; set; }
        public string RemotHost { get; set; }
        public int RemotPort { get; set; }
        public int HeartBeat { get; set; }
        public string DomainRemoteHost { get; set; }
        public int DomainRemotePort { get; set; }
        public CommunicationType ComType { get; set; }
        public string SocksPorxyHost { get; set; }
        public int SocksPorxyPort { get; set; }
        public string SocksPorxyUser { get; set; }
        public string SocksPorxyPassword { get; set; }
        public string HttpPorxyHost { get; set; }
        public int HttpPorxyPort { get; set; }
    }

    /// <summary>本地 T+ 服务器：地址、上报地址、账套及域名</summary>
    [Serializable]
    public class TPServerDTO
    {
        public string NativeHost { get; set; }
        public int NativePort { get; set; }
        public string NativeAppName { get; set; }
        public string NativeDomain { get; set; }
        public string LoginUrl { get; set; }
        public int HostRefresh { get; set; }
        public int Interval { get; set; }
        public string IPReciver { get; set; }
        public string IPReciver2 { get; set; }
        public string IPGetter { get; set; }
        public string Identifier { get; set; }
        public string MAC { get; set; }
        public List<EnterpriseInfo> Enterprise { get; set; } = new List<EnterpriseInfo>();
        public TplusDomain Domain { get; set; }
    }

    [Serializable]
    public class EnterpriseInfo
    {
        public string EntId { get; set; }
        public string Token { get; set; }
        public string Appkey { get; set; }
        public string OrgUniqueInfo { get; set; }
        public string TplusVersion { get; set; }
        public string TplusVersionNo { get; set; }
        public string ProductVersion { get; set; }
    }

    [Serializable]
    public class TplusDomain
    {
        public string UserDomain { get; set; }
        public string LanmeriaUser { get; set; }
        public string Token { get; set; }
        public string Port { get; set; }
    }

    [Serializable]
    public class AppUserRelationDTO
    {
    }
}
