/*
 * Builds the SQL for a member birthday reminder report, which lists members whose birthday falls
 * between today and a number of days ahead. GetReportSql first passes the template's where text
 * through TrimReportSqlWhere. That step pulls out the reminder day count, from the query or else
 * from the account option, and rewrites any age condition on MemberDTO_BirthDate into birthdate
 * bounds. BuildeMemberBirthdayWarningSqlString then joins the select, the joins, the birthday
 * window, the remaining where text, the member card filter and the person and partner row
 * permissions. GetAuthSql asks the row-auth service for each archive and adds no condition where
 * the user may see all rows.
 */
using System;
using System.Linq;
using System.Text;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.DR.Base;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ME.Service.Report
{
    public class MemberBirthdayWarningRpt: DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            int purchaseWarningDays;
            // The where text must be handled first, because it yields both the cleaned conditions
            // and the day count that sets the end of the birthday window.
            string sqlWhere = TrimReportSqlWhere(sqlResult.WhereSql, out purchaseWarningDays);

            // A template without its own ordering falls back to member ID order; this text is
            // appended last, so it must carry its own leading order by.
            sqlResult.OrderBySql = string.IsNullOrEmpty(sqlResult.OrderBySql) ? "order by MemberDTO.ID" : sqlResult.OrderBySql;
            string sqlReport = BuildeMemberBirthdayWarningSqlString(sqlResult, sqlWhere, purchaseWarningDays);
            return sqlReport;
        }

        /// <summary>
        /// 构建生日提醒动态sql字符串
        /// </summary>
        /// <param name="sqlResult">报表模板中传入的各种字符串</param>
        /// <param name="sqlWhere">系统预警条件</param>
        /// <param name="addPreDate">提醒天数</param>
        /// <returns>完整动态sql字符串</returns>
        private string BuildeMemberBirthdayWarningSqlString(ReportSqlResult sqlResult, string sqlWhere, int addPreDate)
        {
            #region	取日期SQL
            //当年的年份
            string lastYear = "'" + DateTime.Now.Year.ToString() + "'";
            // Birthdays are tested as both this year's and next year's date, so a window that
            // crosses the new year still matches; e.g. with today on 28 December and 7 days, a 2
            // January birthday only fits as next year's date. The window starts at today's date
            // and ends at now plus the day count.
            string nextYear = "'" + (DateTime.Now.Year + 1).ToString() + "'";
            //当前日期SQL
            string DtWarningDay1 = TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.DateTimeNoTime);
            //当前日期加天数sql
            string DtWarningDay2 = TPDateTime.ToSQL(DateTime.Now.AddDays(addPreDate), TPDateTime.ToSQLStyle.DateTimeHour24);
            #endregion

            StringBuilder sbMemberBirthdayWarningSql = new StringBuilder();

            sbMemberBirthdayWarningSql.AppendFormat("select distinct {0}", sqlResult.SelectSql);
            sbMemberBirthdayWarningSql.Append(sqlResult.JoinSql);
            // Each birthdate is cut to its -MM-DD part (style 23 gives yyyy-mm-dd) and prefixed
            // with the year text to build a birthday in that year, which is then tested against
            // the window. A 29 February birthday becomes 28 February so the built date exists in
            // every year. {4} follows AND, which is why TrimReportSqlWhere removes the word where
            // from it.
            sbMemberBirthdayWarningSql.AppendFormat(@" where MemberDTO.memberstate = '{5}' AND
                                             ((CONVERT(datetime,{0}+CASE WHEN RIGHT(CONVERT(VARCHAR(10), birthdate, 23), 6) = '-02-29' THEN '-02-28' ELSE RIGHT(CONVERT(VARCHAR(10), birthdate, 23), 6) end,120) 
                                                between {1} AND {2}) OR 
                                              (CONVERT(datetime,{3}+CASE WHEN RIGHT(CONVERT(VARCHAR(10), birthdate, 23), 6) = '-02-29' THEN '-02-28' ELSE RIGHT(CONVERT(VARCHAR(10), birthdate, 23), 6) end,120) 
                                                between {1} AND {2})) AND {4}",
                                            lastYear, DtWarningDay1, DtWarningDay2, nextYear, sqlWhere, "1636");
            //卡过滤
            sbMemberBirthdayWarningSql.Append(CommonFunctionHelper.GetMemberDTOAuth());
            // GetAuthSql returns 1=1 when there is nothing to restrict, so this AND always has a
            // right-hand side.
            sbMemberBirthdayWarningSql.Append(" AND " + this.GetAuthSql());
            sbMemberBirthdayWarningSql.Append(sqlResult.OrderBySql);

            return sbMemberBirthdayWarningSql.ToString();
        }

        /// <summary>
        /// 去除系统预警条件，获取系统配置参数生日提醒天数
        /// </summary>
        /// <param name="sqlWhere">报表取数sql语句where部分</param>
        /// <param name="purchaseWarningDays">生日提醒天数</param>
        /// <returns>去除系统预警条件后剩余sql语句</returns>
        private string TrimReportSqlWhere(string sqlWhere, out int purchaseWarningDays)
        {
            string strmemberBirthdayWarningDays = "MemberBirthdayWarningDays";
            string strMemberDTO_BirthDate = "MemberDTO_BirthDate";

            // Every lower-case where is removed, since the match is case-sensitive, so the rest
            // can follow the AND built in BuildeMemberBirthdayWarningSqlString.
            sqlWhere = sqlWhere.Replace("where", "");
            purchaseWarningDays = 0;

            // Conditions are split on the mixed-case And joiner. Segment 0, the text before the
            // first And, is skipped, and a lower-case and inside a condition keeps that condition
            // in one piece.
            string[] sArray = sqlWhere.Replace("And", "|").Split('|');
            for (int i = 1; i < sArray.Length; i++)
            {
                string item = sArray[i];
                if (item.Contains(strmemberBirthdayWarningDays))
                {
                    // Reads the value after the equals sign with parentheses and quotes stripped;
                    // e.g. (MemberBirthdayWarningDays='7') gives 7. Text that does not parse
                    // leaves 0, which later falls back to the account option.
                    int.TryParse(item.Trim().Replace("(", "").Replace(")", "").Split('=')[1].Trim('\''), out purchaseWarningDays);
                    // The day count is not a column, so the text from its name up to the next
                    // closing parenthesis becomes 1=1; (MemberBirthdayWarningDays='7') turns into
                    // (1=1) and the parentheses stay balanced.
                    sqlWhere = sqlWhere.Replace(sqlWhere.Substring(sqlWhere.IndexOf(strmemberBirthdayWarningDays),
                        sqlWhere.Substring(sqlWhere.IndexOf(strmemberBirthdayWarningDays)).IndexOf(")")), "1=1");
                }
                if (item.Contains(strMemberDTO_BirthDate))
                {
                    // An age condition takes the account option value and overwrites any count
                    // read from an earlier segment.
                    purchaseWarningDays = GetPurchaseWarningDays();

                    // Splitting on quotes puts the first quoted age at index 1 and a second one,
                    // if present, at index 3.
                    string[] arry = item.Split('\'');
                    string NeedwhereString = "";
                    DateTime dtWarningDay1;
                    // At least N years old: the member must reach age N by the end of the window.
                    // The bound becomes today minus N years plus the day count, and the operator
                    // becomes <=; e.g. N=30 with 7 days gives the date 30 years back and 7 days
                    // ahead.
                    if (item.Contains(">=") && !item.Contains("<="))
                    {
                        int newyear = Convert.ToInt32(arry[1]);
                        dtWarningDay1 = DateTime.Now;
                        dtWarningDay1 = dtWarningDay1.AddYears(-newyear);
                        dtWarningDay1 = dtWarningDay1.AddDays(purchaseWarningDays);
                        string date = dtWarningDay1.ToString("yyyy-MM-dd");
                        NeedwhereString = item.Replace(arry[1], date).Replace(">=", "<=");
                    }
                    else if (!(item.Contains(">=") && item.Contains("<=")))
                    {
                        // At most N years old; this branch also takes a segment with neither
                        // operator. Anyone born after today minus N+1 years is still N or younger,
                        // so the bound is that date plus one day and the operator becomes >=.
                        int newyear = Convert.ToInt32(arry[1]) + 1;
                        dtWarningDay1 = DateTime.Now;
                        dtWarningDay1 = dtWarningDay1.AddYears(-newyear);
                        dtWarningDay1 = dtWarningDay1.AddDays(1);
                        string date = dtWarningDay1.ToString("yyyy-MM-dd");
                        NeedwhereString = item.Replace(arry[1], date).Replace("<=", ">=");
                    }
                    else
                    {
                        int newyear1 = Convert.ToInt32(arry[1]);
                        int newyear2 = Convert.ToInt32(arry[3]);
                        // Sorting puts the smaller age in newyear1 whatever order the two ages
                        // were entered in.
                        if (newyear1 > newyear2)
                        {
                            int temp = 0;
                            temp = newyear1;
                            newyear1 = newyear2;
                            newyear2 = temp;
                        }
                        dtWarningDay1 = DateTime.Now;
                        dtWarningDay1 = dtWarningDay1.AddYears(-newyear1);
                        dtWarningDay1 = dtWarningDay1.AddDays(purchaseWarningDays);
                        string date1 = dtWarningDay1.ToString("yyyy-MM-dd");
                        dtWarningDay1 = DateTime.Now;
                        dtWarningDay1 = dtWarningDay1.AddYears(-(newyear2 + 1));
                        dtWarningDay1 = dtWarningDay1.AddDays(1);
                        string date2 = dtWarningDay1.ToString("yyyy-MM-dd");
                        // Rebuilds the segment from its quote-split pieces, with the earlier date
                        // (from the older age) in slot 1 and the later date in slot 3; the
                        // operators stay as written.
                        for (int j = 0; j < arry.Length; j++)
                        {
                            if (j == 1)
                            {
                                arry[j] = "'" + date2 + "'";
                            }
                            if (j == 3)
                            {
                                arry[j] = "'" + date1 + "'";
                            }
                            NeedwhereString = NeedwhereString + arry[j];
                        }
                    }
                    // Turns MemberDTO_BirthDate into the column reference MemberDTO.BirthDate;
                    // every underscore in the segment is changed.
                    NeedwhereString = NeedwhereString.Replace("_", ".");
                    // item was cut from a copy in which And was replaced, but the segment text
                    // itself is unchanged, so it is still found in sqlWhere.
                    sqlWhere = sqlWhere.Replace(item, NeedwhereString);
                }
            }
            // Zero means no count was set, or it parsed as 0, so the account option supplies it.
            if (purchaseWarningDays == 0)
            {
                purchaseWarningDays = GetPurchaseWarningDays();
            }

            return sqlWhere;
        }

        /// <summary>
        /// 去到生日提醒天数系统参数
        /// </summary>
        /// <returns>生日提醒天数</returns>
        private int GetPurchaseWarningDays()
        {
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            service.GetAccountInfo("ME", "MemberBirthdayWarning");
            // Only the day-count option's value is used; the result of the call above is
            // discarded.
            return Convert.ToInt32(service.GetAccountInfo("ME", "MemberBirthdayWarningDays").Value);
        }

        /// <summary>
        /// 获取权限过滤Sql(档案权限查询)
        /// </summary>
        /// <returns></returns>
        private string GetAuthSql()
        {
            string memberDTOSqlName = "MemberDTO";
            var authIdColumnRules = new System.Collections.Generic.List<string>();
            
            //人员过滤
            string personIdListSql = GetRowAuthByArchiveName("PersonDTO");
            if (personIdListSql != null)
            {
                // Members with no person assigned stay visible; the others must be in the
                // permitted ID list, which comes back as SQL.
                authIdColumnRules.Add(string.Format(" ({0}.idperson is null or {0}.idperson in ({1}))", memberDTOSqlName, personIdListSql));
            }
            //往来单位过滤
            string partnerIdListSql = GetRowAuthByArchiveName("PartnerDTO");
            if (partnerIdListSql != null)
            {
                authIdColumnRules.Add(string.Format(" ({0}.idpartner is null or {0}.idpartner in ({1}))", memberDTOSqlName, partnerIdListSql));
            }

            // Person and partner rules must both hold; with neither, 1=1 keeps the caller's AND
            // valid.
            string strIdColRuleAnd = String.Join(" AND ", authIdColumnRules.ToArray());
            if (!string.IsNullOrEmpty(strIdColRuleAnd)) return strIdColRuleAnd;

            return "1=1";
        }
        /// <summary>  
        /// 根据档案名称获取其权限
        /// </summary>  
        /// <param name="archivesName">档案名称</param>
        /// <returns>已有权限的档案ID</returns>
        private static string GetRowAuthByArchiveName(string archivesName)
        {
            string userId = BusinessContext.Current.UserInfo.UserID;
            string[] archivesID = { GetArchiveID(archivesName) };
            IHoldRowAuthService holdRowAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            // The service returns key:value strings, and an archive whose ID appears as a key has
            // full access and gets no filter. Dictionary.Add throws on a repeated key.
            var allAuthArchivesStr = holdRowAuthService.GetArchivesIsAllAuth(archivesID);
            var allAuthArchivesDict = new System.Collections.Generic.Dictionary<string, string>();
            foreach (string authArchive in allAuthArchivesStr)
            {
                var keyValue = authArchive.Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                allAuthArchivesDict.Add(keyValue[0], keyValue[1]);
            }
            // null tells GetAuthSql to add no condition for this archive.
            if (allAuthArchivesDict.ContainsKey(archivesID[0])) return null;

            // Otherwise returns SQL listing the IDs this user may see, which is placed inside an
            // IN (...) list.
            return holdRowAuthService.GetRowAuthSqlByName(userId, archivesName);
        }

        /// <summary>
        /// 获取档案ID
        /// </summary>
        /// <param name="BaseInfoName"></param>
        /// <returns></returns>
        private static string GetArchiveID(string BaseInfoName)
        {
            // Name lookup ignores case. An unknown name gives an empty ID, which matches no
            // full-access key, so the row-auth SQL is requested.
            if (BaseInfoName.Equals("PartnerDTO", System.StringComparison.OrdinalIgnoreCase)) return "75";
            if (BaseInfoName.Equals("DepartmentDTO", System.StringComparison.OrdinalIgnoreCase)) return "240";
            if (BaseInfoName.Equals("PersonDTO", System.StringComparison.OrdinalIgnoreCase)) return "96";
            if (BaseInfoName.Equals("InventoryDTO", System.StringComparison.OrdinalIgnoreCase)) return "241";
            if (BaseInfoName.Equals("UserDTO", System.StringComparison.OrdinalIgnoreCase)) return "551";
            if (BaseInfoName.Equals("WarehouseDTO", System.StringComparison.OrdinalIgnoreCase)) return "78";
            if (BaseInfoName.Equals("ProjectDTO", System.StringComparison.OrdinalIgnoreCase)) return "251";
            return string.Empty;
        }
    }
}
