using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public static class NetCommunicationHelper
    {
        /// <summary>Whether the host answers a ping within a second.</summary>
        public static bool PingHost(string host)
        {
            try
            {
                return new Ping().Send(host, 1000).Status == IPStatus.Success;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool VerifyNetWork(string server)
        {
            return PingHost(server);
        }

        /// <summary>Runs a command line through cmd.exe and waits for it.</summary>
        public static void RunCmd(string cmd)
        {
            Process.Start(new ProcessStartInfo("cmd.exe", "/c " + cmd) { UseShellExecute = false, CreateNoWindow = true }).WaitForExit();
        }
    }
}
