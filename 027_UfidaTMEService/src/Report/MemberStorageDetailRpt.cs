/*
 * Builds the SQL for a member storage detail report and prepares its joins and columns. The host
 * report template calls InitReportSqlContext to register left-join aliases and display fields on
 * sqlContext. InitColumn then shows or hides the settle style column, and GetReportSql assembles
 * the final query text. GetReportSql picks one of three paths. Requests with Source RE25 outside a
 * plain detail search build their own filters from query-string values. Associate searches filter
 * by ids returned by the associate service. All other searches use the search plan's where clause
 * plus an audited-time range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// Report class whose behaviour comes from overriding template hooks of
    /// DetailReportTemplateBase; all state it reads lives in the inherited sqlContext and
    /// queryContext.
    /// </summary>
    public class MemberStorageDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Returns a complete SELECT statement. It starts from the select and join fragments in
        /// sqlResult, appends a where clause chosen by request type, then appends the
        /// data-authority and order-by fragments from sqlResult last.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Maps marketing organ search fields to the search plan keys that ReportSqlBuilder
            // reads. The same mapping is used on both the RE25 path and the normal search path.
            Dictionary<MarketingOrganSearchFields, string> mapping = new Dictionary<MarketingOrganSearchFields, string>()
            { 
                {MarketingOrganSearchFields.MarketingOrganSearch_id,"MarketingOrgan.ID"},
                {MarketingOrganSearchFields.MarketingOrganSearch_IncludeChildrenExt,"ContainChild"}, 
                {MarketingOrganSearchFields.MarketingOrganSearch_OwnerCase,"OnlySearchChild"}
            };
            StringBuilder builder = new StringBuilder("Select ");
            builder.Append(sqlResult.SelectSql).Append(sqlResult.JoinSql);

            // The RE25 path ignores sqlResult.WhereSql and builds its whole where clause here,
            // starting from "where 1=1" so every later condition can begin with And.
            if (!string.IsNullOrEmpty(sqlContext.QueryString["Source"]) && sqlContext.QueryString["Source"]=="RE25"
                &&sqlContext.ReportSearchType!=ReportSearchType.ReportSearchType_Detail)
            {
                string VoucherID = sqlContext.QueryString["VoucherID"];
                string idsettlestyle = sqlContext.QueryString["idsettlestyle"];
                string isShift = sqlContext.QueryString["isShift"];
                string idBankAccount = sqlContext.QueryString["idBankAccount"];

                // Joins the multi-settle rows so the settle style and bank account filters below
                // can refer to the MemberStorageMutiSettleDetailDTO alias.
                builder.Append(" left join ME_MemberStorage_MutiSettle MemberStorageMutiSettleDetailDTO on MemberStorage.id=MemberStorageMutiSettleDetailDTO.idMemberStorageDTO ");
                builder.Append(" where 1=1 ");
                builder.Append(ReportSqlBuilder.GetSearchWhereSQL(mapping, sqlContext.SearchPlanInfo, "MemberStorage.idmarketingorgan"));

                // If any of the voucher, settle style or bank account parameters is an empty
                // string, "1=2" makes the query return no rows. The other filters are still
                // appended.
                if (VoucherID == string.Empty || idsettlestyle == string.Empty || idBankAccount == string.Empty)
                {

                    builder.Append(" And 1=2 ");
                }

                if (VoucherID != string.Empty)
                {
                    // isShift chooses which voucher column the id is matched against: "true" means
                    // the shift voucher, and any other value means the daily detail voucher.
                    if (sqlContext.QueryString["isShift"] == "true")
                    {
                        builder.Append(" And idShiftVoucher='" + EscapeSql(VoucherID) + "'");

                    }
                    else
                    {
                        builder.Append(" And idDailyDetailVoucher='" + EscapeSql(VoucherID) + "'");
                    }
                }
                if (idsettlestyle != string.Empty)
                {
                    builder.Append(" and MemberStorageMutiSettleDetailDTO.idsettlestyle='" + EscapeSql(idsettlestyle) + "'");
                }
                if (idBankAccount != string.Empty)
                {
                    builder.Append(" and MemberStorageMutiSettleDetailDTO.idbankaccount='" + EscapeSql(idBankAccount) + "'");
                }

                // Adds a parenthesised voucher date range. Either bound may be missing, and " And
                // " is inserted only when both are present. With only an end date the result is "
                // And ( MemberStorage.voucherdate<=... )". The begin bound uses the OnlyDateEx
                // style and the end bound uses EndDateEx.
                if (sqlContext.QueryString["BVoucherDate"].ToString().Trim() != string.Empty || sqlContext.QueryString["EVoucherDate"].ToString().Trim() != string.Empty)
                {
                    builder.Append(" And (");
                    if (sqlContext.QueryString["BVoucherDate"] != string.Empty)
                    {
                        DateTime beginTime = TPDateTime.ToDateTime(sqlContext.QueryString["BVoucherDate"], TPDateTime.ToDateTimeStyle.Normal);
                        builder.Append(" MemberStorage.voucherdate>=" + TPDateTime.ToSQL(beginTime, TPDateTime.ToSQLStyle.OnlyDateEx));
                    }
                    if (sqlContext.QueryString["BVoucherDate"].ToString().Trim() != string.Empty && sqlContext.QueryString["EVoucherDate"].ToString().Trim() != string.Empty)
                        builder.Append(" And ");
                    if (sqlContext.QueryString["EVoucherDate"] != string.Empty)
                    {
                        DateTime endTime = TPDateTime.ToDateTime(sqlContext.QueryString["EVoucherDate"], TPDateTime.ToDateTimeStyle.Normal);
                        builder.Append(" MemberStorage.voucherdate<=" + TPDateTime.ToSQL(endTime, TPDateTime.ToSQLStyle.EndDateEx));
                    }
                    builder.Append(" )");
                }
                // Audited date range, built the same way as the voucher date range. The end bound
                // is read from the query-string key EAuditData.
                if (sqlContext.QueryString["BAuditDate"].ToString().Trim() != string.Empty || sqlContext.QueryString["EAuditData"].ToString().Trim() != string.Empty)
                {
                    builder.Append(" And (");
                    if (sqlContext.QueryString["BAuditDate"] != string.Empty)
                    {
                        DateTime beginTime = TPDateTime.ToDateTime(sqlContext.QueryString["BAuditDate"], TPDateTime.ToDateTimeStyle.Normal);
                        builder.Append(" MemberStorage.auditeddate>=" + TPDateTime.ToSQL(beginTime, TPDateTime.ToSQLStyle.OnlyDateEx));
                    }
                    if (sqlContext.QueryString["BAuditDate"].ToString().Trim() != string.Empty && sqlContext.QueryString["EAuditData"].ToString().Trim() != string.Empty)
                        builder.Append(" And ");
                    if (sqlContext.QueryString["EAuditData"] != string.Empty)
                    {
                        DateTime endTime = TPDateTime.ToDateTime(sqlContext.QueryString["EAuditData"], TPDateTime.ToDateTimeStyle.Normal);
                        builder.Append(" MemberStorage.auditeddate<=" + TPDateTime.ToSQL(endTime, TPDateTime.ToSQLStyle.EndDateEx));
                    }
                    builder.Append(" )");
                }
                if (!string.IsNullOrEmpty(sqlContext.QueryString["UserCode"]))
                {
                    // Matches the maker column by substring with an N'' Unicode literal. Any value
                    // containing the user code is accepted.
                    builder.Append(" And (MemberStorage.maker like N'%" + EscapeSql(sqlContext.QueryString["UserCode"]) + "%')");
                }

                if (!string.IsNullOrEmpty(sqlContext.QueryString["PosCode"]))
                {
                    builder.Append(" And MemberStorage.PosCode ='" + EscapeSql(sqlContext.QueryString["PosCode"]) + "'");
                }
                IEnumService enumService=ServiceFactory.getService<IEnumService>();
                // Keeps documents whose post state is one of two enum ids. It also keeps documents
                // in the revised state that no other ME_MemberStorage row points to through
                // idParentVoucher, so of a revision chain only the last revised document is
                // listed.
                builder.Append(" And (MemberStorage.poststate in('"+enumService.getEnumValue("DocPostStates", "01").Id
                    +"','"+enumService.getEnumValue("DocPostStates", "Reconcilabled").Id+"') or (MemberStorage.poststate='"+enumService.getEnumValue("DocPostStates", "revised").Id
                    +"' and not exists(select 1 from ME_MemberStorage revisedMemberStorage where MemberStorage.id= revisedMemberStorage.idParentVoucher)))");
                 // Restricts to rows whose reconciliation status is the TickState item with code
                 // "1" and whose data source is the MemberStorageDataSource item with code "0".
                 // All enum ids are looked up at run time rather than hard-coded.
                 builder.Append(" And ReconciliationStatus='"+enumService.getEnumValue("TickState", "1").Id+"' ");
                builder.Append(string.Format(" and {0}='{1}'","MemberStorage.DataSource",enumService.getEnumValue("MemberStorageDataSource","0").Id));
                builder.Append(sqlResult.DataAuthSql);
                builder.Append(sqlResult.OrderBySql);

                return builder.ToString();
            }
            else
            {
                // Associate searches drill through from another report. The source report name
                // must be put into queryContext before ExecuteAssociate, because the service reads
                // it from that context to produce DetailIDSql, a subquery of ids.
                if (sqlContext.ReportSearchType == Ufida.T.BAP.Base.ReportSearchType.ReportSearchType_Associate_Forward
                    || sqlContext.ReportSearchType == Ufida.T.BAP.Base.ReportSearchType.ReportSearchType_Associate_Backward)
                {
                    IReportAssociate service = ServiceFactory.getService<IReportAssociate>();
                    queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                    ReportAssociateResult result = service.ExecuteAssociate(this.queryContext);
                    if (result != null)
                    {
                        // The id column filtered depends on the source report. Most reports filter
                        // detail ids, while the integral trace report filters header ids. If the
                        // result is null or the name matches none of these, this branch adds no
                        // where clause.
                        if(sqlContext.QueryString["SourceReportName"]=="ME_IntegralChangeSumRpt")
                        {
                            builder.Append(" where MemberStorageDetailDTO.id IN (" + result.DetailIDSql + ")"+" and MemberStorage.voucherstate='189'");
                        }
                        if(sqlContext.QueryString["SourceReportName"]=="ME_MemberStorageSumRpt")
                        {
                            builder.Append(" where MemberStorageDetailDTO.id IN (" + result.DetailIDSql + ")"+" and MemberStorage.voucherstate='189'");
                        }
                        if(sqlContext.QueryString["SourceReportName"]=="ME_MemberIntegralTraceRpt")
                        {
                            builder.Append(" where MemberStorage.id IN (" + result.DetailIDSql + ")");
                        }
                        if (sqlContext.QueryString["SourceReportName"] == "ME_MemberStorageChangeSumRpt")
                        {
                            builder.Append(" where MemberStorageDetailDTO.id IN (" + result.DetailIDSql + ")" + " And MemberStorage.poststate in ('" + ServiceFactory.getService<IEnumService>().getEnumValue("DocPostStates", "04").Id + "')");
                        }
                        if (sqlContext.QueryString["SourceReportName"] == "ME_MemberStorageStatsRpt")
                        {
                            builder.Append(" where MemberStorageDetailDTO.id IN (" + result.DetailIDSql + ")");
                        }
                    }
                }
                else
                {
                    // Ordinary search: the framework's where clause plus the marketing organ
                    // condition built from the same mapping as above.
                    builder.Append(sqlResult.WhereSql);
                    builder.Append(ReportSqlBuilder.GetSearchWhereSQL(mapping, sqlContext.SearchPlanInfo, "MemberStorage.idmarketingorgan"));
                    
                    string where = string.Empty;
                    // Audited time bounds come from the search plan. A null auditedtime counts as
                    // '00:00:00', so such rows pass any end bound but fail any begin bound later
                    // than midnight.
                    if (sqlContext.SearchPlanInfo.SearchPlanItems["MemberStorage.auditedtime"] != null && !string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["MemberStorage.auditedtime"].BeginValue))
                    {
                        where += string.Format(" and isnull(auditedtime,'00:00:00')>='{0}' ", EscapeSql(sqlContext.SearchPlanInfo.SearchPlanItems["MemberStorage.auditedtime"].BeginValue));
                    }
                    if (sqlContext.SearchPlanInfo.SearchPlanItems["MemberStorage.auditedtime"] != null && !string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["MemberStorage.auditedtime"].EndValue))
                    {
                        where += string.Format(" and isnull(auditedtime,'00:00:00')<='{0}' ", EscapeSql(sqlContext.SearchPlanInfo.SearchPlanItems["MemberStorage.auditedtime"].EndValue));
                    }
                    // Each collected condition starts with " and". Substring(4) drops that first
                    // prefix so the group can be wrapped in parentheses. For example, " and
                    // isnull(...)>='08:00:00'  and isnull(...)<='18:00:00' " becomes " and (
                    // isnull(...)>='08:00:00'  and ...)".
                    if (!string.IsNullOrEmpty(where))
                    {
                        where = where.Substring(4);
                        builder.Append(" and (" + where + ")");
                    }
                }
                builder.Append(sqlResult.DataAuthSql);
                builder.Append(sqlResult.OrderBySql);
                // On every non-RE25 path, the text replace widens any generated post state filter
                // on code '01' to codes '01' and '03'. It only has an effect if the framework
                // emitted that exact text.
                return builder.ToString().Replace("Enum_PostStates.code='01'", "Enum_PostStates.code in('01','03')");
            }
        }

        /// <summary>
        /// Doubles single quotes so a value stays inside the quoted SQL literal it is placed in,
        /// for example a'b becomes a''b. Null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string value)
        {
            if (value == null)
            {
                return value;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// The base initialisation runs first so that sqlContext exists before aliases are added to
        /// it. Each alias registered here can be referenced by fields and by later mappings. The
        /// alias names must stay in step with the ones used in GetReportSql and SpecialFields.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            base.InitReportSqlContext(queryContext);
            // Two V_AA_Person joins under different aliases. CreateCardClerk resolves the member's
            // person, and StorageClerk resolves the storage document's person.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("CreateCardClerk", ReportSqlBuilder.GetLeftTableMapping("V_AA_Person", " left join ", "Member", "Member.idperson=CreateCardClerk.id", "false"));
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("StorageClerk", ReportSqlBuilder.GetLeftTableMapping("V_AA_Person", " left join ", "MemberStorage", "MemberStorage.idperson=StorageClerk.id", "false"));

            // These subqueries limit eap_EnumItem to a single enum by name, so joining on the
            // stored id yields that enum item's name.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("MemberStorageReconciliationStatus", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum in(select id from eap_Enum where [Name]='TickState'))", " left join ", "MemberStorage", "MemberStorage.ReconciliationStatus=MemberStorageReconciliationStatus.id", "false"));
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("MemberStorageDataSoure", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum in(select id from eap_Enum where [Name]='MemberStorageDataSource'))", " left join ", "MemberStorage", "MemberStorage.DataSource=MemberStorageDataSoure.id", "false"));

            // Redirects report fields that hold ids to the joined name columns, for example
            // MemberStorage_idperson is displayed as StorageClerk.name.
            sqlContext.SpecialFields.Add("MemberStorage_DataSource", "MemberStorageDataSoure.name");
            sqlContext.SpecialFields.Add("MemberStorage_ReconciliationStatus", "MemberStorageReconciliationStatus.name");
            sqlContext.SpecialFields.Add("MemberStorage_idperson", "StorageClerk.name");
            sqlContext.SpecialFields.Add("Member_idperson", "CreateCardClerk.name");

            // Only multi-settle rows with code '0000' are joined, giving at most that row per
            // storage document. SettleStyle joins through the MutiSettle alias, so it depends on
            // this mapping.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("MutiSettle",ReportSqlBuilder.GetLeftTableMapping("(select * from ME_MemberStorage_MutiSettle where code='0000')", " left join ", "MemberStorage", "MemberStorage.id=MutiSettle.idMemberStorageDTO", "false"));
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("SettleStyle", ReportSqlBuilder.GetLeftTableMapping("AA_SettleStyle", " left join ", "MutiSettle", "MutiSettle.idsettlestyle=SettleStyle.id", "false"));
            return sqlContext;
        }


        /// <summary>
        /// Column visibility must be set on the report solution before base.InitColumn builds the
        /// columns.
        /// </summary>
        protected override void InitColumn()
        {
            IReportService service = ServiceFactory.getService<IReportService>();
            Dictionary<string, bool> cells = new Dictionary<string, bool>();
            SearchPlanItem item = sqlContext.SearchPlanInfo.SearchPlanItems["MutiSettle.ShowFirstSettleStyle"];
            // SettleStyle_name is displayable only when the ShowFirstSettleStyle search item has
            // BeginValue "1". A missing item or any other value hides it.
            if (item != null && item.BeginValue == "1")
            {
                cells.Add("SettleStyle_name", true);
            }
            else
            {
                cells.Add("SettleStyle_name", false);
            }
            service.SetCanDisplayForTableCol(sqlContext.ReportSolution, cells);
            base.InitColumn();
        }
        /// <summary>
        /// Always reports the report solution as changed to the template.
        /// </summary>
        protected override bool ReportSolutionChange
        {
            get
            {
                return true;
            }
        }
    }
}
