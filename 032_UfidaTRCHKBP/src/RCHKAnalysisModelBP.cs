/*
 * Builds the analysis result for one report by resolving the report's model code, walking the
 * report's RCHK_AnalysisModel rows in showIndex order and, per show type, adding text lines,
 * evaluating conditions, expanding detail expressions or adding member values to the result. Codes
 * in braces are member codes whose values come from RCHKMemberBP; they are cached for the whole
 * call in a dictionary keyed by model code and member code. Codes in square brackets are filled
 * from RCHKInfoBP, and <Date> becomes a period label. GetAnalysisInfo stores DepartmentId and
 * WhereSql on the instance first, and every member query built by the helper methods reads them
 * from there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.RCHK.BE;
using Ufida.T.RCHK.DTO;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using System.Data;
using Ufida.T.RCHK.DTO;
using System.Text.RegularExpressions;
using Ufida.T.AA.FI.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.RCHK.BP
{
    //分析模型
    public class RCHKAnalysisModelBP
    {
        /// <summary>
        /// Set by GetAnalysisInfo and copied into each member query built by ReplaceMember,
        /// GetComplexMemberInfo and GetComplexMemberValues.
        /// </summary>
        public string DepartmentId { get; set; } //部门
        /// <summary>
        /// Holds the caller's filter with every single quote doubled, e.g. a'b becomes a''b, and is
        /// passed on unchanged to the same member queries.
        /// </summary>
        public string WhereSql { get; set; }//提示条件 

        // 分析模型 
        public ReturnAnalysisInfo GetAnalysisInfo(string reportName, DateType dataType, string beginDate, string endDate, string departmentId,string whereSql="")
        {
            this.DepartmentId = departmentId;
            // Quotes are doubled before the filter is stored, so every later query sees the
            // escaped form.
            if (whereSql.Contains("'"))
            {
                this.WhereSql = whereSql.Replace("'", "''");
            }
            else {
                this.WhereSql = whereSql;
            }
            // The result starts with empty lists and colour green, and that empty result is what
            // the caller gets when the report has no model code.
            ReturnAnalysisInfo result = new ReturnAnalysisInfo();
            result.AnalysisMembers = new List<AnalysisMember>();
            result.AnalysisInfo = new List<string>();
            result.Color = "green";
            // Shared by every ReplaceMember call in this request, so a member used by several rows
            // is queried only once per model code.
            Dictionary<string, string> memberDic = new Dictionary<string, string>();  //取数函数
            RCHKMemberBP memberBP = new RCHKMemberBP();
            List<string> showInfo = new List<string>();

            //获取时间
            RCHKCommon.GetDateValue(dataType, ref beginDate, ref endDate);
            //如果输入了分析模型编码 判断编码是否存在 
            string sql = @"SELECT a.code
                                FROM dbo.RCHK_ReportModel a
                                INNER JOIN dbo.RCHK_Report b
                                ON a.id = b.idReportModel
                                WHERE b.code = '{0}'";
            string modelCode = string.Empty;
            // Single quotes in the report name are doubled before it is placed inside the SQL
            // string literal.
            sql = string.Format(sql, reportName?.Replace("'", "''"));
            // Reports whose name starts with the ywy_ prefix skip the lookup and use the fixed
            // model code PersonAnalysis; for any other report a missing model row ends the call
            // early.
            if (!reportName.StartsWith("ywy_"))
            {
                // The same query runs up to three times: twice for this check and once more to
                // read the code.
                if (DBSessionFactory.getDBSession().findValue(sql) == null || DBSessionFactory.getDBSession().findValue(sql) == DBNull.Value)
                {

                    return result;
                }
                modelCode = DBSessionFactory.getDBSession().findValue(sql).ToString();
            }
            else
            {
                modelCode = "PersonAnalysis";
            }


            //获取分析内容
            string analysisSql = @"SELECT [content], [lastContent], [showType], [expressionValue], [memberName], [linkUrl], [linkTitle], [menuCode], [isWarn], [color], [dimensionCode], [reportModelCode], [iTop], [orderby]
                                    FROM [RCHK_AnalysisModel]
                                    WHERE [reportName] = '{0}'
                                    ORDER BY showIndex";
            analysisSql = string.Format(analysisSql, reportName?.Replace("'", "''"));

            //查询分析内容
            foreach (DataRow var in DBSessionFactory.getDBSession().findDataTable(analysisSql).Rows)
            {
                // Each row uses the report's model code unless its own reportModelCode column is
                // filled; this per-row code drives the member lookups for that row only.
                string modeCode = modelCode;
                //判断是否有模型参数
                if (var["reportModelCode"] != System.DBNull.Value && var["reportModelCode"] != null)
                {
                    modeCode = Convert.ToString(var["reportModelCode"]);
                }
                //添加分析内容组
                if (var["showType"] != System.DBNull.Value && var["showType"] != null)
                {
                    //文本
                    if (Convert.ToString(var["showType"]) == "51861")
                    {
                        // Members in braces are replaced and formatted right away; square-bracket
                        // info and <Date> are filled in the final pass. A non-null colour on a row
                        // overrides the result colour, so the last such row decides it.
                        showInfo.Add(ReplaceMember(modeCode, Convert.ToString(var["content"]), memberDic, beginDate, endDate, false));
                        if (var["color"] != null && var["color"] != System.DBNull.Value)
                        {
                            result.Color = var["color"].ToString();
                        }
                    }
                    //条件显示
                    else if (Convert.ToString(var["showType"]) == "51862")
                    {
                        // The expression gets raw, unformatted member values and info codes, then
                        // DataTable.Compute evaluates it, e.g. {S}>1000 with S=1500 becomes
                        // 1500>1000, which is true. The content is stored raw and expanded in the
                        // final pass.
                        string contionValue = Convert.ToString(var["expressionValue"]);
                        contionValue = ReplaceExpression(modeCode, contionValue, memberDic, beginDate, endDate,true);
                        var conditionBool = ComputeExpression(contionValue);
                        if (conditionBool) //显示
                        {
                            showInfo.Add(Convert.ToString(var["content"]));
                            if (var["color"] != null)
                            {
                                result.Color = var["color"].ToString();
                            }
                        }
                    }
                    //明细项文本
                    else if (Convert.ToString(var["showType"]) == "51864")
                    {
                        //表达式不为空
                        ParasOfAnalysisModel paras = new ParasOfAnalysisModel();
                        paras.ReportModelCode = modeCode;
                        paras.BeginDate = beginDate;
                        paras.EndDate = endDate;
                        paras.Expression = Convert.ToString(var["expressionValue"]);
                        paras.Content = Convert.ToString(var["content"]);
                        paras.LastContent = Convert.ToString(var["lastContent"]);
                        paras.DimensionCode = var["dimensionCode"] == DBNull.Value ? string.Empty : Convert.ToString(var["dimensionCode"]);
                        paras.ITop = var["iTop"] == System.DBNull.Value ? null : Convert.ToString(var["iTop"]);
                        paras.Orderby = var["orderby"] == System.DBNull.Value ? string.Empty : Convert.ToString(var["orderby"]);

                        // An empty string means no list row met the expression, and nothing is
                        // added for this row.
                        var complexValue = GetComplexMemberInfo(paras);

                        if (!string.IsNullOrEmpty(complexValue)) //显示表达式
                        {
                            showInfo.Add(complexValue);
                        }
                    }
                    //明细项取数函数
                    else if (Convert.ToString(var["showType"]) == "51865")
                    {
                        string linkUrl = Convert.ToString(var["linkUrl"]);
                        string linkTitle = Convert.ToString(var["linkTitle"]);
                        string menuCode = Convert.ToString(var["menuCode"]);
                        string memberName = Convert.ToString(var["memberName"]);
                        string content = Convert.ToString(var["content"]);

                        // The content must be one code wrapped in a single character on each side,
                        // e.g. {S001} gives S001. Content shorter than two characters makes
                        // Substring throw.
                        string memberCode = content.Substring(1, content.Length - 2);
                        var memberDTO = memberBP.FindByCode(memberCode);

                        // The value is replaced unformatted (isExprssion true), so
                        // FormatMemberValue can format the raw number by the member's value type.
                        content = ReplaceExpression(modeCode, content, memberDic, beginDate, endDate, true);
                        AnalysisMember member = new AnalysisMember();
                        member.MemberName = memberName;
                        member.MemberValue = this.FormatMemberValue(content, memberDTO);
                        member.LinkUrl = linkUrl;
                        member.LinkTitle = linkTitle;
                        member.MenuCode = menuCode;
                        result.AnalysisMembers.Add(member);

                    }
                    //明细项取数函数详细
                    else if (Convert.ToString(var["showType"]) == "51866")
                    {
                        ParasOfAnalysisModel paras = new ParasOfAnalysisModel();
                        paras.ReportModelCode = modeCode;
                        paras.BeginDate = beginDate;
                        paras.EndDate = endDate;
                        paras.Content = Convert.ToString(var["content"]);
                        paras.DimensionCode = var["dimensionCode"] == DBNull.Value ? string.Empty : Convert.ToString(var["dimensionCode"]);
                        paras.LinkUrl = Convert.ToString(var["linkUrl"]);

                        // Each row of the member's list query becomes its own AnalysisMember.
                        var members = GetComplexMemberValues(paras);
                        result.AnalysisMembers.AddRange(members);
                    }
                    else if (Convert.ToString(var["showType"]) == "51863"
                        && showInfo.Count > 0)
                    {
                        //部分条件成立 不显示成立以外的文本项
                        showInfo.Add(Convert.ToString(var["content"]));
                    }
                }
                
            }
            //替换模板内容
            result.AnalysisInfo = this.ReplaceMemberInfo(modelCode, showInfo, memberDic, dataType, beginDate, endDate);
            return result;
        }

        /// <summary>
        /// 格式化取数值
        /// </summary>
        /// <param name="content">取数值</param>
        /// <param name="memberDTO">取数函数对象</param>
        /// <returns></returns>
        private string FormatMemberValue(string content, RCHKMemberDTO memberDTO)
        {
            //数量格式化
            var service = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>();
            // Reads the quantity precision option. Its Value is used as the digit count of the N
            // format, e.g. a value of 3 shows 1234.5 as 1,234.500 with the current culture's
            // separators.
            AccInformationDTO accInformation = service.GetAccountInfo("UA", "QuantityPrecision");
            string format_content = content;
            // AMOUNT gives two decimals with grouping, e.g. 1234.5 becomes 1,234.50. INT shows no
            // decimals, e.g. 12.6 becomes 13. PERCENTAGE rounds to two places and appends %, e.g.
            // 12.3456 becomes 12.35%. Any other value type returns the content unchanged.
            if (memberDTO.ValueType.Equals("AMOUNT"))
            {
                format_content = string.Format("{0:N2}", Convert.ToDecimal(content));
            }
            else if (memberDTO.ValueType.Equals("QUANTITY"))
            {
                //格式按照系统存储的小数点位数
                string format = accInformation.Value;
                format_content = string.Format("{0:N" + format + "}", Convert.ToDecimal(content));
            }
            else if (memberDTO.ValueType.Equals("INT"))
            {
                //取出来是decimal类型但是通常是整数 所以要转换
                format_content = Convert.ToDecimal(content).ToString("N0");
            }
            else if (memberDTO.ValueType.Equals("PERCENTAGE"))
            {
                //数字后追加  %
                format_content = Math.Round(Convert.ToDecimal(content), 2).ToString() + "%";
            }
            // Non-numeric content throws from Convert.ToDecimal for the four listed types.
            return format_content;
        }

        /// <summary>
        /// 替换时间与指标
        /// </summary>
        /// <param name="analysisInfo"></param>
        /// <param name="dataType"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="memberDic"></param>
        /// <returns></returns>
        private List<string> ReplaceMemberInfo(string modelCode, List<string> analysisInfo, Dictionary<string, string> memberDic, DateType dataType, string beginDate, string endDate)
        {
            // Every item uses the report-level model code passed in here, not a row's own
            // reportModelCode, so members left in raw text rows are fetched under the report's
            // model.
            List<string> result = new List<string>();
            foreach (var item in analysisInfo)
            {
                //先指标后时间
                string info = ReplaceExpression(modelCode, item, memberDic, beginDate, endDate,false);
                // <Date> is replaced only after members and info codes, on the already-expanded
                // text.
                info = this.ReplaceDateInfo(info, dataType, beginDate, endDate);
                result.Add(info);
            }
            return result;
        }
        /// <summary>
        /// 替换指标及基础信息
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="memberDic"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="isExprssion"></param>
        /// <returns></returns>
        private string ReplaceExpression(string modelCode, string expression, Dictionary<string, string> memberDic, string beginDate, string endDate, bool isExprssion)
        {
            string showInfo = expression;
            //先指标后替换指标 防止出现datename造成的和此处冲突的格式
            showInfo = ReplaceMember(modelCode, expression, memberDic, beginDate, endDate, isExprssion);
            showInfo = ReplaceInfo(modelCode, showInfo);

            return showInfo;
        }
        
        /// <summary>
        /// 替换基础信息
        /// </summary>
        /// <param name="modelCode"></param>
        /// <param name="expression"></param>
        /// <returns></returns>
        private string ReplaceInfo(string modelCode, string expression)
        {
            RCHKInfoBP infoBP = new RCHKInfoBP();
            string showInfo = expression;
            // Every [code] is looked up in RCHK_Info and all its occurrences replaced, e.g. "limit
            // [L1]" with L1 = 500 gives "limit 500". An unknown code becomes an empty string.
            if (showInfo.Contains("["))
            {
                Regex r = new Regex(@"\[.*?\]", RegexOptions.IgnoreCase);
                //替换基础信息
                foreach (Match match in r.Matches(showInfo))
                {
                    string infoCode = match.Value.Trim('[', ']');
                    string infoValue = infoBP.GetInfoValue(infoCode);
                    showInfo = showInfo.Replace("[" + infoCode + "]", infoValue);
                }
            }
            return showInfo;
        }

        /// <summary>
        /// 判断表达式 载入复合模板信息
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private string GetComplexMemberInfo(ParasOfAnalysisModel paras)
        {
            StringBuilder result = new StringBuilder();
            ParasOfGetMember parasOfGet = new ParasOfGetMember();
            string content = paras.Content;
            // Info codes are filled into the content before the member code is substituted row by
            // row.
            content = this.ReplaceInfo(paras.ReportModelCode, content);
            RCHKMemberBP memberBP = new RCHKMemberBP();
            //内容替换  获取表达式中的{}内容 
            Regex r = new Regex(@"\{.*?\}", RegexOptions.IgnoreCase);
            MatchCollection matches = null;
            // The member code is taken from the expression when it contains a brace, otherwise
            // from the content. Only exactly one match is handled; zero or several matches leave
            // the result empty.
            if (paras.Expression.Contains("{"))
            {
                matches = r.Matches(paras.Expression);
            }
            else
            {
                matches = r.Matches(content);
            }

            if (matches.Count == 1)
            {
                string strCode = matches[0].Value.Trim('{', '}');
                parasOfGet.ReportModelCode = paras.ReportModelCode;
                parasOfGet.RCHKMemberDTO = memberBP.FindByCode(strCode);
                parasOfGet.BeginDate = paras.BeginDate;
                parasOfGet.EndDate = paras.EndDate;
                parasOfGet.DimensionCode = paras.DimensionCode;
                parasOfGet.ITop = paras.ITop;
                parasOfGet.Orderby = paras.Orderby;
                parasOfGet.DepartmentId = this.DepartmentId;
                parasOfGet.WhereSql = this.WhereSql;
                // In each list row, column 1 is the display text and column 2 the numeric value.
                // Rows with an empty column 1 are skipped.
                var dt = memberBP.GetMemberValueForList(parasOfGet).DataTable;
                foreach (DataRow row in dt.Rows)
                {
                    if (!String.IsNullOrEmpty(row[1].ToString()))
                    {
                        //先用计算结果判断是否满足条件
                        string expression = paras.Expression.Replace("{" + strCode + "}", row[2].ToString());
                        // Example: expression {S}>0, content "{S} overdue" and rows (A,5) and
                        // (B,-1) give "A overdue". Matching texts are joined with no separator.
                        if (ComputeExpression(expression)) //符合
                        {
                            //在用分析结果替换文本
                            var tmp = content.Replace("{" + strCode + "}", row[1].ToString());
                            result.Append(tmp);
                        }
                    }
                }

            }
            //判断内容是否为空  如果不为空 加入内容后字段
            if (result.Length > 0 && !String.IsNullOrEmpty(paras.LastContent))
            {
                result.Append(paras.LastContent);
            }
            return result.ToString();
        }

        /// <summary>
        /// 取分析模型多行指标
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        private List<AnalysisMember> GetComplexMemberValues(ParasOfAnalysisModel paras)
        {
            List<AnalysisMember> result = new List<AnalysisMember>();
            ParasOfGetMember parasOfGet = new ParasOfGetMember();
            string content = paras.Content;
            RCHKMemberBP memberBP = new RCHKMemberBP();
            //内容替换  获取表达式中的{}内容 
            Regex r = new Regex(@"\{.*?\}", RegexOptions.IgnoreCase);
            MatchCollection matches = null;
            matches = r.Matches(content);
            // Only content with exactly one brace code yields members; otherwise the list is
            // empty.
            if (matches.Count == 1)
            {
                string strCode = matches[0].Value.Trim('{', '}');
                parasOfGet.ReportModelCode = paras.ReportModelCode;
                parasOfGet.RCHKMemberDTO = memberBP.FindByCode(strCode);
                parasOfGet.BeginDate = paras.BeginDate;
                parasOfGet.EndDate = paras.EndDate;
                parasOfGet.DimensionCode = paras.DimensionCode;
                parasOfGet.DepartmentId = this.DepartmentId;
                parasOfGet.WhereSql = this.WhereSql;
                var dt = memberBP.GetMemberValueForList(parasOfGet).DataTable;
                foreach (DataRow row in dt.Rows)
                {
                    AnalysisMember member = new AnalysisMember();
                    member.MemberName = row[1].ToString();
                    // Column 2 is formatted with N, which uses the current culture's default
                    // number of decimals; a DBNull value makes Convert.ToDecimal throw.
                    member.MemberValue = content.Replace("{" + strCode + "}", string.Format("{0:N}", Convert.ToDecimal(row[2])));
                    member.LinkUrl = paras.LinkUrl;
                    result.Add(member);
                }
            }
            return result;
        }

        /// <summary>
        /// 替换取数函数
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="memberDic"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <param name="isExprssion"></param>
        /// <returns></returns>
        private string ReplaceMember(string modelCode, string expression, Dictionary<string, string> memberDic, string beginDate, string endDate, bool isExprssion)
        {
            string showInfo = expression;
            //内容替换  获取表达式中的{}内容 
            RCHKMemberBP memberBP = new RCHKMemberBP();
            if (expression.Contains("{"))
            {
                Regex r = new Regex(@"\{.*?\}", RegexOptions.IgnoreCase);
                foreach (Match match in r.Matches(expression))
                {
                    // The value defaults to the text "0" when the query returns nothing usable.
                    string strCode = match.Value.Trim('{', '}');

                    string memValue = decimal.Zero.ToString();
                    var parasOfGet = new ParasOfGetMember();
                    parasOfGet.ReportModelCode = modelCode;
                    // FindByCode runs for every match, cached or not, because the DTO is needed
                    // for formatting.
                    parasOfGet.RCHKMemberDTO = memberBP.FindByCode(strCode);

                    // The cache key joins model and member code, e.g. Sales|S001. A null, DBNull
                    // or empty value is stored as "0", and later hits reuse the cached value.
                    string dicKey = modelCode + "|" + strCode;
                    if (!memberDic.ContainsKey(dicKey))
                    {
                        parasOfGet.BeginDate = beginDate;
                        parasOfGet.EndDate = endDate;
                        parasOfGet.DepartmentId = this.DepartmentId;
                        parasOfGet.WhereSql = this.WhereSql;
                        var value = memberBP.GetMemberValueForOne(parasOfGet);
                        if (value != null && value != System.DBNull.Value)
                        {
                            memValue = value.ToString();
                        }
                        if (string.IsNullOrEmpty(memValue))
                        {
                            memValue = "0";
                        }
                        memberDic.Add(dicKey, memValue);
                    }
                    else
                    {
                        memValue = memberDic[dicKey];
                    }
                    // Only display text is formatted. Expressions keep the raw digits, so the
                    // computed condition sees plain numbers.
                    if (!isExprssion) //非表达式条件 格式化取值
                    {
                        memValue = this.FormatMemberValue(memValue, parasOfGet.RCHKMemberDTO);
                    }

                    // Every occurrence of the code is replaced, so a repeated match just finds
                    // nothing more to replace.
                    showInfo = showInfo.Replace("{" + strCode + "}", memValue);
                }
            }
            return showInfo;
        }



        /// <summary>
        /// 计算表达式
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private bool ComputeExpression(string expression)
        {
            bool result = true;
            DataTable dt = new DataTable();
            // DataTable.Compute evaluates the string as a DataColumn expression with no row
            // filter, e.g. "5>3" gives true. A null or DBNull result counts as false. Invalid
            // syntax throws from Compute.
            object djjs = dt.Compute(expression, "");
            if (djjs == DBNull.Value || djjs == null)
            {
                result = false;
            }
            else
            {
                result = Convert.ToBoolean(djjs);
            }

            return result;
        }

        /// <summary>
        /// 替换日期信息
        /// </summary>
        /// <param name="analysisInfo"></param>
        /// <param name="dataType"></param>
        /// <param name="beginDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        private string ReplaceDateInfo(string analysisInfo, DateType dataType, string beginDate, string endDate)
        {
            string result = analysisInfo;
            if (result.Contains("<Date>"))
            {
                //如果是时间类型为自定义日期
                if (dataType == DateType.None)
                {
                    // A custom range shows the first ten characters of each date string joined by
                    // 至; a string shorter than ten characters makes Substring throw.
                    result = result.Replace("<Date>", beginDate.Substring(0, 10) + "至" + endDate.Substring(0, 10));
                }

                else
                {
                    // Any type that GetDateName does not name removes <Date> from the text.
                    string dateName = this.GetDateName(dataType);
                    result = result.Replace("<Date>", dateName);
                }
            }
            return result;
        }

        /// <summary>
        /// Only the five current-period types get a label. Every other type, including the
        /// previous-period ones, returns an empty string.
        /// </summary>
        private string GetDateName(DateType dataType)
        {
            string result = string.Empty;
            if (dataType == DateType.Today)
            {
                result = "今日";
            }
            else if (dataType == DateType.ThisWeek)
            {
                result = "本周";
            }
            else if (dataType == DateType.ThisMonth)
            {
                result = "本月";
            }
            else if (dataType == DateType.ThisQuarter)
            {
                result = "本季";
            }
            else if (dataType == DateType.ThisYear)
            {
                result = "本年";
            }
            return result;
        }

    }
}
