/*
 * Clear-operation hook for this module, derived from AccountClearBaseOperator; its constructor and
 * both the pre-clear and after-clear overrides only defer to the base class.
 */
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.DI.AccountOption
{
    public class DIClearOperator : AccountClearBaseOperator
    {
        public DIClearOperator()
            : base()
        {
        }

        public override bool PreClearOperator()
        {
            return base.PreClearOperator();
        }

        public override bool AfterClearOperator()
        {
            return base.AfterClearOperator();
        }
    }
}
