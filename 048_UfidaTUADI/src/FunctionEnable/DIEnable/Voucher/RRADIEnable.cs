/*
 * Implements IDIFunctionEnable directly, with empty hooks except Operate. Unless the option is
 * UnSetAble, Operate updates menu visibility and then control names through
 * RRAFunctionEnableHelper.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
    public class RRADIEnable : IDIFunctionEnable
    {
        #region IDIFunctionEnable 成员
        public void ToolBarOperator(AbstractOperator o)
        {
        }

        public void ColumnOperator(AbstractOperator o)
        {
        }

        public void MenuOperator(AbstractOperator o)
        {
        }

        public void VoucherOperator(AbstractOperator o)
        {
        }

        public void VoucherDetailsOperator(AbstractOperator o)
        {
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {
        }

        public void SearchOperator(AbstractOperator o)
        {
        }

        public void PRTOperator(AbstractOperator o)
        {
        }

        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // UnSetAble returns before either helper runs, leaving menus and control names as they
            // were.
            if (dataStatus == DataStatus.UnSetAble)
            {
                return;
            }

            // Visibility is always set before the control names, on every call that gets past the
            // guard.
            RRAFunctionEnableHelper.SetRRAMenuVisibility();
            RRAFunctionEnableHelper.SetRRAControlName();
        }
        #endregion
    }
}
