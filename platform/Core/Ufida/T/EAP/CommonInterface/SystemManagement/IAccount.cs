namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    /// <summary>账套服务</summary>
    public interface IAccount
    {
        /// <summary>账套状态：0 过期，2 试用到期</summary>
        int GetAccountCurrentState(string dsName);
    }
}
