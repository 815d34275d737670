namespace Ufida.T.UIP.Privilege
{
    /// <summary>
    /// 权限 接口
    /// </summary>
    public interface IPrivilege
    {
        /// <summary>
        /// 初始化新增状态
        /// </summary>
        void InitNewVoucher();
        
        /// <summary>
        /// 修改直接上次的项目
        /// </summary>
        void ModifyLastVoucher();
        
        /// <summary>
        /// 查看上次的单据
        /// </summary>
        void ViewLastVoucher();
        
        /// <summary>
        /// 根据ID修改单据
        /// </summary>
        void ModifyVoucherByID();
        
        /// <summary>
        /// 根据ID查看单据
        /// </summary>
        void ViewVoucherByID();
    }
}
