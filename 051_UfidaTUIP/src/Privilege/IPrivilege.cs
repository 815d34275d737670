namespace Ufida.T.UIP.Privilege
{
    /// <summary>
    /// 按钮权限接口
    /// </summary>
    public interface IPrivilege
    {

        /// <summary>
        /// 新增
        /// </summary>
        void InitNewVoucher();

        /// <summary>
        /// 修改  最后单据
        /// </summary>
        void ModifyLastVoucher();
        /// <summary>
        /// 查看  最后单据
        /// </summary>
        void ViewLastVoucher();

        /// <summary>
        /// 修改  根据单据ID
        /// </summary>
        void ModifyVoucherByID();
        /// <summary>
        /// 查看  根据单据ID
        /// </summary>
        void ViewVoucherByID();
     
    }
}
