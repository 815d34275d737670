// The list column settings as 037 names them (global namespace, compiled into 037): the platform's column settings.
internal static class ColumnSetHelp
{
    public static string GetSortClauseFromColumnSet(string userName, string columnSetName, bool useDefault)
    {
        return new Ufida.T.EAP.BE.ColumnSetBE().GetSortClauseFromColumnSet(userName, columnSetName);
    }

    public static string GetSelectFieldsByColumnSet(string dtoName, string columnSetId, string businessCode)
    {
        return Ufida.T.EAP.Data.ColumnSetHelp.GetSelectFieldsByColumnSet(dtoName, columnSetId, businessCode);
    }
}
