/*
 * Ties the "Sum" toolbar button on DI1015 to the "PS" function switch, then has
 * RRAFunctionEnableHelper adjust menu visibility and control names; only Operate does any work,
 * and every operator hook is empty.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.FunctionEnable.PSEnable.Voucher
{
    public class RRAPSEnable : IDIFunctionEnable
    {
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
            bool stockoption = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            // Visibility follows the switch directly on each Operate call: the button is shown
            // when "PS" is enabled and hidden otherwise.
            MetaDataProcessor.SetToolBarButtonVisibility(new List<string>() { "DI1015:2:Sum;" }, stockoption);
            RRAFunctionEnableHelper.SetRRAMenuVisibility();
            RRAFunctionEnableHelper.SetRRAControlName();
        }
    }
}
