/*
 * The serializable answer from IAllowAnUpgrade.Check holds a permission flag and a message. They
 * are false and null until an implementer sets them.
 */
using System;

namespace Ufida.T.SM.Upgrade.Interface
{
    [Serializable]
    public sealed class AllowAnUpgradeResult
    {
        private bool isAllow;

        public bool IsAllow
        {
            get { return isAllow; }
            set { isAllow = value; }
        }

        private string allowMessage;

        public string AllowMessage
        {
            get { return allowMessage; }
            set { allowMessage = value; }
        }
    }
}
