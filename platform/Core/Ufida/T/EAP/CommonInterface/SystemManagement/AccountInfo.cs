namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    /// <summary>The account options, as the older callers ask for them.</summary>
    public interface AccountInfo
    {
        object GetAccountInfo(string sysId, string name);
    }
}
