using System;
using System.Threading;
using Ufida.T.Stubs;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 037: the outside cloud tool its history-copy jobs (J105) call, as its stand-in. Input: `tctool port [log file]`
    /// (serve at http://127.0.0.1:port/ until killed; point the system option tctool at it).
    /// </summary>
    public static class Example037
    {
        public static void Run(string[] input)
        {
            CloudToolStandIn tool = new CloudToolStandIn(int.Parse(input[1]), input.Length > 2 ? input[2] : null).Start();
            Console.WriteLine("cloud tool (stand-in) at " + tool.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
