/*
 * Declares the voucher type DTO, which its Table attribute maps to SM_VoucherType, a constant
 * field name, and the service contract that VoucherTypeService implements.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.VoucherSetting.DTO
{
    /// <summary>单据类型（SM_VoucherType）</summary>
    [Serializable, Table("SM_VoucherType")]
    public partial class VoucherTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ModuleName { get; set; }
        public bool IsNeedWorkFlow { get; set; }
        public bool IsEnableWFEmail { get; set; }
        public bool IsNeedAudit { get; set; }
        public bool IsAutoCreate { get; set; }
    }
}

namespace Ufida.T.SM.VoucherSetting.Interface
{
    using Ufida.T.SM.VoucherSetting.DTO;

    /// <summary>单据编号用到的动态字段名。</summary>
    public static class ConstString
    {
        /// <summary>
        /// The value is the same string as the constant's name.
        /// </summary>
        public const string ChangedVoucherField = "ChangedVoucherField";
    }

    /// <summary>
    /// Lookups return a VoucherTypeDTO. The boolean queries and setters take a voucher type code
    /// and, in VoucherTypeService, read or write one row of SM_VoucherType.
    /// </summary>
    public interface IVoucherTypeService
    {
        VoucherTypeDTO FindByCode(string code);
        VoucherTypeDTO FindById(object id);
        /// <summary>
        /// The runtime type of voucherDto chooses the table whose codes are scanned for the next
        /// serial.
        /// </summary>
        string GetNewAutoCode(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
        System.Collections.IList FindList(string whereOql);
        /// <summary>
        /// Because totalCount is an out parameter, every implementation must assign it before
        /// returning.
        /// </summary>
        VoucherTypeDTO FindFirst(out int totalCount, VoucherTypeDTO dto, string whereOql, int level);
        bool IsNeedWorkFlow(string code);
        bool IsNeedAudit(string code);
        bool IsAutoEncoding(string code);
        void SetVoucherCodingVisibleByCode(string code, bool visible);
        void SetVoucherAudingVisibleByCode(string code, bool visible);
        bool IsCreditControl(string code);
        void SetIsCreditControl(string code, bool value);
        /// <summary>单据类型是否需要审核：审核设置的处理（插件）通过后保存</summary>
        void SetIsNeedAudit(string code, bool value);
        void DoCodeConcurrent(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
        void DoBreakNumberCode(string voucherTypeCode, Ufida.T.EAP.Domains.DTO voucherDto);
        VoucherTypeDTO GetCodeRule(string voucherTypeCode);
        /// <summary>单据编号中流水号的长度</summary>
        int GetOrdinalNumberLength(string voucherTypeCode);
    }
}
