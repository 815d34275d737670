/*
 * Declares a stock request enabler for the StdIERP edition in which every operator hook and
 * Operate are empty. Applying it adds no toolbar, menu, privilege, designer or print entries and
 * changes no metadata.
 */
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.SM;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.DI.FunctionEnable.StdIERPEnable.Voucher
{
    public class StockRequestStdIERPEnable : IDIFunctionEnable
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
        /// <summary>
        /// Operate reads neither the account option nor the data status, so it behaves the same for
        /// migration runs and regular runs.
        /// </summary>
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }
    }
}
