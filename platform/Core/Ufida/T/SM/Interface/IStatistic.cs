namespace Ufida.T.SM.Interface
{
    /// <summary>
    /// 功能使用统计
    /// </summary>
    public interface IStatistic
    {
        void RecordAction(string funcID, string userName, string accNum);
        void RecordAction(string funcID, Ufida.T.EAP.DataStruct.Context.UserInfo user);
    }
}
