using System;
using System.Threading;
using Ufida.T.Stubs;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 057: the TMS stand-in (stubs/TmsStandIn) that 057's TMSHelper reaches through the retail-account service (J208, whose
    /// start is the web app's REST service lanmeria.WL.TMSApi): serves the JSON files of a folder on 127.0.0.1 until killed;
    /// the web app finds it by the setting TmsServer. Input: &lt;folder&gt; &lt;port&gt;
    /// </summary>
    public static class Example057
    {
        public static void Run(string[] input)
        {
            using (TmsStandIn tms = new TmsStandIn(input[0], int.Parse(input[1])))
            {
                Console.WriteLine("TMS stand-in at http://127.0.0.1:" + tms.Port + "/ serving " + input[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
