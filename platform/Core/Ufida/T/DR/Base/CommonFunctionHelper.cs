namespace Ufida.T.DR.Base
{
    /// <summary>The data-permission filters of the member module: no row permission is set up here, so each filter lets all rows through.</summary>
    public static class CommonFunctionHelper
    {
        /// <summary>The OQL filter on members the user may see ("" for all).</summary>
        public static string GetMemberDTOAuth() { return ""; }

        /// <summary>The SQL filter on the archive rows of the given kind the user may see ("" for all).</summary>
        public static string GetRowAuth(string archivesID) { return ""; }

        /// <summary>Joins two OQL conditions with "and" (an empty one drops out).</summary>
        public static string JoinOql(string oql1, string oql2)
        {
            if (string.IsNullOrWhiteSpace(oql1)) return oql2;
            return string.IsNullOrWhiteSpace(oql2) ? oql1 : "(" + oql1 + ") and (" + oql2 + ")";
        }

        /// <summary>The store the current user works in (none is bound to a user here).</summary>
        public static string GetStoreID() { return ""; }

        public static string GetResourceValue(System.Exception ex) { return ex.Message; }

        public static string GetResourceValue(string key) { return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue("ErrorInfo", key); }
    }
}
