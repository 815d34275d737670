using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PBC.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// Fills reference-derived properties on documents and their detail rows.
    /// </summary>
    public interface ISyncReference
    {
        /// <article>
        /// 按参照项设置默认表头属性<br/>
        /// </article>
        void SyncReferenceProperty(DTO newDTO, DTO oldDTO = null, bool witDetail = true);
        /// <summary>
        /// 获取单据列表时计算参照属性值
        /// </summary>
        void SyncReferenceProperty(IList<DTO> dtoList);

        /// <summary>
        /// 获取单据列表时计算参照属性值
        /// </summary>
        void SyncReferenceProperty(IList<DTO> dtoList, Dictionary<string, string> fieldsInfo);

        /// <article>
        /// 按参照项设置默认单据体属性<br/>
        /// </article>
        void SyncSourceUnitProperty(IList<DTO> detailDtoList);
    }

    /// <summary>
    /// 查询结果集的字段Key
    /// </summary>
    static class SelectFieldKey
    {
        /// <summary>
        /// 经营组织
        /// </summary>
        public const string MarketingOrganDefault = "MarketingOrganDefault";

        /// <summary>
        /// 部门
        /// </summary>
        public const string DepartmentDefault = "DepartmentDefault";

        /// <summary>
        /// 业务员
        /// </summary>
        public const string Person = "Person";

        /// <summary>
        /// 业务类型
        /// </summary>
        public const string BusiTypeDefault = "BusiTypeDefault";

        /// <summary>
        /// 存货
        /// </summary>
        public const string InventoryDefault = "InventoryDefault";

        /// <summary>
        /// 存货分类
        /// </summary>
        public const string InventoryClassDefault = "InventoryClassDefault";

        /// <summary>
        /// 单位
        /// </summary>
        public const string UnitDefault = "UnitDefault";

        /// <summary>
        /// 往来单位
        /// </summary>
        public const string PartnerDefault = "PartnerDefault";

        /// <summary>
        /// 地区
        /// </summary>
        public const string DistrictDefault = "DistrictDefault";

        /// <summary>
        /// 获取人员信息（最新）
        /// </summary>
        public const string PersonDefault = "PersonDefault";

        /// <summary>
        /// 获取单据类型（最新）
        /// </summary>
        public const string VoucherTypeDefault = "VoucherTypeDefault";

        /// <summary>
        /// Kept apart from BusiTypeDefault; both keys exist as separate entries.
        /// </summary>
        public const string BusinessTypeDefault = "BusinessTypeDefault";
    }
}
