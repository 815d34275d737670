/*
 * Registers the distribution summary analysis report as an IDIFunctionEnable whose members all do
 * nothing, so enabling the option leaves this report's toolbar, menus, columns, search and print
 * settings as they are.
 */
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.FunctionEnable.STEnable.Report {
    /// <summary>
    /// 配货（汇总分析表）
    /// </summary>
    internal class DistributionSummaryAnalysisRptSTEnable : IDIFunctionEnable {
        #region 属性
        /// <summary>
        /// The initializer reads the "Stock" function flag from the current business context once,
        /// when an instance is constructed, not when a method is called.
        /// </summary>
        private bool isST = BusinessContext.Current.AccountInfo.IsFunctionEnable("Stock");

        #endregion
        public void ToolBarOperator(AbstractOperator o) {
        }
        public void ColumnOperator(AbstractOperator o) {
        }
        public void MenuOperator(AbstractOperator o) {
        }
        public void VoucherOperator(AbstractOperator o) {
        }
        public void VoucherDetailsOperator(AbstractOperator o) {
        }
        public void VoucherDesignerOperator(AbstractOperator o) {
        }
        public void SearchOperator(AbstractOperator o) {
        }
        public void PRTOperator(AbstractOperator o) {
        }

        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus) {
           
        }
    }
}
