// Stand-in (037): platform types of Ufida.T.EAP.NetJoin.Interface that 037 calls; only the members it calls.
using System;
using System.Net;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Logging;
using Ufida.T.Platform;

namespace Ufida.T.EAP.NetJoin.Interface
{
    public interface INetJoinIPReporter
    {
        void IPReporting();
        bool CheckNetWork(string url = null, int timeout = -1);
    }

    /// <summary>
    /// 联网检查（plainest form）: an address is reachable when it gives any HTTP answer; without an address the
    /// site of this machine is asked (setting NetCheckUrl, default http://127.0.0.1:WebPort/tplus/).
    /// The address report itself is 008's (IPReporter): here it is logged.
    /// </summary>
    public class NetJoinIPReporter : INetJoinIPReporter
    {
        public void IPReporting()
        {
            LogManager.GetLogger("NetJoin").Info("IPReporting");
        }

        public bool CheckNetWork(string url = null, int timeout = -1)
        {
            try
            {
                WebRequest request = WebRequest.Create(url ?? Settings.Get("NetCheckUrl", "http://127.0.0.1:" + ServerConstants.WebPort + "/tplus/"));
                request.Timeout = timeout > 0 ? timeout : 10000;
                request.GetResponse().Close();
                return true;
            }
            catch (WebException ex)
            {
                return ex.Response != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
