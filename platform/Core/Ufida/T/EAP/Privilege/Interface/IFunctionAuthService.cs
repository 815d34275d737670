/*
 * Declares creating function permissions with or without a cache refresh, deleting them by menu
 * code, and resetting the operation cache.
 */
using Ufida.T.EAP.Privilege.DTO;

namespace Ufida.T.EAP.Privilege.Interface
{
    /// <summary>功能权限服务。</summary>
    public interface IFunctionAuthService
    {
        void Create(FunctionAuthDTO auth);
        void CreateWithnotFreshCache(FunctionAuthDTO auth);
        void Delete(string menuCode);
        void ResetOperationCache();
    }
}
