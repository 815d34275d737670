/*
 * Implements IDIFunctionEnable for reports with every member virtual and empty, so a report
 * enabler can derive from it and override only the operator hooks or the Operate step it needs.
 * Any member a subclass leaves alone does nothing.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable {
    /// <summary>
    /// 报表属性
    /// </summary>
    public class AbstractREFunctionEnableForReport : IDIFunctionEnable {
        public virtual void ToolBarOperator(AbstractOperator o) {

        }

        public virtual void ColumnOperator(AbstractOperator o) {

        }

        public virtual void MenuOperator(AbstractOperator o) {

        }

        public virtual void VoucherOperator(AbstractOperator o) {

        }

        public virtual void VoucherDetailsOperator(AbstractOperator o) {

        }

        public virtual void VoucherDesignerOperator(AbstractOperator o) {

        }

        public virtual void SearchOperator(AbstractOperator o) {

        }

        public virtual void PRTOperator(AbstractOperator o) {

        }   

        /// <summary>
        /// The base Operate ignores both the account option and the data status, so an override has
        /// no base behaviour to call first.
        /// </summary>
        public virtual void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            
        }
    }
}
