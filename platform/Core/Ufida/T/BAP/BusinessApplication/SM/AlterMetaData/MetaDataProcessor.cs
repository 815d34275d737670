using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.BAP.BusinessApplication.SM.AlterMetaData
{
    /// <summary>An account's metadata switch: the option of that name in eap_accInformation (null when unset).</summary>
    public static class MetaDataProcessor
    {
        public static string GetProperty(string sysId, string name)
        {
            return ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(sysId, name).Value;
        }
    }
}
