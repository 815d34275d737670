namespace Ufida.T.BAP.BusinessApplication.DataAuth
{
    /// <summary>The data-permission SQL of a function's list: no data permission is set up here, so it is "" (no restriction).</summary>
    public class DataAuthSqlBuilder
    {
        public string GetDataAuthSql(string sysId, string functionCode, string action) { return ""; }
    }
}
