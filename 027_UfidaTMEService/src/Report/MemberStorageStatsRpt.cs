/*
 * Builds the SQL for a member storage summary report and the query that lists detail IDs when a
 * report row is drilled into. InitReportSqlContext and ExecuteAssociate both pass their context
 * through ProcessSqlContext. That method makes the detail table the main entity and registers the
 * join and data-permission mappings. When search values, grouping and row permission touch only
 * voucher-header fields, it puts the voucher table at the base of the query instead and joins a
 * per-voucher sum of numeric detail columns. GetReportSql assembles the select, join and where
 * parts, appends the marketing-organization and settle-style filters, and widens the post-state
 * filter. InitColumn repeats the header-only test to decide whether Voucher_integral may be
 * displayed, reading the inherited sqlContext field that InitReportSqlContext assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Privilege.Interface;



namespace Ufida.T.ME.Service.Report
{
    public class MemberStorageStatsRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Used only by InitColumn to switch the Voucher_integral column on or off.
        /// </summary>
        private IReportService reportService = ServiceFactory.getService<IReportService>();

        /// <summary>
        /// Used only by InitColumn to load the user's current search plan.
        /// </summary>
        private Ufida.T.EAP.QueryExt.Interface.ISearchService searchService = ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>();

        #region 处理SQL
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {

            // No from keyword is added here: the main-entity mapping registers its table with "
            // from " as its join text.
            StringBuilder sql = new StringBuilder("select ");

            sql.Append(sqlResult.SelectSql).Append(" ")
                .Append(sqlResult.JoinSql).Append(" ")
                .Append(sqlResult.WhereSql);

            sql.Append(GetMarketingOrganWhereSql(sqlContext));
            // These filters sit after the base where clause and before the data-permission clause;
            // the settle-style filter starts with " and".
            sql.Append(GetCustomWhereSql(sqlContext));

            sql.Append(sqlResult.DataAuthSql);

            if (!string.IsNullOrWhiteSpace(sqlResult.GroupBySql))
            {
                sql.Append(" group by ");
                sql.Append(sqlResult.GroupBySql);
            }

            // Plain text replacement, so only the exact text Enum_PostStates.code='01' is widened
            // to match codes '01' or '03'.
            return sql.ToString().Replace("Enum_PostStates.code='01'", "Enum_PostStates.code in('01','03')");
        }

        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // Stored in the inherited field so that InitColumn and GetReportSql see the processed
            // context.
            sqlContext = base.InitReportSqlContext(c);

            ProcessSqlContext(sqlContext);

            return sqlContext;
        }

        protected override void InitColumn()
        {
            // The plan is loaded by report name, search style and user, not taken from
            // sqlContext.SearchPlanInfo.
            SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan(sqlContext.ReportName, sqlContext.CurrentSearchStyle, sqlContext.UserID);
            var searchItems = searchPlanInfo.SearchPlanItems;
            var groupItems = searchPlanInfo.GroupItemInfos;
            Dictionary<string, bool> columnFieldNames = new Dictionary<string, bool>();

            // Same three-part test as ProcessReportHeaderSum. Voucher_integral is shown only when
            // the query runs on vouchers. With the detail table as main entity, each voucher's
            // value would appear once per detail row.
            if (this.SearchReportHead(searchItems)
                 && this.GroupByReportHead(groupItems)
                 && this.RowAuthReportHead(sqlContext.UserID))
            {
                columnFieldNames.Add("Voucher_integral", true);
            }
            else
            {
                columnFieldNames.Add("Voucher_integral", false);
            }
            reportService.SetCanDisplayForTableCol(sqlContext.ReportSolution, columnFieldNames);
            base.InitColumn();
        }

        private string GetMarketingOrganWhereSql(ReportSqlContext sqlContext)
        {
            // Maps the marketing-organization search items to their item names; the resulting
            // filter is applied to Voucher.idmarketingorgan.
            Dictionary<MarketingOrganSearchFields, string> LeftJoinTableInfo = new Dictionary<MarketingOrganSearchFields, string>
            {
                {MarketingOrganSearchFields.marketingOrganID, "MarketingOrgan.ID"},
                {MarketingOrganSearchFields.isContainChild, "ContainChild"},
                {MarketingOrganSearchFields.isOnlySearchChild, "OnlySearchChild"}
            };

            return ReportSqlBuilder.GetSearchWhereSQL(LeftJoinTableInfo, sqlContext.SearchPlanInfo, "Voucher.idmarketingorgan");
        }

        private string GetCustomWhereSql(SumReportSqlContext sqlContext)
        {
            SearchPlanItem settleStyleItem = sqlContext.SearchPlanInfo.SearchPlanItems["SettleStyle.code"];
            // A null item adds no filter.
            if (settleStyleItem == null)
            {
                return string.Empty;
            }
            List<string> sql = new List<string>();
            if (!string.IsNullOrEmpty(settleStyleItem.BeginValue))
            {
                // Single quotes are doubled so the value stays inside the literal, e.g. A'B
                // becomes 'A''B'.
                sql.Add(string.Format("SettleStyle.code>='{0}'",settleStyleItem.BeginValue.Replace("'", "''")));
            }
            if (!string.IsNullOrEmpty(settleStyleItem.EndValue))
            {
                sql.Add(string.Format("SettleStyle.code<='{0}'",settleStyleItem.EndValue.Replace("'", "''")));
            }
            if (sql.Count >0)
            {
                // Settle styles are stored per voucher in ME_MemberStorage_MutiSettle, so a
                // voucher is kept when any of its settle rows is in range. Begin 01 and end 05
                // give the condition SettleStyle.code>='01' AND SettleStyle.code<='05'.
                return String.Format(" and Voucher.id in \r\n    (select idMemberStorageDTO from ME_MemberStorage_MutiSettle as MutiSettle \r\n    left join  AA_SettleStyle as SettleStyle on SettleStyle.id=MutiSettle.idsettlestyle\r\n    where {0}) ", string.Join(" AND ", sql));
            }
            return string.Empty;
            
        }


        /// <summary>
        /// 实体 对应 表名 及 连接方式 映射关系的字典
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            // Keys compare case-insensitively. Each entry gives the table, the join text, the
            // parent alias, the on condition, and a flag that is "true" only for the base table.
            // AA_DR_MemberType appears twice: under one alias for the type on the detail row, and
            // under another for the member's type.
            return new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
            {
                // 明细实体
                {"DetailDTO", ReportSqlBuilder.GetLeftTableMapping("ME_MemberStorageDetail_b"," from ", "", "", "true")},  
                {"Voucher", ReportSqlBuilder.GetLeftTableMapping("ME_MemberStorage"," left join ", "DetailDTO", "DetailDTO.idMemberStorageDTO=Voucher.id", "false")},
                {"Member", ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member"," left join ", "DetailDTO", "DetailDTO.idmember=Member.id", "false")},
                {"DetailDTO_MemberType", ReportSqlBuilder.GetLeftTableMapping("AA_DR_MemberType"," left join ", "DetailDTO", "DetailDTO_MemberType.id=DetailDTO.idmemberType", "false")},
                {"MemberType", ReportSqlBuilder.GetLeftTableMapping("AA_DR_MemberType"," left join ", "Member", "MemberType.ID=Member.idmemberType", "false")},
                {"Store", ReportSqlBuilder.GetLeftTableMapping("AA_DR_Store"," left join ", "Voucher", "Voucher.idstore=Store.id", "false")},
                {"IntegralMember", ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member"," left join ", "Voucher", "Voucher.idintegralmember=IntegralMember.id", "false")},

                {"Enum_PostStates", ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem"," left join ", "Voucher", "Voucher.poststate=Enum_PostStates.id", "false")},
                {"MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan"," left join ", "Voucher", "Voucher.idmarketingorgan=MarketingOrgan.id", "false")},
                {"StorageClerk", ReportSqlBuilder.GetLeftTableMapping("V_AA_Person"," left join ", "Voucher", "Voucher.idperson=StorageClerk.id", "false")},
                {"Person", ReportSqlBuilder.GetLeftTableMapping("V_AA_Person"," left join ", "Member", "Member.idperson=Person.id", "false")},
                
            };
        }

        /// <summary>
        /// 实体 对应 表对应数据权限 的字典
        /// </summary>
        private Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Maps each data-permission entity to the column its permission is checked against.
            return new Dictionary<string, string>()
            {
                {"UserDTO", "Voucher.makerid"},
                {"StoreDTO", "Store.id"},
                {"MemberDTO", "Member.id"}                
                
            };
        }

        /// <summary>
        /// 做特殊处理的方法
        /// </summary>
        private void ProcessSqlContext(SumReportSqlContext sqlContext)
        {
            // The default main entity is the detail table; ProcessReportHeaderSum may switch it to
            // Voucher.
            sqlContext.MainEntity = "DetailDTO";
            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // Voucher_DataSource is displayed as the name of the matching item of the enum named
            // MemberStorageDataSource, joined on Voucher.DataSource.
            sqlContext.SpecialFields.Add("Voucher_DataSource", "MemberStorageDataSoure.name");
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("MemberStorageDataSoure", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum=(select top 1 id from eap_Enum where [Name]='MemberStorageDataSource'))", " left join ", "Voucher", "MemberStorageDataSoure.ID=Voucher.DataSource", "false"));
            // 报表头独立查询的SQL
            ProcessReportHeaderSum(sqlContext);
        }


        /// <summary>
        /// 如果只查询报表头，则不连接 明细实体
        /// </summary>
        private void ProcessReportHeaderSum(SumReportSqlContext sqlContext)
        {
            if (this.SearchReportHead(sqlContext.SearchPlanItems)
                 && this.GroupByReportHead(sqlContext.GroupColInfoCollection)
                 && this.RowAuthReportHead(sqlContext.UserID))
            {
                // From here on the voucher table heads the query, so each voucher yields one row.
                sqlContext.MainEntity = "Voucher";
                Dictionary<string, Dictionary<string, string>> joinedTables = sqlContext.FieldsAndLeftTablesMappingInfo;
                if (joinedTables.ContainsKey("DetailDTO"))
                {
                    // The detail mapping is dropped; it is re-added below as a grouped subquery
                    // when detail columns need summing.
                    joinedTables.Remove("DetailDTO");
                }
                // Voucher becomes the from-table and carries the base-table flag.
                joinedTables["Voucher"] = ReportSqlBuilder.GetLeftTableMapping("ME_MemberStorage", " from ", "", "", "true");

                // Picks the selected detail columns whose DataType equals 1; the prefix test
                // ignores case.
                var sumFields = sqlContext.ColumnsInfoList.Where(c => c.SelectFieldName != null && c.SelectFieldName.ToLower().StartsWith("detaildto.") && c.DataType == 1);

                if (sumFields.Any())
                {
                    // A column DetailDTO.amount becomes "sum( DetailDTO.amount ) as amount". The
                    // subquery is aliased DetailDTO, so the existing select references now read
                    // per-voucher totals.
                    string joinSql = string.Format(@"(select idMemberStorageDTO as idVoucher,
    {0}
	from  ME_MemberStorageDetail_b as DetailDTO
	group by idMemberStorageDTO)"
  , string.Join(",", sumFields.Select(c => string.Format("sum( {0} ) as {1}", c.SelectFieldName, c.SelectFieldName.Split('.')[1]))));

                    // Joined to each voucher through the idVoucher alias produced by the subquery.
                    joinedTables["DetailDTO"] = ReportSqlBuilder.GetLeftTableMapping(joinSql, " left join ", "Voucher", "DetailDTO.idVoucher=Voucher.id", "false");

                }
            }
        }


        #region 报表头独立查询
        /// <summary>
        /// 如果查询条件只有报表头，那么返回True
        /// </summary>
        private bool SearchReportHead(SearchPlanItemCollection searchItems)
        {

            // Only items with a begin or end value count. With none, All returns true and the test
            // passes.
            return searchItems.Where(s => !string.IsNullOrEmpty(s.BeginValue) || !string.IsNullOrEmpty(s.EndValue)).All(s => IsReportHeadField(s.SearchItem.FieldName));
        }

        /// <summary>
        /// 如果分组字段只有报表头，那么返回True
        /// </summary>
        private bool GroupByReportHead(GroupItemInfoCollection groupItems)
        {
            // Only items flagged IsGroup are checked; with none, the test passes.
            return groupItems.Where(g => g.IsGroup).All(g => IsReportHeadField(g.FieldName));
        }

        private bool GroupByReportHead(Ufida.T.EAP.ReportModel.GroupColumnInfoCollection groupColInfoCollection)
        {
            // Overload for the context's group column collection, used by ProcessReportHeaderSum;
            // every listed column is checked.
            return groupColInfoCollection.GroupColumnInfos.All(c => IsReportHeadField(c.FieldName));
        }

        /// <summary>
        /// 如果查询报表头不受行级权限控制，那么返回True
        /// </summary>
        private bool RowAuthReportHead(string UserID)
        {
            IHoldRowAuthService service = ServiceFactory.getService<IHoldRowAuthService>();
            // Only member row permission is checked.
            List<string> entityList = new List<string>()
            {
                "MemberDTO"
            };
            foreach (var item in entityList)
            {
                //  如果权限不为空，说明有对应的权限，必须查询明细实体
                if (service.GetRowAuthSqlByName(UserID, item).Replace("1=1", string.Empty).Trim() != string.Empty)
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsReportHeadField(string fieldName)
        {
            // These are the marketing-organization search item names, so they count as header
            // fields.
            if (fieldName == "ContainChild" || fieldName == "OnlySearchChild")
            {
                return true;
            }
            // Matches case-insensitively by alias prefix. SettleStyle counts because its filter is
            // applied through a subquery on Voucher.id.
            return (new List<string>()
            {
                "Voucher.",
                "Store.",
                "IntegralMember.",
                "SettleStyle.",
                "MarketingOrgan.",
                "StorageClerk."
            }).Any(p => fieldName.ToLower().StartsWith(p.ToLower()));
        }
        #endregion

        #endregion

        #region IReportAssociate 成员

        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // Runs the same context processing as the report, but the SQL below always starts from
            // the detail table, joined only to Voucher.
            SumReportSqlContext sqlContext = base.InitReportSqlContextForAssociate(c);
            ProcessSqlContext(sqlContext);
            StringBuilder sbSqlIDs = new StringBuilder("select DetailDTO.id from ME_MemberStorageDetail_b DetailDTO");
            sbSqlIDs.Append(" left join ME_MemberStorage Voucher on DetailDTO.idMemberStorageDTO=Voucher.id ");

            string whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // Applies the same post-state widening as GetReportSql; here the settle-style filter
            // is appended before the marketing-organization one.
            sbSqlIDs.Append(whereSql.Replace("Enum_PostStates.code='01'", "Enum_PostStates.code in('01','03')"));
            sbSqlIDs.Append(GetCustomWhereSql(sqlContext));
            sbSqlIDs.Append(GetMarketingOrganWhereSql(sqlContext));

            return new ReportAssociateResult() { DetailIDSql = sbSqlIDs.ToString() };
        }

        #endregion

    }
}
