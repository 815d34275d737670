/*
 * Declares clearing the privilege cache, for a named data source or without one.
 */
namespace Ufida.T.EAP.Privilege.Interface
{
    /// <summary>权限缓存</summary>
    public partial interface IPrivilegeCacheService
    {
        void ClearPrivilegeCache(string dsName);
        void ClearPrivilegeCache();
    }
}
