namespace Ufida.T.BAP.Base.SM.Interface
{
    /// <summary>账套选项（功能启用）的数据状态</summary>
    public enum DataStatus { EnableFunction, NoChange, Modify, AccountEnabled, Add, Added, AfterConn, BeforeModify, Close, DataInDB, Del, Deleted, Edit, Inner, InsertOrUpdateOrDeleteNormal, MigrationData, Modified, NoSet, NoUse, Notcustom, Remove, UI_ReadOnly, UnSetAble, Validate }
}

namespace Ufida.T.BAP.Base.AuditProcess.Interface
{
    /// <summary>单据类型审核设置的数据状态</summary>
    public enum DataStatus { UnSubmit, auditted }
}
