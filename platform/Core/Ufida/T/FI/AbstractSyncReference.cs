namespace Ufida.T.FI
{
    /// <summary>参照同步的基类，按 056 引用的命名空间（同 BAP 的 AbstractSyncReference）。</summary>
    public class AbstractSyncReference : Ufida.T.BAP.BusinessApplication.Util.SyncReference.AbstractSyncReference
    {
    }
}
