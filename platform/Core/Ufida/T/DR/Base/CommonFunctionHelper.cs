namespace Ufida.T.DR.Base
{
    /// <summary>The data-permission filters of the member module: no row permission is set up here, so each filter lets all rows through.</summary>
    public static class CommonFunctionHelper
    {
        /// <summary>The OQL filter on members the user may see ("" for all).</summary>
        public static string GetMemberDTOAuth() { return ""; }

        /// <summary>The SQL filter on the archive rows of the given kind the user may see ("" for all).</summary>
        public static string GetRowAuth(string archivesID) { return ""; }
    }
}
