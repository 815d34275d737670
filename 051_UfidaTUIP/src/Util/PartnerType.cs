namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 往来单位类型
    /// </summary>
    public enum PartnerType
    {
        /// <summary>
        /// 客户
        /// </summary>
        Customer = 0,
        /// <summary>
        /// 供应商
        /// </summary>
        Vendor = 1,
        /// <summary>
        /// 客户及供应商
        /// </summary>
        Both = 2,
        /// <summary>
        /// 非客户
        /// </summary>
        NotCustomer = 3,
        /// <summary>
        /// 非供应商
        /// </summary>
        NotVendor = 4
    }
}
