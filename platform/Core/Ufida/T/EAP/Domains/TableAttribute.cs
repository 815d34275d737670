using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    /// <summary>
    /// The table a DTO is stored in, as the repo's SQL names it: [Table("eap_printdir")] on a DTO of the
    /// platform; a DTO of a repo folder gets its line in Tables (DTO class name → table). Without either
    /// the table is the class name less "DTO".
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class TableAttribute : Attribute
    {
        public static readonly Dictionary<string, string> Tables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "WagesSettleVoucherDTO", "WA_WagesSettleVoucher" }, { "WagesSettleVoucherDetailDTO", "WA_WagesSettleVoucher_b" },
            { "InitialWageHeadDTO", "WA_InitialWageHead" }, { "InitialWageDTO", "WA_InitialWage" }, { "TaxRateDTO", "WA_TaxRate" }, { "TaxRateDetailDTO", "WA_TaxRate_b" },
            { "LogisticsPieceWageSettleVoucherDetailDTO", "PBC_PieceWageSettle_b" },
            { "LogisticsPieceWageSettleVoucherDataDetailDTO", "WL_LogisticsPieceWageSettle_Data" },
            { "DriverSalaryAccountingRuleSettingDTO", "WL_DriverSalaryAccountingRuleSetting" },
            { "WarehousingLogisticsPriceSettingDTO", "WL_WarehousingLogisticsPriceSetting" },
        };

        public TableAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public static string Of(Type type)
        {
            string table;
            if (Tables.TryGetValue(type.Name, out table)) return table;
            TableAttribute a = (TableAttribute)GetCustomAttribute(type, typeof(TableAttribute), true);
            if (a != null) return a.Name;
            return type.Name.EndsWith("DTO") ? type.Name.Substring(0, type.Name.Length - 3) : type.Name;
        }
    }
}
