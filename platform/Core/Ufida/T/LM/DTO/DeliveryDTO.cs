/*
 * Declares the logistics delivery DTOs: a header with its detail list, and two empty tool DTOs
 * that only inherit the base DTO's members.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.LM.DTO
{
    /// <summary>物流配送单（表头）：只有调用方用到的成员，其余字段经 SetFieldValue 存为动态字段</summary>
    public class DeliveryDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Starts as an empty list, so details can be added without a null check.
        /// </summary>
        public List<DeliveryDetailDTO> DeliveryDetailDTOs { get; set; } = new List<DeliveryDetailDTO>();
        public EnumItem ExpressType { get; set; }
        public EnumItem PayType { get; set; }
        public EnumItem LogisticsStatus { get; set; }
        public bool IsMarkDelivery { get; set; }
    }

    /// <summary>
    /// Header and detail both carry ExpressType, PayType, LogisticsStatus and IsMarkDelivery;
    /// nothing here keeps the two levels in step.
    /// </summary>
    public class DeliveryDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem DivideStatus { get; set; }
        public EnumItem ElecOrderFlag { get; set; }
        public EnumItem ExpressType { get; set; }
        public EnumItem PayType { get; set; }
        public EnumItem LogisticsStatus { get; set; }
        public bool IsMarkDelivery { get; set; }
        public string TransDocNo { get; set; }
        public object IdSourceVoucherType { get; set; }
        public string sourceVoucherCode { get; set; }
    }

    /// <summary>
    /// Both tool DTOs declare no members of their own.
    /// </summary>
    public class DeliverToolDTO : Ufida.T.EAP.Domains.DTO { }

    public class DeliverToolDetailDTO : Ufida.T.EAP.Domains.DTO { }
}
