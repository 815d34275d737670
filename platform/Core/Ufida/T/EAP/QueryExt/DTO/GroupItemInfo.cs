/*
 * Holds one grouping or summing item of a search plan as a serializable DTO, together with two
 * enums that type the grouped field and its date grouping style. GroupItemInfoCollection lists
 * these items and inherits FindById, which matches on the ID's string form.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>
    /// A new item's GrpFieldType is NORMAL_GROUPED, the enum's first value.
    /// </summary>
    public enum GroupedFieldType { NORMAL_GROUPED, General, Date }

    /// <summary>
    /// A new item's DateFieldGrpStyle is YEAR_MONTH_DAY, the first value. DateFieldGrpStyleText is
    /// a separate string and is not derived from the style here.
    /// </summary>
    public enum DateFieldGroupStyle { YEAR_MONTH_DAY, Null, GroupNull, Year, Quarter, Month, Week, Day, OneHours, TwoHours, ThreeHours }

    /// <summary>方案的分组、汇总项 (EAP_SearchPlanItemGroupInfo_Ext)</summary>
    [Serializable]
    public class GroupItemInfo : Domains.DTO
    {
        public string ItemID { get; set; }
        public string PlanID { get; set; }
        public string FieldName { get; set; }
        public string ColumnName { get; set; }
        public string GroupTitle { get; set; }
        public bool IsMutiLevelGroup { get; set; }
        public string ParentDataField { get; set; }
        /// <summary>
        /// MutiGroupLevel and MutiGroupLevelOper are plain ints with no range check here.
        /// </summary>
        public int MutiGroupLevel { get; set; }
        public int MutiGroupLevelOper { get; set; }
        public bool RowGroup { get; set; }
        public bool ColumnGroup { get; set; }
        public bool CanRowGroup { get; set; }
        public bool CanColumnGroup { get; set; }
        public int GroupOrderNum { get; set; }
        public bool IsGroup { get; set; }
        public bool IsSum { get; set; }
        /// <summary>
        /// MaxGroupLevel, BeginGroupLevel and EndGroupLevel are not checked against each other
        /// here, and a new item has all three at 0.
        /// </summary>
        public int MaxGroupLevel { get; set; }
        public int BeginGroupLevel { get; set; }
        public int EndGroupLevel { get; set; }
        public bool IsHorizontalLayout { get; set; }
        public string LastLevelIndetifyField { get; set; }
        public bool IsSystem { get; set; }
        public bool IsStaticGroup { get; set; }
        public string DTOProp { get; set; }
        public string RefDTOProp { get; set; }
        public GroupedFieldType GrpFieldType { get; set; }
        public DateFieldGroupStyle DateFieldGrpStyle { get; set; }
        public string DateFieldGrpStyleText { get; set; }
        public bool IsFixed { get; set; }
        public string ExpressionName { get; set; }
        public bool IsHeaderItem { get; set; }
        public string DefItemTitleExpression { get; set; }
        public bool IsSimpleGroupItem { get; set; }
    }

    /// <summary>
    /// Adds nothing to DTOCollection, so lookups go through its FindById.
    /// </summary>
    [Serializable]
    public class GroupItemInfoCollection : DTOCollection<GroupItemInfo>
    {
    }
}
