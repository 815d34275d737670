/*
 * Builds the SQL for a wage settlement tax report, limited to vouchers with state 189 in wage
 * classes that calculate tax and whose class code is not 02. GetReportSql replaces placeholder
 * select fields for a few salary items with per-person, per-period sums; it finds them by matching
 * AA_SalaryItem ids to the WI_ columns of WA_WagesSettleVoucher_b and sets any placeholder left
 * unmatched to 0.00. It then joins one subquery that keeps each person's highest TaxCount row for
 * the period and another that sums wage item columns, and adds the framework's where,
 * data-permission and grouping or ordering clauses. InitReportSqlContext attaches the
 * data-permission field mapping.
 */
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Ufida.T.WA.Report.Service
{
    /// <summary>
    /// Tax report over wage settlement voucher lines; the base class drives the query building
    /// through these overrides.
    /// </summary>
    public class WagesSettleTaxReport : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sbSQL = new StringBuilder(" select ");
            //主要代码，完成用表模板语言组织的sql所没有实现的功能
            sbSQL.Append(sqlResult.SelectSql);

            //获取工资项情况
            var sql = @"    SELECT sc.name AS ColName
                                   ,si.name AS ItemName
                             FROM   syscolumns sc
                                   ,AA_SalaryItem si
                             WHERE  sc.id = OBJECT_ID('WA_WagesSettleVoucher_b')
                                    AND sc.name = 'WI_' + CAST(si.id AS NVARCHAR(10))
                                    AND  si.name IN ('商业健康保险', '税延养老保险', '其他', '准予扣除的捐赠额' ) 
            UNION  
            SELECT sc.name AS ColName
                                   ,si.code AS ItemName
                             FROM   syscolumns sc
                                   ,AA_SalaryItem si
                             WHERE  sc.id = OBJECT_ID('WA_WagesSettleVoucher_b')
                                    AND sc.name = 'WI_' + CAST(si.id AS NVARCHAR(10))
                                    AND   si.code IN ( '010280') ;
                             ";
            // Each result row pairs a WI_ column name with the salary item name, or with the code
            // for the code-matched item.
            var dt = DBSessionFactory.getDBSession().findDataTable(sql);
            var sqlHasWageItem = string.Empty;

            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // For example, an item with id 20 turns W_bDTO.[selectFieldName_<item>] into
                    // isnull(Sum_W_b.[WI_20],0.00).
                    sbSQL.Replace(string.Format("W_bDTO.[selectFieldName_{0}]", row["ItemName"].ToString())
                                    , string.Format("isnull(Sum_W_b.[{0}],0.00)", row["ColName"].ToString()));

                    // Each fragment ends in a comma and is placed before the fixed WI_15 sum in
                    // the Sum_W_b select list, which keeps that list valid.
                    sqlHasWageItem += $"sum(ISNULL({row["ColName"]},0.00)) as {row["ColName"]},";
                }
            }

            // This has to run after the mapped replacements; it sets to 0.00 any placeholder whose
            // salary item has no matching column.
            foreach (var item in new string[] { "商业健康保险", "税延养老保险", "其他", "准予扣除的捐赠额", "010280" })
            {
                sbSQL.Replace(string.Format("W_bDTO.[selectFieldName_{0}]", item), "0.00");
            }

            // The null-conditional means a missing option leaves the memo as NULL.
            if ((AopContext.Current.GetService<IAccountOptionService>()
                      .GetAccountInfo("WA", "EnableIsAllYearTaxThreshold")
                      ?.Value == "1"))
            {
                sbSQL.Replace( "NULL as memo", "(CASE WHEN W_bDTO.IsAllYearTaxThreshold=1 THEN '上年各月均有申报且全年收入不超过6万元' ELSE NULL END) AS memo");
            }

            sbSQL.Append(sqlResult.JoinSql);
            // The join is added only if the framework's join lacks it, because the where
            // conditions below use the WagesSettleVoucher_WagesType alias.
            if (!sqlResult.JoinSql.ToLower().Contains("on wagessettlevoucher.idwagestype=wagessettlevoucher_wagestype.id"))
            {
                sbSQL.Append("  LEFT JOIN AA_WageClass AS WagesSettleVoucher_WagesType ON WagesSettleVoucher.idWagesType = WagesSettleVoucher_WagesType.id");
            }

            // Inserted as {0} in both subqueries, so their rows are limited by the same voucher
            // state and wage class filter as the outer query.
            var sqlWhere = " Where WA_WagesSettleVoucher.VoucherState = 189\r\n\t\t\t\t  AND\r\n\t\t\t\t  (\r\n\t\t\t\t\t  WagesSettleVoucher_WagesType.isCalculateTaxation <> 0\r\n\t\t\t\t\t  AND WagesSettleVoucher_WagesType.code <> N'02'\r\n\t\t\t\t  ) ";

            // B keeps, for each person and period, only the line with the highest TaxCount, and
            // the inner join drops the other lines. Sum_W_b supplies per-person, per-period totals
            // that the replaced select fields read.
            var extWageItemSql = string.Format(@"   		INNER JOIN 
        (
            SELECT idPerson,WagesPeriod,MAX(TaxCount) AS MaxTaxCount
            FROM dbo.WA_WagesSettleVoucher_b
			 INNER JOIN WA_WagesSettleVoucher
                    ON WA_WagesSettleVoucher_b.idWagesSettleVoucherDTO = WA_WagesSettleVoucher.ID
			LEFT JOIN AA_WageClass AS WagesSettleVoucher_WagesType
            ON WA_WagesSettleVoucher.idWagesType = WagesSettleVoucher_WagesType.id {0}
            GROUP BY idPerson,WagesPeriod
        ) AS B
        ON W_bDTO.idPerson = B.idPerson
           AND W_bDTO.TaxCount = B.MaxTaxCount
           AND WagesSettleVoucher.WagesPeriod = B.WagesPeriod
        LEFT JOIN
        (
            SELECT idPerson,
                   WagesPeriod,
                   SUM(ISNULL(WI_49,0.00)) AS WI_49,
                   SUM(ISNULL(WI_9,0.00)) AS WI_9,
                   SUM(ISNULL(WI_12,0.00)) AS WI_12,
                   SUM(ISNULL(WI_13,0.00)) AS WI_13,
                   SUM(ISNULL(WI_14,0.00)) AS WI_14,
                   {1}
                   SUM(ISNULL(WI_15,0.00)) AS WI_15
            FROM dbo.WA_WagesSettleVoucher_b
                INNER JOIN WA_WagesSettleVoucher
                    ON WA_WagesSettleVoucher_b.idWagesSettleVoucherDTO = WA_WagesSettleVoucher.ID
				 LEFT JOIN AA_WageClass AS WagesSettleVoucher_WagesType
            ON WA_WagesSettleVoucher.idWagesType = WagesSettleVoucher_WagesType.id {0}
            GROUP BY idPerson, WagesPeriod
        ) AS Sum_W_b
        ON W_bDTO.idPerson = Sum_W_b.idPerson
           AND WagesSettleVoucher.WagesPeriod = Sum_W_b.WagesPeriod", sqlWhere, sqlHasWageItem);

            sbSQL.Append(extWageItemSql);
            sbSQL.Append(sqlResult.WhereSql);
            //状态为【已审核】
            sbSQL.Append(" AND WagesSettleVoucher.VoucherState = 189");
            //工资类别增加条件【是否计算个人所得税】<> 开（<>0）并且工资类代码不是自定义of条件<>02
            sbSQL.Append(" AND (WagesSettleVoucher_WagesType.isCalculateTaxation<>0 And WagesSettleVoucher_WagesType.code<>'02')");
            //存在【扣税计算工资】的按人按月的工资项值
            sbSQL.Append(" AND Sum_W_b.idPerson IS NOT  NULL  ");

            sbSQL.Append(sqlResult.DataAuthSql);
            // Like the detail report, Detail reports get a group by and Summary reports get
            // OrderBySql.
            if (sqlContext.ReportType == ReportType.Detail)
            {
                sbSQL.Append(" group by " + sqlResult.GroupBySql);
            }
            if (sqlContext.ReportType == ReportType.Summary)
            {
                sbSQL.Append(sqlResult.OrderBySql);
            }
            return sbSQL.ToString();
        }

        /// <summary>
        /// 初始化报表明细查询上下文
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            //自定义sql上下文
            var sqlContextDto = (DetailReportSqlContext)sqlContext;
            sqlContextDto.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContextDto;
        }

        /// <summary>
        /// 获取数据权限字段，报表sql上下文初始化时使用
        /// 这里面定义的字段名要保持与数据权限对应关系表paramsMapping中定义的字段名一致
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // The permission fields point at the W_bDTO alias that this report's query uses for
            // voucher lines.
            return new Dictionary<string, string>
                   {
                      { "DepartmentDTO", "W_bDTO.idDepartment" },
                      { "PersonDTO", "W_bDTO.idPerson" },
                      { "WageClassDTO", "WagesSettleVoucher.idWagesType" },
                      { "UserDTO","WagesSettleVoucher.makerid" }
                   };
        }
    }
}
