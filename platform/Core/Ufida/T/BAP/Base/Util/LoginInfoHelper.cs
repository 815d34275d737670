using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.Base.Util
{
    /// <summary>The logged-in user of the call.</summary>
    public static class LoginInfoHelper
    {
        public static string GetUserID() { return TPContext.Current.User.UserID; }
    }
}
