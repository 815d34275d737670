/*
 * Produces the wage settlement summary and detail report on top of the sum report template.
 * InitReportSqlContext attaches the data-authority field mapping. GetReportSql then builds the
 * final statement from the template's SQL parts, replacing the voucher-state filter with a list of
 * voucher IDs that are in workflow. InitColumn compares the selected wage classes with the value
 * stored in the LastWageClassVal column. When they differ, it regroups and reorders the wage-item
 * columns, writes the new order back to eap_reporttablecol, and updates each column's visibility
 * and total settings. HandleSpecialSearch and BuildReportHeader_Search adjust the search items
 * shown in the report header.
 */
namespace Ufida.T.WA.Report.Service
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Ufida.T.BAP.Base.Report;
    using Ufida.T.BAP.BusinessApplication.Report;
    using Ufida.T.BAP.BusinessApplication.Report.Sum;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.QueryExt.DTO;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.EAP.WF.Interface;
    using Ufida.T.SM.FunctionEnableSetting.Interface;

    public class SalarySumRpt : SumReportTemplateBase
    {
        /// <summary>
        /// Filled in the constructor from the service factory and used by InitColumn to push
        /// visibility and total settings for the solution's columns.
        /// </summary>
        private IReportService reportService;
        /// <summary>
        /// Collects every item passed to HandleSpecialSearch, in arrival order. The period item can
        /// therefore only read the WagesPeriodNew item if that item was handled before it.
        /// </summary>
        private IList<CarriedItemInfo> carriedItems;

        public SalarySumRpt()
        {
            this.reportService = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            this.carriedItems = new List<CarriedItemInfo>();
        }

        /// <summary>
        /// Joins select, join, the rewritten where clause and data-authority SQL. A group by is
        /// added only for SumReport and an order by only for DetailReport, so any other report type
        /// gets neither.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder builder = new StringBuilder(" select ");
            builder.Append(sqlResult.SelectSql);
            builder.Append(sqlResult.JoinSql);
            builder.Append(this.GetStatusWhereSql(sqlResult.WhereSql));
            builder.Append(sqlResult.DataAuthSql);
            if (this.sqlContext.ReportType == ReportType.SumReport)
            {
                builder.Append(" group by " + sqlResult.GroupBySql);
            }
            if (this.sqlContext.ReportType == ReportType.DetailReport)
            {
                builder.Append(sqlResult.OrderBySql);
            }
            return builder.ToString();
        }

        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call fills base.sqlContext first. The mapping is assigned afterwards,
            // replacing any mapping set there. The returned value is null when the context is not
            // a SumReportSqlContext.
            base.InitReportSqlContext(c);
            SumReportSqlContext sqlContext = base.sqlContext as SumReportSqlContext;
            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        /// <summary>
        /// Keys are data-authority DTO names and values are the voucher or detail fields that each
        /// authority filters on.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            return new Dictionary<string, string>
            {
                { 
                  "DepartmentDTO", "WagesSettleVoucherDetailDTO.idDepartment"
                },
                {
                     "PersonDTO", "WagesSettleVoucherDetailDTO.idPerson"
                },
                {
                  "WageClassDTO", "WagesSettleVoucher.idWagesType"
                },
                {
                  "UserDTO", "WagesSettleVoucher.makerid"
                }
            };
        }

        private string GetStatusWhereSql(string whereOql)
        {
            // The test lowercases the clause and the regex ignores case, so any casing of the
            // exact literal is matched, but only when there are no spaces around the '='. For
            // example, "... and WagesSettleVoucher_VoucherState.Id='50041'" becomes "... and
            // WagesSettleVoucher.ID in(<ids>)", where the IDs are returned by
            // GetInprocessVoucher("WA08").
            if (whereOql.ToLower().Contains("wagessettlevoucher_voucherstate.id='50041'"))
            {
                //获取审核中的工资计算单
                var str = (ServiceFactory.getService(typeof(IWFAuditService)) as IWFAuditService).GetInprocessVoucher("WA08");
                Regex reg = new Regex("WagesSettleVoucher_VoucherState.Id='50041'", RegexOptions.IgnoreCase);
                whereOql = reg.Replace(whereOql, $"WagesSettleVoucher.ID in({str})");
            }
            return whereOql;
        }

        protected override void InitColumn()
        {
            //(1)设置每个列是否可以显示的值
            Dictionary<string, bool> showAbleDic = new Dictionary<string, bool>();


            // columnDic holds the displayed flags and showAbleDic holds the can-display flags.
            // trueWagessList collects columns whose totals are shown, and objWagessList collects
            // columns whose totals are hidden.
            Dictionary<string, bool> columnDic = new Dictionary<string, bool>();
            List<string> trueWagessList = new List<string>();
            List<string> objWagessList = new List<string>();

           //1.1.得到工资类别
            string wageClassIDs = this.sqlContext.SearchPlanInfo.SearchPlanItems["WagesSettleVoucher_WagesType.Id"].RealValue;
            //1.2.根据工资类别得到工资条目
            Dictionary<string, bool> wagesInfosList = GetWagesInfoByWagesType(wageClassIDs, "WagesSettleVoucherDetailDTO_WI_");

            //1.3.然后查询是否改变的是工资类别是否发现变化
            bool wageClassChanged = false;
            // The Title of the LastWageClassVal column remembers the wage class value from the
            // previous run. If that column is absent, the flag stays false, and the dictionaries
            // and lists below stay empty.
            wageClassChanged = this.sqlContext.ReportSolution.TableCols.FirstOrDefault(t => t.FieldName.Equals("LastWageClassVal")) == null ? wageClassChanged : this.sqlContext.ReportSolution.TableCols.FirstOrDefault(t => t.FieldName.Equals("LastWageClassVal")).Title != wageClassIDs;

            if (wageClassChanged)
            {
                //1.4.获取不定项工资条目字段
                foreach (ReportTableCol col in this.sqlContext.ReportSolution.TableCols)
                {
                    // Only wage-item columns, identified by this prefix, are reconciled. All other
                    // columns are left untouched.
                    if (col.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"))
                    {
                        if (!wagesInfosList.ContainsKey(col.FieldName))
                        {
                            // The item is not in any selected wage class, so it can neither
                            // display nor show, and its total is hidden.
                            showAbleDic.Add(col.FieldName, false);
                            columnDic.Add(col.FieldName, false);
                            objWagessList.Add(col.FieldName);
                        }
                        else
                        {
                            // The item belongs to a selected class, so it can display. It is
                            // shown, and its total is listed as shown, only when the query flagged
                            // it as displayable.
                            showAbleDic.Add(col.FieldName, true);
                            columnDic.Add(col.FieldName, wagesInfosList[col.FieldName]);
                            if (wagesInfosList[col.FieldName])
                            {
                                trueWagessList.Add(col.FieldName);
                            }
                            else
                            {
                                objWagessList.Add(col.FieldName);
                            }
                        }
                    }
                }
            }

            if (wageClassChanged)
            {
                // This is not null here, because wageClassChanged can only be true when this
                // column exists.
                ReportTableCol lastWageClassValCol = this.sqlContext.ReportSolution.TableCols.FirstOrDefault(t => t.FieldName.Equals("LastWageClassVal"));
                lastWageClassValCol.Title = wageClassIDs;
                var tableCols = this.sqlContext.ReportSolution.TableCols.ToList();
                var wagesInfoArray = wagesInfosList.ToArray();
                var firstCol = tableCols.FirstOrDefault(t => t.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"));
                var lastCol = tableCols.LastOrDefault(t => t.FieldName.StartsWith("WagesSettleVoucherDetailDTO_WI_"));

                int start_index = tableCols.IndexOf(firstCol);
                int end_index = tableCols.IndexOf(lastCol);

                // Takes the whole span from the first to the last wage-item column, including any
                // other columns between them. For example, the columns [A, WI_1, B, WI_3] give
                // start 1, end 3 and the block [WI_1, B, WI_3].
                List<ReportTableCol> wageInfoCols = tableCols.Skip(start_index).Take(end_index - start_index + 1).ToList();

                //先将工资条目对应的列进行排序（根据调整后的工资类型）
                var wageInfoSortCols = wageInfoCols.Where(t => wagesInfosList.ContainsKey(t.FieldName)).OrderBy(t => Array.IndexOf(wagesInfoArray, wagesInfoArray.FirstOrDefault(m => m.Key.Equals(t.FieldName)))).ToList();
                // Columns in the span that do not belong to the selected classes follow, in their
                // existing relative order.
                var nonWageInfoCols = wageInfoCols.Where(t => !wagesInfosList.ContainsKey(t.FieldName)).ToList();
                List<ReportTableCol> cols = wageInfoSortCols.Concat(nonWageInfoCols).ToList();

                tableCols.RemoveRange(start_index, end_index - start_index + 1);

                int showIndex = start_index;
                StringBuilder updateBuilder = new StringBuilder();
                //接下来修改showIndex属性
                for (int i = 0; i < cols.Count(); i++)
                {
                    // Renumbers the span consecutively from start_index, so a block of three
                    // starting at 5 gets 5, 6 and 7. ShowIndex values outside the span are not
                    // changed.
                    cols[i].ShowIndex = showIndex++;
                    updateBuilder.AppendLine($"update eap_reporttablecol set [ShowIndex]={cols[i].ShowIndex} where id={cols[i].ID}; ");
                }

                tableCols.InsertRange(start_index, cols);

                this.sqlContext.ReportSolution.TableCols = tableCols;

                // Stores the new wage class value with single quotes doubled, so that the next run
                // compares against it.
                updateBuilder.AppendLine($"update eap_reporttablecol set [title]='{(wageClassIDs ?? string.Empty).Replace("'", "''")}' where id={lastWageClassValCol.ID}; ");
                DBSessionFactory.getDBSession();
                if (!string.IsNullOrEmpty(updateBuilder.ToString()))
                {
                    DBSessionFactory.getDBSession().execute(updateBuilder.ToString());
                }
            }

            //2.设置列是否可显示
            this.reportService.SetDisplayForTableCol(base.sqlContext.ReportSolution, columnDic);

            //3.设置列是否可以显示
            this.reportService.SetCanDisplayForTableCol(base.sqlContext.ReportSolution, showAbleDic);

            //4.设置显示列的总计方式为显示
            if (trueWagessList.Count > 0)
            {
                // Applies the setting per user, through IdUser, and only to the columns listed.
                this.reportService.SetTableColsTotalSumToUser(base.sqlContext.ReportSolution, base.sqlContext.ReportSolution.IdUser, trueWagessList, true);
            }

            //5.设置显示列的总计方式为隐藏
            if (objWagessList.Count > 0)
            {
                //添加系统默认特殊的列 
                if (!objWagessList.Contains("WagesSettleVoucherDetailDTO_WI_44"))
                {
                    // These two item columns join the hidden-total list whenever that list already
                    // has an entry.
                    objWagessList.Add("WagesSettleVoucherDetailDTO_WI_44");
                }
                if (!objWagessList.Contains("WagesSettleVoucherDetailDTO_WI_45"))
                {
                    objWagessList.Add("WagesSettleVoucherDetailDTO_WI_45");
                }
                this.reportService.SetTableColsTotalSumToUser(base.sqlContext.ReportSolution, base.sqlContext.ReportSolution.IdUser, objWagessList, false);
            }
        }

        private static Dictionary<string, bool> GetWagesInfoByWagesType(string wageClassIDs, string selectKey = null)
        {
            Dictionary<string, bool> columnDic = new Dictionary<string, bool>();
            // Returns an empty dictionary when the IDs are empty or contain anything besides
            // digits, commas, whitespace and single quotes. Only a value that passes this check is
            // formatted into the IN clause.
            if (!string.IsNullOrEmpty(wageClassIDs) && Regex.IsMatch(wageClassIDs, @"^[0-9,\s']+$"))
            {
                //(1)通过工资类型获取对应的工资条目
                string sql = @"select  [WageDTO].[idSalaryItem],[SalaryItem].[SequenceNumber],[WageDTO].[WageClassID],[SalaryItem].[name],[SalaryItem].[fieldType],[SalaryItem].[code],[FieldType].[Name],(case when [SalaryItem].salaryClassCode='0104' then 0 else 1 end) as [SalaryItemDisplay]  
                          from [AA_Wage] [WageDTO] 
                          INNER JOIN [AA_SalaryItem] [SalaryItem] on  [WageDTO].idSalaryItem=[SalaryItem].id 
                          INNER JOIN [eap_enumitem] [FieldType] on [SalaryItem].FieldType=[FieldType].id 
                          where [FieldType].ID in (51526,51527)   and [WageDTO].WageClassID in({0}) order by  [SalaryItem].SequenceNumber asc,[SalaryItem].code asc";
                DataTable dta = DBSessionFactory.getDBSession().findDataTable(string.Format(sql, wageClassIDs));
                if (dta != null && dta.Rows.Count > 0)
                {
                    string key = string.Empty;
                    foreach (DataRow dr in dta.Rows)
                    {
                        // With the prefix, item 12 becomes "WagesSettleVoucherDetailDTO_WI_12",
                        // which is the report's field name for that item.
                        key = string.IsNullOrEmpty(selectKey) ? dr["idSalaryItem"].ToString() : selectKey + dr["idSalaryItem"].ToString();
                        // An item linked to several selected classes appears in several rows. Only
                        // its first row is kept.
                        if (!columnDic.Keys.Contains(key))
                        {
                            // The value is true unless the query's case expression gave 0, which
                            // happens for salaryClassCode '0104'.
                            columnDic.Add(key, dr["SalaryItemDisplay"].ToString().Equals("1") ? true : false);
                        }
                    }
                }
            }
            return columnDic;
        }

        protected override void HandleSpecialSearch(CarriedItemInfo item)
        {
            // The item is recorded before the check, so later items can find it in carriedItems.
            this.carriedItems.Add(item);
            //会计期间默认显示为实际的工资区间
            if (item.ColumnName.Equals("WagesSettleVoucher_WagesPeriod_name"))
            {
                CarriedItemInfo wagesPeriodInfo = carriedItems.FirstOrDefault(t => t.ColumnName.Equals("WagesSettleVoucher_WagesPeriodNew_Name"));
                if (wagesPeriodInfo != null)
                {
                    var taxSatrtVal = (ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable).GetAccountInfo("WA", "WageTaxPeriod");
                    int taxDay = 0;
                    // ShowedValue is read as two parts, start and end, split on '-'.
                    string[] timeArr = wagesPeriodInfo.ShowedValue.Split('-');
                    DateTime startDate;
                    DateTime endDate;
                    // The label is rewritten only when both parts parse as dates and the
                    // WageTaxPeriod setting parses as an integer. Otherwise the label is left as
                    // it was.
                    if (DateTime.TryParse(timeArr[0], out startDate) && DateTime.TryParse(timeArr[1], out endDate) && int.TryParse(taxSatrtVal.Value, out taxDay))
                    {
                        // With a setting of 1, each bound moves forward one month. Both bounds are
                        // then shown as yyyy.MM, joined by " - ".
                        startDate = startDate.AddMonths(taxDay);
                        endDate = endDate.AddMonths(taxDay);
                        item.ShowedValue = $"{startDate.ToString("yyyy.MM")} - {endDate.ToString("yyyy.MM")}";
                    }
                }
            }
        }

        protected override void BuildReportHeader_Search()
        {
            IReportCarriedItem reportCarriedItemService = ServiceFactory.getService(typeof(IReportCarriedItem)) as IReportCarriedItem;
            SearchPlanItem t = sqlContext.SearchPlanInfo.SearchPlanItems["WagesSettleVoucher_WagesPeriodNew.Name"];
            SearchPlanItem c = sqlContext.SearchPlanInfo.SearchPlanItems["WagesSettleVoucher.VoucherDate"];
            bool tIsSytem = false;
            bool cIsSytem = false;
            // The value is flagged true when the search item is missing or not selected.
            if (t == null || !t.Selected)
            {
                tIsSytem = true;
            }

            if (c == null || !c.Selected)
            {
                cIsSytem = true;
            }
            reportCarriedItemService.SetSearchCarriedItemIsSytem("WA_SalarySumRpt", "WagesSettleVoucher.VoucherDate", cIsSytem);
            // Both period carried items follow the selection state of the WagesPeriodNew search
            // item.
            reportCarriedItemService.SetSearchCarriedItemIsSytem("WA_SalarySumRpt", "WagesSettleVoucher_WagesPeriodNew_Name", tIsSytem);
            reportCarriedItemService.SetSearchCarriedItemIsSytem("WA_SalarySumRpt", "WagesSettleVoucher_WagesPeriod_name", tIsSytem);
            // The flags are set before the base call, so the header it builds reflects them.
            base.BuildReportHeader_Search();
        }
    }
}
