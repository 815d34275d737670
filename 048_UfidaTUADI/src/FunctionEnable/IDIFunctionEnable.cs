using Ufida.T.UA.DI.Cache;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.FunctionEnable
{
    /// <summary>
    /// Applies ledger settings to screen elements. Each operator takes one AbstractOperator and
    /// decides whether its own target needs setting.
    /// </summary>
    interface IDIFunctionEnable
    {
        /// <summary>
        /// 工具条是否需要设置
        /// </summary>
        void ToolBarOperator(AbstractOperator o);

        /// <summary>
        /// 列是否需要设置
        /// </summary>
        void ColumnOperator(AbstractOperator o);

        /// <summary>
        /// 菜单项是否需要设置
        /// </summary>
        void MenuOperator(AbstractOperator o);

        /// <summary>
        /// 单据头是否需要设置
        /// </summary>
        void VoucherOperator(AbstractOperator o);

        /// <summary>
        /// 单据表身是否需要设置
        /// </summary>
        void VoucherDetailsOperator(AbstractOperator o);

        /// <summary>
        /// 单据模板是否需要设置
        /// </summary>
        void VoucherDesignerOperator(AbstractOperator o);

        /// <summary>
        /// 过滤面板是否需要设置
        /// </summary>
        void SearchOperator(AbstractOperator o);
        /// <summary>
        /// Decides whether the print setup needs adjusting for the current ledger settings, like
        /// the other operators above.
        /// </summary>
        void PRTOperator(AbstractOperator o);
        /// <summary>
        /// 设置账套选项属性
        /// </summary>
        void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus);
    }
}
