using System;
using System.Collections.Generic;
using System.Threading;
using System.Web.Script.Serialization;
using Ufida.T.EAP.NetJoin.BE;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Utility;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 008: against the stand-in relay (stubs/NetJoinRelay, HTTP 18992, tunnel 18993): load the tunnel
    /// configuration, open a channel and pass a request through it to the local site (J017); report the
    /// server's address for an enterprise and keep it in the cloud side's registry (J018).
    /// Input: the site folder holding config/NetJoinConfig.xml, the request path, the enterprise id.
    /// The local site is the web server at the WebPort setting (the stand-in answers as site at 18992).
    /// </summary>
    public static class Example008
    {
        public static void Run(string[] input)
        {
            Environment.SetEnvironmentVariable("TPLUS_SitePath", input[0]);
            if (Environment.GetEnvironmentVariable("TPLUS_WebPort") == null) Environment.SetEnvironmentVariable("TPLUS_WebPort", "18992");
            using (NetJoinRelay.Relay relay = new NetJoinRelay.Relay(18992, 18993).Start())
            {
                ConfigItem config = ConfigManager.GetInstance().GetConfig();
                Console.WriteLine("J017 config: relay " + config.Proxy.RemotHost + ":" + config.Proxy.RemotPort + ", site " + config.TPServer.NativeHost + ":" + config.TPServer.Domain.Port + "/" + config.TPServer.NativeAppName);
                TChannel channel = new TChannel("u1", "t1", "demo");
                channel.Open(ChannelType.TPLUS);
                for (int i = 0; i < 50 && relay.AuthCommand == null; i++) Thread.Sleep(100);
                Thread.Sleep(300);
                Console.WriteLine("J017 registered: " + relay.AuthCommand);
                Console.WriteLine("J017 relayed GET " + input[1] + " ->\n" + relay.Pass("GET " + input[1] + " HTTP/1.1\r\n\r\n"));
                channel.RefreshConfig();
                Console.WriteLine("J017 opened: " + channel.Opened());
                channel.Close();

                List<EnterpriseInfo> ents = new List<EnterpriseInfo> { new EnterpriseInfo { EntId = input[2], TplusVersion = "T+", TplusVersionNo = "18.3", ProductVersion = "18.3" } };
                Console.WriteLine("J018 SendData: " + new IPReporter().SendData(ents));
                Console.WriteLine("J018 relay got: " + relay.Reported[0]);
                ConfigItem reported = new JavaScriptSerializer().Deserialize<ConfigItem>(relay.Reported[0]);
                IPRecive registry = new IPRecive();
                registry.SetHost(reported);
                ConfigItem found = registry.GetHost(new ConfigItem { TPServer = new TPServerDTO { Enterprise = ents } });
                Console.WriteLine("J018 GetHost " + input[2] + ": " + found.NativeHost + ":" + found.NativePort + " " + found.LoginUrl + " direct=" + found.CanDirectConnect);
            }
        }
    }
}
