/*
 * Helpers for carry-forward code: voucher state enum items from IEnumService, logged up and down
 * state calls, SQL builders that split ids into groups of at most 1000 and quote them, and
 * metadata lookups for a DTO's table and scalar columns.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;

namespace Ufida.T.BAP.BusinessApplication.CarryForward
{
    /// <summary>结转的公用方法：单据状态枚举项；上下游单据的结转状态（按单据类型写是平台的工作：记日志的替身）</summary>
    public static class CarryForwardUtil
    {
        /// <summary>
        /// One logger named "CarryForward", shared by both state methods.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger("CarryForward");

        /// <summary>生效（已审核）的单据状态</summary>
        public static EnumItem GetEffictiveVoucherState() { return ServiceFactory.getService<IEnumService>().getEnumValue("VoucherState", "02"); }

        /// <summary>未生效的单据状态</summary>
        public static EnumItem GetUnEffictiveVoucherState() { return ServiceFactory.getService<IEnumService>().getEnumValue("VoucherState", "01"); }

        /// <summary>
        /// Only writes a log line; a null id list is logged as empty.
        /// </summary>
        public static void SetStateByUp(IList<string> voucherIds, int idSourceVoucherType, string[] voucherTypes)
        {
            log.Info("SetStateByUp " + idSourceVoucherType + " " + string.Join(",", voucherTypes) + ": " + string.Join(",", voucherIds ?? new List<string>()));
        }

        public static void SetStateByDown(IList<string> voucherIds, string[] voucherTypes)
        {
            log.Info("SetStateByDown " + string.Join(",", voucherTypes) + ": " + string.Join(",", voucherIds ?? new List<string>()));
        }
    }

    /// <summary>结转 SQL 的片段</summary>
    public static class CarryForwardSqlGenerator
    {
        /// <summary>把 id 分成每组至多 1000 个</summary>
        public static IList<IList<string>> GetIdsGroup(IList<string> ids)
        {
            // The index divided by 1000 picks the group: 2500 ids give groups of 1000, 1000 and
            // 500, in input order; an empty list gives no groups.
            return ids.Select((id, i) => new { id, i }).GroupBy(x => x.i / 1000).Select(g => (IList<string>)g.Select(x => x.id).ToList()).ToList();
        }

        /// <summary>按表头 id（每组至多 1000 个）查明细的 outputFields：明细以 id + 表头 DTO 名引用表头</summary>
        public static IList<string> GenerateFindDetailByHearderIds(System.Type headerDTOType, System.Type detailDTOType, IList<string> headerIds, string[] outputFields)
        {
            // Builds one SELECT per group, where the detail's key column is "id" plus the header
            // type's name (header type Order gives idOrder); output fields are joined exactly as
            // given, and empty headerIds give no queries.
            return GetIdsGroup(headerIds).Select(g => "select " + string.Join(",", outputFields) + " from " + MetaData.GetTableName(detailDTOType)
                + " where id" + headerDTOType.Name + InStringFromArray(g)).ToList();
        }

        /// <summary>" in ('a','b')"</summary>
        public static string InStringFromArray(IList<string> ids)
        {
            // Each id is wrapped in single quotes with any embedded quote doubled, so ["a","b'c"]
            // gives " in ('a','b''c')".
            return " in (" + string.Join(",", ids.Select(id => "'" + id.Replace("'", "''") + "'")) + ")";
        }
    }
}

namespace Ufida.T.BAP.BusinessApplication.CarryForward
{
    using System;
    using System.Reflection;
    using Ufida.T.EAP.Domains;

    /// <summary>DTO 的元数据：表名与（标量属性的）列名</summary>
    public static class MetaData
    {
        /// <summary>
        /// The table name comes from the type's TableAttribute.
        /// </summary>
        public static string GetTableName(Type dtoType) { return TableAttribute.Of(dtoType); }

        public static string GetDtoPropertyStrings(Type dtoType)
        {
            // Only public instance properties declared on the type itself count, so inherited ones
            // are left out; value types, including enums and nullables, and strings are kept,
            // while other reference-type properties are not.
            return string.Join(",", dtoType.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                .Where(p => p.PropertyType.IsValueType || p.PropertyType == typeof(string)).Select(p => p.Name));
        }
    }
}
