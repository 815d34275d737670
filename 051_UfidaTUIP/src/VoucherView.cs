namespace Ufida.T.UIP
{
    /// <summary>
    /// Voucher card base: adds audit, list and downstream-voucher actions to the archive card view.
    /// </summary>
    public abstract class VoucherView : BaseInfoCardView
    {
        /// <summary>
        /// 审核
        /// </summary>
        protected abstract void Audit();

        /// <summary>
        /// 取消审核
        /// </summary>
        protected abstract void Unaudit();

        /// <summary>
        /// 显示列表
        /// </summary>
        protected abstract void ShowList();

        /// <summary>
        /// 下游单据生成
        /// </summary>
        /// <param name="voucherType"></param>
        protected abstract void SelectVoucher(string voucherType);

        /// <summary>
        /// 生成单据
        /// </summary>
        /// <param name="voucherType"></param>
        protected abstract void MakeVoucher(string voucherType);

        /// <summary>
        /// 根据单据状态显示单据操作状态
        /// </summary>
        protected abstract void SetToolbarStatus(OperatingStatus voucherOperationStatus);

        /// <summary>
        /// 根据单据状态显示单据状态
        /// </summary>
        protected abstract void SetVoucherStateText();

        /// <summary>
        /// Printing does nothing here unless a subclass overrides it.
        /// </summary>
        protected override void Print()
        {
        }
    }
}
