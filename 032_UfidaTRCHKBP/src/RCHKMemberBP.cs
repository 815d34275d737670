/*
 * Builds and runs the SQL that computes report metric (member) values, either one scalar per
 * member or a grouped list per dimension value. It also calls the RCHK_SP_GetSameRingRatioData
 * procedure and looks up a report's member code. GetMemberValueForList and GetMemberValueForOne
 * validate the request, return null for Interface members, and hand the ParasOfGetMember to
 * GetmainSql. GetmainSql produces either a SELECT over a data-pool or named table or an exec of a
 * stored procedure. Non-atomic members first pass through FormulaInterpretation, which loads the
 * model's member set and expands {code} tokens recursively through sRepalceFormula.
 * GetSingleMembers loops over a report's member ids, reusing one paras object, and rounds each
 * result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.AA.FI.DTO;

using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.RCHK.BE;
using Ufida.T.RCHK.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Data;

using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Base;
using System.Data.SqlClient;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;


namespace Ufida.T.RCHK.BP
{
    /// <summary>
    /// Business process for member definitions; FindById comes from the base class, and the methods
    /// below turn a member's configuration into SQL text.
    /// </summary>
    public class RCHKMemberBP : BusinessVoucherBpBase<RCHKMemberBE, RCHKMemberDTO>
    {

        /// <summary>
        /// Joined with the report model code to name a data-pool table; for example, model code
        /// SALES gives RCHK_SALES.
        /// </summary>
        public const string tableNamePre = "RCHK_";

        #region 获取同比环比数据



        /// <summary>
        /// 获取同比环比数据
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="columnName">字段名</param>
        /// <param name="circleType">差异类型</param>
        /// <returns></returns>
        public UFTable GetSameRingRatioData(String tableName, String columnName, int circleType)
        {
            String strSql = string.Empty;
            // Single quotes in the table and column names are doubled so they stay inside their
            // quoted arguments, and the login date is passed as yyyy-MM-dd text.
            strSql = "exec [RCHK_SP_GetSameRingRatioData] '{0}','{1}','{2}','{3}'";
            strSql = string.Format(strSql, (tableName ?? string.Empty).Replace("'", "''"), (columnName ?? string.Empty).Replace("'", "''"), circleType, this.UserInfo.LoginDate.ToString("yyyy-MM-dd"));
            return DBSessionFactory.getDBSession().findTable(strSql);
        }
        #endregion

        #region 根据报表环境配置和指标配置获取指标数

        /// <summary>
        /// Returns the SQL for one member: singel selects a one-row aggregate, otherwise a grouped
        /// list per dimension value. Datasource DataPool or Table yields a SELECT, Proc yields an
        /// exec, and any other source leaves the result empty. It writes back into paras
        /// (BeginDate, DepartmentId), so callers that reuse paras see those changes.
        /// </summary>
        private string GetmainSql(ParasOfGetMember paras, bool singel)
        {
            string sql = string.Empty;
            String top = string.Empty;
            String orderby = string.Empty;
            String whereSql = string.Empty;
            // The lower-cased member type doubles as the SQL aggregate function written before the
            // content; for example, type Sum gives sum(content).
            String memberClass = paras.RCHKMemberDTO.MemberType.ToLower();

            if (paras.ITop != null)
            {
                // Used only by the grouped list query; for example, ITop 10 gives top 10.
                top = " top " + paras.ITop.ToString();
            }
            if (!string.IsNullOrEmpty(paras.Orderby))
            {
                string direction = paras.Orderby.Trim();
                // Only asc or desc, in any case, produce an ORDER BY; any other text is dropped
                // and never reaches the SQL.
                if (direction.Equals("asc", StringComparison.OrdinalIgnoreCase) || direction.Equals("desc", StringComparison.OrdinalIgnoreCase))
                {
                    orderby = "order by MemberValue " + direction;
                }
            }
            if (!string.IsNullOrEmpty(paras.RCHKMemberDTO.FixedWhereExpression))
            {
                // The fixed expression starts whereSql; the expense condition is appended only
                // when the fixed expression exists and ExpenseId is set and not -1.
                whereSql = paras.RCHKMemberDTO.FixedWhereExpression;
                //如果费用项名称，费用项号不为空，要想到where条件里
                if (!string.IsNullOrEmpty(paras.ExpenseId) && !paras.ExpenseId.Equals("-1"))
                {
                    // ExpenseId must parse as an integer or Convert.ToInt32 throws
                    // FormatException; the compared value is that id plus one.
                    whereSql = whereSql + " and Expense = " + (Convert.ToInt32(paras.ExpenseId) + 1).ToString();
                }
            }
            //获取报表的过滤条件
            if (!string.IsNullOrEmpty(paras.WhereSql))
            {
                // Appended as-is with no separator, so the caller's WhereSql must begin with its
                // own connector such as and.
                whereSql += paras.WhereSql;
            }
            //数据来源为“数据池”时
            if (paras.RCHKMemberDTO.Datasource.ToLower() == "DataPool".ToLower() || paras.RCHKMemberDTO.Datasource.ToLower() == "Table".ToLower())
            {
                // DateWhereSql collects the conditions placed after WHERE 1=1; subTableName
                // becomes the FROM target.
                string DateWhereSql = string.Empty;
                string subTableName = string.Empty;
                //如果指标类型为期初，则不按日期过滤取数
                if (memberClass == "Balance".ToLower())
                {
                    // Balance members ignore the start date and aggregate with Sum.
                    paras.BeginDate = string.Empty;
                    memberClass = "Sum";
                }
                if (memberClass == "Single".ToLower())
                {
                    // Single members also ignore the start date and get no aggregate function, so
                    // the scalar query reads SELECT (content) MemberValue.
                    paras.BeginDate = string.Empty;
                    memberClass = "";
                }
                //如果制单日期不为空
                if (!string.IsNullOrEmpty(paras.BeginDate))
                {
                    // Dates are embedded as quoted literals with quotes doubled; an empty
                    // BeginDate, as set above for Balance and Single, leaves the start open.
                    DateWhereSql = " and VoucherDate>='" + QuoteLiteral(paras.BeginDate) + "'";
                }
                if (!string.IsNullOrEmpty(paras.EndDate))
                {
                    DateWhereSql += " and VoucherDate<='" + QuoteLiteral(paras.EndDate) + "'";
                }
                //如果部门号不为空
                if (!string.IsNullOrEmpty(paras.DepartmentId) && !paras.DepartmentId.Equals("-1"))
                {
                    // Empty or -1 means all departments; otherwise DepartmentId must parse as an
                    // integer.
                    DateWhereSql += " and Department = " + Convert.ToInt32(paras.DepartmentId).ToString();
                }
                //临期存货排序不需要时间
                if (!string.IsNullOrEmpty(paras.ReporCode))
                {
                    // These two report codes discard every date and department condition built so
                    // far.
                    if (paras.ReporCode.ToLower() == "expiryinventoryrank" || paras.ReporCode.ToLower() == "obsoleteinventoryrank")
                    {
                        DateWhereSql = string.Empty;
                    }
                }
                //如果使用数据来方式是表并且固定过滤条件不为空 
                if (paras.RCHKMemberDTO.Datasource.ToLower() == "Table".ToLower() && !string.IsNullOrEmpty(paras.RCHKMemberDTO.FixedWhereExpression))
                {
                    //固定过滤条件中包含有登录日期
                    if (paras.RCHKMemberDTO.FixedWhereExpression.Contains("{LoginDate}"))
                    {
                        // When the fixed expression holds {LoginDate}, that expression with the
                        // login date substituted replaces DateWhereSql entirely, dropping the date
                        // and department conditions above; otherwise it is appended after them.
                        DateWhereSql = paras.RCHKMemberDTO.FixedWhereExpression.Replace("{LoginDate}", TPDateTime.ToSQL(this.UserInfo.LoginDate, TPDateTime.ToSQLStyle.yyyy_MM_dd_WithLine));
                    }
                    else
                    {
                        DateWhereSql += " " + paras.RCHKMemberDTO.FixedWhereExpression;
                    }
                }
                //默认取指标编码
                string content = ((RCHKMemberDTO)paras.RCHKMemberDTO).Code;
                //如果使用数据来方式是表并且表达式内容不为空
                if (paras.RCHKMemberDTO.Datasource.ToLower() == "Table".ToLower() && !string.IsNullOrEmpty(paras.RCHKMemberDTO.Content))
                {
                    content = paras.RCHKMemberDTO.Content;
                }
                //如果指标配置不是原子表达式
                if (!paras.RCHKMemberDTO.IsAtomExpression)
                {
                    content = this.FormulaInterpretation(paras.RCHKMemberDTO, paras.ReportModelCode);
                }
                //数据来源:数据池，表名为RCHK_+报表模板编码
                if (paras.RCHKMemberDTO.Datasource.ToLower() == "DataPool".ToLower())
                {
                    // For example, ReportModelCode SALES reads from RCHK_SALES.
                    subTableName = tableNamePre + paras.ReportModelCode;
                }
                //数据来源:表
                if (paras.RCHKMemberDTO.Datasource.ToLower() == "Table".ToLower())
                {
                    subTableName = paras.RCHKMemberDTO.Tablename;
                }
                if (singel)
                {
                    // Scalar form; for example, memberClass sum and content X give SELECT sum(X)
                    // MemberValue FROM RCHK_SALES WHERE 1=1 followed by the collected conditions.
                    sql = @"SELECT {3}({0}) MemberValue
                                    FROM {1}
                                    WHERE 1=1 {2}";
                    sql = String.Format(sql, content, subTableName, DateWhereSql, memberClass);
                }
                else
                {
                    // List form: the dimension column and its _Name column become id and name,
                    // groups whose aggregate is zero are dropped by HAVING, and the optional top
                    // and order by are applied.
                    sql = @"SELECT {6} {0} as DimensionValueID,{1} as DimensionValueName,{5}({2}) MemberValue
                                    FROM {3}
                                    WHERE 1=1 {4}
                                    GROUP BY {0},{1}
                                    HAVING {5}({2}) != 0
                                    {7}";
                    // Dimension column names are bracket-quoted; for example, DimensionCode Dept
                    // gives [Dept] and [Dept_Name], and a null DimensionCode gives [] and [_Name].
                    sql = String.Format(sql, QuoteName(paras.DimensionCode ?? string.Empty), QuoteName((paras.DimensionCode ?? string.Empty) + "_Name"), content, subTableName, DateWhereSql, memberClass, top, orderby);
                }
            }
            //数据来源为“存储过程”时
            if (paras.RCHKMemberDTO.Datasource.ToLower() == "Proc".ToLower())
            {
                //铺底单服务费需带参数登陆日期
                if (((RCHKMemberDTO)paras.RCHKMemberDTO).Code.ToUpper() == "REVAMOUNTTYPEDESC" || ((RCHKMemberDTO)paras.RCHKMemberDTO).Code.ToUpper() == "PAYAMOUNTTYPEDESC")
                {
                    // These two members' procedures receive the login date as their start date,
                    // overriding any BeginDate passed in.
                    paras.BeginDate = this.UserInfo.LoginDate.ToString("yyyy-MM-dd");
                }
                if (!string.IsNullOrEmpty(paras.SFlag))
                {
                    // A non-empty SFlag replaces DepartmentId and so decides which exec form is
                    // chosen below.
                    paras.DepartmentId = paras.SFlag;
                }
                //特定指标获取
                if (paras.RCHKMemberDTO.Content.Equals("RCHK_SP_PersonCount", StringComparison.OrdinalIgnoreCase))
                {
                    // This procedure is called with no arguments at all.
                    sql = "exec " + paras.RCHKMemberDTO.Content;
                }
                else if (string.IsNullOrEmpty(paras.DepartmentId) || paras.DepartmentId.Equals("-1"))
                {
                    // Arguments are code, dimension, begin date and end date; a non-empty whereSql
                    // is added as a fifth quoted argument.
                    sql = "exec " + paras.RCHKMemberDTO.Content + " '{0}','{1}','{2}','{3}'";
                    sql = String.Format(sql, QuoteLiteral(((RCHKMemberDTO)paras.RCHKMemberDTO).Code), QuoteLiteral(paras.DimensionCode), QuoteLiteral(paras.BeginDate), QuoteLiteral(paras.EndDate));
                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        sql = "exec " + paras.RCHKMemberDTO.Content + " '{0}','{1}','{2}','{3}','{4}'";
                        sql = String.Format(sql, QuoteLiteral(((RCHKMemberDTO)paras.RCHKMemberDTO).Code), QuoteLiteral(paras.DimensionCode), QuoteLiteral(paras.BeginDate), QuoteLiteral(paras.EndDate), QuoteLiteral(whereSql));
                    }
                }
                else
                {
                    // With a department, DepartmentId is the fifth argument, but when whereSql is
                    // present whereSql takes the fifth slot and DepartmentId moves to the sixth.
                    sql = "exec " + paras.RCHKMemberDTO.Content + " '{0}','{1}','{2}','{3}','{4}'";
                    sql = String.Format(sql, QuoteLiteral(((RCHKMemberDTO)paras.RCHKMemberDTO).Code), QuoteLiteral(paras.DimensionCode), QuoteLiteral(paras.BeginDate), QuoteLiteral(paras.EndDate), QuoteLiteral(paras.DepartmentId));
                    if (!string.IsNullOrEmpty(whereSql))
                    {
                        sql = "exec " + paras.RCHKMemberDTO.Content + " '{0}','{1}','{2}','{3}','{4}','{5}'";
                        sql = String.Format(sql, QuoteLiteral(((RCHKMemberDTO)paras.RCHKMemberDTO).Code), QuoteLiteral(paras.DimensionCode), QuoteLiteral(paras.BeginDate), QuoteLiteral(paras.EndDate), QuoteLiteral(whereSql), QuoteLiteral(paras.DepartmentId));
                    }
                }
            }
            // Empty when Datasource matches none of DataPool, Table or Proc.
            return sql;
        }

        /// <summary>
        /// Doubles single quotes for embedding inside '...', and null becomes empty; for example,
        /// it's gives it''s.
        /// </summary>
        private static string QuoteLiteral(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }

        /// <summary>
        /// Wraps an identifier in brackets and doubles any closing bracket, so a]b gives [a]]b];
        /// name must not be null.
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }



        /// <summary>
        /// 获取指标取数结果集
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public UFTable GetMemberValueForList(ParasOfGetMember paras)
        {
            // Checks run in this order, so a request failing several gets the first code:
            // RCHK_00004 for null paras, RCHK_00001 for no model code, RCHK_00002 for no member.
            if (paras == null)
            {
                throw new BusinessException("RCHK_00004");
            }
            if (string.IsNullOrEmpty(paras.ReportModelCode))
            {
                throw new BusinessException("RCHK_00001");
            }
            if (paras.RCHKMemberDTO == null)
            {
                throw new BusinessException("RCHK_00002");
            }
            //若数据来源是“数据池”且维度值为空则抛错
            if (paras.RCHKMemberDTO.Datasource.ToLower() == "DataPool".ToLower() && string.IsNullOrEmpty(paras.DimensionCode))
            {
                throw new BusinessException("RCHK_00003");
            }

            UFTable table = null;
            //如果数据来源为“系统接口”
            if (paras.RCHKMemberDTO.Datasource.ToLower() == "Interface".ToLower())
            {
                // Interface members return null without touching the database.
                return table;
            }
            string sql = this.GetmainSql(paras, false);
            table = DBSessionFactory.getDBSession().findTable(sql);
            return table;

        }


        /// <summary>
        /// 获取指标单个值
        /// </summary>
        /// <param name="paras"></param>
        /// <returns></returns>
        public object GetMemberValueForOne(ParasOfGetMember paras)
        {
            // Same checks as GetMemberValueForList except the dimension check, since the scalar
            // query does not group.
            if (paras == null)
            {
                throw new BusinessException("RCHK_00004");
            }
            if (string.IsNullOrEmpty(paras.ReportModelCode))
            {
                throw new BusinessException("RCHK_00001");
            }
            if (paras.RCHKMemberDTO == null)
            {
                throw new BusinessException("RCHK_00002");
            }

            object retObject = null;
            //如果数据来源为“系统接口”
            if (paras.RCHKMemberDTO.Datasource.ToLower() == "Interface".ToLower())
            {
                return retObject;
            }
            string sql = this.GetmainSql(paras, true);
            try
            {
                // A failure is logged under logger RCHK together with the full SQL text, then
                // rethrown unchanged.
                retObject = DBSessionFactory.getDBSession().executeScalar(sql, false);
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("RCHK");
                if (log != null)
                {
                    log.Error("执行SQL：" + sql + ",异常信息为：" + ex.Message);
                }
                throw;
            }
            return retObject;

        }
        /// <summary>
        /// 取单个值
        /// </summary>
        /// <param name="rchkReportDTO"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public Dictionary<string, object> GetSingleMembers(RCHKReportDTO rchkReportDTO, ParasOfGetMember paras)
        {
            // Returns a map from member name to rounded value for each id listed in
            // IdmembersForSingleValue.
            try
            {
                //获取设置中的数量精度
                int quantityPrecision = this.BusinessContext.AccountInfo.QuantityPrecision;
                Dictionary<string, object> retResult = new Dictionary<string, object>();

                // Comma-separated member ids, each loaded with FindById.
                string[] members = rchkReportDTO.IdmembersForSingleValue.Split(',');
                foreach (string member in members)
                {
                    RCHKMemberDTO rchkMemberDTO = this.FindById(member);
                    // The same paras is reused, so changes GetmainSql makes to it (a cleared
                    // BeginDate, a replaced DepartmentId) carry into the members that follow.
                    paras.RCHKMemberDTO = rchkMemberDTO;
                    object retObject = this.GetMemberValueForOne(paras);
                    // DBNull is kept as is; a null from an Interface member is not DBNull, so
                    // Convert.ToDecimal turns it into 0.
                    if (retObject != DBNull.Value)
                    {
                        //数量类型指标，按照设置的精度返回；其他的都保留两位小数
                        if (paras.RCHKMemberDTO.ValueType == "QUANTITY")
                        {
                            retObject = Math.Round(Convert.ToDecimal(retObject), quantityPrecision);
                        }
                        else
                        {
                            // For example, 3.14159 becomes 3.14.
                            retObject = Math.Round(Convert.ToDecimal(retObject), 2);
                        }
                    }
                    // Keyed by member name, so two members with the same name make Add throw.
                    retResult.Add(rchkMemberDTO.Name, retObject);
                }
                return retResult;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        #endregion
        /// <summary>
        /// 指标公式解析
        /// </summary>
        /// <param name="rchkMemberDto"></param>
        /// <param name="rchkReportModelCode"></param>
        /// <returns></returns>
        private string FormulaInterpretation(RCHKMemberDTO rchkMemberDto, string rchkReportModelCode)
        {
            string sored_metrics = rchkMemberDto.Content; //得到被修改的指标值
            RCHKReportModelBP rchkReportModelBP = new RCHKReportModelBP();
            // The model's ID filters the member list and is formatted straight into the query.
            RCHKReportModelDTO rchkReportModelBE = rchkReportModelBP.FindByCode(rchkReportModelCode);

            UFTable memberTable = DBSessionFactory.getDBSession().findTable(string.Format(@"select b.code,b.name,b.isAtomExpression,b.content from RCHK_Detail_Member a
                                                                                                    inner join RCHK_Member b on a.idMember=b.id
                                                                                                    where idReportModel={0}
                                                                                                    order by b.code", rchkReportModelBE.ID));

            Dictionary<string, string> dicAtomMember = new Dictionary<string, string>();//原子类指标集合，包括code：按编码为指标的键得到值
            Dictionary<string, string> dicFormulaMember = new Dictionary<string, string>(); //是公式的键值对集合
            foreach (DataRow row in memberTable)
            {
                if (row["isAtomExpression"].ToString() == "1")
                {
                    //得到原子类指标
                    dicAtomMember.Add("{" + row["code"].ToString() + "}", row["code"].ToString());
                }
                else
                {
                    //得到公式类指标
                    dicFormulaMember.Add("{" + row["code"].ToString() + "}", row["content"].ToString());
                }
            }
            return sRepalceFormula(sored_metrics, dicAtomMember, dicFormulaMember);
        }

        /// <summary>
        /// Replaces the first {...} token everywhere in str and recurses, so a formula's own tokens
        /// are expanded on later passes. For example, {A}+{B}, with A and C atomic and B = {C}*2,
        /// goes to A+{B}, then A+{C}*2, then A+C*2. A token found in neither dictionary throws.
        /// </summary>
        private string sRepalceFormula(string str, Dictionary<string, string> dicAtomMember, Dictionary<string, string> dicFormulaMember)
        {
            int index1 = str.IndexOf("{");//得到第一个{的索引
            int index2 = str.IndexOf("}");//得到第一个}的索引
            if (index1 < 0)
            {
                return str;
            }
            // The token runs from the first { to the first }, braces included.
            string oldstr = str.Substring(index1, index2 - index1 + 1);//截取{}里的指标值
            if (dicAtomMember.ContainsKey(oldstr))//是不是包含了原子类型的指标键，有则使原子类型的值替换
            {
                str = str.Replace(oldstr, dicAtomMember[oldstr]);
            }
            else if (dicFormulaMember.ContainsKey(oldstr))//是不是公式类型
            {
                str = str.Replace(oldstr, dicFormulaMember[oldstr]);
            }
            else
            {
                throw new Exception("指标" + oldstr + "不在对应的模板指标子集中！");
            }
            return sRepalceFormula(str, dicAtomMember, dicFormulaMember);
        }


        /// <summary>
        /// 根据指标编码查询单表头对象
        /// </summary>
        /// <param name="code">编码</param>
        /// <returns></returns>
        public RCHKMemberDTO FindByCode(string code)
        {
            // Loads one member by code through the persister; the as cast yields null if the
            // result is not a RCHKMemberDTO.
            return new NewDTOPersister().SearchByCode(new RCHKMemberDTO(), code) as RCHKMemberDTO;
        }


        /// <summary>
        /// Returns the code of the member that the report's idmembers points to, for the given
        /// report code, or an empty string when findValue gives null.
        /// </summary>
        public string GetMemberCode(string reportName)
        {
            String result = String.Empty;
            string sql = @"select member.code from RCHK_Member member 
                                    left join RCHK_Report report on member.id=report.idmembers
                                    where report.code ='{0}'";
            sql = String.Format(sql, (reportName ?? string.Empty).Replace("'", "''"));
            object memberCode = DBSessionFactory.getDBSession().findValue(sql);
            if (memberCode != null)
            {
                result = memberCode.ToString();
            }
            return result;
        }

    }
}
