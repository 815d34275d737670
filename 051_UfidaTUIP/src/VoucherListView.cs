/*
 * Abstract list page for vouchers that adds audit, unaudit and open operations to the archive list
 * base. It also supplies its own Close and Print overrides, along with batch print and filter
 * members.
 */
using System;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 单据档案列表界面基类
    /// </summary>
    public abstract class VoucherListView : BaseInfoListView
    {

        /// <summary>
        /// 审核
        /// </summary>
        protected abstract void Audit();

        /// <summary>
        /// 弃审
        /// </summary>
        protected abstract void Unaudit();

        /// <summary>
        /// 打开
        /// </summary>
        protected abstract void Open();

        protected override void Close()
        {
            throw new NotImplementedException();
        }

        protected void PrintBatch()
        {
            throw new NotImplementedException();
        }

        protected void Filter()
        {
            throw new NotImplementedException();
        }

        protected override void Print()
        {
            throw new NotImplementedException();
        }
    }
}
