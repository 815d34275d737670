namespace Ufida.T.BAP.Base.Context
{
    /// <summary>A function's data permissions: no data permission is set up here, so every filter is "1=1" (no restriction).</summary>
    public class PrivilegeManagerBase
    {
        public virtual string GetDataAuthSql(string dtoName) { return "1=1"; }
    }

    public class DefaultPrivilegeManager : PrivilegeManagerBase
    {
        public DefaultPrivilegeManager(string functionCode) { }
    }
}
