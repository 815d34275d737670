/*
 * Declares ISysUpgrade, whose SysUpgrade method receives a serializable context with the begin and
 * end TongVersion of a system upgrade. Neither value is checked, and nothing requires begin to
 * precede end.
 */
using System;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.Upgrade.Interface
{
    [Serializable]
    public sealed class SysUpgradeContext
    {
        private TongVersion beginVersion;

        public TongVersion BeginVersion
        {
            get { return beginVersion; }
            set { beginVersion = value; }
        }
        private TongVersion endVersion;

        public TongVersion EndVersion
        {
            get { return endVersion; }
            set { endVersion = value; }
        }
    }

    //待升级的升级工具，接口
    public interface ISysUpgrade
    {
        void SysUpgrade(SysUpgradeContext context);
    }

}
