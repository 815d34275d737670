namespace Ufida.T.BAP.BusinessApplication.DataAuth
{
    /// <summary>The data-permission SQL of a function's list: no data permission is set up here, so it is "1=1" (no restriction).</summary>
    public class DataAuthSqlBuilder
    {
        public string GetDataAuthSql(string sysId, string functionCode, string action) { return "1=1"; }
    }
}
