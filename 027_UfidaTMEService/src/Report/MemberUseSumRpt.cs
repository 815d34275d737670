/*
 * Builds the SQL for a member retail summary report and the drill-down query behind one of its
 * rows. InitReportSqlContext fills the inherited sqlContext with a table join map, a
 * data-authority column map and a computed field. GetReportSql then assembles the statement from
 * fragments the base template prepares and adds a marketing-organization filter, grouping and
 * ordering. ExecuteAssociate reuses the same join map to select the retail codes behind a row,
 * joining payments when payment columns are queried. InitColumn sets whether the recommender name
 * column may show before the base class builds columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.DR.Base;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SCM.Base;

namespace Ufida.T.ME.Service.Report
{
    public class MemberUseSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Obtained from ServiceFactory when the report object is created; InitColumn uses it to
        /// set column visibility.
        /// </summary>
        private IReportService reportService = ServiceFactory.getService<IReportService>();

        /// <summary>
        /// Appends in a fixed order: select list, joins, base where, marketing-organization filter,
        /// data-authority SQL, then optional group by and order by. The filter and authority
        /// fragments must follow WhereSql because they extend its conditions.
        /// </summary>
        protected override string GetReportSql(Ufida.T.BAP.BusinessApplication.Report.ReportSqlResult sqlResult)
        {
            Dictionary<MarketingOrganSearchFields, string> marketingOrganDict = new Dictionary<MarketingOrganSearchFields, string>
            {
                {MarketingOrganSearchFields.ID, "MarketingOrgan.ID"},
                {MarketingOrganSearchFields.ContainChild,"ContainChild"},
                {MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"}
            };

            StringBuilder sql = new StringBuilder();
            sql.Append(" select ");
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            sql.Append(sqlResult.WhereSql);
            // Filters on the retail row's own marketing-organization column, using the search-plan
            // fields named in the dictionary above.
            sql.Append(ReportSqlBuilder.GetSearchWhereSQL(marketingOrganDict, sqlContext.SearchPlanInfo, "MemberRetailDTO.idmarketingorgan"));
            sql.Append(sqlResult.DataAuthSql);

            // Grouping is added only for Sum reports with a non-empty group list; otherwise rows
            // come back ungrouped.
            if (sqlContext.ReportType == ReportType.Sum && !string.IsNullOrEmpty(sqlResult.GroupBySql))
                sql.Append(" group by " + sqlResult.GroupBySql);

            // During a filter search the order by is left off, so the copy buffered below also has
            // no ORDER BY.
            if (queryContext.FilterContext == null || !queryContext.FilterContext.IsFilterSearch)
                sql.Append(sqlResult.OrderBySql);
            // The same text is returned and also kept under this key in SqlBufferDict.
            sqlResult.SqlBufferDict.Add("BAP_ReportSqlTemplateForFilter", sql.ToString());
            return sql.ToString();
        }

        /// <summary>
        /// Mutates the inherited sqlContext in place and returns it, so sqlContext must already
        /// exist. Unlike the other report, it keeps the special-field dictionary it finds and adds
        /// NortaRixunt to it.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext.FieldsAndLeftTablesMappingInfo = this.GetFieldsAndLeftTablesMapping(c);
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // NortaRixunt counts 1 only for rows whose business type is '34' or '65'; every other
            // retail row adds 0 to the sum.
            sqlContext.SpecialFields.Add("NortaRixunt",
                    @"CASE
                                                            WHEN MemberRetailDTO.idbusitype = '34'
                                                                OR MemberRetailDTO.idbusitype = '65' THEN 1
                                                            ELSE 0
                                                        END");
            return sqlContext;
        }

        /// <summary>
        /// Starts from the builder's mapping for the report name, then overrides or adds one entry
        /// per alias. MemberRetailDTO is the root with the " from " keyword and no parent or join
        /// condition. Member, ConsumType and MarketingOrgan hang off it, and MemberType and
        /// Recommendor hang off Member. ExecuteAssociate reads the "RealTable" value of the main
        /// entity's entry.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping(
            ReportQueryContext c)
        {
            Dictionary<string, Dictionary<string, string>> leftJoinMapping =
                    ReportSqlBuilder.GetLeftJoinMapping(c.ReportName);
            leftJoinMapping["MemberRetailDTO"] = ReportSqlBuilder.GetLeftTableMapping
            (
                " AA_DR_MemberRetail ", " from ", string.Empty, string.Empty, "True"
            );
            leftJoinMapping["Member"] = ReportSqlBuilder.GetLeftTableMapping
            (
                " AA_DR_Member  ", " left join ", "MemberRetailDTO",
            "MemberRetailDTO.idmember=Member.id", "false"
            );

            leftJoinMapping["MemberType"] = ReportSqlBuilder.GetLeftTableMapping
            (
                " AA_DR_MemberType  ", " left join ", "Member",
            "Member.idMemberType=MemberType.id", "false"
            );
            leftJoinMapping["ConsumType"] = ReportSqlBuilder.GetLeftTableMapping
            (
                " eap_EnumItem  ", " left join ", " MemberRetailDTO "
            , "MemberRetailDTO.consumetype=ConsumType.id", "false"
            );

            leftJoinMapping["MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping
            (
                $"AA_MarketingOrgan", "left join", "MemberRetailDTO"
            , "MarketingOrgan.id=MemberRetailDTO.IdMarketingOrgan", "false"
            );
            // Recommendor is a second alias of the member table, joined from Member on the
            // condition given here.
            leftJoinMapping["Recommendor"] = ReportSqlBuilder.GetLeftTableMapping
            (
                " AA_DR_Member  ", " left join ", "Member", "Member.idmember=Recommendor.ID", "false"
            );
            return leftJoinMapping;
        }



        /// <summary>
        /// Returns SQL that selects MemberRetailDTO.code for the clicked row. Each payment column
        /// present in the query string appends its own settle-style condition. joinSql is assigned
        /// rather than appended, so the payment join appears at most once.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // Settle-style IDs are looked up by code; the first two payment checks use the "99"
            // one and the third uses the "94" one.
            string storeValueSetteID = CommonFunctionHelper.GetSettleIDByCode("94");
            string storageSetteID = CommonFunctionHelper.GetSettleIDByCode("99");

            ReportSqlContext reportSqlContext = base.InitReportSqlContextForAssociate(c);
            reportSqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping(c);
            string whereSql = ReportSqlBuilder.GetWhereSql(reportSqlContext);
            string joinSql = string.Empty;

            string paymentLeftSql = " left join AA_DR_MemberRetail_Payment Payment on Payment.idMemberRetailDTO=MemberRetailDTO.id ";
            if (reportSqlContext.QueryString["MemberRetailDTO_steadCashIntegral"] != null)//计次余额
            {
                joinSql = paymentLeftSql;
                whereSql = whereSql + " and Payment.idsettlestyle='" + storageSetteID + "' ";
            }
            if (reportSqlContext.QueryString["MemberRetailDTO_steadCashAmount"] != null)//储值余额
            {
                joinSql = paymentLeftSql;
                whereSql = whereSql + " and Payment.idsettlestyle='" + storageSetteID + "' ";
            }
            if (reportSqlContext.QueryString["MemberRetailDTO_storagesettleAmount"] != null)//计次储值消耗
            {
                joinSql = paymentLeftSql;
                whereSql = whereSql + " and Payment.idsettlestyle='" + storeValueSetteID + "' ";
            }

            // Runs only when Store_name is present and empty. The Replace changes whereSql only if
            // that exact exists clause appears verbatim.
            if (reportSqlContext.QueryString["Store_name"] != null && reportSqlContext.QueryString["Store_name"] == string.Empty)
            {
                // 之前是 and Member.idstore is null，加了exists判断，功能变了，先还原回去。
                whereSql = whereSql.Replace("and exists (select id from AA_DR_Store Store where Member.idstore=Store.ID and isNull(cast(Store.name as varchar(100)),'') = '')", "and Member.idstore is null");
            }
            Dictionary<MarketingOrganSearchFields, string> marketingOrganDict = new Dictionary<MarketingOrganSearchFields, string>
            {
                {MarketingOrganSearchFields.ID, "MarketingOrgan.ID"},
                {MarketingOrganSearchFields.ContainChild,"ContainChild"},
                {MarketingOrganSearchFields.OnlySearchChild,"OnlySearchChild"}
            };
            // The same organization filter as GetReportSql, appended to the where text before it
            // is placed into the detail query.
            string searchWhereSQL = ReportSqlBuilder.GetSearchWhereSQL(marketingOrganDict, reportSqlContext.SearchPlanInfo, "MemberRetailDTO.IdMarketingOrgan");
            whereSql += searchWhereSQL;
            string mainEntity = reportSqlContext.ReportSolution.ReportTemplate.MainEntity;
            // For example, if MainEntity is MemberRetailDTO, the result is " select
            // MemberRetailDTO.code from  AA_DR_MemberRetail  MemberRetailDTO", followed by the
            // optional payment join and the where text.
            string detailIDSql = string.Format(
                @" select MemberRetailDTO.code from {0} {1} {2} {3}",
            reportSqlContext.FieldsAndLeftTablesMappingInfo[mainEntity]["RealTable"], mainEntity, joinSql, whereSql);

            return new ReportAssociateResult()
            {
                DetailIDSql = detailIDSql
            };
        }

        /// <summary>
        /// Member rights are checked on the retail row's member column, and person rights through
        /// the joined Member row.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string>()
            {
                {"MemberDTO", "MemberRetailDTO.idmember" },
                { "PersonDTO", "Member.idperson" }
            };

        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, grouping by Member_code alone enables
        /// Recommendor_Name; Member_cardcode enables it only when the "ME"/"UMember" option is on.
        /// The same flag goes to both visibility setters before base.InitColumn builds the columns.
        /// </summary>
        protected override void InitColumn()
        {
            bool hasJXC = SCMOption.GetBoolAccValue("ME", "UMember");
            var groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlContext.ReportSolution);
            Dictionary<string, bool> columnDict = new Dictionary<string, bool>();
            if (hasJXC && groupColumnInfoCollection.IsExistGroup("Member_cardcode") || groupColumnInfoCollection.IsExistGroup("Member_code"))
            {
                columnDict.Add("Recommendor_Name", true);
            }
            else
            {
                columnDict.Add("Recommendor_Name", false);
            }
            this.reportService.SetCanDisplayForTableCol(sqlContext.ReportSolution, columnDict);
            this.reportService.SetDisplayForTableCol(sqlContext.ReportSolution, columnDict);
            base.InitColumn();
        }
    }
}
