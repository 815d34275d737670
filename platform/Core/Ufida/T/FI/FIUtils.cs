using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.FI
{
    public static class FIUtils
    {
        /// <summary>The ID of the current user's marketing organ ("" without one).</summary>
        public static string GetMarketingOrganId()
        {
            UserInfo user = TPContext.Current.User;
            return user != null && user.CurrentMarketOrg != null ? user.CurrentMarketOrg.ID : string.Empty;
        }
    }
}
