/*
 * Declares a lookup that returns a progress message for an account name.
 */
namespace Ufida.T.SM.Upgrade.Interface
{
    public interface IGetUpgradeProgressMessage
    {
        string GetUpgradeProgressMessage(string accountName);
    }
}
