/*
 * Groups two-digit code strings by promotion setting: promotion type, cash-back way, discount way,
 * meet condition and store. As const fields they are copied into calling assemblies at compile
 * time, so changing a value needs those callers rebuilt.
 */
namespace Ufida.T.PR.DTO
{
    // 促销单枚举项的编码（DR_PromotionType 00–12 等）。
    public static class PromotionTypeCodeConsts
    {
        /// <summary>
        /// Several constants share one declaration, but each is still a separate public const.
        /// </summary>
        public const string PromotionType00 = "00", PromotionType01 = "01", PromotionType02 = "02", PromotionType03 = "03",
            PromotionType04 = "04", PromotionType05 = "05", PromotionType06 = "06", PromotionType07 = "07", PromotionType08 = "08",
            PromotionType09 = "09", PromotionType10 = "10", PromotionType11 = "11", PromotionType12 = "12";
    }

    public static class CashBackWayCodeConsts
    {
        public const string cashBackWay00 = "00", cashBackWay01 = "01", cashBackWay02 = "02", cashBackWay03 = "03";
    }

    public static class DiscountWayCodeConsts
    {
        public const string DiscountWay00 = "00", DiscountWay01 = "01", DiscountWay02 = "02";
    }

    public static class MeetConditionCodeConsts
    {
        public const string MeetCondition00 = "00", MeetCondition01 = "01";
    }

    public static class PromotionStoreConsts
    {
        public const string PromotionStore04 = "04";
    }
}
