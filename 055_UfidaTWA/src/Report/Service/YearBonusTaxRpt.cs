/*
 * Builds the detail-report query for year-bonus tax from salary vouchers and attaches the
 * data-permission mapping in InitReportSqlContext. Before the rest of the query is added,
 * GetReportSql looks up which WI_ columns of WA_WagesSettleVoucher_b belong to the salary items
 * named 其他 and 准予扣除的捐赠额. It puts those columns in place of placeholders in the select list and
 * turns any placeholder left over into null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.WA.Report.Service
{
    public class YearBonusTaxRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// 生成报表查询 Sql
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {

            StringBuilder strSql = new StringBuilder(" select ");
            strSql.Append(sqlResult.SelectSql);

            #region 取用户自定义字段名   其他|准予扣除的捐赠额 字段名
            // Matches each salary item to its column by the rule WI_ plus the item id; for
            // example, item 42 maps to column WI_42.
            string sqlMoreInfo = @"
                     SELECT sc.name AS ColName
                           ,si.name AS ItemName
                     FROM   syscolumns sc
                           ,AA_SalaryItem si
                     WHERE  sc.id = OBJECT_ID('WA_WagesSettleVoucher_b')
                            AND sc.name = 'WI_' + CAST(si.id AS NVARCHAR(10))
                            AND si.name IN ( '其他', '准予扣除的捐赠额' )
                     ";
            var dtMoreInfo = DBSessionFactory.getDBSession().findDataTable(sqlMoreInfo);
            if (dtMoreInfo != null && dtMoreInfo.Rows.Count > 0)
            {
                foreach (DataRow row in dtMoreInfo.Rows)
                {
                    // Replaces the placeholder selectFieldName_<item name> with the real column
                    // name; this runs before the joins and where clause are added, so only the
                    // select list changes.
                    strSql.Replace("selectFieldName_" + row["ItemName"].ToString(), row["ColName"].ToString());
                }
            }
            //无用户自定义字段 另外两个字段为空
            foreach (var mapKey in new string[] { "其他", "准予扣除的捐赠额" })
            {
                // A placeholder still present means no such column exists, so the whole bracketed
                // reference becomes null and the query stays valid; placeholders already replaced
                // no longer match and are left alone.
                strSql.Replace("W_bDTO.[selectFieldName_" + mapKey + "]", "null");
            }
            #endregion

            strSql.Append(sqlResult.JoinSql);
            strSql.Append(sqlResult.WhereSql);
            //默认只查询复核的工资凭证
            strSql.Append(" AND WagesSettleVoucher.VoucherState = 189");
            strSql.Append(sqlResult.DataAuthSql);
            //报表分类为系统报表时，才要加group by 排序  
            if ((sqlContext as ReportSqlContext).ReportType == ReportType.SystemReport)
            {
                strSql.Append(" group by " + sqlResult.GroupBySql);
            }

            if ((sqlContext as ReportSqlContext).ReportType == ReportType.CustomReport)
            {
                strSql.Append(sqlResult.OrderBySql);
            }

            return strSql.ToString();

        }

        /// <summary>
        /// 重写InitReportSqlContext方法
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call must run first, because it fills the sqlContext field that the next
            // line reads and casts.
            base.InitReportSqlContext(c);
            //设定数据权限
            DetailReportSqlContext resContext = sqlContext as DetailReportSqlContext;
            resContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return resContext;
        }

        /// <summary>
        /// 获取数据权限字段信息
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            //数据权限字段列
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>
            {
                { "DepartmentDTO", "W_bDTO.idDepartment" },
                { "PersonDTO", "W_bDTO.idPerson" },
                { "WageClassDTO", "WagesSettleVoucher.idWagesType" },
                { "UserDTO", "WagesSettleVoucher.makerid" },
            };
            // Department and person come from the W_bDTO alias used in this report's query; each
            // call returns a new dictionary.
            return dataAuthFieldMapping;
        }
    }
}
