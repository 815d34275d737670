/*
 * Holds fixed lookup tables that link promotion type codes, voucher type codes PR0501 to PR0511,
 * and voucher type ids, plus per-type defaults for new promotion vouchers. A DTO's PromotionType
 * enum item becomes a voucher type code, which then leads to an id or to defaults such as
 * condition, object, customer, discount, gift and cash-back codes. Except for one static field,
 * each method is a switch with no shared state. An input that no case matches gets the method's
 * fallback: an empty string, false, 1 or 00.
 */
using Ufida.T.PR.DTO;
using Ufida.T.EAP.Domains;
namespace Ufida.T.PR.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public static class VoucherHelper
    {
        /// <summary>
        /// 根据DTO得到单据的Code
        /// </summary>
        public static string GetVoucherTypeCode(DTO voucherDTO)
        {
            // A PromotionType value that is not an EnumItem becomes null through the as cast, so
            // reading Code then throws NullReferenceException; an item with code 03 yields PR0504.
            return GetVoucherTypeCode((voucherDTO.GetFieldValue("PromotionType") as EnumItem).Code);
        }

        /// <summary>
        /// 根据促销类型Code得到单据的Code
        /// </summary>
        public static string GetVoucherTypeCode(string code)
        {
            string vouchertypeCode = string.Empty;
            // Promotion codes 00 to 07 map in order to PR0501 to PR0508, and 10 to 12 map to
            // PR0509 to PR0511. Codes 08, 09 and any others give an empty string. GetVoucherCode
            // below is the exact inverse of this table.
            switch (code)
            {
                case "00":
                    vouchertypeCode = "PR0501";
                    break;
                case "01":
                    vouchertypeCode = "PR0502";
                    break;
                case "02":
                    vouchertypeCode = "PR0503";
                    break;
                case "03":
                    vouchertypeCode = "PR0504";
                    break;
                case "04":
                    vouchertypeCode = "PR0505";
                    break;
                case "05":
                    vouchertypeCode = "PR0506";
                    break;
                case "06":
                    vouchertypeCode = "PR0507";
                    break;
                case "07":
                    vouchertypeCode = "PR0508";
                    break;
                case "10":
                    vouchertypeCode = "PR0509";
                    break;
                case "11":
                    vouchertypeCode = "PR0510";
                    break;
                case "12":
                    vouchertypeCode = "PR0511";
                    break;
            }
            return vouchertypeCode;

        }

        /// <summary>
        /// 根据单据类型Code得到促销类型Code
        /// </summary>
        public static string GetVoucherCode(string voucherTypeCode)
        {
            string promotiontypeCode = string.Empty;
            switch (voucherTypeCode)
            {
                case "PR0501":
                    promotiontypeCode = "00";
                    break;
                case "PR0502":
                    promotiontypeCode = "01";
                    break;
                case "PR0503":
                    promotiontypeCode = "02";
                    break;
                case "PR0504":
                    promotiontypeCode = "03";
                    break;
                case "PR0505":
                    promotiontypeCode = "04";
                    break;
                case "PR0506":
                    promotiontypeCode = "05";
                    break;
                case "PR0507":
                    promotiontypeCode = "06";
                    break;
                case "PR0508":
                    promotiontypeCode = "07";
                    break;
                case "PR0509":
                    promotiontypeCode = "10";
                    break;
                case "PR0510":
                    promotiontypeCode = "11";
                    break;
                case "PR0511":
                    promotiontypeCode = "12";
                    break;
            }
            return promotiontypeCode;

        }

        /// <summary>
        /// 根据单据类型Code得到单据类型Id
        /// </summary>
        public static string GetVoucherTypeId(string voucherCode)
        {
            string typeId = string.Empty;
            // Each voucher type code maps to a fixed id string; for example, PR0503 gives 1617 and
            // PR0509 gives 2103. Unmapped codes give an empty string, and GetVoucherCodeByTypeId
            // reverses this table.
            switch (voucherCode)
            {
                case "PR0501":
                    typeId = "1615";
                    break;
                case "PR0502":
                    typeId = "1616";
                    break;
                case "PR0503":
                    typeId = "1617";
                    break;
                case "PR0504":
                    typeId = "1618";
                    break;
                case "PR0505":
                    typeId = "1619";
                    break;
                case "PR0506":
                    typeId = "1620";
                    break;
                case "PR0507":
                    typeId = "1621";
                    break;
                case "PR0508":
                    typeId = "1622";
                    break;
                case "PR0509":
                    typeId = "2103";
                    break;
                case "PR0510":
                    typeId = "2104";
                    break;
                case "PR0511":
                    typeId = "51115";
                    break;
            }
            return typeId;

        }

        /// <summary>
        /// 根据单据类型Id得到单据类型Code
        /// </summary>
        public static string GetVoucherCodeByTypeId(string voucherCode)
        {
            string vcCode = string.Empty;
            // Ids outside the table, an empty string included, leave vcCode empty.
            switch (voucherCode)
            {
                case "1615":
                    vcCode = "PR0501";
                    break;
                case "1616":
                    vcCode = "PR0502";
                    break;
                case "1617":
                    vcCode = "PR0503";
                    break;
                case "1618":
                    vcCode = "PR0504";
                    break;
                case "1619":
                    vcCode = "PR0505";
                    break;
                case "1620":
                    vcCode = "PR0506";
                    break;
                case "1621":
                    vcCode = "PR0507";
                    break;
                case "1622":
                    vcCode = "PR0508";
                    break;
                case "2103":
                    vcCode = "PR0509";
                    break;
                case "2104":
                    vcCode = "PR0510";
                    break;
            }
            // Id 51115 is matched after the switch rather than inside it, and it gives PR0511 just
            // as a case would.
            if (voucherCode == "51115")
            {
                vcCode = "PR0511";
            }
            return vcCode;
        }

        /// <summary>
        /// 满足条件类型Code
        /// </summary>
        public static string GetMeetConditionCode(string voucherTypeCode)
        {
            string code = string.Empty;
            // PR0502, PR0506 and PR0509 give 00, and six other types give 01. PR0501, PR0510 and
            // unknown codes fall through to an empty string.
            switch (voucherTypeCode)
            {
                case "PR0502":
                case "PR0506":
                case "PR0509":
                    code = "00";
                    break;
                case "PR0503":
                case "PR0504":
                case "PR0505":
                case "PR0507":
                case "PR0508":
                case "PR0511":
                    code = "01";
                    break;
            }
            return code;
        }

        /// <summary>
        /// 促销对象Code
        /// </summary>
        public static string GetPromotionObjectCode(string voucherTypeCode)
        {
            string code = string.Empty;
            // Every type except PR0503 and PR0507 gets 00; those two and any unknown code return
            // an empty string.
            switch (voucherTypeCode)
            {
                case "PR0501":
                    code = "00";
                    break;
                case "PR0502":
                    code = "00";
                    break;
                case "PR0504":
                    code = "00";
                    break;
                case "PR0505":
                    code = "00";
                    break;
                case "PR0506":
                    code = "00";
                    break;
                case "PR0508":
                    code = "00";
                    break;
                case "PR0509":
                    code = "00";
                    break;
                case "PR0510":
                    code = "00";
                    break;
                case "PR0511":
                    code = "00";
                    break;
            }
            return code;
        }

        /// <summary>
        /// 促销对象客户Code
        /// </summary>
        public static string GetPromotionCustomerCode(string voucherTypeCode)
        {
            string code = string.Empty;
            // Only PR0509, PR0510 and PR0511 get 01; every other type returns an empty string.
            switch (voucherTypeCode)
            {
                case "PR0509":
                    code = "01";
                    break;
                case "PR0510":
                    code = "01";
                    break;
                case "PR0511":
                    code = "01";
                    break;
            }
            return code;
        }


        /// <summary>
        /// 优惠方式Code
        /// </summary>
        public static string GetDiscountWayCode(string voucherTypeCode)
        {
            string code = string.Empty;
            // Only PR0501 has a discount way, 00; all other types return an empty string.
            switch (voucherTypeCode)
            {
                case "PR0501":
                    code = "00";
                    break;
            }
            return code;
        }

        /// <summary>
        /// 店铺范围Code
        /// </summary>
        public static string GetPromotionStorecCode(string voucherTypeCode)
        {
            // The argument is ignored, and every voucher type, known or not, gets 04.
            return "04";
        }

        /// <summary>
        /// 获取折扣的原价是否需要显示
        /// </summary>
        public static bool GetIsOriginalPrice(string voucherTypeCode)
        {
            bool result = false;
            // The result is true for exactly the seven types PR0502 to PR0508; PR0501, PR0509 to
            // PR0511 and unknown codes give false.
            switch (voucherTypeCode)
            {
                case "PR0502":
                    result = true;
                    break;
                case "PR0503":
                    result = true;
                    break;
                case "PR0504":
                    result = true;
                    break;
                case "PR0505":
                    result = true;
                    break;
                case "PR0506":
                    result = true;
                    break;
                case "PR0507":
                    result = true;
                    break;
                case "PR0508":
                    result = true;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 获取赠品是否需要倍增
        /// </summary>
        public static bool GetIsMultipleGift(string voucherTypeCode)
        {
            bool result = false;
            // The result is true for PR0506, PR0507, PR0508 and PR0511, and the default branch
            // returns false for everything else.
            switch (voucherTypeCode)
            {
                case "PR0506":
                    result = true;
                    break;
                case "PR0507":
                    result = true;
                    break;
                case "PR0508":
                    result = true;
                    break;
                case "PR0511":
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// This is evaluated once, during initialization of VoucherHelper's static fields, by
        /// calling SalesPromotion.GetSaleTrussFullGiftTypeId. An exception there surfaces as
        /// TypeInitializationException when the class is used.
        /// </summary>
        public static string SaleTrussFullGiftTypeId =SalesPromotion.GetSaleTrussFullGiftTypeId();
        
        /// <summary>
        /// 获取满送类型
        /// </summary>
        public static string GetTrussConditionCode(string voucherTypeCode)
        {
            string code = string.Empty;
            // Unknown codes fall to 00 here rather than to an empty string; only PR0504, PR0508
            // and PR0511 give 01.
            switch (voucherTypeCode)
            {
                case "PR0504":
                    code = "01";
                    break;
                case "PR0508":
                    code = "01";
                    break;
                case "PR0511":
                    code = "01";
                    break;
                default:
                    code = "00";
                    break;
            }
            return code;
        }

        /// <summary>
        /// 得到整单折扣率
        /// </summary>
        public static decimal GetOverallDiscountRate(string voucherTypeCode)
        {
            decimal result = 1;
            // The result is 1 for every input, because the only case assigns the same value as the
            // initializer.
            switch (voucherTypeCode)
            {
                case "PR0501":
                    result = 1;
                    break;
            }
            return result;
        }

        /// <summary>
        /// 返券方式
        /// </summary>
        public static string GetCashBackWayCode(string voucherTypeCode)
        {
            string code = string.Empty;
            // PR0502 to PR0504 give 03, PR0505 gives 01 and PR0509 gives 00. PR0501, PR0506 to
            // PR0508, PR0510, PR0511 and unknown codes return an empty string.
            switch (voucherTypeCode)
            {
                case "PR0502":
                    code = "03";
                    break;
                case "PR0503":
                    code = "03";
                    break;
                case "PR0504":
                    code = "03";
                    break;
                case "PR0505":
                    code = "01";
                    break;
                case "PR0509":
                    code = "00";
                    break;
            }
            return code;
        }
    }
}
