/*
 * Builds the SQL and the column layout for a wage settlement detail report on top of the detail
 * report template base class. GetReportSql joins the framework's select, join, where,
 * data-permission and grouping or ordering pieces, passing the where clause through
 * GetStatusWhereSql so that a voucher-state condition becomes a list of voucher IDs from the
 * workflow audit service. InitColumn compares the wage class chosen in the search plan with the
 * one stored in the title of a marker column. When they differ, it reorders, shows, hides and sets
 * totals for the wage item columns, and saves the new order and marker with direct updates.
 * HandleSpecialSearch keeps every carried search item so that the period item can be reformatted
 * from one passed in earlier.
 */
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.WA.Report.Service
{

    /// <summary>
    /// Detail report for wage settlement vouchers; the base class calls these overrides while it
    /// builds the query and the columns.
    /// </summary>
    public class WagesSettleDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Resolved once per instance through the AOP container and used by InitColumn to save
        /// column display and total settings.
        /// </summary>
        private IReportService reportService = AopContext.Current.GetService<IReportService>();
        /// <summary>
        /// Grows with each HandleSpecialSearch call and is never cleared here, so lookups see every
        /// item handed to this instance so far.
        /// </summary>
        private IList<CarriedItemInfo> carriedItems = new List<CarriedItemInfo>();

        /// <summary>
        /// The leading " select " is needed because the pieces are appended without a separating
        /// keyword. Detail reports get a group by built from GroupBySql, Summary reports get
        /// OrderBySql, and any other report type gets neither.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sbSQL = new StringBuilder(" select ");
            //主要代码，完成用表模板语言组织的sql所没有实现的功能
            sbSQL.Append(sqlResult.SelectSql);
            sbSQL.Append(sqlResult.JoinSql);
            // The where clause goes through GetStatusWhereSql before it is appended, so the
            // in-process voucher filter is in place before the data-permission clause.
            sbSQL.Append(GetStatusWhereSql(sqlResult.WhereSql));
            sbSQL.Append(sqlResult.DataAuthSql);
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
        /// 将单据状态“50041”的条件替换为流程中单据ID的条件
        /// </summary>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        private string GetStatusWhereSql(string whereOql)
        {
            // The Contains test is case-insensitive but needs the exact spacing shown; the regex
            // below uses IgnoreCase so that it matches whatever casing passed this test.
            if (whereOql.ToLower().Contains("wagessettlevoucher_voucherstate.id='50041'"))
            {
                // The ID list returned here goes straight into the in(...) clause. For example, a
                // return of "12,15" turns the condition into "WagesSettleVoucher.ID in(12,15)".
                string variableIds = (AopContext.Current.GetService<IWFAuditService>() as IWFAuditService).GetInprocessVoucher("WA08");
                Regex voucherStateRegex = new Regex("WagesSettleVoucher_VoucherState.Id='50041'", RegexOptions.IgnoreCase);
                whereOql = voucherStateRegex.Replace(whereOql, string.Format("WagesSettleVoucher.ID in({0})", variableIds));
            }
            return whereOql;
        }

        /// <summary>
        /// 初始化报表明细查询上下文
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call fills the sqlContext field; the cast below relies on it holding a
            // DetailReportSqlContext.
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
            // A new dictionary is built on each call. The keys name permission entities and the
            // values are the report field paths that those permissions filter on.
            return new Dictionary<string, string>
                   {
                      { "DepartmentDTO", "WagesSettleVoucherDetailDTO.idDepartment" },
                      { "PersonDTO", "WagesSettleVoucherDetailDTO.idPerson" },
                      { "WageClassDTO", "WagesSettleVoucher.idWagesType" },
                      { "UserDTO","WagesSettleVoucher.makerid" }
                   };
        }

        protected override void InitColumn()
        {
            Dictionary<string, bool> columnDisplay = new Dictionary<string, bool>();
            Dictionary<string, bool> canColumnDisplay = new Dictionary<string, bool>();
            List<string> displayColNames = new List<string>();
            List<string> hiddenColNames = new List<string>();
            //获得当前查询方案选择的工资类别
            string oldWagesClassId = sqlContext.SearchPlanInfo.SearchPlanItems["WagesSettleVoucher_WagesType.Id"].RealValue;
            bool isChangedColumn = false;
            // The title of the hidden "LastWageClassVal" column stores the wage class used the
            // last time the columns were laid out.
            ReportTableCol lastWageClassVal = sqlContext.ReportSolution.TableCols.FirstOrDefault(t => t.FieldName.Equals("LastWageClassVal"));
            // If the marker column is missing, nothing is changed. Otherwise, a stored title of
            // "3" with a plan value of "5" sets the flag and triggers the rework below.
            isChangedColumn = lastWageClassVal == null ? isChangedColumn : !lastWageClassVal.Title.Equals(oldWagesClassId);
            if (isChangedColumn)
            {
                List<string> noSumKes;
                // The prefix makes keys match column field names; for example, salary item 12
                // becomes "WagesSettleVoucherDetailDTO_WI_12".
                Dictionary<string, bool> wagesInfosList = GetWagesInfoByWagesType(
                    oldWagesClassId
                    , out noSumKes
                    , "WagesSettleVoucherDetailDTO_WI_");
                foreach (var info in sqlContext.ReportSolution.TableCols)
                {
                    if (info.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"))
                    {//只有工资项统一调整
                        if (!wagesInfosList.ContainsKey(info.FieldName))
                        {//不存在当前工资类别中
                            // A wage item that is not in the chosen class can't be displayed, is
                            // hidden, and has totals turned off.
                            canColumnDisplay.Add(info.FieldName, false);
                            columnDisplay.Add(info.FieldName, false);
                            hiddenColNames.Add(info.FieldName);
                        }
                        else
                        {
                            canColumnDisplay.Add(info.FieldName, true);
                            columnDisplay.Add(info.FieldName, wagesInfosList[info.FieldName]);
                            // Totals are turned on only when the item is shown by default and is
                            // not in the no-sum list; every other item in the class is put in the
                            // no-sum list.
                            if (wagesInfosList[info.FieldName] && !noSumKes.Contains(info.FieldName))
                            {//该字段默认显示，并且能够合计
                                displayColNames.Add(info.FieldName);
                            }
                            else
                            {//该字段不默认显示,或者不能进行合计
                                hiddenColNames.Add(info.FieldName);
                            }
                        }
                    }
                }

                //重新排序columns
                var cols = sqlContext.ReportSolution.TableCols.ToList();
                KeyValuePair<string, bool>[] wagesInfosListToArray = wagesInfosList.ToArray();
                var wi_first = cols.FirstOrDefault(t => t.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"));
                var wi_last = cols.LastOrDefault(t => t.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"));
                var wi_f_index = cols.IndexOf(wi_first);
                var wi_l_index = cols.IndexOf(wi_last);

                // Takes everything from the first to the last wage item column inclusive,
                // including any other columns between them. For example, indexes 4 and 9 give 6
                // columns.
                var _spanWIS = cols.Skip(wi_f_index).Take(wi_l_index - wi_f_index + 1).ToList();

                // Wage items of the chosen class are ordered by their position in the array made
                // from wagesInfosList. The other columns in the span keep their relative order and
                // go after them.
                var _sortableWIS = _spanWIS.Where(t => wagesInfosList.ContainsKey(t.FieldName)).OrderBy(t => Array.IndexOf(wagesInfosListToArray, wagesInfosListToArray.FirstOrDefault(m => m.Key.Equals(t.FieldName)))).ToList();
                var _nonsortableWIS = _spanWIS.Where(t => !wagesInfosList.ContainsKey(t.FieldName)).ToList();

                var sortedWagesInfos = _sortableWIS.Concat(_nonsortableWIS).ToList();
                // Removing and then reinserting at the same start index leaves the columns outside
                // the span where they were.
                cols.RemoveRange(wi_f_index, wi_l_index - wi_f_index + 1);

                int startIndex = wi_f_index;
                StringBuilder sql = new StringBuilder();
                for (int i = 0; i < sortedWagesInfos.Count; i++)
                {
                    // Show indexes are assigned in a row from the span start, 4 through 9 in the
                    // example above. Each one is also queued as an UPDATE so the order persists.
                    sortedWagesInfos[i].ShowIndex = startIndex++;
                    sql.AppendLine($"update eap_reporttablecol set [ShowIndex]={sortedWagesInfos[i].ShowIndex} where id={sortedWagesInfos[i].ID}; ");
                }

                cols.InsertRange(wi_f_index, sortedWagesInfos);
                sqlContext.ReportSolution.TableCols = cols;

                // Saves the current class as the marker title, with single quotes doubled for the
                // SQL literal; a null class is stored as an empty string.
                sql.AppendLine(string.Format("update eap_reporttablecol set [title]='{0}' where id={1}; ", (oldWagesClassId ?? string.Empty).Replace("'", "''"), lastWageClassVal.ID));
                if (!string.IsNullOrEmpty(sql.ToString()))
                {
                    // All queued updates run in one batch on the DB session.
                    DBSessionFactory.getDBSession().execute(sql.ToString());
                }
                // The in-memory title is kept in step with the database, so a later pass over the
                // same solution sees no change.
                lastWageClassVal.Title = oldWagesClassId;
                //设置可显示项
                reportService.SetDisplayForTableCol(sqlContext.ReportSolution, columnDisplay);
                reportService.SetCanDisplayForTableCol(sqlContext.ReportSolution, canColumnDisplay);
                //设置合计项
                if (displayColNames.Count > 0)
                {
                    reportService.SetTableColsTotalSumToUser(sqlContext.ReportSolution, sqlContext.ReportSolution.IdUser, displayColNames, true);
                }
                //设置不合计项
                if (hiddenColNames.Count > 0)
                {
                    // Whenever any column is being set to no-sum, WI_44 and WI_45 are added to
                    // that list as well.
                    if (!hiddenColNames.Contains("WagesSettleVoucherDetailDTO_WI_44"))
                    {
                        hiddenColNames.Add("WagesSettleVoucherDetailDTO_WI_44");
                    }
                    if (!hiddenColNames.Contains("WagesSettleVoucherDetailDTO_WI_45"))
                    {
                        hiddenColNames.Add("WagesSettleVoucherDetailDTO_WI_45");
                    }
                    reportService.SetTableColsTotalSumToUser(sqlContext.ReportSolution, sqlContext.ReportSolution.IdUser, hiddenColNames, false);
                }
            }
        }


        /// <summary>
        /// Maps each salary item of the given classes to its default display flag, keyed with
        /// selectKey plus the item id, and returns in outNoSumKey the keys of items whose field
        /// type is 51528. A null or empty ID string gives an empty map and an empty list.
        /// </summary>
        private static Dictionary<string, bool> GetWagesInfoByWagesType(string wageClassIDs, out List<string> outNoSumKey, string selectKey = null)
        {
            Dictionary<string, bool> list = new Dictionary<string, bool>();
            outNoSumKey = new List<string>();
            if (!string.IsNullOrEmpty(wageClassIDs))
            {
                // SalaryItemDisplay is 1 for the listed codes or any code that does not start with
                // '0', and 0 otherwise. Rows come ordered by SequenceNumber and then code, which
                // sets the order of the dictionary entries added.
                string sql = @"select  [WageDTO].[idSalaryItem],[SalaryItem].[SequenceNumber],[WageDTO].[WageClassID],[SalaryItem].[name],[SalaryItem].[fieldType],[SalaryItem].[code],[FieldType].[Name],(case when ([SalaryItem].[code]='010150' OR [SalaryItem].[code]='010190' OR [SalaryItem].[code]='010195' OR [SalaryItem].[code]='010152' OR [SalaryItem].[code]='020110' OR [SalaryItem].[code]='020130' OR [SalaryItem].[code]='020150'  OR LEFT([SalaryItem].[code],1)!='0') then 1 else 0 end) as [SalaryItemDisplay]  
                          from [AA_Wage] [WageDTO] 
                          INNER JOIN [AA_SalaryItem] [SalaryItem] on  [WageDTO].idSalaryItem=[SalaryItem].id 
                          INNER JOIN [eap_enumitem] [FieldType] on [SalaryItem].FieldType=[FieldType].id 
                          where  [WageDTO].WageClassID in({0}) order by  [SalaryItem].SequenceNumber asc,[SalaryItem].code asc";
                string safeIds = GetSafeIdList(wageClassIDs);
                // If no ID survives filtering, the query is skipped and an empty result is
                // returned.
                DataTable dt = string.IsNullOrEmpty(safeIds) ? null : DBSessionFactory.getDBSession().findDataTable(string.Format(sql, safeIds));
                if (dt != null && dt.Rows.Count > 0)
                {
                    string realSelectKey = string.Empty;
                    foreach (DataRow row in dt.Rows)
                    {
                        realSelectKey = string.IsNullOrEmpty(selectKey) ? row["idSalaryItem"].ToString() : selectKey + row["idSalaryItem"].ToString();
                        // When several classes share a salary item, the first row sets the display
                        // flag. The field-type test still runs for every row, so a key can appear
                        // more than once in outNoSumKey.
                        if (!list.Keys.Contains(realSelectKey))
                        {
                            list.Add(realSelectKey, row["SalaryItemDisplay"].ToString().Equals("1") ? true : false);
                        }
                        if (row["FieldType"].ToString().Equals("51528"))
                        { //公式类型不参与合计 
                            outNoSumKey.Add(realSelectKey);
                        }
                    }

                }
            }
            return list;
        }

        /// <summary>
        /// Splits on commas, trims spaces and then single quotes, and keeps only entries that parse
        /// as int. For example, "'3', 5,x" gives "3,5".
        /// </summary>
        private static string GetSafeIdList(string ids)
        {
            var safeIds = new List<string>();
            foreach (var id in ids.Split(','))
            {
                int value;
                if (int.TryParse(id.Trim().Trim('\''), out value))
                {
                    safeIds.Add(value.ToString());
                }
            }
            return string.Join(",", safeIds);
        }


        protected override string GetReportSqlByFilterValue(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            return base.GetReportSqlByFilterValue(filterContext, sqlResult);
        }

        protected override Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            return base.GetFilterSqlDic(filterContext, sqlResult);
        }

        /// <summary>
        /// Each item is stored before the name check, so the earlier WagesPeriodNew_Name item must
        /// already have been passed in for the period item to be reformatted.
        /// </summary>
        protected override void HandleSpecialSearch(CarriedItemInfo item)
        {
            carriedItems.Add(item);
            if (item.ColumnName.Equals("WagesSettleVoucher_WagesPeriod_name"))
            {
                CarriedItemInfo balancingDate = carriedItems.FirstOrDefault(t => t.ColumnName.Equals("WagesSettleVoucher_WagesPeriodNew_Name"));
                if (balancingDate != null)
                {
                    // The WageTaxPeriod account setting is read as a number of months to shift the
                    // displayed period.
                    AccInformationDTO accounfDto = AopContext.Current.GetService<IFunctionEnable>().GetAccountInfo("WA", "WageTaxPeriod");
                    int wageTaxPeriod = 0;
                    // Only the first two parts of the split value are used. If either date or the
                    // setting fails to parse, the item keeps its shown value.
                    string[] values = balancingDate.ShowedValue.Split('-');
                    DateTime beginDate;
                    DateTime endDate;
                    if (values.Length > 1
                        && DateTime.TryParse(values[0], out beginDate)
                        && DateTime.TryParse(values[1], out endDate)
                        && int.TryParse(accounfDto.Value, out wageTaxPeriod))
                    {
                        // Both ends move by the same number of months, so an offset of 1 moves
                        // each end one month later. The result is written to the current item as
                        // "yyyy.MM - yyyy.MM".
                        beginDate = beginDate.AddMonths(wageTaxPeriod);
                        endDate = endDate.AddMonths(wageTaxPeriod);
                        item.ShowedValue = string.Format("{0} - {1}", beginDate.ToString("yyyy.MM"), endDate.ToString("yyyy.MM"));
                    }
                }
            }
        }


    }

}
