namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 往来单位对象类型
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

        Both = 2,

        NotCustomer = 3,

        NotVendor = 4
    }
}
