using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Upgrade.Interface;

namespace Ufida.T.SM.UIP
{
    // Compiled into 037: the calls 037 makes on the upgrade tool that 038's IUpgrade declares in one form only
    // (Upgrade(context)): the error comes back as an exception, so none is handed out here.
    internal static class UpgradeExtensions
    {
        public static void Upgrade(this IUpgrade upgrade, UpgradeContext context, out string error)
        {
            error = null;
            upgrade.Upgrade(context);
        }

        public static void UpgradeOperator(this IUpgrade upgrade, UpgradeContext context)
        {
            upgrade.Upgrade(context);
        }
    }
}
