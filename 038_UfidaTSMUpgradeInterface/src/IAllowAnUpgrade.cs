/*
 * Declares a check that turns an upgrade query into an allow-or-refuse result.
 */
namespace Ufida.T.SM.Upgrade.Interface
{
    //待升级的检查组件，接口
    public interface IAllowAnUpgrade
    {
        AllowAnUpgradeResult Check(AllowAnUpgradeQuery query);
    }
}
