/*
 * Supplies enum items to supply-chain code. GetEnumValue asks the platform's IEnumService by id,
 * or by enum type and code, while the nested classes hold fixed items built locally.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;

namespace Ufida.T.SCM.Base
{
    /// <summary>供应链用到的枚举项（按 eap_enum 的 id）</summary>
    public static class SCMEnum
    {
        /// <summary>
        /// Local items use the same text for Id and Code and make no service call.
        /// </summary>
        static EnumItem Item(string id) { return new EnumItem { Id = id, Code = id }; }

        public const string DynamicPrimaryCode = "DynamicPrimaryCode", DynamicSecondaryCode = "DynamicSecondaryCode";

        public static EnumItem GetEnumValue(string id) { return ServiceFactory.getService<IEnumService>().getEnumItem(id); }

        public static EnumItem GetEnumValue(string enumType, string code) { return ServiceFactory.getService<IEnumService>().getEnumValue(enumType, code); }

        public static class DivideStatus { public static readonly EnumItem UnDivided = Item("UnDivided"); }

        public static class LogisticsStatus { public static readonly EnumItem Marked = Item("Marked"); }

        public static class LogisticsElecOrderFlag
        {
            /// <summary>
            /// The three electronic-order flags are built once, when the class is first used.
            /// </summary>
            public static readonly EnumItem ElecOrderIsNull = Item("ElecOrderIsNull"), NotElecOrder = Item("NotElecOrder"), IsElecOrder = Item("IsElecOrder");
        }
    }
}
