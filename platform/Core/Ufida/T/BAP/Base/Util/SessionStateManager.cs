using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.Base.Util
{
    /// <summary>Values of the caller's session: "UserInfo" is the current user.</summary>
    public static class SessionStateManager
    {
        public static T GetSession<T>(string key)
        {
            return key == "UserInfo" ? (T)(object)TPContext.Current.User : default(T);
        }
    }
}
