/*
 * Builds the query for a report of integral modification records. InitReportSqlContext fills the
 * shared sqlContext with the table alias join map, the data-authority column map and two computed
 * display fields; the sqlResult fragments later passed to GetReportSql are built from that
 * context. GetReportSql then adds two filters read directly from the search plan, each tied to a
 * different integraltype value. It also limits every row to integraltype 1640 or 1641.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 积分修改记录查询
    /// </summary>
    public class IntegralModifyDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {

            StringBuilder sql = new StringBuilder("Select ");
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);

            // Each extra condition below is appended to WhereSql with a leading "and".
            string sqlWheres = sqlResult.WhereSql;
            //兼容积分调整原因为老数据使用
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["IntegralModify.adjustreasonid"] != null &&
                !string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["IntegralModify.adjustreasonid"].BeginValue))
            {
                // The values come from BeginText, even though the presence check above looks at
                // BeginValue. For example, "A;B;" splits into "A", "B" and "", and the empty part
                // is skipped.
                string[] reasonid = this.sqlContext.SearchPlanInfo.SearchPlanItems["IntegralModify.adjustreasonid"].BeginText.Split(';');
                StringBuilder stbwhere = new StringBuilder();
                for (int i = 0; i < reasonid.Length; i++)
                {
                    if (!string.IsNullOrEmpty(reasonid[i]))
                    {
                        // Single quotes are doubled so that each reason becomes a valid SQL string
                        // literal, and every literal is followed by a comma that is trimmed below.
                        stbwhere.Append(string.Format("'{0}',", reasonid[i].Replace("'", "''")));
                    }
                }
                string whereSql = stbwhere.ToString();
                if (!string.IsNullOrEmpty(whereSql))
                {
                    // Drops the trailing comma. For example, "'A','B'," becomes "
                    // IntegralModify.integralChangeReason in ('A','B')".
                    whereSql = " IntegralModify.integralChangeReason in (" + whereSql.Substring(0, whereSql.Length - 1) + ")";
                    // The reason list is tested only on rows whose integraltype is 1640.
                    sqlWheres += string.Format(" and ({0} and IntegralModify.integraltype='{1}') ", whereSql, "1640");
                }
            }
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["IntegralModify.integralChangeReason"] != null &&
                !string.IsNullOrEmpty(this.sqlContext.SearchPlanInfo.SearchPlanItems["IntegralModify.integralChangeReason"].BeginValue))
            {
                // This is a substring match on type 1641 rows with '/' as the escape character.
                // '/' is escaped first so that the escapes added for %, _ and [ are not doubled
                // again; for example, "5%_a" becomes '%5/%/_a%'. Quotes are doubled last.
                sqlWheres += string.Format(" And (IntegralModify.integralChangeReason like '%{0}%' ESCAPE '/' and IntegralModify.integraltype='{1}') ", this.sqlContext.SearchPlanInfo.SearchPlanItems["IntegralModify.integralChangeReason"].BeginValue.Replace("/", "//").Replace("%", "/%").Replace("_", "/_").Replace("[", "/[").Replace("'", "''"), "1641");
            }
            sql.Append(sqlWheres);
            // Applied regardless of the filters above, so other integral types never appear.
            sql.Append(string.Format(" and IntegralModify.integraltype in({0},{1}) ", "1640", "1641"));
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        /// <summary>
        /// Fills sqlContext directly without calling the base initialisation. The createdate field
        /// is rendered with SQL Server convert style 111, and the maker name prefers the stored
        /// maker text, falling back to the user's PersonName when maker is null.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            sqlContext.SpecialFields.Add("IntegralModify_createdate", "convert(varchar,IntegralModify.createdate, 111)");
            sqlContext.SpecialFields.Add("Person_PersonName", "isnull(IntegralModify.maker,Person.PersonName)");
            return sqlContext;
        }



        /// <summary>
        /// Keys are table aliases, compared case-insensitively. IntegralModify is the root table
        /// introduced with " from ", and each other entry is left-joined to the alias named in its
        /// third argument on the given condition. IntegralType is a derived table of
        /// DR_IntegralType enum items with codes 0002 and 0003, and Person is EAP_User joined on
        /// makerid.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            var relations = new Dictionary<string, Dictionary<string, string>>(StringComparer.CurrentCultureIgnoreCase)
           {
                {
                    "IntegralModify",
                    ReportSqlBuilder.GetLeftTableMapping("AA_DR_MemberIntegralDetails", " from ", string.Empty, string.Empty,"True")
                },
                {
                    "Member",
                    ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", " left join ", "IntegralModify", "IntegralModify.idmember=Member.id","false")
                },
                  {
                    "MemberType",
                    ReportSqlBuilder.GetLeftTableMapping("AA_DR_MemberType", " left join ", "Member", "Member.idMemberType=MemberType.id","false")
                },
                {
                    "IntegralType",
                    ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum in(select id from eap_Enum where Name='DR_IntegralType') and Code in('0002','0003'))", "left join", "IntegralModify", "IntegralModify.integraltype=IntegralType.id","false")
                },
                    {
                    "Person",
                    ReportSqlBuilder.GetLeftTableMapping( "EAP_User", " left join ", "IntegralModify", "IntegralModify.makerid=Person.id","false")
                },
           };
            return relations;
        }

        /// <summary>
        /// Ties each data-authority object to the column it restricts: user rights are checked on
        /// makerid and member rights on idmember.
        /// </summary>
        protected Dictionary<string, string> GetDataAuthFieldMapping()
        {
            var relaMapping = new Dictionary<string, string>
            {
               {"UserDTO","IntegralModify.makerid" },
                {"MemberDTO","IntegralModify.idmember" }
            };
            return relaMapping;
        }
    }
}
