/*
 * Builds the SQL for a summary report over member retail detail rows, joined out to inventory,
 * units, members, member types and marketing organs. InitReportSqlContext runs first: it fills the
 * shared sqlContext with data-authority columns, computed field expressions and the alias-to-table
 * join map. GetReportSql then assembles the statement from the fragments in ReportSqlResult and
 * appends filters for business type, promotion type and marketing organ. It also adds grouping and
 * ordering, and stores the finished text in SqlBufferDict as well as returning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Util;

namespace Ufida.T.ME.Service.Report
{
    public class MemberProfitAnalysisRpt : SumReportTemplateBase
    {
        /// <summary>
        /// The MemberRetail join is added unless the exact join text is already present, because
        /// the business-type filter and the marketing-organ filter both refer to the MemberRetail
        /// alias.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            var planDict = new Dictionary<MarketingOrganSearchFields, string>
{ 
{MarketingOrganSearchFields.ID, "MarketingOrgan.ID"},
{MarketingOrganSearchFields.ContainChild, "ContainChild"},
{MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild"}
};
            StringBuilder sb = new StringBuilder();
            string joinSql = sqlResult.JoinSql;
            if (!joinSql.Contains("left join  AA_DR_MemberRetail   as MemberRetail on MemberRetailDetailsDTO.idmemberRetailDTO=MemberRetail.ID"))
            {
                joinSql += " left join  AA_DR_MemberRetail   as MemberRetail on MemberRetailDetailsDTO.idmemberRetailDTO=MemberRetail.ID ";
            }
            sb.Append(" select ");
            sb.Append(sqlResult.SelectSql);
            sb.Append(joinSql);
            // Prefixing the filter with " and" only yields valid SQL if WhereSql already holds a
            // where clause.
            sb.Append(sqlResult.WhereSql + " and MemberRetail.idbusitype in ('34' ,'35' ) ");
            // The promotion-type search value is upper-cased and matched against three codes, each
            // turning into its own promotiontype condition. An empty, missing or unmatched value
            // adds no condition.
            if (sqlContext.SearchPlanItems["MemberRetailDetailsDTO.promotiontype"] != null && !string.IsNullOrEmpty(sqlContext.SearchPlanItems["MemberRetailDetailsDTO.promotiontype"].BeginValue))
            {
                switch (sqlContext.SearchPlanItems["MemberRetailDetailsDTO.promotiontype"].BeginValue.ToUpper())
                {
                    case "1660":
                        sb.Append(" and (MemberRetailDetailsDTO.promotiontype in ('1615','1616','1617','1618','1619','1620','1621','1622'))");
                        break;
                    case "1658":
                        sb.Append(" and (MemberRetailDetailsDTO.promotiontype='1623')");
                        break;
                    case "1659":
                        sb.Append(" and (MemberRetailDetailsDTO.promotiontype='1624' or isnull(MemberRetailDetailsDTO.promotiontype,0) = 0)");
                        break;
                    default:
                        break;
                }
            }
            // The ID, ContainChild and OnlySearchChild settings of the search plan are applied to
            // MemberRetail.idmarketingorgan through planDict.
            sb.Append(ReportSqlBuilder.GetSearchWhereSQL(planDict, sqlContext.SearchPlanInfo, "MemberRetail.idmarketingorgan"));
            sb.Append(sqlResult.DataAuthSql);
            // Grouping is added only for list reports. In the group by, the enum-name subquery
            // registered for promotiontype in InitReportSqlContext is replaced with the bare
            // column, so rows are grouped on promotiontype itself.
            if (sqlContext.ReportType == EAP.ReportModel.ReportType.List)
            {
                if (!string.IsNullOrEmpty(sqlResult.GroupBySql))
                {
                    string strGroupBySql = sqlResult.GroupBySql.Replace("(select name from eap_EnumItem where id= MemberRetailDetailsDTO.promotiontype)", "MemberRetailDetailsDTO.promotiontype");
                    sb.Append(" group by " + strGroupBySql);
                }
            }
            // Ordering is left off while a filter search is running.
            if (queryContext.FilterContext == null || !queryContext.FilterContext.IsFilterSearch)
            {
                sb.Append(sqlResult.OrderBySql);
            }
            // The finished text is kept under the BAP_ReportSqlTemplateForFilter key in
            // sqlResult.SqlBufferDict, then returned.
            sqlResult.SqlBufferDict.Add("BAP_ReportSqlTemplateForFilter", sb.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// The base context must be initialised first, because the ReportSubunitType search item is
        /// read from sqlContext.SearchPlanItems. That item then picks the inventory column used in
        /// the ReportSubunitName join.
        /// </summary>
        protected override Ufida.T.BAP.BusinessApplication.Report.SumReportSqlContext InitReportSqlContext(ReportQueryContext context)
        {
            base.InitReportSqlContext(context);
            SearchPlanItem subunitType = sqlContext.SearchPlanItems["ReportSubunitType"];
            sqlContext.DataAuthFieldMapping = new Dictionary<string, string>();
            sqlContext.SpecialFields = new Dictionary<string, string>();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            sqlContext.SpecialFields.Add("MemberRetailDetailsDTO_promotiontype", "(select name from eap_EnumItem where id= MemberRetailDetailsDTO.promotiontype)");
            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping(subunitType);
            sqlContext.SpecialFields.Add("SubUnit_name", "ReportSubunitName.name");
            // The subquantity field becomes the rounded CASE expression from GetReportSubQuantity,
            // built over the ReportSubunitName and MemberRetailDetailsDTO aliases.
            sqlContext.SpecialFields.Add("MemberRetailDetailsDTO_subquantity", GetReportSubQuantity("ReportSubunitName", "MemberRetailDetailsDTO", "MemberRetailDetailsDTO.basequantity", "MemberRetailDetailsDTO.subquantity"));
            return sqlContext;
        }
        #region DataSet

        /// <summary>
        /// Each alias maps to its table text, join keyword, parent alias and join condition, plus a
        /// flag that is "True" only for the root MemberRetailDetailsDTO entry, which uses " from ".
        /// Alias lookups ignore case.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping(SearchPlanItem subUnitTypeSearchItem)
        {
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
{
{"MemberRetailDetailsDTO", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberRetail_b ", " from ", String.Empty, String.Empty,"True")},
{"Inventory", ReportSqlBuilder.GetLeftTableMapping(" V_AA_Inventory  ", " left join ", "MemberRetailDetailsDTO", "MemberRetailDetailsDTO.idinventory=Inventory.ID","false")},
{"InventoryClass", ReportSqlBuilder.GetLeftTableMapping(" AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idinventoryClass=InventoryClass.ID","false")},
{"BaseUnit", ReportSqlBuilder.GetLeftTableMapping(" AA_Unit  ", " left join ", "MemberRetailDetailsDTO", "MemberRetailDetailsDTO.idbaseUnit=BaseUnit.ID","false")},
{"MemberRetail", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberRetail  ", " left join ", "MemberRetailDetailsDTO", "MemberRetailDetailsDTO.idmemberRetailDTO=MemberRetail.ID  ","false")},
{"Member", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_Member  ", " left join ", "MemberRetail", "MemberRetail.idmember=Member.ID","false")},
{"MemberType", ReportSqlBuilder.GetLeftTableMapping(" AA_DR_MemberType  ", " left join ", "Member", "Member.idmembertype=MemberType.id","false")},
{"EnumItem1", ReportSqlBuilder.GetLeftTableMapping(" eap_EnumItem  ", " left join ", "Inventory", "Inventory.productInfo=EnumItem1.id","false")},
{"EnumItem2", ReportSqlBuilder.GetLeftTableMapping(" eap_EnumItem  ", " left join ", "Inventory", "MemberRetailDetailsDTO.promotiontype=EnumItem2.id","false")},
{"ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping(GetSubUnitSql(), " left join ", "Inventory", string.Format("Inventory.{0}=ReportSubunitName.id and Inventory.id=ReportSubunitName.idinventory", GetSubColumnName(subUnitTypeSearchItem)),"false")},
{"MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "MemberRetail", "MarketingOrgan.id=MemberRetail.IdMarketingOrgan","false")}
};
        }
        /// <summary>
        /// Data-authority entities are mapped to the columns that filter them: InventoryDTO to the
        /// detail row's inventory ID and MemberDTO to the retail header's member ID.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string>()
            {
                {"InventoryDTO","MemberRetailDetailsDTO.idinventory"}
                ,{"MemberDTO","MemberRetail.idmember"}
            };
        }
        /// <summary>
        /// Trims the string and collapses every run of whitespace, including newlines, into one
        /// space. For example, "Round((case  x\n   when" becomes "Round((case x when".
        /// </summary>
        private static string ResloveSql(string strSql)
        {
            Regex r = new Regex(@"\s+");
            strSql = strSql.Trim();
            return r.Replace(strSql, " ");
        }
        /// <summary>
        /// Lists units that are not single units, left-joined to their per-inventory price rows so
        /// that each row carries rateOfExchange and idinventory.
        /// </summary>
        private static string GetSubUnitSql()
        {
            string sql = @"(select a.id,a.code,a.name,a.ismainunit,a.changetype1,a.changetype,a.issingleunit,a.disabled,b.rateOfExchange,
                            b.idinventory from AA_Unit a left join AA_InventoryUnitPrice b on a.id=b.idunit where a.isSingleUnit<>1)";
            return sql;
        }
        /// <summary>
        /// Uses idUnitByRetail unless the search item's trimmed value is an identifier made only of
        /// letters, digits and underscores that does not start with a digit. A value such as "a b"
        /// fails that check and falls back to the default.
        /// </summary>
        private static string GetSubColumnName(SearchPlanItem subUnitTypeSearchItem)
        {
            string columnName = "idUnitByRetail";
            if (subUnitTypeSearchItem != null && !string.IsNullOrEmpty(subUnitTypeSearchItem.BeginValue))
            {
                string requestedColumn = subUnitTypeSearchItem.BeginValue.Trim();
                if (Regex.IsMatch(requestedColumn, @"^[A-Za-z_][A-Za-z0-9_]*$"))
                {
                    columnName = requestedColumn;
                }
            }
            return columnName;
        }
        /// <summary>
        /// 返回获得助销数量列
        /// </summary>
        public static string GetReportSubQuantity(string subUnitAN, string detailAN, string q1, string q2)
        {
            // The rounding precision comes from the current account's quantity precision.
            int quantityPrecision = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.QuantityPrecision;
            // Placeholders: {2} is the detail alias, {3} is q1, {4} is q2, {5} is the subunit
            // alias and {6} is the precision. For changetype1 '24' on a non-base unit, the result
            // is q1 divided by rateofexchange. For example, 12 over 6 at precision 2 gives 2.00.
            // Type '152' on a non-base unit and any other type give q2, while a base-unit match
            // under either code gives q1.
            string reportSubQuantity = ResloveSql(
string.Format(@"Round((case {5}.changetype1 
               when '{0}' then
                    (case {5}.id when {2}.idbaseunit then {3} else ({3})/{5}.rateofexchange end)
               when '{1}' then
                    (case {5}.id when {2}.idbaseunit then {3} else {4} end)
               else
                     {4}
               end),{6})", "24", "152", detailAN, q1, q2, subUnitAN, quantityPrecision.ToString()));
            return reportSubQuantity;
        }


        #endregion
    }
}
