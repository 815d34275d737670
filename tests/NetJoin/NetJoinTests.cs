/*
 * Integration tests for the net-join channel, the IP reporter and the cloud registry, and for
 * reading the site's NetJoin config. The constructor sets TPLUS_SitePath to data/008 under the
 * test binaries and registers a fixed ISystemRunTime that reports port 18992 and customer key c1.
 * It also gives each test a fresh temporary data folder, and Dispose removes the runtime
 * registration. The relay is static, so it starts once for the class and all tests share it. Each
 * test reads the relay's recorded auth command or its last reported payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Web.Script.Serialization;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.NetJoin.BE;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Utility;
using Ufida.T.SM.Interface;
using Xunit;

namespace Ufida.T.Tests.NetJoin
{
    /// <summary>J017, J018 against the stand-in relay (stubs/NetJoinRelay) with data/008/config/NetJoinConfig.xml; the relay answers as the local site too.</summary>
    public class NetJoinTests : IDisposable
    {
        /// <summary>
        /// Port 18992 is the one SiteRunTime reports as the web server port, and 18993 is the proxy
        /// port J017 expects in the loaded config; both point at this relay.
        /// </summary>
        private static readonly NetJoinRelay.Relay relay = new NetJoinRelay.Relay(18992, 18993).Start();

        /// <summary>
        /// Registered as ISystemRunTime in the constructor: default deployment type, web port
        /// 18992, empty host info and customer key c1. J017 expects c1 to appear in the relay's
        /// auth command as uuid.
        /// </summary>
        private class SiteRunTime : ISystemRunTime
        {
            public Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType GetDeploymentType() { return default(Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType); }
            public string GetWebServerPort() { return "18992"; }
            public Dictionary<string, string> GetHostInfo() { return new Dictionary<string, string>(); }
            public string GetCustomerKey() { return "c1"; }
        }

        public NetJoinTests()
        {
            Environment.SetEnvironmentVariable("TPLUS_SitePath", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "008"));
            ServiceFactory.Register(typeof(ISystemRunTime), new SiteRunTime());
            // xUnit builds a new instance for each test, so each test gets its own GUID-named
            // folder, and rows such as J018's AA_Project count never carry over between tests.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-008-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose()
        {
            // Clears the registration so later code that resolves ISystemRunTime does not get this
            // class's runtime.
            ServiceFactory.Register(typeof(ISystemRunTime), null);
        }

        [Fact]
        public void J017_the_channel_registers_and_passes_a_request_to_the_local_site()
        {
            ConfigItem config = ConfigManager.GetInstance().GetConfig();
            Assert.Equal("127.0.0.1:18993", config.Proxy.RemotHost + ":" + config.Proxy.RemotPort);
            TChannel channel = new TChannel("u1", "t1", "demo");
            channel.Open(ChannelType.TPLUS);
            // Polls up to 300 times at 100 ms (about 30 seconds) until the relay has recorded the
            // channel's auth command. The extra 300 ms lets the channel settle before a request is
            // passed through it.
            for (int i = 0; i < 300 && relay.AuthCommand == null; i++) Thread.Sleep(100);
            Thread.Sleep(300);
            Assert.Contains("\"uuid\":\"c1\"", relay.AuthCommand);
            // relay.Pass sends a raw HTTP request through the channel; the reply shows the site
            // received the path under /tplus with body a=1.
            Assert.Contains("site: POST /tplus/api/x a=1", relay.Pass("POST /api/x HTTP/1.1\r\nContent-Type: text/plain\r\n\r\na=1"));
            // RefreshConfig is called on the open channel, and the channel must still report
            // Opened afterwards.
            channel.RefreshConfig();
            Assert.True(channel.Opened());
            channel.Close();
        }

        [Fact]
        public void J018_the_reported_address_lands_in_the_cloud_registry()
        {
            // The enterprise id contains an apostrophe and goes through SendData, SetHost and
            // GetHost; the lookup must still find it.
            List<EnterpriseInfo> ents = new List<EnterpriseInfo> { new EnterpriseInfo { EntId = "E'1", TplusVersion = "T+", TplusVersionNo = "18", ProductVersion = "18" } };
            Assert.Equal("true", new IPReporter().SendData(ents));
            // The last payload the relay recorded is the one SendData just posted; it deserializes
            // as a ConfigItem.
            ConfigItem reported = new JavaScriptSerializer().Deserialize<ConfigItem>(relay.Reported[relay.Reported.Count - 1]);
            IPRecive registry = new IPRecive();
            // SetHost runs twice for the same enterprise, the second time with port 81. GetHost
            // returning 81 and the single AA_Project row show that the second call updated the
            // entry and added none.
            registry.SetHost(reported);
            reported.NativePort = 81;
            registry.SetHost(reported);
            ConfigItem found = registry.GetHost(new ConfigItem { TPServer = new TPServerDTO { Enterprise = ents } });
            Assert.Equal(81, found.NativePort);
            Assert.True(found.CanDirectConnect);
            Assert.Equal(1L, DBSessionFactory.getUserCtrlTranSession().findValue("select count(*) from AA_Project"));
        }

        [Fact]
        public void The_reported_port_is_the_configured_site_s_port()
        {
            // With the tplussite option set to an https URL on 8443, the reported host and port
            // come from that URL (tplus.example:8443), not from the runtime's 18992.
            new Ufida.T.SM.Service.SystemOptionService().Update("tplussite", "https://tplus.example:8443/tplus/");
            List<EnterpriseInfo> ents = new List<EnterpriseInfo> { new EnterpriseInfo { EntId = "E2", TplusVersion = "T+", TplusVersionNo = "18", ProductVersion = "18" } };
            Assert.Equal("true", new IPReporter().SendData(ents));
            ConfigItem reported = new JavaScriptSerializer().Deserialize<ConfigItem>(relay.Reported[relay.Reported.Count - 1]);
            Assert.Equal("tplus.example:8443", reported.NativeHost + ":" + reported.NativePort);
        }

        [Fact] // outside a web request (not a Market deployment) the configured native domain is reported
        public void The_reported_domain_is_the_configured_one()
        {
            List<EnterpriseInfo> ents = new List<EnterpriseInfo> { new EnterpriseInfo { EntId = "E3", TplusVersion = "T+", TplusVersionNo = "18", ProductVersion = "18" } };
            Assert.Equal("true", new IPReporter().SendData(ents));
            // The same recorded payload also deserializes as TransmitObject, which carries
            // NativeDomain.
            Assert.Equal("site.example", new JavaScriptSerializer().Deserialize<TransmitObject>(relay.Reported[relay.Reported.Count - 1]).NativeDomain);
        }

        [Fact] // the config file (Debug 1) has a WebApp element without LightAppHost or CSP/Domain
        public void A_WebApp_element_without_LightAppHost_is_read()
        {
            WebAppConfig webApp = ConfigManager.GetInstance().GetConfig().WebApp;
            Assert.Equal("http://127.0.0.1:18992/data/", webApp.DataHttp);
            Assert.Equal("http://127.0.0.1:18992/log", webApp.CSPAPI.APIS["log"]);
        }

        [Fact] // the config file has a blank line before <Proxy>
        public void A_blank_line_in_the_config_file_keeps_what_follows_it()
        {
            Assert.Equal("http://127.0.0.1:18992/boss", ConfigManager.GetInstance().GetConfig().Proxy.BossService);
        }

        [Fact]
        public void Private_and_loopback_addresses_are_inner()
        {
            Assert.True(IPReporter.IsInnerIP("172.20.1.1") && IPReporter.IsInnerIP("127.0.0.1"));
            Assert.False(IPReporter.IsInnerIP("172.32.0.1"));
        }
    }
}
