namespace Ufida.T.EAP.Dict
{
    /// <summary>Database kinds; the code spells SQL Server three ways, all one value.</summary>
    public enum DBType
    {
        MsSqlserver, MSSqlServer = MsSqlserver, MSSQL = MsSqlserver, DB2, Oracle, ACCESS
    }
}
