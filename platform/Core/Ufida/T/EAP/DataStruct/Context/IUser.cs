namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>The logged-in user as services see it (UserInfo).</summary>
    public partial interface IUser
    {
        string UserID { get; }
        string UserName { get; }
        string AccountNum { get; }
        string DataSource { get; }
        string ClientType { get; }
        bool IsLogin { get; }
    }
}

namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>The user's current marketing organization.</summary>
    [System.Serializable]
    public class MarketOrg
    {
        public string ID { get; set; }
    }
}
