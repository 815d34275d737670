/*
 * Defines the contract for an upgrade tool that the platform drives. It runs the upgrade from a
 * context, reports product details for a data source name, reports its progress state, and rejects
 * a version by throwing.
 */
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.Upgrade.Interface
{
    /// <summary>
    /// 定义待升级的升级工具，接口
    /// </summary>
    public interface IUpgrade
    {
        void Upgrade(UpgradeContext context);

        ProductUpgradeInfo GetProductInfo(string dsName);

        UpgradeProcessState GetUpgradeState();

        /// <summary>
        /// 在升级版本过程中，平台会调用这个方法。在这个方法内，业务方先做一些业务上的验证，如果不能升级，直接抛出异常。
        /// 如果在升级过程中，发生了异常，业务方需要回滚已经执行过的语句，例如OpenXMauthentication表中，已经更改了服务器号，那么会回滚。
        /// </summary>
        void VersionCheck();

    }
}
