/*
 * Forwards retail-account requests to the cloud: one JSON-in, JSON-out call by interface name,
 * plus dynamic calls to upload or restore, delete and update a CC account.
 */
namespace Ufida.T.SM.Interface
{
    /// <summary>零售账套服务：对云端（TMS 等）的请求经它转发（SMRetailAccountService）。</summary>
    public interface ISMRetailAccountService
    {
        /// <summary>以 JSON 参数请求云端接口 interfaceName，交回答复 JSON</summary>
        string CCRequest(string interfaceName, string param);
        dynamic CCAccountCloudUploadRestore(params object[] args);
        dynamic DeleteCCAccount(params object[] args);
        dynamic UpdateCCAccount(params object[] args);
    }
}
