namespace Ufida.T.EAP.Domains
{
    /// <summary>The SQL the persister makes of an OqlCommand, without running it.</summary>
    public static class NewDTOSqlHelper
    {
        /// <summary>Fills cmd.ParsedSelectSql, ParsedFromSql and ParsedWhereSql and returns them joined.</summary>
        /// <summary>The select fields as the persister reads them (already in that form here).</summary>
        public static string GetStandSelectFieldOqlString(string selectedFields) { return selectedFields; }

        public static string getDeepSearchSql(DTO dto, OqlCommand cmd, bool includeDetail)
        {
            return new NewDTOPersister().GetSearchSql(dto, cmd);
        }
    }
}
