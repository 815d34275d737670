/*
 * Voucher operation states with explicit values from 0 to 10, including first-page and last-page
 * paging.
 */
namespace Ufida.T.UIP
{
    public enum OperatingStatus
    {
        New = 0,
        /// <summary>
        /// 正在修改
        /// </summary>
        OnUpdating = 1,
        Create = 2,
        Update = 3,
        Audit = 4,
        Unaudit = 5,
        FistPage = 6,
        LastPage = 7,
        Active = 8,
        Stop = 9,
        Modify = 10,
    }
}
