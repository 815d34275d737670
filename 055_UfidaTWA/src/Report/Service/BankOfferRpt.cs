/*
 * Builds a summary report of salary vouchers: GetReportSql joins the query parts the framework
 * supplies, InitReportSqlContext attaches the data-permission column mapping, and InitColumn fits
 * the report's salary-item columns to the wage class chosen in the search plan. InitColumn
 * compares that class with the title stored on the LastWageClassVal column. When they differ, it
 * sets visibility and selectability for each WI_ column, reorders those columns and writes the new
 * ShowIndex values and class back to eap_reporttablecol. GetWagesInfoByWagesType supplies the
 * class's salary items, and reportService applies the display and subtotal settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.WA.Interface;
namespace Ufida.T.WA.Report.Service
{
    /// <summary>
    /// 银行代发工资报表
    /// </summary>
    public class BankOfferRpt : SumReportTemplateBase
    {

        /// <summary>
        /// Resolved from ServiceFactory when the instance is created; InitColumn uses it to push
        /// column display, selectability and subtotal settings onto the report solution.
        /// </summary>
        private IReportService reportService = ServiceFactory.getService(typeof(IReportService)) as IReportService;

        /// <summary>
        /// 生成报表查询 Sql
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder strSql = new StringBuilder(" select ");
            // The parts are joined in order: select list, joins, then where clause; the fixed
            // voucher-state condition that follows begins with AND, so it needs WhereSql to
            // already hold a WHERE clause.
            strSql.Append(sqlResult.SelectSql);
            strSql.Append(sqlResult.JoinSql);
            strSql.Append(sqlResult.WhereSql);
            //默认只查询复核的工资凭证
            strSql.Append(" AND WagesSettleVoucher.VoucherState = 189");
            // The data-permission filter comes after the state filter and before any grouping, so
            // it stays among the WHERE conditions.
            strSql.Append(sqlResult.DataAuthSql);
            //报表分类为系统报表时，才要加group by 排序  
            if ((sqlContext as ReportSqlContext).ReportType == EAP.ReportModel.ReportType.SystemReport)
            {
                // System reports are grouped by GroupBySql and custom reports get OrderBySql
                // instead; any other report type gets neither.
                strSql.Append(" group by " + sqlResult.GroupBySql);
            }

            if ((sqlContext as ReportSqlContext).ReportType == EAP.ReportModel.ReportType.CustomReport)
            {
                strSql.Append(sqlResult.OrderBySql);
            }

            return strSql.ToString();

        }

        /// <summary>
        /// 重写InitReportSqlContext方法
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call must run first, because it fills the sqlContext field that the next
            // line reads and casts.
            base.InitReportSqlContext(c);
            //设定数据权限
            SumReportSqlContext resContext = sqlContext as SumReportSqlContext;
            // Taking the mapping from the static GetDataAuthFieldMapping keeps this context and
            // any other caller of that method on the same column expressions.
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
                { "DepartmentDTO", "WagesSettleVoucherDetailDTO.idDepartment" },
                { "PersonDTO", "WagesSettleVoucherDetailDTO.idPerson" },
                { "WageClassDTO", "WagesSettleVoucher.idWagesType" },
                { "UserDTO", "WagesSettleVoucher.makerid" },
            };
            // Each call returns a new dictionary, so a caller can change it without affecting
            // other reports; keys name the permission DTOs and values name the matching columns
            // under this query's aliases.
            return dataAuthFieldMapping;
        }

        #region 实发工资
        #region 业务逻辑小计
        /// <summary>
        /// 初始化列信息
        /// </summary>
        protected override void InitColumn()
        {
            // These maps and lists are filled only when the wage class has changed; otherwise they
            // stay empty and the calls at the end pass empty settings.
            Dictionary<string, bool> salaryFiledDisplay = new Dictionary<string, bool>();//前端设置表格列是否可见
            Dictionary<string, bool> salaryFiledCanDisplay = new Dictionary<string, bool>();//前端设置表格列是否可选
            List<string> moneyCols = new List<string>();
            List<string> otherCols = new List<string>();

            // The wage class value chosen in the search plan; GetWagesInfoByWagesType treats it as
            // a comma-separated list of ids.
            string wagesTypeName = (this.sqlContext as Ufida.T.BAP.BusinessApplication.Report.ReportSqlContext).SearchPlanInfo.SearchPlanItems["WagesSettleVoucher_WagesType.Id"].RealValue;

            // Keys are prefixed column names such as WagesSettleVoucherDetailDTO_WI_5; the value
            // says whether the item is shown as a money column.
            Dictionary<string, bool> wagesInfosList = GetWagesInfoByWagesType(wagesTypeName, "WagesSettleVoucherDetailDTO_WI_");

            //工资类别切换时 需更新视图与小标
            bool hasSetNames = false;
            // The Title of LastWageClassVal holds the wage class last applied to the columns,
            // which is how a change of class is detected.
            var lastWageClassVal = (this.sqlContext as ReportSqlContext).ReportSolution.TableCols.FirstOrDefault(t => t.FieldName.Equals("LastWageClassVal"));

            // Columns are rewritten only when the marker column exists and its stored class
            // differs from the chosen one.
            if (lastWageClassVal != null && !lastWageClassVal.Title.Equals(wagesTypeName))
            {
                //获取新的分类下视图字段
                foreach (var item in (this.sqlContext as ReportSqlContext).ReportSolution.TableCols)
                {
                    if (item.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"))
                    {
                        // Items outside the chosen class are hidden, can't be selected, and get
                        // the non-money subtotal setting.
                        if (!wagesInfosList.ContainsKey(item.FieldName))
                        {
                            salaryFiledDisplay.Add(item.FieldName, false);
                            salaryFiledCanDisplay.Add(item.FieldName, false);
                            otherCols.Add(item.FieldName);
                        }
                        else
                        {
                            salaryFiledDisplay.Add(item.FieldName, wagesInfosList[item.FieldName]);
                            salaryFiledCanDisplay.Add(item.FieldName, true);
                            // Items of the class can be selected, but they are shown and
                            // subtotalled as money only when their flag is true.
                            if (wagesInfosList[item.FieldName]) //包含于固定列
                            {
                                moneyCols.Add(item.FieldName);
                            }
                            else
                            {
                                otherCols.Add(item.FieldName);
                            }
                        }
                    }
                }
                hasSetNames = true;
            }
            if (hasSetNames) //更新最后一个已显示的工资分类
            {
                lastWageClassVal.Title = wagesTypeName;

                var tableCols = (this.sqlContext as ReportSqlContext).ReportSolution.TableCols.ToList();

                //自定义栏目表格列之WagesSettleVoucherDetailDTO_WI_开头的固定字段
                var wagesInfosListToArray = wagesInfosList.ToArray();
                // The WI_ columns are treated as one block from the first to the last matching
                // column, so anything lying between them is reordered as well.
                var fieldFirst = tableCols.FirstOrDefault(t => t.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"));
                var fieldLast = tableCols.LastOrDefault(t => t.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"));

                int fieldFirstIndex = tableCols.IndexOf(fieldFirst);
                int fieldLastIndex = tableCols.IndexOf(fieldLast);
                var wagesInfosColList = tableCols.Skip(fieldFirstIndex).Take(fieldLastIndex - fieldFirstIndex + 1).ToList();

                //1 固定科目  寻找其在视图中位置数组中的序号 升序排
                var ColMoneyList = wagesInfosColList.Where(t => wagesInfosList.ContainsKey(t.FieldName))
                    .OrderBy(t => Array.IndexOf(wagesInfosListToArray, wagesInfosListToArray.FirstOrDefault(m => m.Key.Equals(t.FieldName))))
                    .ToList();
                //2 其他科目
                var ColOtherList = wagesInfosColList.Where(t => !wagesInfosList.ContainsKey(t.FieldName)).ToList();
                //更新ShowIndex
                var sortTableColList = ColMoneyList.Concat(ColOtherList).ToList();
                // The block is cut out and the sorted columns go back in at the same start index,
                // so columns outside the block keep their places.
                tableCols.RemoveRange(fieldFirstIndex, fieldLastIndex - fieldFirstIndex + 1);
                // Example: a block at indexes 3–6 holding WI_9, WI_7, WI_5, WI_2, with class items
                // WI_5 then WI_9, gives money columns WI_5, WI_9 and others WI_7, WI_2, so the
                // ShowIndex values are 3, 4, 5, 6 in that order.
                int showIndex = fieldFirstIndex;
                StringBuilder updateSql = new StringBuilder();
                for (int i = 0; i < sortTableColList.Count; i++)
                {
                    sortTableColList[i].ShowIndex = showIndex++;
                    // Each new ShowIndex is also queued as an update to eap_reporttablecol, so the
                    // order lasts beyond this request.
                    updateSql.AppendLine($"update eap_reporttablecol set [ShowIndex]={sortTableColList[i].ShowIndex} where id={sortTableColList[i].ID}; ");
                }
                tableCols.InsertRange(fieldFirstIndex, sortTableColList);

                (sqlContext as Ufida.T.BAP.BusinessApplication.Report.ReportSqlContext).ReportSolution.TableCols = tableCols;
                // The class is stored as the marker column's title with single quotes doubled for
                // the SQL literal, so the next run sees no change.
                updateSql.AppendLine($"update eap_reporttablecol set [title]='{wagesTypeName?.Replace("'", "''")}' where id={lastWageClassVal.ID}; ");

                if (!string.IsNullOrEmpty(updateSql.ToString()))
                {
                    // All queued updates go to the database in one batch.
                    DBSessionFactory.getDBSession().execute(updateSql.ToString());
                }
            }

            // Applied on every call; when the class is unchanged the maps are empty.
            reportService.SetDisplayForTableCol((sqlContext as ReportSqlContext).ReportSolution, salaryFiledDisplay);
            reportService.SetCanDisplayForTableCol((sqlContext as ReportSqlContext).ReportSolution, salaryFiledCanDisplay);
            //小计设置
            if (moneyCols.Count > 0)
            {
                // Money columns get the default subtotal setting, while the other columns are
                // passed with false.
                reportService.SetTableColsTotalSumToUser((sqlContext as ReportSqlContext).ReportSolution, (sqlContext as ReportSqlContext).ReportSolution.IdUser, moneyCols);
            }
            if (otherCols.Count > 0)
            {
                reportService.SetTableColsTotalSumToUser((sqlContext as ReportSqlContext).ReportSolution, (sqlContext as ReportSqlContext).ReportSolution.IdUser, otherCols, false);
            }
        }

        /// <summary>
        /// 获取工资分类下的工资信息
        /// </summary>
        /// <param name="wageClassIDs">可用工资类</param>
        /// <param name="selectKey">视图工资字段前缀 小标</param>
        private static Dictionary<string, bool> GetWagesInfoByWagesType(string wageClassIDs, string selectKey = null)
        {
            var wagesInfosList = new Dictionary<string, bool>();
            if (!string.IsNullOrEmpty(wageClassIDs))
            {
                long parsedId;
                // Only comma-separated parts that parse as long are kept; for example, "12, x ,7"
                // becomes "12,7".
                string safeClassIDs = string.Join(",", wageClassIDs.Split(',').Select(id => id.Trim()).Where(id => long.TryParse(id, out parsedId)));
                //获取工资类别中已加的工资项目ID  排除小计
                string sql = @"select  [WageDTO].[idSalaryItem],[SalaryItem].[SequenceNumber],[WageDTO].[WageClassID],[SalaryItem].[name],[SalaryItem].[fieldType],[SalaryItem].[code],[FieldType].[Name],(case when [SalaryItem].salaryClassCode='0104' then 0 else 1 end) as [SalaryItemDisplay]  
                          from [AA_Wage] [WageDTO] 
                          INNER JOIN [AA_SalaryItem] [SalaryItem] on  [WageDTO].idSalaryItem=[SalaryItem].id 
                          INNER JOIN [eap_enumitem] [FieldType] on [SalaryItem].FieldType=[FieldType].id 
                          where [FieldType].ID in (51526,51527)   and [WageDTO].WageClassID in({0}) order by  [SalaryItem].SequenceNumber asc,[SalaryItem].code asc";
                // If no valid id remains, the query is skipped and an empty dictionary is
                // returned.
                DataTable dt = string.IsNullOrEmpty(safeClassIDs) ? null : Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable(string.Format(sql, safeClassIDs));
                if (dt != null && dt.Rows.Count > 0)
                {
                    string selectKeys = string.Empty;
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Without a prefix the key is the bare item id. An item listed under
                        // several classes keeps the flag from its first row, and rows come ordered
                        // by SequenceNumber then code.
                        selectKeys = string.IsNullOrEmpty(selectKey) ? dr["idSalaryItem"].ToString() : selectKey + dr["idSalaryItem"].ToString();
                        if (!wagesInfosList.Keys.Contains(selectKeys))
                            wagesInfosList.Add(selectKeys, dr["SalaryItemDisplay"].ToString().Equals("1") ? true : false);
                    }
                }
            }
            // Null or empty input returns an empty dictionary, never null.
            return wagesInfosList;
        }
        #endregion
        #endregion
    }
}
