/*
 * Exposes fixed enum items for piece-wage vouchers as read-only properties, each pairing an enum
 * type name with a two-digit code passed to Item.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.PBC.DTO
{
    /// <summary>计件工资单据的默认枚举项（来源 17、单据状态 00、未发放 01、计件类型 01）。</summary>
    public static class PBCEnumItemHelper
    {
        public static EnumItem Enum_DataSource_17 { get { return Item("DataSource", "17"); } }
        public static EnumItem Enum_VoucherState_00 { get { return Item("VoucherState", "00"); } }
        public static EnumItem Enum_PW_IsGiveOut_01 { get { return Item("PW_IsGiveOut", "01"); } }
        public static EnumItem Enum_WL_PieceType_01 { get { return Item("WL_PieceType", "01"); } }
        public static EnumItem Enum_WL_DataFrom_01 { get { return Item("WL_DataFrom", "01"); } }
        public static EnumItem Enum_DriverPieceUnit_01 { get { return Item("DriverPieceUnit", "01"); } }
        public static EnumItem Enum_DriverPieceUnit_02 { get { return Item("DriverPieceUnit", "02"); } }
        public static EnumItem Enum_DriverPieceUnit_03 { get { return Item("DriverPieceUnit", "03"); } }
        public static EnumItem Enum_WL_PieceQuantityType_01 { get { return Item("WL_PieceQuantityType", "01"); } }
        public static EnumItem Enum_WL_PieceQuantityType_02 { get { return Item("WL_PieceQuantityType", "02"); } }
        public static EnumItem Enum_WL_PieceQuantityType_03 { get { return Item("WL_PieceQuantityType", "03"); } }

        /// <summary>
        /// Nothing is cached: every property read resolves IEnumService from ServiceFactory again
        /// and asks it for the item. Each read therefore costs a service call, and an unknown type
        /// or code gets whatever getEnumValue returns.
        /// </summary>
        private static EnumItem Item(string enumType, string code) { return ServiceFactory.getService<IEnumService>().getEnumValue(enumType, code); }
    }
}
