/*
 * Posts a JSON string to a remote HTTP endpoint and returns the reply text. The base address is
 * read from the TmsServer setting on each call. Three account operations are forwarded to an
 * object that ServiceStandIn.Create builds for the same interface.
 */
using System.Net;
using System.Text;
using Ufida.T.Platform;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 零售账套服务：CCRequest 把 JSON 参数 POST 给云端（TMS）的接口 interfaceName，交回答复；云端地址取设置 TmsServer
    /// （默认 http://127.0.0.1:8090/，测试与运行时指向 stubs 的 TmsStandIn）。其余的问题由服务替身回答。
    /// </summary>
    public class SMRetailAccountService : ISMRetailAccountService
    {
        private readonly ISMRetailAccountService standIn = (ISMRetailAccountService)Ufida.T.Stubs.ServiceStandIn.Create(typeof(ISMRetailAccountService));

        public string CCRequest(string interfaceName, string param)
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json;charset=UTF-8";
                // Trailing slashes are trimmed from the base address, so interfaceName must start
                // with '/' for the joined address to be valid. A failed request throws from
                // UploadString.
                return client.UploadString(Settings.Get("TmsServer", "http://127.0.0.1:8090/").TrimEnd('/') + interfaceName, param);
            }
        }

        public dynamic CCAccountCloudUploadRestore(params object[] args) { return standIn.CCAccountCloudUploadRestore(args); }
        public dynamic DeleteCCAccount(params object[] args) { return standIn.DeleteCCAccount(args); }
        public dynamic UpdateCCAccount(params object[] args) { return standIn.UpdateCCAccount(args); }
    }
}
