using System;
using System.Collections.Generic;
using System.Threading;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Stubs;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 037: the outside cloud tool its history-copy and restore jobs (J105) call, as its stand-in. Input: `tctool port [log file]`
    /// (serve at http://127.0.0.1:port/ until killed; point the system option tctool at it).
    /// J118: the print-template designer's part (the host, not in the repo): `printtemplate <data folder> <data source> <template id>...`
    /// raises the template delete app event for each template, as the designer does before deleting it, and prints the AllowDelete
    /// that the handlers (037's DeletePrintTemplateAppHandler, over the account's voucher message rules) leave.
    /// </summary>
    public static class Example037
    {
        public static void Run(string[] input)
        {
            if (input[0] == "printtemplate")
            {
                DBSessionFactory.UseDataFolder(input[1]);
                TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = input[2], IsLogin = true });
                for (int i = 3; i < input.Length; i++)
                {
                    Dictionary<string, object> data = new Dictionary<string, object> { { "PrintTemplateID", input[i] } };
                    AppEventBus.Raise(null, new AppEventArgs { Data = data });
                    object allow;
                    Console.WriteLine(input[i] + " AllowDelete=" + (data.TryGetValue("AllowDelete", out allow) ? allow : "(not set)"));
                }
                return;
            }
            CloudToolStandIn tool = new CloudToolStandIn(int.Parse(input[1]), input.Length > 2 ? input[2] : null).Start();
            Console.WriteLine("cloud tool (stand-in) at " + tool.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
