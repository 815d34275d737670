/*
 * Voucher type codes kept as string constants, held in the nested classes SA and ST.
 */
namespace Ufida.T.BAP.BusinessApplication.CarryForward
{
    /// <summary>业务单据类型编码</summary>
    public static class BusinessVoucherTypeEnum
    {
        public static class SA { public const string SaleOrder = "SA03", SaleDelivery = "SA04"; }

        public static class ST { public const string SaleDispatchVoucher = "ST1021", TransVoucher = "ST1030", OtherDispatchVoucher = "ST1022"; }
    }
}
