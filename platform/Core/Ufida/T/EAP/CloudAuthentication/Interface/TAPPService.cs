// Stand-in (037): the cloud patch catalogue (ITAPPService). The catalogue is not reachable here: it holds no patch of any number.
namespace Ufida.T.EAP.CloudAuthentication.Interface
{
    public class TAPPService : ITAPPService
    {
        /// <summary>No such patch here: no release notes and no publish date (the latest patch, ISystemRunTime.GetLatestPatchInfo, has none either).</summary>
        public Ufida.T.EAP.Aop.BackService.TAPPInfo GetTAppInfoByAppno(string appno) { return new Ufida.T.EAP.Aop.BackService.TAPPInfo { description = string.Empty, publishdate = string.Empty }; }
    }
}
