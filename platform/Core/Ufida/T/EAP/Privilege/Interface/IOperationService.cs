/*
 * Declares creating and deleting a menu's operations without refreshing the cache, with a separate
 * cache reset.
 */
using Ufida.T.EAP.Privilege;

namespace Ufida.T.EAP.Privilege.Interface
{
    /// <summary>菜单下的操作（按钮）服务。</summary>
    public interface IOperationService
    {
        void CreateWithnotFreshCache(BusOperationDTO operation, string menuCode, string operationName);
        void DeleteWithnotFreshCache(string menuCode);
        void ResetOperationCache();
    }
}
