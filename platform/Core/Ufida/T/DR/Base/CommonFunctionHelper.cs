namespace Ufida.T.DR.Base
{
    /// <summary>The data-permission filters of the member module: no row permission is set up here, so each filter lets all rows through.</summary>
    public static class CommonFunctionHelper
    {
        /// <summary>The OQL filter on members the user may see ("" for all).</summary>
        public static string GetMemberDTOAuth() { return ""; }

        /// <summary>The SQL filter on the archive rows of the given kind the user may see ("" for all).</summary>
        public static string GetRowAuth(string archivesID) { return ""; }

        /// <summary>The join that limits a field to the archive rows the user may see ("" for all).</summary>
        public static string GetArchivesAuth(string field, string archivesID) { return ""; }

        /// <summary>The accounts a scheduled member job runs for (all accounts in use here: the module classes are not kept per account).</summary>
        public static Ufida.T.EAP.Data.UFTable GetDRScheduleAccount(System.Collections.Generic.List<string> classIdentList)
        {
            return Ufida.T.EAP.Dal.DBSessionFactory.getDBSession(Ufida.T.EAP.Dal.DBSessionFactory.SystemDataSource).findTable("select cAcc_Num from EAP_Account where cState in (1,2)");
        }

        /// <summary>The id of the settle style of that code.</summary>
        public static string GetSettleIDByCode(string code)
        {
            return System.Convert.ToString(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from AA_SettleStyle where code=@code", new System.Data.SqlClient.SqlParameter("@code", code)));
        }

        /// <summary>Joins two OQL conditions with "and" (an empty one drops out).</summary>
        public static string JoinOql(string oql1, string oql2)
        {
            if (string.IsNullOrWhiteSpace(oql1)) return oql2;
            return string.IsNullOrWhiteSpace(oql2) ? oql1 : "(" + oql1 + ") and (" + oql2 + ")";
        }

        /// <summary>The store the current user works in (none is bound to a user here).</summary>
        public static string GetStoreID() { return ""; }

        /// <summary>Throws the error of that key when the code stands more than once in the table (another voucher took it).</summary>
        public static void CheckVoucherCode(string table, string code, string where, string errorKey)
        {
            object count = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from " + table + " where code=@code" + (string.IsNullOrEmpty(where) ? "" : " and " + where), new System.Data.SqlClient.SqlParameter("@code", code));
            if (System.Convert.ToInt32(count) > 1) throw new Ufida.T.EAP.ErrorInfo.BusinessException(GetResourceValue(errorKey));
        }

        public static string GetResourceValue(System.Exception ex) { return ex.Message; }

        public static string GetResourceValue(string key) { return Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue("ErrorInfo", key); }
    }
}
