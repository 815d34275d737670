/*
 * Binds the DI15 voucher code to the StockRequestVoucher name. The toolbar, column, voucher and
 * details hooks forward to AbstractDIFunctionEnable unchanged. The menu, designer, search, print
 * and Operate hooks are empty overrides that suppress whatever the base would do. The class has
 * default internal access, so it is visible only within its assembly.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
    class StockRequestDIEnable : AbstractDIFunctionEnable
    {
        /// <summary>
        /// This override only forwards to base, so removing it would leave behavior unchanged.
        /// </summary>
        public override void ToolBarOperator(AbstractOperator o)
        {
            base.ToolBarOperator(o);
        }

        public override void ColumnOperator(AbstractOperator o)
        {
            base.ColumnOperator(o);
        }

        /// <summary>
        /// Unlike the forwarding hooks, this one drops the base call, so any base menu change is
        /// suppressed for DI15.
        /// </summary>
        public override void MenuOperator(AbstractOperator o)
        {

        }

        public override void VoucherOperator(AbstractOperator o)
        {
            base.VoucherOperator(o);
        }

        public override void VoucherDetailsOperator(AbstractOperator o)
        {
            base.VoucherDetailsOperator(o);
        }

        public override void VoucherDesignerOperator(AbstractOperator o)
        {

        }

        public override void SearchOperator(AbstractOperator o)
        {
        }

        public override void PRTOperator(AbstractOperator o)
        {

        }

        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, Ufida.T.BAP.Base.SM.Interface.DataStatus dataStatus)
        {
        }

        public override string VoucherTypeCode
        {
            get
            {
                //送货要求单
                return "DI15";
            }
        }

        public override string VoucherName
        {
            get
            {
                return "StockRequestVoucher";
            }
        }
    }
}
