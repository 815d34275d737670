/*
 * Builds and runs the SQL behind reference pickers: paged grid lists, single trees and two-tree
 * datasets, plus small lookups in the Eap_RefSet configuration table. GetRefGridTable and
 * GetSpecificRefGridTable assemble a select list, a where clause and an order clause as separate
 * StringBuilders from a DTOInfo and a DataParas. The select list comes from ID/Code/Name and
 * column-set fields supplied by ColumnSetBE. The where clause joins the caller's filter,
 * mode-specific range filters, LIKE searches and disabled-row filters. The text then goes to
 * NewDTOPersister for a full or paged fetch. Field_Prefix and strCurrentFiled are instance state
 * shared by isContainField, CompareField and both grid builders. GetRefSetTableByDataSourceKey
 * caches each Eap_RefSet row set per data source key and account and hands callers clones.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

using System.Text;
using System.Data;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.VCache;
using System.Linq;

namespace Ufida.T.EAP.BE
{
    /// <summary>
    /// 公共选择界面和参照类 共有的业务逻辑类
    /// </summary>
    public class RefSetBE
    {
        #region Private Methods 

        #region 数据库方法
        /// <summary>
        /// Returns an open session that the caller must close; every method in this class that
        /// calls it closes the session in a finally block.
        /// </summary>
        private DBSession GetDBSession(string strDBAccount)
        {
            // Appending string.Empty turns null into "", so this single test treats null and empty
            // alike. The same idiom recurs throughout the class as a null-or-empty check.
            if (strDBAccount + string.Empty == string.Empty)
            {
                // No account given: the factory's default session is used.
                return DBSessionFactory.getDBSession();
            }
            else
            {
                // Any other value is passed through as the account name to open.
                return DBSessionFactory.getDBSession(strDBAccount);
            }
        }
        /// <summary>
        /// 追加前缀
        /// </summary>
        /// <param name="dinfo"></param>
        /// <param name="strSelectFieldName"></param>
        /// <returns>追加之后的新名字</returns>
        private string AppendSelectPrefix(DTOInfo dinfo, string strSelectFieldName)
        {
            // Qualifies a select item with the DTO name unless that name already occurs somewhere
            // in the text. Example: dinfo.Name "AccountDTO" and "Code as Code," give
            // "AccountDTO.Code as Code,". Because the whole string is searched, callers can pass
            // an item that already carries its alias and trailing comma.
            string strNewFieldName = string.Empty;
            // IndexOf is a substring search, so text that mentions the DTO name anywhere, such as
            // "AccountDTO.Code", is returned as it stands.
            if (strSelectFieldName.IndexOf(dinfo.Name) == -1)
            {
                strNewFieldName = dinfo.Name + "." + strSelectFieldName;
            }
            else
            {
                strNewFieldName = strSelectFieldName;
            }
            return strNewFieldName;
        }
        /// <summary>
        /// 类似AppendSelectPrefix,但strSelectFieldName是带有FieldExpression的
        /// </summary>
        /// <param name="dinfo"></param>
        /// <param name="strWhereFieldName"></param>
        /// <param name="nvc_Field_FieldExpression"></param>
        /// <returns>追加之后的新名字</returns>
        private string AppendWherePrefix(DTOInfo dinfo, string strWhereFieldName, NameValueCollection nvc_Field_FieldExpression)
        {
            // Resolves the column text that a LIKE search compares against. A configured field
            // expression replaces the bare field name, and the result is wrapped so that any
            // column type can be matched as text.
            string strNewFieldName = string.Empty;
            strNewFieldName = strWhereFieldName;
            // The keys are compared with ==, so the match is exact and case-sensitive. AllKeys
            // holds distinct keys, so at most one entry matches.
            foreach (string strEach in nvc_Field_FieldExpression.AllKeys)
            {
                if (strEach == strWhereFieldName)
                {
                    // If the same field was added twice to the collection, Get returns both
                    // expressions joined by a comma.
                    strNewFieldName = nvc_Field_FieldExpression.Get(strEach);
                }
            }
            // Style 120 renders dates as yyyy-mm-dd hh:mi:ss, so a typed fragment like "2020-05"
            // can match a datetime column. Example: field "Birthday" with no expression on
            // "PersonDTO" gives "CONVERT(nvarchar(200),PersonDTO.Birthday,120)".
            return "CONVERT(nvarchar(200),"+AppendFieldExpressSelectPrefix(dinfo, strNewFieldName) +",120)";
        }
        /// <summary>
        /// Looks up a property by name, ignoring case, and reports its FieldType. When no property
        /// matches it falls back to FieldType.String.
        /// </summary>
        private FieldType GetFieldType(DTOInfo dinfo, string strSelectFieldName)
        {
            FieldType enumFieldType = FieldType.String;
            DTOPropertyInfo property = dinfo.Properties.FirstOrDefault(P => P.Name.Equals(strSelectFieldName, StringComparison.OrdinalIgnoreCase));
            if (property != null)
            {
                enumFieldType = property.Type;
            }
            return enumFieldType;
        }
        /// <summary>
        /// 给Filter和Search的字段追加表名字
        /// </summary>
        /// <param name="dinfo"></param>
        /// <param name="strSelectFieldName"></param>
        /// <returns></returns>
        private string AppendFieldExpressSelectPrefix(DTOInfo dinfo, string strSelectFieldName)
        {
            // Same qualification rule as AppendSelectPrefix, except that text beginning with "("
            // is left alone. A parenthesised field expression or sub-query from the column set
            // therefore keeps its own table references. Example: "Name" on "AccountDTO" gives
            // "AccountDTO.Name"; "(select max(x) from t)" is unchanged.
            string strNewFieldName = string.Empty;
            if (strSelectFieldName.IndexOf(dinfo.Name) == -1)
            {
                if (strSelectFieldName.StartsWith("(") == false)
                {
                    strNewFieldName = dinfo.Name + "." + strSelectFieldName;
                }
                else
                {
                    strNewFieldName = strSelectFieldName;
                }
            }
            else
            {
                strNewFieldName = strSelectFieldName;
            }
            return strNewFieldName;
        }
        /// <summary>
        /// Qualifies a leading "disabled = ..." condition in a raw filter with the DTO name,
        /// leaving every other filter untouched.
        /// </summary>
        private string AppendWherePrefix(DTOInfo dinfo, string strWhere)
        {
            string strNewWhere = string.Empty;
            // A null, empty, or disabled-free filter is returned as given, so null stays null.
            if (string.IsNullOrEmpty(strWhere) ||
                strWhere.ToLower().IndexOf("disabled") < 0)
            {
                return strWhere;
            }
            // Only the text before the first "=" is inspected.
            int iIndex = strWhere.IndexOf("=");
            if (iIndex < 0)
            {
                return strWhere;
            }
            string strFeildName = strWhere.Substring(0, iIndex);

            // Example: "disabled=0" on "AccountDTO" gives "AccountDTO.disabled=0". "Code='01' and
            // disabled=0" is returned unchanged, because the text before its first "=" is "Code".
            if (strFeildName.Trim().ToLower() == "disabled")
            {
                return dinfo.Name + "." + strFeildName + strWhere.Substring(iIndex, strWhere.Length - iIndex);
            }
            else
            {
                return strWhere;
            }
        }
        /// <summary>
        /// 比如 企业----》在预算科目状态下 是:禁用--》激活 ,在预算科目表中存储值为 1
        /// 勾选 只显示激活时，为 = 1
        /// </summary>
        /// <param name="strField"></param>
        /// <param name="strValue"></param>
        /// <param name="nvc_Field_BooleanTxt"></param>
        private string BoolRuleProcess(string strField, string strValue, NameValueCollection nvc_Field_BooleanTxt)
        {
            // Maps text typed by the user for a boolean column back to the stored bit. A rule is
            // "TrueText|FalseText" and is compared ignoring case. Example: rule "Yes|No" turns
            // "yes" into "1" and "NO" into "0". Any other text is returned unchanged, so the LIKE
            // that follows still uses it literally.
            if (nvc_Field_BooleanTxt.Keys.Count == 0)
            {
                return strValue;
            }

            // The field must equal a key exactly; the keys are the column set's Field values.
            foreach (string strEach in nvc_Field_BooleanTxt.AllKeys)
            {
                if (strField == strEach)
                {
                    string strBoolRule = nvc_Field_BooleanTxt.Get(strField);
                    if (string.IsNullOrEmpty(strBoolRule) == false)
                    {
                        // A rule without "|" has a single part, so only its true text is
                        // recognised.
                        string[] strBoolArray = strBoolRule.Split('|');
                        if (string.Compare(strValue, strBoolArray[0], true) == 0)
                        {
                            return "1";
                        }
                        else if (strBoolArray.Length == 2
                            && string.Compare(strValue, strBoolArray[1], true) == 0)
                        {
                            return "0";
                        }
                    }
                }
            }
            return strValue;
        }

        private bool isContainField(DTOInfo di, string fieldName)
        {
            // Decides whether a field name exists on the DTO. A name without a dot can only match
            // a property exactly, ignoring case. A dotted name also matches when it starts with a
            // property name, such as "Department.Name" for property "Department", or with
            // "DtoName.PropName". The method returns on the first property that satisfies any
            // test.
            foreach (DTOPropertyInfo dpi in di.propertyList)
            {
                // Exact match. As a side effect, a multi-language property records a search alias
                // in the shared Field_Prefix.
                if (fieldName.Equals(dpi.Name, StringComparison.CurrentCultureIgnoreCase))
                {
                    //如果该字段类型为限定类，则需要判断过滤查询的时候用是否有名称后缀(多语言)上去
                    if (dpi.Type == FieldType.MultiLanguage &&
                        Field_Prefix.Get(fieldName) == null)
                    {
                        // Example: MultiLanguage property "Name" records "Name" mapped to
                        // "Name.Name". The typed-text search later copies this into its
                        // field-expression map, so the search targets the name member. The entry
                        // is added at most once per instance.
                        Field_Prefix.Add(fieldName, fieldName + ".Name");
                    }
                    return true;
                }
                else if (fieldName.StartsWith(dpi.Name, true, null) &&
                        fieldName.Contains("."))
                {
                    // Prefix test for navigation paths. It is a plain StartsWith, so "Dept.X"
                    // matches property "Dept", and so would any dotted name that begins with those
                    // letters.
                    return true;
                }
                else if (fieldName.StartsWith(di.Name + "." + dpi.Name, true, null))
                {
                    // Accepts names already qualified with the DTO name, such as
                    // "AccountDTO.Code".
                    return true;
                }
            }
            return false;
        }

        protected string checkUserInput(string item)
        {
            // Prepares text for a LIKE N'%...%' pattern. Quotes are doubled for the literal, and
            // "[" and "%" are wrapped in brackets so SQL Server matches them literally. "[" must
            // be replaced first; otherwise the bracket introduced by "[%]" would itself be
            // rewritten. Example: "50%'s" becomes "50[%]''s".
            return item.Replace("'", "''")
                    .Replace("[", "[[]")
                    .Replace("%", "[%]");
        }

        private string EscapeSqlText(string value)
        {
            // Doubles single quotes for use inside a '...' literal; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 基础平台为了支持自定义语句而添加
        /// </summary>
        /// <param name="dinfo"></param>
        /// <param name="paras"></param>
        /// <param name="sbSearch"></param>
        /// <param name="strSqlOrderbyClause"></param>
        /// <returns></returns>
        private string HandleCustomDefinedSql(DTOInfo dinfo, DataParas paras, StringBuilder sbSearch,StringBuilder strSqlOrderbyClause)
        {
            //UIP表达式转换为标准SQL语句格式
            string strUIP = paras.Search;
            // Runs only for custom-defined SQL. It turns paras.Search into an OR group in the
            // caller-owned sbSearch, splices that group into the custom statement and appends an
            // ORDER BY. It returns the finished statement. Search format is "field#field,text",
            // for example "Code#Name,abc".
            if (strUIP + string.Empty != string.Empty)
            {
                string[] strOuter = new string[2];
                // The two-element array is discarded. A Search value without a comma yields one
                // element, and strOuter[1] below then throws IndexOutOfRangeException.
                strOuter = strUIP.Split(',');
                // Fields are separated by '#'. Empty segments from "Code##Name" or a trailing '#'
                // are skipped below.
                string[] strInner = strOuter[0].Split('#');
                string strInputString = strOuter[1];
                strInputString = checkUserInput(strInputString);

                sbSearch.Append(" ( ");
                int iIndex = 0;
                for (int i = 0; i < strInner.Length; i++)
                {
                    // iIndex counts only real fields, so the first emitted term carries no leading
                    // OR.
                    if (strInner[i] + string.Empty != string.Empty)
                    {
                        iIndex++;
                        if (iIndex == 1)
                        {
                            // Only the part after the first dot is kept, because the custom
                            // statement's own table aliases are unknown here. Example:
                            // "AccountDTO.Code" becomes "Code", and "a.b.c" becomes "b".
                            if (strInner[i].Contains("."))
                            {
                                // Trace for "Code#Name,abc": " (  ( Code LIKE '%abc%')  OR (Name
                                // LIKE N'%abc%')  ) ". Only the first term of a dotted field is
                                // written without the N prefix.
                                sbSearch.Append(" ( " + strInner[i].Split('.')[1] + " LIKE '%" + strInputString.Trim() + "%') ");
                            }
                            else
                            {
                                sbSearch.Append(" ( " + strInner[i] + " LIKE N'%" + strInputString.Trim() + "%') ");
                            }
                        }
                        else
                        {
                            if (strInner[i].Contains("."))
                            {
                                sbSearch.Append(" OR (" + strInner[i].Split('.')[1] + " LIKE N'%" + strInputString.Trim() + "%') ");
                            }
                            else
                            {
                                sbSearch.Append(" OR (" + strInner[i] + " LIKE N'%" + strInputString.Trim() + "%') ");
                            }
                        }
                    }
                }
                sbSearch.Append(" ) ");
            }

            //替换字符,比如预算科目，替换自定义语句中的 [{Relative_Account_Subjects}]
            //不考虑其他有带大括号的字段
            string strCustomDefined = paras.CustomDefined;
            // The custom statement marks its insertion point with the always-true text " and
            // ('search' in ('search'))". The marker is replaced only when a search group was
            // built. Otherwise it stays and filters nothing.
            if (strCustomDefined.Contains(" and ('search' in ('search'))") && string.IsNullOrEmpty(sbSearch.ToString().Trim()) == false)
            {
                strCustomDefined = strCustomDefined.Replace(" and ('search' in ('search'))", "  AND (" + sbSearch + ") ");
            }
            #region  AssemblyWithGrid方式的处理

            //如果启用AssemblyWithGrid的模式，对栏目中的OrderBy字段进行排序处理
            if (paras.IsSelectGrid && paras.ColumnKey + string.Empty != string.Empty)
            {
                // The ORDER BY comes from the column set and is appended to the caller's builder,
                // which GetRefGridTable passes in empty.
                string strRefOrderbyClause = csBE.GetRefOrderbyClause(paras.ColumnKey, paras.UserId, paras.DBAccount, dinfo);
                if (strRefOrderbyClause + string.Empty != string.Empty)
                {
                    strSqlOrderbyClause.Append(" ORDER BY " + strRefOrderbyClause);
                }
            }
            // A custom statement that already contains " order " in any case keeps its own
            // ordering, and the column-set order is dropped.
            if (strSqlOrderbyClause.ToString() != string.Empty &&
                strCustomDefined.ToLower().Contains(" order ") == false)
            {
                strCustomDefined += strSqlOrderbyClause.ToString();
            }
            #endregion
            return strCustomDefined;
        }
        #endregion
        #endregion

        #region Public Methods

        /// <summary>
        /// 下列表
        /// 说明:
        /// 1.数据库查询的表为dinfo代表的主表数据
        /// 2.paras.FinalCodeFilter是 启用范围控制时 编码in过滤条件(codeFilterAllowedValues)
        /// 3.paras.Filter 硬性过滤条件
        /// 0.paras.FinalBooleanFilter 是指 企业类-->预算科目-->状态 是 禁用--》启用 字段的格式是 字段名称:禁用|启用，并且 关联的表字段值是 1
        /// 还需要考虑一下，判断只显示某个状态时，原显示所有列表中，控制其显示的情况。如果不好实现，先不管
        /// 4. 只显示末级的话,主要是通过 IsEnd 字段值判断
        /// 5. 包含禁用的数据，通过判断 disabled 字段是否存在实现
        /// </summary>
        /// <param name="dinfo">主表的Dto信息</param>
        /// <param name="paras">一些请求的参数</param>
        /// <returns></returns>
        public UFTable GetRefGridTable(DTOInfo dinfo, DataParas paras)
        {
            // Builds the list query for a reference grid in stages: select list, caller filter,
            // mode-specific range filter, typed-text search, Search filter, disabled filter and
            // order. It then fetches all rows or one page. Boolean columns are finally rewritten
            // to display text. It rewrites paras.Where, paras.CodeFilterValue and
            // paras.EndCodeValues, so a reused DataParas carries the changed values.
            StringBuilder strSqlSelectFieldClause = new StringBuilder();
            StringBuilder strSqlWhereClause = new StringBuilder();
            StringBuilder strSqlOrderbyClause = new StringBuilder();
            NewDTOPersister dp = null;
            // This DTO is read through a persister bound to a named user-control transaction
            // session. Every other DTO uses the default persister.
            if (dinfo.Name.Equals("MultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
            }
            else
            {
                dp = new NewDTOPersister();
            }
            try
            {
                StringBuilder strSearch = new StringBuilder();

                #region  1. SQL语句select语句部分
                // A custom-defined statement bypasses everything below: it is paged directly with
                // findTableBatch. No disabled filter, caption or boolean text mapping is applied
                // on this path.
                if (!string.IsNullOrEmpty(paras.CustomDefined))
                {
                    #region Select语句处理-取需要返回的列，默认 ID,Code,Name
                    string StrSql = HandleCustomDefinedSql(dinfo, paras, strSearch, strSqlOrderbyClause);
                    DBSession customDbSession = GetDBSession(paras.DBAccount);
                    try
                    {
                        // The session is closed in finally, even when findTableBatch throws.
                        return customDbSession.findTableBatch(StrSql, paras.CurrentPage, paras.PageSize);
                    }
                    finally
                    {
                        customDbSession.close();
                    }
                    #endregion
                }

                // Upper-case names of the fixed columns already selected. CompareField consults it
                // so column-set rows for ID, Code or Name are not selected twice.
                List<string> AllFieldslist = new List<string>();
                // The alias and trailing comma ride inside the text. Every item in this builder
                // ends with a comma, so exactly one trailing comma is stripped after the column
                // loop.
                strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "ID as ID,"));
                AllFieldslist.Add("ID");
                //查询的主表的默认的编码字段 code,名称字段 name
                //code,name 需要单独处理 而 shorthand是否显示由 栏目控制 如果栏目不用保存的话 只改Eap_ColumnSetField表就可以
                if (isContainField(dinfo, "code"))
                {
                    // A configured CodeField is still exposed under the alias Code. Example:
                    // CodeField "AccountCode" gives "AccountDTO.AccountCode as Code,".
                    if (!string.IsNullOrEmpty(dinfo.CodeField))
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, dinfo.CodeField) + " as Code,");
                    }
                    else
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "Code as Code,"));
                    }
                    AllFieldslist.Add("CODE");
                }
                if (isContainField(dinfo, "name"))
                {
                    if (!string.IsNullOrEmpty(dinfo.NameField))
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, dinfo.NameField) + " as Name,");
                    }
                    else
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "Name as Name,"));
                    }
                    AllFieldslist.Add("NAME");
                }
                // Maps a column-set field to its FieldExpression. AppendWherePrefix later searches
                // the expression instead of the bare column. Its default comparer ignores case for
                // lookups.
                NameValueCollection FilterNameValueCollection = new NameValueCollection(10);
                UFTable dtCsGrid = null;
                List<string> listColumsAll = new List<string>();
                // Column-set mode adds user-configurable columns to the select list. A ColumnKey
                // is required, and its absence throws below.
                if (paras.IsSelectGrid)
                {
                    #region  当为栏目可选模式的时候
                    ////当为栏目可选模式的时候,必须传栏目的Key进来,不能传NULL
                    /////栏目的模式包括：通栏方式和栏目方式
                    ////如果为栏目方式，必须指定ColumnKey参数
                    if (string.IsNullOrEmpty(paras.ColumnKey))
                    {
                        throw new Exception("请在Eap_RefSet配置栏目Key!");
                    }

                    ///1.根据栏目获取过滤条件
                    dtCsGrid = csBE.GetGridValidFieldsInfor(dinfo, paras.UserId, paras.ColumnKey,
                        paras.MustShowField, paras.DBAccount, paras.BussCode, false);

                    // Seeds listColumsAll with ID, CODE and NAME so the sort-field step does not
                    // add them again.
                    if (dtCsGrid != null && dtCsGrid.DataTable != null)
                    {
                        foreach (string strFieldPrefix in AllFieldslist)
                        {
                            listColumsAll.Add(strFieldPrefix);
                        }
                        foreach (DataRow drEach in dtCsGrid.DataTable.Rows)
                        {
                            string strFieldName = string.Empty;
                            // DBNull.ToString() is empty, so rows with a null Field are skipped as
                            // well as empty ones.
                            if (drEach["Field"]?.ToString() + string.Empty != string.Empty)
                            {
                                strFieldName = drEach["Field"].ToString();
                                //检查栏目中的字段是否是BaseInfo中含有的字段，如果是栏目重复的，需要过滤掉
                                strCurrentFiled = strFieldName;
                                // CompareField reads strCurrentFiled, so the assignment just above
                                // must stay immediately before this Exists call. Together they
                                // test, ignoring case, whether the field is already one of the
                                // fixed columns.
                                if (AllFieldslist.Exists(CompareField) == false)
                                {
                                    string strCurrentFieldName = string.Empty;
                                    string strFieldExpression = drEach["FieldExpression"].ToString();
                                    // An expression is used as given, unqualified, unless it is
                                    // empty or the literal text "null" in any case.
                                    if (!string.IsNullOrEmpty(strFieldExpression) &&
                                        !"null".Equals(strFieldExpression,StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        strCurrentFieldName = strFieldExpression;
                                        FilterNameValueCollection.Add(strFieldName, strFieldExpression);
                                    }
                                    else
                                    {
                                        strCurrentFieldName = AppendSelectPrefix(dinfo, strFieldName);
                                    }
                                    // Only fields the DTO knows are selected. A field's expression
                                    // is registered for searching even when the field itself is
                                    // not selected.
                                    if (isContainField(dinfo, strFieldName))
                                    {
                                        // The alias swaps dots for underscores: "Department.Name"
                                        // is selected AS Department_Name, which is a valid column
                                        // name.
                                        strSqlSelectFieldClause.Append(strCurrentFieldName + " AS " + strFieldName.Replace(".", "_") + ",");
                                        //1.如果用栏目可选模式，应该省略name,Code字段名称的处理
                                        //2.此时需要判断，栏目字段中存在BaseInfo的Code和Name则直接过滤
                                        listColumsAll.Add(strFieldName.ToUpper().Replace(".", "_").Replace("[", string.Empty).Replace("]", string.Empty));
                                    }
                                }


                            }
                        }
                    }
                    #endregion
                }
                //1.到这里select必然会多一个（)，此时必须要把栏目在这里过滤掉
                if (strSqlSelectFieldClause.Length > 0 && strSqlSelectFieldClause[strSqlSelectFieldClause.Length - 1] == ',')
                {
                    // Removes the single trailing comma left by the last item.
                    strSqlSelectFieldClause = strSqlSelectFieldClause.Remove(strSqlSelectFieldClause.Length - 1, 1);
                }

                //1.需要取出设定的排序字段(针对栏目上是否需要排序处理2011-08-04)
                string[] strSqlSortClauseFields = csBE.GetSortClauseFromColumnSet(paras.UserId, paras.ColumnKey).Trim().Split(',');
                // Sort fields from the column set that are not yet in the select list are added,
                // so an ORDER BY on them is valid. A sort item's first word is the field. It is
                // normalised the same way as listColumsAll entries: upper case, dots to
                // underscores, brackets removed. Example: "[Dept].[Name] desc" becomes
                // "DEPT_NAME".
                for (int i = 0; i < strSqlSortClauseFields.Length; i++)
                {
                    string fld = strSqlSortClauseFields[i].Trim().Split(' ')[0].ToUpper();
                    if (fld != string.Empty)
                    {
                        // Outside column-set mode listColumsAll is empty, so a sort on Code is
                        // added again. For example, "Code" adds ",AccountDTO.Code AS
                        // AccountDTO_Code".
                        if (!listColumsAll.Contains(fld.Replace(".", "_").Replace("[", string.Empty).Replace("]", string.Empty)))
                        {
                            fld = AppendSelectPrefix(dinfo, strSqlSortClauseFields[i].Trim().Split(' ')[0]);
                            // Example: a sort item "Dept.Name" on "AccountDTO" adds
                            // ",AccountDTO.Dept.Name AS AccountDTO_Dept_Name".
                            strSqlSelectFieldClause.Append("," + fld + " AS " + fld.Replace(".", "_"));
                        }
                    }
                }
                #endregion

                #region 2. SQL语句where部分
                // The trimmed value is written back into paras.
                if (!string.IsNullOrEmpty(paras.Where))
                {
                    //过滤条件可能存在前后空格问题
                    paras.Where = paras.Where.Trim();
                }
                // Becomes true once the where builder holds a condition. Each later block reads it
                // to decide whether to start with " AND ", and sets it after appending. Any new
                // block must follow the same rule, or the SQL loses or doubles a connective.
                bool isStartWhereWord = false;
                
                if (paras.Where + string.Empty != string.Empty)
                {
                    //过滤条件可以省略 where
                    if (paras.Where.ToUpper().IndexOf("WHERE") >= 0 &&
                        paras.Where.ToUpper().IndexOf("WHERE") < 3)
                    {
                        // Runs when "WHERE" appears within the first three characters. Replace
                        // removes every occurrence spelled exactly "where" or "WHERE" in the
                        // string; mixed-case spellings remain.
                        paras.Where = paras.Where.Replace("where", string.Empty)
                                                .Replace("WHERE", string.Empty);
                    }
                    // The filter has the form "left:right", split at the first colon only. Mode
                    // "3" uses the right part, or the left part when there is no right part. Other
                    // modes use only the right part. Example: "x=1:AccountDTO.Code like '01%'" in
                    // mode "1.S" gives "(( AccountDTO.Code like '01%' )) ".
                    string[] strPara = paras.Where.Split(new char[] { ':' }, 2);
                    //Model为3表示只加过滤条件，不加启用范围控制过滤条件。
                    //如果外部控制，启用范围控制的话，传进来的过滤条件会搞乱。
                    if (paras.Mode == "3")
                    {
                        if (strPara.Length > 1 && !string.IsNullOrEmpty(strPara[1]))
                        {
                            string strFilter = strPara[1].Trim();
                            if (strFilter.StartsWith("and", StringComparison.OrdinalIgnoreCase) == true)
                            {
                                // A leading "and" is dropped because this text becomes the first
                                // condition.
                                strFilter = strFilter.Remove(0, 3); ;
                            }

                            //方便加括号的时候 防止SQL语法问题
                            strSqlWhereClause.Append("(( " + AppendWherePrefix(dinfo, strFilter) + " )) ");
                            isStartWhereWord = true;
                        }
                        else if (!string.IsNullOrEmpty(strPara[0]))
                        {
                            //方便加括号的时候 防止SQL语法问题
                            strSqlWhereClause.Append("((" + AppendWherePrefix(dinfo, strPara[0]) + " ))");
                            isStartWhereWord = true;
                        }
                    }
                    else
                    {
                        if (strPara.Length > 1 && !string.IsNullOrEmpty(strPara[1]))
                        {
                            //方便加括号的时候 防止SQL语法问题
                            strSqlWhereClause.Append("(( " + AppendWherePrefix(dinfo, strPara[1]) + " )) ");
                            // Outside mode "3" the left part is ignored here.
                            isStartWhereWord = true;
                        }
                    }
                }
                // Normalises null to "" so the IndexOf and Split calls below cannot hit null.
                if (paras.CodeFilterValue + string.Empty == string.Empty)
                {
                    paras.CodeFilterValue = string.Empty;
                }
                //根据查询模式的不同，在加入一些额外的过滤条件
                if (paras.Mode.Substring(0, 1) == "1")
                {
                    #region 单表模式
                    // Mode "1.S" or "1.D", chosen by the first character "1", reads the
                    // DataSourceKey's Eap_RefSet configuration; only its first row is used.
                    // Substring(0,1) throws on an empty Mode.
                    UFTable renneTiaSourceKeytable = GetRefSetTableByDataSourceKey(paras.DataSourceKey, paras.DBAccount);
                    if (renneTiaSourceKeytable.DataTable.Rows.Count == 0)
                    {
                        throw new Exception("预设表Eap_RefSet中没有设置参照数据!");
                    }
                    string fieldOfRelationCodeField = string.Empty;
                    #region 1.S模式

                    // Single-tree mode. RelationCodeField is required and is also selected,
                    // aliased with underscores. Example: "AccountDTO.TypeCode AS
                    // AccountDTO_TypeCode".
                    if (paras.Mode == "1.S")
                    {
                        string strTreeLevelGradeField = string.Empty;
                        if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                        {
                            strTreeLevelGradeField = renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                        }
                        string strRelationCodeField = string.Empty;
                        if (renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
                        {
                            strRelationCodeField = renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"].ToString();
                        }
                        if (strRelationCodeField + string.Empty == string.Empty)
                        {
                            throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: RelationCodeField!");
                        }
                        string StrCurrRelationCodeField = AppendSelectPrefix(dinfo, strRelationCodeField);
                        strSqlSelectFieldClause.Append("," + StrCurrRelationCodeField + " AS " + StrCurrRelationCodeField.Replace('.', '_'));
                        fieldOfRelationCodeField = strRelationCodeField;
                        // Drops a "Dto:" prefix. A colon at index 0 is not treated as a prefix.
                        // Example: "AccountTypeDTO:12" becomes "12", and "a:b:c" becomes "b".
                        if (paras.CodeFilterValue.IndexOf(":") > 0)
                        {
                            paras.CodeFilterValue = paras.CodeFilterValue.Split(':')[1];
                        }
                        //思路：2008-03-16
                        //1.需要在右侧树取出ID对应的输出字段值作为过滤条件paras.FinalCodeFilter值
                        //2.strGrade_Right_Field+ 下面一致
                        //3.如果是父结点的话用 Like 查询
                        if (string.IsNullOrEmpty(paras.CodeFilterValue) == false)
                        {
                            // ProcessEndCodeValues_SingleTree reads the selected node id from
                            // paras.EndCodeValues, not from CodeFilterValue. It then overwrites
                            // EndCodeValues with a comma list of matching ids that ends with the
                            // selected id.
                            paras.EndCodeValues = ProcessEndCodeValues_SingleTree(paras, "ID", paras.MidNodeAsOpe);
                        }

                        //原名称IsPrefixOnlyDisplayEndNode，现改为中间节点作为业务
                        if (isStartWhereWord)
                        {
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                if (paras.EndCodeValues + string.Empty != string.Empty)
                                {
                                    // Turns a comma list into an IN list: quotes doubled,
                                    // upper-cased, commas become "','". Example: "a1,b2" gives
                                    // "('A1','B2')".
                                    string strValues = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                    string strValues_Chinese = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                    // Removes "{}" placeholder entries after the first position.
                                    // Example: "A1,{}" gives "('A1')".
                                    strValues = strValues.Replace(",'{}'", string.Empty);
                                    strValues_Chinese = strValues_Chinese.Replace(",'{}'", string.Empty);
                                    strSqlWhereClause.Append(" AND  ( " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues + " ");
                                    strSqlWhereClause.Append("     OR " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues_Chinese + ") ");
                                }
                            }
                            else if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode)
                            {
                                //20130125修改，新会计科目档案中（MarketingOrganDTO）没有包含属性：IsEndNode
                                if (dinfo.Name != "MarketingOrganDTO")
                                {
                                    // In this branch MarketingOrganDTO gets " AND 1=1 " instead of
                                    // the IsEndNode test.
                                    strSqlWhereClause.Append(" AND " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                                }
                                else { strSqlWhereClause.Append(" AND 1=1 "); }
                            }
                            else
                            {
                                // " AND 1=1 " adds a condition that is always true, so the clause
                                // keeps a uniform AND chain.
                                strSqlWhereClause.Append(" AND 1=1 ");
                            }
                        }
                        else
                        {
                            //查询1:全部模式，查询0:根据编码过滤,如果过滤又有选择结果集，比如用户管理中有业务范围控制
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                // First condition of the clause, so no leading AND. EndCodeValues
                                // is used even when it is empty.
                                string strValues = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                string strValues_Chinese = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                strSqlWhereClause.Append("  ( " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues + " ");
                                strSqlWhereClause.Append("     OR " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues_Chinese + ") ");
                            }
                            else if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode)
                            {
                                strSqlWhereClause.Append("  " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                            }
                            else
                            {
                                // "1=1" makes the clause non-empty, so every later block can
                                // safely begin with AND.
                                strSqlWhereClause.Append("  1=1 ");
                            }
                        }
                        // After mode "1.S" the where builder always holds at least one condition.
                        isStartWhereWord = true;
                    }
                    #endregion

                    #region 1.D模式====关键--下面一致
                    // Double-tree mode. CategoryTree is "LeftDto,RightDto", for example
                    // "AccountTypeDTO,AccountDTO". The prefix of CodeFilterValue shows which tree
                    // the user clicked.
                    if (paras.Mode == "1.D")
                    {
                        //判断输入的过滤条件是否是Tree的第一级进来做处理
                        bool? blnIsClickParentTree = null;
                        //参照Tree的第一级的值
                        string[] strs = paras.CategoryTree.Split(',');

                        // No range filter counts as a click on the left (parent) tree.
                        if (paras.CodeFilterValue + string.Empty == string.Empty)
                        {
                            blnIsClickParentTree = true;
                        }
                        else
                        {
                            string[] strFilter = paras.CodeFilterValue.Split(':');
                            // A prefix equal to the first tree name means the left tree was
                            // clicked, and a prefix equal to the second means the right tree. If
                            // neither matches, the value stays null and neither field branch below
                            // runs. Example: "AccountDTO:7" gives false.
                            if (strFilter[0] == strs[0])
                            {
                                blnIsClickParentTree = true;
                            }
                            // strs[1] throws IndexOutOfRangeException when CategoryTree holds no
                            // comma.
                            if (strFilter[0] == strs[1])
                            {
                                blnIsClickParentTree = false;
                            }
                        }
                        //如果是右侧的项目树,取树级GRADE作为做查询条件
                        string strTreeLevelGradeField = string.Empty;
                        string strRelationCodeField = string.Empty;
                        // Right tree: the query uses TreeLevelGradeField, and that setting must be
                        // present.
                        if (blnIsClickParentTree == false)
                        {
                            if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                            {
                                strTreeLevelGradeField = renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                            }
                            if (strTreeLevelGradeField + string.Empty == string.Empty)
                            {
                                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: strTreeLevelGradeField!");
                            }
                            //右侧的ID是ID
                            fieldOfRelationCodeField = strTreeLevelGradeField;
                        }
                        //如果是左侧的会计科目，取RelationCodeField关联字段作为查询条件
                        if (blnIsClickParentTree == true)
                        {
                            // Left tree: the query uses RelationCodeField, and TreeLevelGradeField
                            // must also be configured even though it is not used afterwards.
                            if (renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
                            {
                                strRelationCodeField = renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"].ToString();
                            }
                            if (strRelationCodeField + string.Empty == string.Empty)
                            {
                                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: RelationCodeField!");
                            }
                            //左侧的树结构关联的字段
                            fieldOfRelationCodeField = strRelationCodeField;
                            //取得树级的字段，然后参加查询语句
                            if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                            {
                                strTreeLevelGradeField = renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                            }
                            if (strTreeLevelGradeField + string.Empty == string.Empty)
                            {
                                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: strTreeLevelGradeField!");
                            }
                        }
                        // Same "Dto:value" stripping as in mode "1.S"; after this only the value
                        // remains.
                        if (paras.CodeFilterValue.IndexOf(":") > 0)
                        {
                            paras.CodeFilterValue = paras.CodeFilterValue.Split(':')[1];
                        }
                        // Records whether EndCodeValues now holds a sub-query rather than a list
                        // of literal values.
                        bool blnDealedEndCodeValues = false;
                        if (string.IsNullOrEmpty(paras.CodeFilterValue) == false)
                        {
                            // The result is SQL text of the form "SELECT ID FROM ... WHERE ...",
                            // not a list of ids. It is embedded as an IN sub-query against the
                            // DTO's ID.
                            paras.EndCodeValues = GetProcessEndCodeValues_DoubleTree_Sql(paras, fieldOfRelationCodeField, blnIsClickParentTree, paras.MidNodeAsOpe);
                            blnDealedEndCodeValues = true;
                        }
                        if (isStartWhereWord)
                        {
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                if (blnDealedEndCodeValues)
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "( " + MidVal + " ) ";
                                    // Example: " AND ( AccountDTO.ID in (  SELECT ID FROM T WHERE
                                    // ... ) ) ".
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                                else
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "('" + EscapeSqlText(MidVal.ToUpper()).Replace(",", "','") + "')";
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                            }
                            // The RefAccountDTOForBusinessSubjects source keeps middle nodes, so
                            // no IsEndNode test is added for it.
                            if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode &&
                                paras.DataSourceKey != "RefAccountDTOForBusinessSubjects")
                            {
                                strSqlWhereClause.Append(" AND " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                            }
                            else
                            {
                                // Always-true condition keeps the AND chain uniform.
                                strSqlWhereClause.Append(" AND 1=1 ");
                            }
                        }
                        else
                        {
                            //查询1:全部模式，查询0:根据编码过滤,如果过滤又有选择结果集，比如用户管理中有业务范围控制
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                // The sub-query form is chosen whenever a range value was given,
                                // because that is exactly when blnDealedEndCodeValues was set.
                                if (blnDealedEndCodeValues)
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "( " + MidVal + " ) ";
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                                else
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "('" + EscapeSqlText(MidVal.ToUpper()).Replace(",", "','") + "')";
                                    strSqlWhereClause.Append("  ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                            }
                            else if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode
                                && paras.DataSourceKey != "RefAccountDTOForBusinessSubjects")
                            {
                                strSqlWhereClause.Append("  " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                            }
                            else
                            {
                                strSqlWhereClause.Append("  1=1 ");
                            }
                        }
                        // After mode "1.D" the where builder always holds at least one condition.
                        isStartWhereWord = true;
                    }
                    #endregion
                    #endregion
                }

                //3.模糊查询 键入参照
                if (paras.RefControlText + string.Empty != string.Empty)
                {
                    // Typed-text search. RefControlText has the form "field#field,text1;text2",
                    // for example "Code#Name,ab;cd". It becomes an OR of LIKE terms, one for each
                    // known field and each text.
                    string[] strOuter = new string[2];
                    strOuter = paras.RefControlText.Split(',');
                    string[] strInner = strOuter[0].Split('#');
                    // Without a comma there is no text, and the typed search is skipped.
                    if (strOuter.Length > 1)
                    {
                        string strInputString = strOuter[1];
                        if (!string.IsNullOrEmpty(strInputString))
                        {
                            // Semicolons separate alternative texts.
                            string[] arrInputString = strInputString.Split(';');
                            // The group is emitted only if at least one listed field exists on the
                            // DTO. This avoids an empty "( )". Each isContainField call may also
                            // fill Field_Prefix.
                            bool blnfound = false;
                            for (int i = 0; i < strInner.Length; i++)
                            {
                                //如果基础平台预制明细表中不存在要查询的字段,直接跳过
                                if (isContainField(dinfo, strInner[i]) && !blnfound)
                                {
                                    blnfound = true;
                                }
                            }
                            if (blnfound)
                            {
                                if (isStartWhereWord)
                                {
                                    strSqlWhereClause.Append(" AND ( ");
                                }
                                else
                                {
                                    strSqlWhereClause.Append(" ( ");
                                }
                                int iIndex = 0;
                                //主要需要处理一下多语言字段(支持精度后缀为的方式),此时需要指定时间精度
                                foreach (string strEach in Field_Prefix.AllKeys)
                                {
                                    // Lookup ignores case, because the collection was created with
                                    // the default comparer.
                                    if (FilterNameValueCollection.Get(strEach) == null)
                                    {
                                        FilterNameValueCollection.Add(strEach, Field_Prefix[strEach]);
                                    }
                                }

                                // Fields the DTO lacks and empty segments are skipped, so they
                                // contribute no term.
                                for (int i = 0; i < strInner.Length; i++)
                                {
                                    if (strInner[i] + string.Empty != string.Empty && isContainField(dinfo, strInner[i]))
                                    {
                                        for (int j = 0; j < arrInputString.Length; j++)
                                        {
                                            string strContent = arrInputString[j];
                                            // Each text is made LIKE-literal before it is placed
                                            // in the pattern.
                                            strContent = checkUserInput(strContent);
                                            iIndex++;
                                            if (iIndex == 1)
                                            {
                                                // Each term opens "((" and is closed just below.
                                                // Example for "ab" on Code in "AccountDTO": " ((
                                                // CONVERT(nvarchar(200),AccountDTO.Code,120) LIKE
                                                // N'%ab%')  )".
                                                strSqlWhereClause.Append(" (( " + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strContent.Trim() + "%') ");
                                                // An empty text also matches NULL. LIKE '%%' alone
                                                // would skip rows whose value is NULL.
                                                if (strContent.Trim() == string.Empty)
                                                {
                                                    // The NULL test uses the bare qualified column, not
                                                    // the configured expression.
                                                    strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                                }
                                                else
                                                {
                                                    strSqlWhereClause.Append(" )");
                                                }
                                            }
                                            else
                                            {
                                                strSqlWhereClause.Append(" OR ((" + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strContent.Trim() + "%') ");
                                                if (strContent.Trim() == string.Empty)
                                                {
                                                    strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                                }
                                                else
                                                {
                                                    strSqlWhereClause.Append(" )");
                                                }
                                            }
                                        }
                                    }
                                }
                                // Closes the group opened before the field loop.
                                strSqlWhereClause.Append(" ) ");
                                isStartWhereWord = true;
                            }
                        }
                    }
                }
                #endregion

                //获取栏目关联的可用字段
                dtCsGrid = csBE.GetGridValidFieldsInfor(dinfo, paras.UserId, paras.ColumnKey,
                        paras.MustShowField, paras.DBAccount, paras.BussCode, true);

                // Maps a field to its "TrueText|FalseText" rule for columns the column set marks
                // for boolean text. BoolRuleProcess uses it to translate search input.
                NameValueCollection NeedReSetBooleanTxtSource = new NameValueCollection(10);
                #region Filter字段处理
                // The Search filter uses the same "field#field,text;text" format as the typed-text
                // search, and it is combined with AND.
                if (paras.Search + string.Empty != string.Empty)
                {
                    #region 将表达式处理成SQL语句
                    foreach (DataRow drEach in dtCsGrid.DataTable.Rows)
                    {
                        // "TRUE" and "1" are both accepted, ignoring case, as the column-set flag
                        // meaning the column shows text instead of a bit.
                        if (drEach["NeedReSetBooleanTxt"].ToString().ToUpper() == "TRUE" ||
                            drEach["NeedReSetBooleanTxt"].ToString().ToUpper() == "1")
                        {
                            NeedReSetBooleanTxtSource.Add(drEach["Field"].ToString(), drEach["BooleanTxt"].ToString());
                        }
                    }
                    //可能会遇到 if(p_IsUsed.=1) 表达式会被过滤掉
                    //where    if(p_IsUsed.=1) ,这会程序会出错的，目前_和[]已经在上面处理过
                    string[] strOuter = new string[2];
                    strOuter = paras.Search.Split(',');
                    string[] strInner = strOuter[0].Split('#');
                    // A Search value without a comma leaves strOuter with one element, and this
                    // line then throws IndexOutOfRangeException.
                    string strInputString = strOuter[1];
                    if (!string.IsNullOrEmpty(strInputString))
                    {
                        #region 对输入的过滤查询值进行处理，主要去掉，以防SQL执行出错
                        /////输入的字符含有单引号,会导致SQL语句执行出错

                         //修复查询条件出现特殊字符，导致SQL语法问题
                        strInputString = strInputString.Replace("'", "''");

                        // Semicolons separate alternative texts, as in the typed-text search.
                        string[] arrInputString = strInputString.Split(';');
                        #endregion

                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND ( ");
                        }
                        else
                        {
                            strSqlWhereClause.Append(" ( ");
                        }
                        int iIndex = 0;

                        //增加简码处理逻辑，如果没有简码则不加入SQL拼接部分
                        //针对表单设置过滤条件属性中有包括多个简码的SQL语法问题(SQL语法问题的情况)注意strinner数组中包含""的情况
                        for (int i = 0; i < strInner.Length; i++)
                        {
                            // A field survives when it is non-empty and, if it is "shorthand"
                            // (exact case) or "code" (any case), exists on the DTO. Other names
                            // are not checked against the DTO here. Example: on a DTO without
                            // Shorthand, "Code#shorthand#Name" keeps Code and Name.
                            if (strInner[i] + string.Empty != string.Empty
                                 && (string.Compare("shorthand", strInner[i]) != 0 || isContainField(dinfo, strInner[i]))
                                 && (string.Compare("CODE", strInner[i], true) != 0 || isContainField(dinfo, strInner[i])))
                            {
                                foreach (string strEach in arrInputString)
                                {
                                    if (!string.IsNullOrEmpty(strEach))
                                    {
                                        // Example: with rule "Yes|No", typing "yes" searches LIKE
                                        // '%1%' on the bit column instead of the literal word.
                                        string strInputStringEach = BoolRuleProcess(strInner[i], strEach, NeedReSetBooleanTxtSource);
                                        strInputStringEach = checkUserInput(strInputStringEach);
                                        iIndex++;
                                        if (iIndex == 1)
                                        {
                                            strSqlWhereClause.Append(" (( " + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strInputStringEach.Trim() + "%') ");
                                            if (strInputStringEach.Trim() == string.Empty)
                                            {
                                                strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                            }
                                            else
                                            {
                                                strSqlWhereClause.Append(" )");
                                            }
                                        }
                                        else
                                        {
                                            strSqlWhereClause.Append(" OR ((" + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strInputStringEach.Trim() + "%') ");
                                            if (strInputStringEach.Trim() == string.Empty)
                                            {
                                                strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                            }
                                            else
                                            {
                                                strSqlWhereClause.Append(" )");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Closes the Search group and marks the clause as started.
                        strSqlWhereClause.Append(" ) ");
                        isStartWhereWord = true;
                    }
                    #endregion
                }
                #endregion

                #region 禁用处理
                //带禁用值情况处理
                if (paras.IncludeDisabled == false)
                {
                    //0.包含DISABLED字段
                    if (isContainField(dinfo, "disabled"))
                    {
                        // Without IncludeDisabled, only one exclusion is applied, chosen in this
                        // order: disabled = 0 if the DTO has that field; otherwise CustomUse = 0,
                        // plus IsDeleted = 0 when present; otherwise IsStoped = 0 for UserDTO.
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "disabled") + " = 0 ) ");
                        }
                        else
                        {
                            strSqlWhereClause.Append(" (" + AppendSelectPrefix(dinfo, "disabled") + " = 0 ) ");
                            isStartWhereWord = true;
                        }
                    }//1.
                    else if (isContainField(dinfo, "CustomUse"))
                    {
                        if (isStartWhereWord)
                        {
                            // IsDeleted is tested only together with CustomUse.
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "CustomUse") + " = 0 ) ");
                            if (isContainField(dinfo, "IsDeleted"))
                            {
                                strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsDeleted") + " = 0 ) ");
                            }
                        }
                        else
                        {
                            strSqlWhereClause.Append(" (" + AppendSelectPrefix(dinfo, "CustomUse") + " = 0 ) ");
                            if (isContainField(dinfo, "IsDeleted"))
                            {
                                strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsDeleted") + " = 0 ) ");
                            }
                            isStartWhereWord = true;
                        }
                    }//2.针对用户
                    else if (dinfo != null && dinfo.Name + string.Empty != string.Empty
                        && dinfo.Name == "UserDTO"
                        && isContainField(dinfo, "IsStoped"))
                    {
                        // The IsStoped rule applies only when the DTO is named UserDTO.
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsStoped") + " = 0 ) ");
                        }
                        else
                        {
                            strSqlWhereClause.Append(" (" + AppendSelectPrefix(dinfo, "IsStoped") + " = 0 ) ");
                            isStartWhereWord = true;
                        }
                    }
                }
                else//包含禁用值情况
                {
                    //0.包含DISABLED字段
                    if (isContainField(dinfo, "disabled"))
                    {
                        // With IncludeDisabled, an AND accepting both 0 and 1 is added, but only
                        // when the clause already has a condition. An empty clause stays empty.
                        if (isStartWhereWord)
                        {
                            // Example: " AND (AccountDTO.disabled = 1  OR AccountDTO.disabled = 0)
                            // ".
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "disabled") + " = 1 " + " OR " + AppendSelectPrefix(dinfo, "disabled") + " = 0) ");
                        }
                    }//1.针对用户
                    else if (dinfo != null && dinfo.Name + string.Empty != string.Empty
                        && dinfo.Name == "UserDTO"
                        && isContainField(dinfo, "IsStoped"))
                    {
                        if (isStartWhereWord)
                        { 
                            //禁用数据参照带出的时候被过滤掉了问题修改
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsStoped") + " = 1 "+" OR "+AppendSelectPrefix(dinfo, "IsStoped") + " = 0) ");
                        }
                    }
                }
                #endregion


                //此处根据select的内容是否是树的数据
                if (paras.IsSelectGrid && paras.ColumnKey + string.Empty != string.Empty)
                {
                    // Column-set mode orders by the configured clause. Sort fields it names were
                    // added to the select list above.
                    string strRefOrderbyClause = csBE.GetRefOrderbyClause(paras.ColumnKey, paras.UserId, paras.DBAccount, dinfo);
                    if (strRefOrderbyClause + string.Empty != string.Empty)
                    {
                        strSqlOrderbyClause.Append(" ORDER BY " + strRefOrderbyClause);
                    }
                }

                #region 批量查询数据
                DBSession dbSession = GetDBSession(paras.DBAccount);
                // A value list that contained only the "{}" placeholder becomes in (N'0'), which
                // keeps the SQL valid. Any remaining ",'{}'" entries are then dropped.
                strSqlWhereClause = strSqlWhereClause.Replace("in ('{}')", "in (N'0')");
                strSqlWhereClause = strSqlWhereClause.Replace(",'{}'", string.Empty);
                UFTable ufGridRef = null;
                try
                {
                    // The DTO instance for the OQL query is taken from the pool by name.
                    DTO dto = DTOObjectPool.getDTOByName(dinfo.Name);

                    //此处简单重写了一下SearchTable方法，直接返回UFTable了
                    //现在根据页面，可选择是否加载所有数据
                    if (paras.IsLoadAll)
                    {
                        // The order clause is appended to the where text, so the OqlCommand
                        // receives both in a single string.
                        ufGridRef = dp.SearchTable(dto, new OqlCommand(strSqlSelectFieldClause.ToString(), strSqlWhereClause.ToString() + strSqlOrderbyClause.ToString(), false, true));
                    }
                    else if (paras.IsFirst)
                    {
                        int startPos = 0;
                        int endPos = 0;
                        // The first request always fetches page index 0, whatever CurrentPage
                        // holds. The output positions are not used.
                        ufGridRef = dp.SearchTablePage(out startPos, out endPos, 0, paras.PageSize, dto, new OqlCommand(strSqlSelectFieldClause.ToString(), strSqlWhereClause.ToString() + strSqlOrderbyClause.ToString(), false, true));
                    }
                    else
                    {

                        int startPos;
                        int endPos;
                        // Later requests use paras.CurrentPage and paras.PageSize.
                        ufGridRef = dp.SearchTablePage(out startPos, out endPos, paras.CurrentPage, paras.PageSize, dto, new OqlCommand(strSqlSelectFieldClause.ToString(), strSqlWhereClause.ToString() + strSqlOrderbyClause.ToString(), false, true));
                    }
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    dbSession.close();
                }
                #endregion


                #region 如果找不到确认的列标题，设置原先Bill或是Dto中的属性标题为列标题
                DataTable dtResult = ufGridRef.DataTable;

                // Gives each result column the Title of the DTO property with the same name,
                // ignoring case. Columns from CodeField or NameField lend the DTO title to the
                // Code or Name column instead.
                foreach (DataColumn dc in dtResult.Columns)
                {
                    foreach (DTOPropertyInfo pro in dinfo.Properties)
                    {
                        if (dc.ColumnName.Equals(pro.Name, StringComparison.CurrentCultureIgnoreCase))
                        {
                            dc.Caption = pro.Title;
                        }
                        else if (dc.ColumnName.Equals(dinfo.CodeField))
                        {
                            // This branch is reached only when a column's name equals CodeField
                            // but not the property being checked.
                            dtResult.Columns["Code"].Caption = dinfo.Title;
                        }
                        else if (dc.ColumnName.Equals(dinfo.NameField))
                        {
                            dtResult.Columns["Name"].Caption = dinfo.Title;
                        }
                    }
                }
                #endregion
                #region 需要对布尔型的字段进行值的转换
                // Re-reads the column set with the same arguments as the where stage, if the table
                // is still missing.
                if (dtCsGrid == null)
                {
                    dtCsGrid = csBE.GetGridValidFieldsInfor(dinfo, paras.UserId, paras.ColumnKey,
                    paras.MustShowField, paras.DBAccount, paras.BussCode, true);
                }

                // Clone copies the schema without rows. Changing a DataColumn's DataType is
                // allowed only while the table holds no data. The converted columns are therefore
                // switched to string here, before rows are imported.
                DataTable dtResultNew = dtResult.Clone();
                // needBooleStr marks columns to convert with "1"; value holds each column's
                // "TrueText|FalseText" rule, both indexed by column ordinal.
                string[] needBooleStr = new string[dtResult.Columns.Count];
                string[] value = new string[dtResult.Columns.Count];
                bool blnHasFound = true;


                for (int i = 0; i < dtResultNew.Columns.Count; i++)
                {
                    blnHasFound = false;
                    foreach (DataRow drEach in dtCsGrid.DataTable.Rows)
                    {
                        // Matching swaps dots for underscores on both sides, so a column aliased
                        // Department_Name matches Field "Department.Name".
                        if (dtResult.Columns[i].ColumnName.Replace('.', '_') == drEach["Field"].ToString().Replace('.', '_'))
                        {
                            if (drEach["NeedReSetBooleanTxt"].ToString().ToUpper() == "TRUE" ||
                                drEach["NeedReSetBooleanTxt"].ToString().ToUpper() == "1")
                            {
                                blnHasFound = true;
                                value[i] = drEach["BooleanTxt"].ToString();
                                break;
                            }
                        }
                    }

                    if (blnHasFound)
                    {
                        dtResultNew.Columns[i].DataType = typeof(string);
                        needBooleStr[i] = "1";
                    }
                }
                // ImportRow copies each row into the string-typed schema.
                foreach (DataRow dr in dtResult.Rows)
                {
                    dtResultNew.ImportRow(dr);
                }
                for (int i = 0; i < dtResultNew.Columns.Count; i++)
                {
                    if (needBooleStr[i] == "1")
                    {
                        foreach (DataRow dr in dtResultNew.Rows)
                        {
                            // A missing rule or one without "|" blanks every cell of the column.
                            // The grid then never sees null there.
                            if (value[i].Trim() + string.Empty == string.Empty || value[i].IndexOf("|") == -1)
                            {
                                //必须要让其不是NULL,否则表格新组件显示会错乱
                                dr[i] = string.Empty;
                                continue;
                            }
                            string[] strValues = value[i].Split('|');
                            // True values, spelled "TRUE" or "1" in any case, take the first text.
                            // Example: rule "Yes|No" turns 1 into "Yes".
                            if (dr[i].ToString().ToUpper() == "TRUE" ||
                                dr[i].ToString().ToUpper() == "1")
                            {
                                dr[i] = strValues[0];
                            }
                            if (dr[i].ToString().ToUpper() == "FALSE" ||
                                dr[i].ToString().ToUpper() == "0")
                            {
                                // A rule with exactly two parts gives false its second text. A
                                // rule with three or more parts blanks false values. Cells that
                                // are neither true nor false, such as NULL, are left as they are.
                                if (strValues.Length == 2)
                                {
                                    dr[i] = strValues[1];
                                }
                                else
                                {
                                    //必须要让其不是NULL,否则表格新组件显示会错乱
                                    dr[i] = string.Empty;
                                }
                            }
                        }
                    }
                }
                // Swaps in the converted table. The caller receives the UFTable that was returned
                // by the persister.
                ufGridRef.DataTable = dtResultNew;
                #endregion
                if (ufGridRef != null)
                {
                    return ufGridRef;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 下表格
        /// </summary>
        /// <param name="dinfo">主表的Dto信息</param>
        /// <param name="paras">一些请求的参数</param>
        /// <returns></returns>
        public UFTable GetSpecificRefGridTable(DTOInfo dinfo, DataParas paras)
        {
            // Same pipeline as GetRefGridTable, but the select list is only "ID as ID". The column
            // set feeds only the search expression map, the relation code field is not selected in
            // mode "1.S", and mode "1.D" has no RefAccountDTOForBusinessSubjects exception.
            // Captions and boolean text are not post-processed.
            StringBuilder strSqlSelectFieldClause = new StringBuilder();
            StringBuilder strSqlWhereClause = new StringBuilder();
            StringBuilder strSqlOrderbyClause = new StringBuilder();
            NewDTOPersister dp = null;
            // Same session choice for MultiCompanyClassMapDTO as in GetRefGridTable.
            if (dinfo.Name.Equals("MultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
            }
            else
            {
                dp = new NewDTOPersister();
            }
            try
            {
                StringBuilder strSearch = new StringBuilder();

                #region  1. SQL语句select语句部分
                // Custom-defined SQL is paged directly, exactly as in GetRefGridTable.
                if (!string.IsNullOrEmpty(paras.CustomDefined))
                {
                    #region Select语句处理-取需要返回的列，默认 ID,Code,Name
                    string StrSql = HandleCustomDefinedSql(dinfo, paras, strSearch, strSqlOrderbyClause);
                    DBSession customDbSession = GetDBSession(paras.DBAccount);
                    try
                    {
                        return customDbSession.findTableBatch(StrSql, paras.CurrentPage, paras.PageSize);
                    }
                    finally
                    {
                        customDbSession.close();
                    }
                    #endregion
                }

                List<string> AllFieldslist = new List<string>();
                // After the trailing comma is removed this is the whole select list,
                // "AccountDTO.ID as ID" for AccountDTO.
                strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "ID as ID,"));
                AllFieldslist.Add("ID");
                NameValueCollection FilterNameValueCollection = new NameValueCollection(10);
                UFTable dtCsGrid = null;
                List<string> listColumsAll = new List<string>();
                // In column-set mode a ColumnKey is still required, even though only field
                // expressions are collected.
                if (paras.IsSelectGrid)
                {
                    #region  当为栏目可选模式的时候
                    ////当为栏目可选模式的时候,必须传栏目的Key进来,不能传NULL
                    /////栏目的模式包括：通栏方式和栏目方式
                    ////如果为栏目方式，必须指定ColumnKey参数
                    if (string.IsNullOrEmpty(paras.ColumnKey))
                    {
                        throw new Exception("请在Eap_RefSet配置栏目Key!");
                    }

                    ///1.根据栏目获取过滤条件
                    dtCsGrid = csBE.GetGridValidFieldsInfor(dinfo, paras.UserId, paras.ColumnKey,
                        paras.MustShowField, paras.DBAccount, paras.BussCode, false);

                    if (dtCsGrid != null && dtCsGrid.DataTable != null)
                    {
                        foreach (string strFieldPrefix in AllFieldslist)
                        {
                            listColumsAll.Add(strFieldPrefix);
                        }
                        foreach (DataRow drEach in dtCsGrid.DataTable.Rows)
                        {
                            string strFieldName = string.Empty;
                            if (drEach["Field"]?.ToString() + string.Empty != string.Empty)
                            {
                                strFieldName = drEach["Field"].ToString();
                                //检查栏目中的字段是否是BaseInfo中含有的字段，如果是栏目重复的，需要过滤掉
                                strCurrentFiled = strFieldName;
                                // strCurrentFiled has just been set for CompareField; the two must
                                // stay adjacent.
                                if (AllFieldslist.Exists(CompareField) == false)
                                {
                                    string strFieldExpression = drEach["FieldExpression"].ToString();
                                    if (!string.IsNullOrEmpty(strFieldExpression) &&
                                        !"null".Equals(strFieldExpression, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        // Only expressions are recorded here, so searches on these
                                        // fields compare the configured expression text.
                                        FilterNameValueCollection.Add(strFieldName, strFieldExpression);
                                    }
                                }


                            }
                        }
                    }
                    #endregion
                }
                //1.到这里select必然会多一个（)，此时必须要把栏目在这里过滤掉
                if (strSqlSelectFieldClause.Length > 0 && strSqlSelectFieldClause[strSqlSelectFieldClause.Length - 1] == ',')
                {
                    // Strips the single trailing comma from "ID as ID,".
                    strSqlSelectFieldClause = strSqlSelectFieldClause.Remove(strSqlSelectFieldClause.Length - 1, 1);
                }
                #endregion

                #region 2. SQL语句where部分
                if (!string.IsNullOrEmpty(paras.Where))
                {
                    //过滤条件可能存在前后空格问题
                    paras.Where = paras.Where.Trim();
                }
                bool isStartWhereWord = false;

                if (paras.Where + string.Empty != string.Empty)
                {
                    //过滤条件可以省略 where
                    if (paras.Where.ToUpper().IndexOf("WHERE") >= 0 &&
                        paras.Where.ToUpper().IndexOf("WHERE") < 3)
                    {
                        paras.Where = paras.Where.Replace("where", string.Empty)
                                                .Replace("WHERE", string.Empty);
                    }
                    // Same "left:right" filter rule as GetRefGridTable: mode "3" uses the right
                    // part or falls back to the left, other modes use only the right part.
                    string[] strPara = paras.Where.Split(new char[] { ':' }, 2);
                    //Model为3表示只加过滤条件，不加启用范围控制过滤条件。
                    //如果外部控制，启用范围控制的话，传进来的过滤条件会搞乱。
                    if (paras.Mode == "3")
                    {
                        if (strPara.Length > 1 && !string.IsNullOrEmpty(strPara[1]))
                        {
                            string strFilter = strPara[1].Trim();
                            if (strFilter.StartsWith("and", StringComparison.OrdinalIgnoreCase) == true)
                            {
                                strFilter = strFilter.Remove(0, 3); ;
                            }

                            //方便加括号的时候 防止SQL语法问题
                            strSqlWhereClause.Append("(( " + AppendWherePrefix(dinfo, strFilter) + " )) ");
                            isStartWhereWord = true;
                        }
                        else if (!string.IsNullOrEmpty(strPara[0]))
                        {
                            //方便加括号的时候 防止SQL语法问题
                            strSqlWhereClause.Append("((" + AppendWherePrefix(dinfo, strPara[0]) + " ))");
                            isStartWhereWord = true;
                        }
                    }
                    else
                    {
                        if (strPara.Length > 1 && !string.IsNullOrEmpty(strPara[1]))
                        {
                            //方便加括号的时候 防止SQL语法问题
                            strSqlWhereClause.Append("(( " + AppendWherePrefix(dinfo, strPara[1]) + " )) ");
                            isStartWhereWord = true;
                        }
                    }
                }
                // Normalises null to "" before the colon handling below.
                if (paras.CodeFilterValue + string.Empty == string.Empty)
                {
                    paras.CodeFilterValue = string.Empty;
                }
                //根据查询模式的不同，在加入一些额外的过滤条件
                if (paras.Mode.Substring(0, 1) == "1")
                {
                    #region 单表模式
                    UFTable renneTiaSourceKeytable = GetRefSetTableByDataSourceKey(paras.DataSourceKey, paras.DBAccount);
                    if (renneTiaSourceKeytable.DataTable.Rows.Count == 0)
                    {
                        throw new Exception("预设表Eap_RefSet中没有设置参照数据!");
                    }
                    string fieldOfRelationCodeField = string.Empty;
                    #region 1.S模式

                    // Single-tree mode without selecting the relation code column; the filter
                    // logic matches GetRefGridTable.
                    if (paras.Mode == "1.S")
                    {
                        string strTreeLevelGradeField = string.Empty;
                        if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                        {
                            strTreeLevelGradeField = renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                        }
                        string strRelationCodeField = string.Empty;
                        if (renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
                        {
                            strRelationCodeField = renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"].ToString();
                        }
                        if (strRelationCodeField + string.Empty == string.Empty)
                        {
                            throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: RelationCodeField!");
                        }
                        fieldOfRelationCodeField = strRelationCodeField;
                        if (paras.CodeFilterValue.IndexOf(":") > 0)
                        {
                            paras.CodeFilterValue = paras.CodeFilterValue.Split(':')[1];
                        }
                        //思路：2008-03-16
                        //1.需要在右侧树取出ID对应的输出字段值作为过滤条件paras.FinalCodeFilter值
                        //2.strGrade_Right_Field+ 下面一致
                        //3.如果是父结点的话用 Like 查询
                        if (string.IsNullOrEmpty(paras.CodeFilterValue) == false)
                        {
                            // Reads the selected id from paras.EndCodeValues and replaces it with
                            // the expanded comma list.
                            paras.EndCodeValues = ProcessEndCodeValues_SingleTree(paras, "ID", paras.MidNodeAsOpe);
                        }

                        //原名称IsPrefixOnlyDisplayEndNode，现改为中间节点作为业务
                        if (isStartWhereWord)
                        {
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                if (paras.EndCodeValues + string.Empty != string.Empty)
                                {
                                    // Same IN-list construction as in GetRefGridTable. Example:
                                    // "a1,b2" gives "('A1','B2')".
                                    string strValues = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                    string strValues_Chinese = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                    strValues = strValues.Replace(",'{}'", string.Empty);
                                    strValues_Chinese = strValues_Chinese.Replace(",'{}'", string.Empty);
                                    strSqlWhereClause.Append(" AND  ( " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues + " ");
                                    strSqlWhereClause.Append("     OR " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues_Chinese + ") ");
                                }
                            }
                            else if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode)
                            {
                                //20130125修改，新会计科目档案中（MarketingOrganDTO）没有包含属性：IsEndNode
                                if (dinfo.Name != "MarketingOrganDTO")
                                {
                                    strSqlWhereClause.Append(" AND " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                                }
                                else { strSqlWhereClause.Append(" AND 1=1 "); }
                            }
                            else
                            {
                                strSqlWhereClause.Append(" AND 1=1 ");
                            }
                        }
                        else
                        {
                            //查询1:全部模式，查询0:根据编码过滤,如果过滤又有选择结果集，比如用户管理中有业务范围控制
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                string strValues = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                string strValues_Chinese = "('" + EscapeSqlText(paras.EndCodeValues.Trim().ToUpper()).Replace(",", "','") + "')";
                                strSqlWhereClause.Append("  ( " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues + " ");
                                strSqlWhereClause.Append("     OR " + AppendSelectPrefix(dinfo, fieldOfRelationCodeField) + " in " + strValues_Chinese + ") ");
                            }
                            else if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode)
                            {
                                strSqlWhereClause.Append("  " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                            }
                            else
                            {
                                strSqlWhereClause.Append("  1=1 ");
                            }
                        }
                        isStartWhereWord = true;
                    }
                    #endregion

                    #region 1.D模式====关键--下面一致
                    // Double-tree mode with the same tree detection as GetRefGridTable.
                    if (paras.Mode == "1.D")
                    {
                        //判断输入的过滤条件是否是Tree的第一级进来做处理
                        bool? blnIsClickParentTree = null;
                        //参照Tree的第一级的值
                        string[] strs = paras.CategoryTree.Split(',');

                        if (paras.CodeFilterValue + string.Empty == string.Empty)
                        {
                            blnIsClickParentTree = true;
                        }
                        else
                        {
                            string[] strFilter = paras.CodeFilterValue.Split(':');
                            if (strFilter[0] == strs[0])
                            {
                                blnIsClickParentTree = true;
                            }
                            if (strFilter[0] == strs[1])
                            {
                                blnIsClickParentTree = false;
                            }
                        }
                        //如果是右侧的项目树,取树级GRADE作为做查询条件
                        string strTreeLevelGradeField = string.Empty;
                        string strRelationCodeField = string.Empty;
                        if (blnIsClickParentTree == false)
                        {
                            if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                            {
                                strTreeLevelGradeField = renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                            }
                            if (strTreeLevelGradeField + string.Empty == string.Empty)
                            {
                                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: strTreeLevelGradeField!");
                            }
                            //右侧的ID是ID
                            fieldOfRelationCodeField = strTreeLevelGradeField;
                        }
                        //如果是左侧的会计科目，取RelationCodeField关联字段作为查询条件
                        if (blnIsClickParentTree == true)
                        {
                            if (renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
                            {
                                strRelationCodeField = renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"].ToString();
                            }
                            if (strRelationCodeField + string.Empty == string.Empty)
                            {
                                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: RelationCodeField!");
                            }
                            //左侧的树结构关联的字段
                            fieldOfRelationCodeField = strRelationCodeField;
                            //取得树级的字段，然后参加查询语句
                            if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                            {
                                strTreeLevelGradeField = renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                            }
                            if (strTreeLevelGradeField + string.Empty == string.Empty)
                            {
                                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: strTreeLevelGradeField!");
                            }
                        }
                        if (paras.CodeFilterValue.IndexOf(":") > 0)
                        {
                            paras.CodeFilterValue = paras.CodeFilterValue.Split(':')[1];
                        }
                        bool blnDealedEndCodeValues = false;
                        if (string.IsNullOrEmpty(paras.CodeFilterValue) == false)
                        {
                            // Returns sub-query SQL that is embedded in an IN test on ID.
                            paras.EndCodeValues = GetProcessEndCodeValues_DoubleTree_Sql(paras, fieldOfRelationCodeField, blnIsClickParentTree, paras.MidNodeAsOpe);
                            blnDealedEndCodeValues = true;
                        }
                        if (isStartWhereWord)
                        {
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                if (blnDealedEndCodeValues)
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "( " + MidVal + " ) ";
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                                else
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "('" + EscapeSqlText(MidVal.ToUpper()).Replace(",", "','") + "')";
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                            }
                            // Every DataSourceKey receives the end-node test here when it is
                            // requested.
                            if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode)
                            {
                                strSqlWhereClause.Append(" AND " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                            }
                            else
                            {
                                strSqlWhereClause.Append(" AND 1=1 ");
                            }
                        }
                        else
                        {
                            //查询1:全部模式，查询0:根据编码过滤,如果过滤又有选择结果集，比如用户管理中有业务范围控制
                            if (paras.CodeFilterValue + string.Empty != string.Empty)//启用范围控制模式
                            {
                                if (blnDealedEndCodeValues)
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "( " + MidVal + " ) ";
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                                else
                                {
                                    string MidVal = paras.EndCodeValues;
                                    string strInSql = "('" + EscapeSqlText(MidVal.ToUpper()).Replace(",", "','") + "')";
                                    strSqlWhereClause.Append("  ( " + AppendSelectPrefix(dinfo, "ID") + " in " + strInSql + " ) ");
                                }
                            }
                            else if (isContainField(dinfo, "IsEndNode") && paras.OnlyDisplayEndNode)
                            {
                                strSqlWhereClause.Append("  " + AppendSelectPrefix(dinfo, "IsEndNode") + "=1 ");
                            }
                            else
                            {
                                strSqlWhereClause.Append("  1=1 ");
                            }
                        }
                        isStartWhereWord = true;
                    }
                    #endregion
                    #endregion
                }

                //3.模糊查询 键入参照
                if (paras.RefControlText + string.Empty != string.Empty)
                {
                    string[] strOuter = new string[2];
                    strOuter = paras.RefControlText.Split(',');
                    // Typed-text search with the "field#field,text;text" format.
                    string[] strInner = strOuter[0].Split('#');
                    if (strOuter.Length > 1)
                    {
                        string strInputString = strOuter[1];
                        if (!string.IsNullOrEmpty(strInputString))
                        {
                            string[] arrInputString = strInputString.Split(';');
                            bool blnfound = false;
                            for (int i = 0; i < strInner.Length; i++)
                            {
                                //如果基础平台预制明细表中不存在要查询的字段,直接跳过
                                if (isContainField(dinfo, strInner[i]) && !blnfound)
                                {
                                    blnfound = true;
                                }
                            }
                            if (blnfound)
                            {
                                if (isStartWhereWord)
                                {
                                    strSqlWhereClause.Append(" AND ( ");
                                }
                                else
                                {
                                    strSqlWhereClause.Append(" ( ");
                                }
                                int iIndex = 0;
                                //主要需要处理一下多语言字段(支持精度后缀为的方式),此时需要指定时间精度
                                foreach (string strEach in Field_Prefix.AllKeys)
                                {
                                    if (FilterNameValueCollection.Get(strEach) == null)
                                    {
                                        FilterNameValueCollection.Add(strEach, Field_Prefix[strEach]);
                                    }
                                }

                                for (int i = 0; i < strInner.Length; i++)
                                {
                                    if (strInner[i] + string.Empty != string.Empty && isContainField(dinfo, strInner[i]))
                                    {
                                        for (int j = 0; j < arrInputString.Length; j++)
                                        {
                                            string strContent = arrInputString[j];
                                            strContent = checkUserInput(strContent);
                                            iIndex++;
                                            if (iIndex == 1)
                                            {
                                                strSqlWhereClause.Append(" (( " + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strContent.Trim() + "%') ");
                                                if (strContent.Trim() == string.Empty)
                                                {
                                                    strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                                }
                                                else
                                                {
                                                    strSqlWhereClause.Append(" )");
                                                }
                                            }
                                            else
                                            {
                                                strSqlWhereClause.Append(" OR ((" + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strContent.Trim() + "%') ");
                                                if (strContent.Trim() == string.Empty)
                                                {
                                                    strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                                }
                                                else
                                                {
                                                    strSqlWhereClause.Append(" )");
                                                }
                                            }
                                        }
                                    }
                                }
                                strSqlWhereClause.Append(" ) ");
                                isStartWhereWord = true;
                            }
                        }
                    }
                }
                #endregion

                //获取栏目关联的可用字段
                dtCsGrid = csBE.GetGridValidFieldsInfor(dinfo, paras.UserId, paras.ColumnKey,
                        paras.MustShowField, paras.DBAccount, paras.BussCode, true);

                // Boolean rules used only to translate Search input; this method does not rewrite
                // result values.
                NameValueCollection NeedReSetBooleanTxtSource = new NameValueCollection(10);
                #region Filter字段处理
                if (paras.Search + string.Empty != string.Empty)
                {
                    #region 将表达式处理成SQL语句
                    foreach (DataRow drEach in dtCsGrid.DataTable.Rows)
                    {
                        if (drEach["NeedReSetBooleanTxt"].ToString().ToUpper() == "TRUE" ||
                            drEach["NeedReSetBooleanTxt"].ToString().ToUpper() == "1")
                        {
                            NeedReSetBooleanTxtSource.Add(drEach["Field"].ToString(), drEach["BooleanTxt"].ToString());
                        }
                    }
                    //可能会遇到 if(p_IsUsed.=1) 表达式会被过滤掉
                    //where    if(p_IsUsed.=1) ,这会程序会出错的，目前_和[]已经在上面处理过
                    string[] strOuter = new string[2];
                    strOuter = paras.Search.Split(',');
                    string[] strInner = strOuter[0].Split('#');
                    string strInputString = strOuter[1];
                    if (!string.IsNullOrEmpty(strInputString))
                    {
                        #region 对输入的过滤查询值进行处理，主要去掉，以防SQL执行出错
                        /////输入的字符含有单引号,会导致SQL语句执行出错

                        //修复查询条件出现特殊字符，导致SQL语法问题
                        strInputString = strInputString.Replace("'", "''");

                        string[] arrInputString = strInputString.Split(';');
                        #endregion

                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND ( ");
                        }
                        else
                        {
                            strSqlWhereClause.Append(" ( ");
                        }
                        int iIndex = 0;

                        //增加简码处理逻辑，如果没有简码则不加入SQL拼接部分
                        //针对表单设置过滤条件属性中有包括多个简码的SQL语法问题(SQL语法问题的情况)注意strinner数组中包含""的情况
                        for (int i = 0; i < strInner.Length; i++)
                        {
                            // Same field filter as in GetRefGridTable: "shorthand" and "code" need
                            // the DTO to have them.
                            if (strInner[i] + string.Empty != string.Empty
                                 && (string.Compare("shorthand", strInner[i]) != 0 || isContainField(dinfo, strInner[i]))
                                 && (string.Compare("CODE", strInner[i], true) != 0 || isContainField(dinfo, strInner[i])))
                            {
                                foreach (string strEach in arrInputString)
                                {
                                    if (!string.IsNullOrEmpty(strEach))
                                    {
                                        // Translates "TrueText"/"FalseText" input into "1"/"0"
                                        // before escaping.
                                        string strInputStringEach = BoolRuleProcess(strInner[i], strEach, NeedReSetBooleanTxtSource);
                                        strInputStringEach = checkUserInput(strInputStringEach);
                                        iIndex++;
                                        if (iIndex == 1)
                                        {
                                            strSqlWhereClause.Append(" (( " + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strInputStringEach.Trim() + "%') ");
                                            if (strInputStringEach.Trim() == string.Empty)
                                            {
                                                strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                            }
                                            else
                                            {
                                                strSqlWhereClause.Append(" )");
                                            }
                                        }
                                        else
                                        {
                                            strSqlWhereClause.Append(" OR ((" + AppendWherePrefix(dinfo, strInner[i], FilterNameValueCollection) + " LIKE N'%" + strInputStringEach.Trim() + "%') ");
                                            if (strInputStringEach.Trim() == string.Empty)
                                            {
                                                strSqlWhereClause.Append(" OR (" + AppendSelectPrefix(dinfo, strInner[i]) + " is null)) ");
                                            }
                                            else
                                            {
                                                strSqlWhereClause.Append(" )");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        strSqlWhereClause.Append(" ) ");
                        isStartWhereWord = true;
                    }
                    #endregion
                }
                #endregion

                #region 禁用处理
                //带禁用值情况处理
                if (paras.IncludeDisabled == false)
                {
                    //0.包含DISABLED字段
                    if (isContainField(dinfo, "disabled"))
                    {
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "disabled") + " = 0 ) ");
                        }
                        else
                        {
                            strSqlWhereClause.Append(" (" + AppendSelectPrefix(dinfo, "disabled") + " = 0 ) ");
                            isStartWhereWord = true;
                        }
                    }//1.
                    else if (isContainField(dinfo, "CustomUse"))
                    {
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "CustomUse") + " = 0 ) ");
                            if (isContainField(dinfo, "IsDeleted"))
                            {
                                strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsDeleted") + " = 0 ) ");
                            }
                        }
                        else
                        {
                            strSqlWhereClause.Append(" (" + AppendSelectPrefix(dinfo, "CustomUse") + " = 0 ) ");
                            if (isContainField(dinfo, "IsDeleted"))
                            {
                                strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsDeleted") + " = 0 ) ");
                            }
                            isStartWhereWord = true;
                        }
                    }//2.针对用户
                    else if (dinfo != null && dinfo.Name + string.Empty != string.Empty
                        && dinfo.Name == "UserDTO"
                        && isContainField(dinfo, "IsStoped"))
                    {
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsStoped") + " = 0 ) ");
                        }
                        else
                        {
                            strSqlWhereClause.Append(" (" + AppendSelectPrefix(dinfo, "IsStoped") + " = 0 ) ");
                            isStartWhereWord = true;
                        }
                    }
                }
                else//包含禁用值情况
                {
                    //0.包含DISABLED字段
                    if (isContainField(dinfo, "disabled"))
                    {
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "disabled") + " = 1 " + " OR " + AppendSelectPrefix(dinfo, "disabled") + " = 0) ");
                        }
                    }//1.
                    else if (dinfo != null && dinfo.Name + string.Empty != string.Empty
                        && dinfo.Name == "UserDTO"
                        && isContainField(dinfo, "IsStoped"))
                    {
                        if (isStartWhereWord)
                        {
                            strSqlWhereClause.Append(" AND (" + AppendSelectPrefix(dinfo, "IsStoped") + " = 1 " + " OR " + AppendSelectPrefix(dinfo, "IsStoped") + " = 0) ");
                        }
                    }
                }
                #endregion


                //此处根据select的内容是否是树的数据
                if (paras.IsSelectGrid && paras.ColumnKey + string.Empty != string.Empty)
                {
                    // Column-set ORDER BY, appended after the where text for the persister.
                    string strRefOrderbyClause = csBE.GetRefOrderbyClause(paras.ColumnKey, paras.UserId, paras.DBAccount, dinfo);
                    if (strRefOrderbyClause + string.Empty != string.Empty)
                    {
                        strSqlOrderbyClause.Append(" ORDER BY " + strRefOrderbyClause);
                    }
                }

                #region 批量查询数据
                // Same placeholder clean-up as in GetRefGridTable: a list of only "{}" becomes in
                // (N'0').
                DBSession dbSession = GetDBSession(paras.DBAccount);
                strSqlWhereClause = strSqlWhereClause.Replace("in ('{}')", "in (N'0')");
                strSqlWhereClause = strSqlWhereClause.Replace(",'{}'", string.Empty);
                UFTable ufGridRef = null;
                try
                {
                    // The query runs against the pooled DTO instance.
                    DTO dto = DTOObjectPool.getDTOByName(dinfo.Name);

                    //此处简单重写了一下SearchTable方法，直接返回UFTable了
                    //现在根据页面，可选择是否加载所有数据
                    if (paras.IsLoadAll)
                    {
                        ufGridRef = dp.SearchTable(dto, new OqlCommand(strSqlSelectFieldClause.ToString(), strSqlWhereClause.ToString() + strSqlOrderbyClause.ToString(), false, true));
                    }
                    else if (paras.IsFirst)
                    {
                        int startPos = 0;
                        int endPos = 0;
                        ufGridRef = dp.SearchTablePage(out startPos, out endPos, 0, paras.PageSize, dto, new OqlCommand(strSqlSelectFieldClause.ToString(), strSqlWhereClause.ToString() + strSqlOrderbyClause.ToString(), false, true));
                    }
                    else
                    {

                        int startPos;
                        int endPos;
                        ufGridRef = dp.SearchTablePage(out startPos, out endPos, paras.CurrentPage, paras.PageSize, dto, new OqlCommand(strSqlSelectFieldClause.ToString(), strSqlWhereClause.ToString() + strSqlOrderbyClause.ToString(), false, true));
                    }
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                finally
                {
                    dbSession.close();
                }
                #endregion
                // Unlike GetRefGridTable, the table is returned exactly as fetched.
                if (ufGridRef != null)
                {
                    return ufGridRef;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// Public instance field. The tree methods below declare locals with the same name, which
        /// hide it within those methods.
        /// </summary>
        public string strSqlSelectFields = string.Empty;
        /// <summary>
        /// value等于code 和name字段
        /// </summary>
        /// <param name="dinfo"></param>
        /// <param name="paras"></param>
        /// <returns></returns>
        public virtual StringBuilder GetStrSqlSelectFieldsClause(DTOInfo dinfo, DataParas paras)
        {
            // Builds only the select list, using the same rules as GetRefGridTable: ID, Code,
            // Name, column-set fields and missing sort fields. In mode "1.S" it adds the relation
            // code column. It is virtual, so subclasses can supply another list.
            StringBuilder strSqlSelectFieldClause = new StringBuilder();
            NewDTOPersister dp = new NewDTOPersister();
            try
            {
                #region  1. SQL语句select语句部分
                List<string> AllFieldslist = new List<string>();
                // The alias and trailing comma are embedded, as in the grid builders.
                strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "ID as ID,"));
                AllFieldslist.Add("ID");

                //code,name 需要单独处理 而 shorthand是否显示由 栏目控制 如果栏目不用保存的话 只改Eap_ColumnSetField表就可以
                if (isContainField(dinfo, "code"))
                {
                    if (!string.IsNullOrEmpty(dinfo.CodeField))
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, dinfo.CodeField) + " as Code,");
                    }
                    else
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "Code as Code,"));
                    }
                    AllFieldslist.Add("CODE");
                }
                if (isContainField(dinfo, "name"))
                {
                    if (!string.IsNullOrEmpty(dinfo.NameField))
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, dinfo.NameField) + " as Name,");
                    }
                    else
                    {
                        strSqlSelectFieldClause.Append(AppendSelectPrefix(dinfo, "Name as Name,"));
                    }
                    AllFieldslist.Add("NAME");
                }
                NameValueCollection FilterNameValueCollection = new NameValueCollection(10);
                #region  当为栏目可选模式的时候
                ////当为栏目可选模式的时候,必须传栏目的Key进来,不能传NULL
                /////栏目的模式包括：通栏方式和栏目方式
                ////如果为栏目方式，必须指定ColumnKey参数
                UFTable dtCsGrid = null;
                List<string> listColumsAll = new List<string>();
                // Column-set mode requires a ColumnKey and throws without one.
                if (paras.IsSelectGrid)
                {
                    if (string.IsNullOrEmpty(paras.ColumnKey))
                    {
                        throw new Exception("请在Eap_RefSet配置栏目Key!");
                    }

                    ///1.根据栏目获取过滤条件
                    dtCsGrid = csBE.GetGridValidFieldsInfor(dinfo, paras.UserId, paras.ColumnKey,
                        paras.MustShowField, paras.DBAccount, paras.BussCode, false);

                    if (dtCsGrid != null && dtCsGrid.DataTable != null)
                    {
                        //栏目重复处理(必须放到最前面)
                        foreach (string strFieldPrefix in AllFieldslist)
                        {
                            listColumsAll.Add(strFieldPrefix);
                        }
                        foreach (DataRow drEach in dtCsGrid.DataTable.Rows)
                        {
                            string strFieldName = string.Empty;
                            if (drEach["Field"]?.ToString() + string.Empty != string.Empty)
                            {
                                strFieldName = drEach["Field"].ToString();
                                //检查栏目中的字段是否是BaseInfo中含有的字段，如果是栏目重复的，需要过滤掉
                                strCurrentFiled = strFieldName;
                                if (AllFieldslist.Exists(CompareField) == false)
                                {
                                    string strCurrentFieldName = string.Empty;
                                    string strFieldExpression = drEach["FieldExpression"].ToString();
                                    // Unlike the grid builders, any non-empty FieldExpression is
                                    // used here, including the literal text "null".
                                    if (!string.IsNullOrEmpty(strFieldExpression))
                                    {
                                        strCurrentFieldName = strFieldExpression;
                                        FilterNameValueCollection.Add(strFieldName, strFieldExpression);
                                    }
                                    else
                                    {
                                        strCurrentFieldName = AppendSelectPrefix(dinfo, strFieldName);
                                    }
                                    // Only fields the DTO knows are selected, aliased with dots
                                    // turned into underscores.
                                    if (isContainField(dinfo, strFieldName))
                                    {
                                        strSqlSelectFieldClause.Append(strCurrentFieldName + " AS " + strFieldName.Replace(".", "_") + ",");
                                        //1.如果用栏目可选模式，应该省略name,Code字段名称的处理
                                        //2.此时需要判断，栏目字段中存在BaseInfo的Code和Name则直接过滤
                                        listColumsAll.Add(strFieldName.ToUpper().Replace(".", "_").Replace("[", string.Empty).Replace("]", string.Empty));
                                    }
                                }


                            }
                        }
                    }
                }
                #endregion
                //1.到这里select必然会多一个（)，此时必须要把栏目在这里过滤掉
                if (strSqlSelectFieldClause.Length > 0 && strSqlSelectFieldClause[strSqlSelectFieldClause.Length - 1] == ',')
                {
                    // Removes the trailing comma before sort fields are added with leading commas.
                    strSqlSelectFieldClause = strSqlSelectFieldClause.Remove(strSqlSelectFieldClause.Length - 1, 1);
                }

                //1.需要取出设定的排序字段
                string[] strSqlSortClauseFields = csBE.GetSortClauseFromColumnSet(paras.UserId, paras.ColumnKey).Trim().Split(',');
                for (int i = 0; i < strSqlSortClauseFields.Length; i++)
                {
                    // Sort field normalisation matches listColumsAll entries: upper case, dots to
                    // underscores, brackets removed.
                    string fld = strSqlSortClauseFields[i].Trim().Split(' ')[0].ToUpper();
                    if (fld != string.Empty)
                    {
                        if (!listColumsAll.Contains(fld.Replace(".", "_").Replace("[", string.Empty).Replace("]", string.Empty)))
                        {
                            fld = AppendSelectPrefix(dinfo, strSqlSortClauseFields[i].Trim().Split(' ')[0]);
                            strSqlSelectFieldClause.Append("," + fld + " AS " + fld.Replace(".", "_"));
                        }
                    }
                }
                #endregion



                //根据查询模式的不同，在加入一些额外的过滤条件
                if (paras.Mode.Substring(0, 1) == "1")
                {
                    #region 单表模式
                    // Modes beginning with "1" read the Eap_RefSet configuration; only mode "1.S"
                    // adds a column below.
                    UFTable renneTiaSourceKeytable = GetRefSetTableByDataSourceKey(paras.DataSourceKey, paras.DBAccount);
                    if (renneTiaSourceKeytable.DataTable.Rows.Count == 0)
                    {
                        throw new Exception("预设表Eap_RefSet中没有设置参照数据!");
                    }
                    string strTreeLevelGradeField = string.Empty;
                    // Mode "1.S" requires RelationCodeField and throws when it is missing.
                    if (paras.Mode == "1.S")
                    {
                        if (renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
                        {
                            renneTiaSourceKeytable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
                        }
                        string strRelationCodeField = string.Empty;
                        if (renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
                        {
                            strRelationCodeField = renneTiaSourceKeytable.DataTable.Rows[0]["RelationCodeField"].ToString();
                        }
                        if (strRelationCodeField + string.Empty == string.Empty)
                        {
                            throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: RelationCodeField!");
                        }
                        // Example: "TypeCode" on AccountDTO adds ",AccountDTO.TypeCode AS
                        // AccountDTO_TypeCode".
                        string StrCurrRelationCodeField = AppendSelectPrefix(dinfo, strRelationCodeField);
                        strSqlSelectFieldClause.Append("," + StrCurrRelationCodeField + " AS " + StrCurrRelationCodeField.Replace('.', '_'));
                    }
                    #endregion
                }

            }
            catch (Exception exp)
            {
                throw exp;
            }
            // Returns the builder itself, not a string.
            return strSqlSelectFieldClause;
        }
        /// <summary>
        /// Returns a new, empty builder; nothing is appended.
        /// </summary>
        public StringBuilder GetStrSqlWhereClause(DTOInfo dinfo, DataParas paras)
        {
            StringBuilder strSqlWhereClause = new StringBuilder();
            return strSqlWhereClause;
        }
        /// <summary>
        /// Returns a new, empty builder; nothing is appended.
        /// </summary>
        public StringBuilder GetStrSqlOrderbyClause(DTOInfo dinfo, DataParas paras)
        {
            StringBuilder strSqlOrderbyClause = new StringBuilder();
            return strSqlOrderbyClause;

        }
        /// <summary>
        /// 按特殊规则处理EndCodeValues
        /// </summary>
        /// <param name="paras"></param>
        /// <param name="strField"></param>
        /// <param name="blnMidNodeAsOpe"></param>
        /// <returns></returns>
        private string ProcessEndCodeValues_SingleTree(DataParas paras, string strField, bool blnMidNodeAsOpe)
        {
            // Expands the selected node id in paras.EndCodeValues into a comma list of strField
            // values from the left tree table. A row qualifies when its inID contains the id as an
            // underscore-delimited segment or when its ID equals the id. The selected id is
            // appended at the end.
            DBSession dbSession = null;
            string strTenantIDFilter = string.Empty;
            // For this data source in a multi-company deployment, a card-number filter for the
            // current user is added. It ends in "and" so the next condition can follow it
            // directly.
            if (paras.DataSourceKey.Equals("RefMultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
            {
                dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dbSession.close();
                //多公司版本进来的租户ID在这里进行过滤
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.MultiCompany)
                {
                    strTenantIDFilter = string.Format(" cardno='{0}' and ", TPContext.Current.User.CardNo);
                }
            }
            else
            {
                // Every other data source queries the session for paras.DBAccount.
                dbSession = GetDBSession(paras.DBAccount);
            }
            StringBuilder strSqlLeft = new StringBuilder();
            try
            {
                // paras.dinLeftTree must be set; its TableName supplies the FROM target.
                strSqlLeft.Append(" SELECT " + strField);
                strSqlLeft.Append(" FROM " + paras.dinLeftTree.TableName);
                strSqlLeft.Append(" WHERE ");
                if (!string.IsNullOrWhiteSpace(strTenantIDFilter))
                {
                    strSqlLeft.Append(strTenantIDFilter);
                }
                // Unless middle nodes count as business rows, only end nodes are returned.
                if (blnMidNodeAsOpe == false)
                {
                    strSqlLeft.Append(" IsEndNode = 1 AND ");
                }
                ///要么自己就是最底层的子节点，要么它的子节点中包含这个相关的ID值
                strSqlLeft.Append(" ( inID like '%\\_" + EscapeSqlText(paras.EndCodeValues) + "\\_%' ESCAPE '\\' or inID like '" + EscapeSqlText(paras.EndCodeValues) + "\\_%' ESCAPE '\\'" +
                                 " or inID like '%\\_" + EscapeSqlText(paras.EndCodeValues) + "' ESCAPE '\\'");
                // The inID tests above match the id as a middle, first or last "_" segment. ESCAPE
                // '\' makes "\_" a literal underscore, since "_" alone matches any character in
                // LIKE. Example id "5": "1_5_12", "5_9" and "1_5" match, "15_2" does not.
                strSqlLeft.Append(" OR ID like N'" + EscapeSqlText(paras.EndCodeValues) + "' )");

                // The query runs on the session chosen above; that session is closed in finally.
                UFTable tableLeft = dbSession.findTable(strSqlLeft.ToString());
                string MidValues = string.Empty;
                // DBNull values contribute an empty entry, for example "12,,9".
                foreach (DataRow drEach in tableLeft.DataTable.Rows)
                {
                    MidValues += drEach[strField]?.ToString() + ",";
                }
                // The selected id is appended only when at least one row matched. Example: rows 12
                // and 9 for id 5 give "12,9,5"; no rows give "".
                if (MidValues.Length > 0 && MidValues[MidValues.Length - 1] == ',')
                {
                    MidValues = MidValues.Remove(MidValues.Length - 1, 1);
                    MidValues = MidValues + "," + paras.EndCodeValues;
                }
                return MidValues;
            }
            catch (Exception exp)
            {
                // The new exception's message carries the SQL text that was executed.
                throw new Exception(exp.Message + " 当前执行的Sql是:" + strSqlLeft.ToString());
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 得到下列表 模糊查询时候
        /// </summary>
        /// <param name="paras"></param>
        /// <param name="strField"></param>
        /// <param name="blnIsClickParentTree"></param>
        /// <param name="blnMidNodeAsOpe"></param>
        /// <returns></returns>
        private string GetProcessEndCodeValues_DoubleTree_Sql(DataParas paras, string strField, bool? blnIsClickParentTree, bool blnMidNodeAsOpe)
        {
            // Builds, without running it, a sub-query "SELECT ID FROM <right tree table> WHERE
            // ..." that picks right-tree rows for the selected node. The caller embeds the text in
            // an IN test.
            StringBuilder strSqlLeft = new StringBuilder();
            // A qualified field keeps only the part after the first dot. Example:
            // "AccountDTO.TypeID" becomes "TypeID". A dot at index 0 leaves the name unchanged.
            if (strField.IndexOf('.') > 0)
            {
                strField = strField.Split('.')[1];
            }
            try
            {
                ///思路：
                ///点击父结点是ID为: 11，ID是来查找相应的子结点的
                ///a.如果是选择的是右侧的树a.01是末级;b.01不是末级,找到相应的子结点
                ///1）选择右侧的树时,得到的则是末级的ID列表(01.01,01.02,01.03)用作最底层的子结点的过滤条件，
                ///2）如果开始 11 表示 c.01 的预算科目，如果条件改为 11 的话，得到的列表如下: c.01 c.01.01 c.01.02 c.01.03
                if (blnIsClickParentTree == true)
                {
                    // Left node clicked: right rows whose link field contains the value. Example:
                    // field TypeID and value 3 give " SELECT ID FROM T WHERE  IsEndNode = 1 AND  (
                    // TypeID  like N'%3%')".
                    strSqlLeft.Append(" SELECT ID");
                    strSqlLeft.Append(" FROM " + paras.dinRightTree.TableName);
                    strSqlLeft.Append(" WHERE ");
                    //会计科目类别与会计科目的双树，强制按预算科目来控制，中间节点也作为业务
                    if (paras.CategoryTree == "AccountTypeDTO,AccountDTO")
                    {
                        // The pair AccountTypeDTO,AccountDTO always includes middle nodes,
                        // whatever the caller passed.
                        blnMidNodeAsOpe = true;
                    }
                    if (blnMidNodeAsOpe == false)
                    {
                        strSqlLeft.Append(" IsEndNode = 1 AND ");
                    }
                    strSqlLeft.Append(" ( " + strField + "  like N'%" + EscapeSqlText(paras.EndCodeValues) + "%')");
                }
                else
                {
                    // Right node clicked, or tree unknown (null): rows whose inID contains the id
                    // as a segment, or whose ID equals it. This is the same pattern as
                    // ProcessEndCodeValues_SingleTree.
                    strSqlLeft.Append(" SELECT ID");
                    strSqlLeft.Append(" FROM " + paras.dinRightTree.TableName);
                    strSqlLeft.Append(" WHERE ");
                    // RefAccountDTOForBusinessSubjects never receives the end-node restriction.
                    if (blnMidNodeAsOpe == false && paras.DataSourceKey != "RefAccountDTOForBusinessSubjects") //只有费用申请单体跳，2014.12.27
                    {
                        strSqlLeft.Append(" IsEndNode = 1 AND ");
                    }
                    ///要么自己就是最底层的子节点，要么它的子节点中包含这个相关的ID值
                    strSqlLeft.Append(" ( inID like '%\\_" + EscapeSqlText(paras.EndCodeValues) + "\\_%' ESCAPE '\\' or inID like '" + EscapeSqlText(paras.EndCodeValues) + "\\_%' ESCAPE '\\'" +
                                     " or inID like '%\\_" + EscapeSqlText(paras.EndCodeValues) + "' ESCAPE '\\'");
                    strSqlLeft.Append(" OR ID like '" + EscapeSqlText(paras.EndCodeValues) + "' )");
                }
                return strSqlLeft.ToString();
            }
            catch (Exception exp)
            {
                throw exp;
            }
        }

        /// <summary>
        /// 比较字段
        /// </summary>
        /// <param name="strEach"></param>
        /// <returns></returns>
        public bool CompareField(string strEach)
        {
            // Predicate for List.Exists. It compares each list item with strCurrentFiled ignoring
            // case, so that field must be set immediately before Exists is called.
            if (string.Compare(strEach, strCurrentFiled, true) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 5.根据参数从数据库中把相应的表,找到后返回UFTabel结果集
        /// </summary>
        /// <param name="strDataSourceKey"></param>只有在为数据库来源时才有用
        /// <returns></returns>
        public UFTable GetRefSetTableByDataSourceKey(string strDataSourceKey, string strDBAccount)
        {
            // Returns the Eap_RefSet rows for a data source key, read once per key and account and
            // then served from a memory cache. The cache is named after the session's DsName, so
            // different databases keep separate caches.
            if (strDataSourceKey + string.Empty == string.Empty)
            {
                throw new Exception("参照控件没有设置DataSource属性值!");
            }
            DBSession dbSession = GetDBSession(strDBAccount);
            ICache dataSet = CacheManager.getMemoryCache(dbSession.DsName + "GetRefSetTableByDataSourceKey,Eap_RefSet", CacheType.Memory);
            // Key format is "dataSourceKey$account"; a null account gives "key$".
            string strKey = string.Format("{0}${1}", strDataSourceKey, strDBAccount);
            UFTable ufTable = dataSet[strKey] as UFTable;
            if (ufTable != null)
            {
                // Callers receive Clone() rather than the cached object.
                return ufTable.Clone() as UFTable;
            }
            StringBuilder strSql = new StringBuilder();

            try
            {
                strSql.Append(" SELECT * ");
                strSql.Append(" FROM Eap_RefSet");
                // The key is bound as a parameter, not concatenated into the SQL text.
                strSql.Append(" WHERE [DataSourceKey] = @strDataSourceKey ");
                Dictionary<string, object> paraDic = new Dictionary<string, object>();
                paraDic.Add("@strDataSourceKey", strDataSourceKey);
                ufTable = dbSession.findTable(strSql.ToString(), paraDic);
                // The result is cached even when it has no rows.
                dataSet.Add(strKey, ufTable);
                return ufTable == null ? null : ufTable.Clone() as UFTable;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 11.得到下表格模式下列表的Ｔreeview控件中的数据
        /// </summary>
        /// <param name="strRefDataSourceKey">此参数并不只是表示DataSourceKey的值
        /// 还可以传来单表档案的常量</param>
        /// <param name="strCategoryData">档案名称</param>
        /// <param name="strCategoryTree">数分类名称</param>
        /// <param name="dtoInfoRefType">Dto的信息</param>
        /// <param name="strTreeTitle">Tree的标题,可以被附新值</param>
        /// <returns></returns>
        public UFTable GetRefSelectListTreeTable(string strRefDataSourceKey, string strCategoryData,
                    string strCategoryTree, DTOInfo dtoInfoRefType,
                    ref string strTreeTitle, string strDBAccount, string strWhere)
        {
            // Builds the single tree for the lower grid. It returns ID, Value (TreeLevelIdField),
            // Text (name field), TCode, isEndNode, inId, IdParent and any order fields. End nodes
            // are filtered by the left part of strWhere; non-end nodes are all returned. The two
            // sets are merged and then sorted in memory.
            if (strCategoryData + string.Empty == string.Empty &&
                strCategoryTree + string.Empty == string.Empty)
            {
                throw new Exception("数据档案名称和Tree分类档案名称不能为NULL!");
            }
            // Only the first configuration row is used, and an empty result throws.
            UFTable ufSingeTable = GetRefSetTableByDataSourceKey(strRefDataSourceKey, strDBAccount);
            if (ufSingeTable.DataTable.Rows.Count == 0)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据!");
            }

            string strTreeLevelIdField = string.Empty;
            string strTreeLevelGradeField = string.Empty;
            string strTreeLevelNameField = string.Empty;
            NewDTOPersister dp = null;
            StringBuilder equipTenantIDWhereClause = new StringBuilder();
            // For this data source, reads go through the named user-control session. A
            // multi-company deployment also prefixes the end-node filter with the user's card
            // number.
            if (strRefDataSourceKey.Equals("RefMultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.MultiCompany)
                {
                    equipTenantIDWhereClause.Append(string.Format(" cardno='{0}' and ", TPContext.Current.User.CardNo));
                }
            }
            else
            {
                dp = new NewDTOPersister();
            }

            string strTreeOneOrderByClause = string.Empty;
            // TreeTitle overwrites the ref argument only when configured; otherwise the caller's
            // title stays.
            if (ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeOneOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"].ToString().Trim();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelIdField = ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelGradeField = ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelNameField = ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeTitle"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeTitle = ufSingeTable.DataTable.Rows[0]["TreeTitle"].ToString();
            }
            // Falls back to the DTO's NameField before the required-field checks.
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                strTreeLevelNameField = dtoInfoRefType.NameField;
            }
            if (strTreeLevelIdField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelIdField!");
            }
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelNameField!");
            }
            DBSession dbSession = GetDBSession(strDBAccount);
            StringBuilder strSqlSelectFields = new StringBuilder();
            StringBuilder strSqlOrderbyClause = new StringBuilder();
            try
            {
                // Example for AccountDTO: "AccountDTO.ID,AccountDTO.Code AS Value,AccountDTO.Name
                // AS Text ".
                strSqlSelectFields.Append(AppendSelectPrefix(dtoInfoRefType, "ID,") +
                    AppendSelectPrefix(dtoInfoRefType, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoRefType, strTreeLevelNameField) + " AS Text ");
                // TCode is added only when the DTO has a Code property.
                if (isContainField(dtoInfoRefType, "Code") == true)
                {
                    string strSelectCodeFieldClause = " '' ";
                    strSelectCodeFieldClause = AppendSelectPrefix(dtoInfoRefType, "Code");
                    strSqlSelectFields.Append("," + strSelectCodeFieldClause + " as TCode ");
                }
                strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " AS isEndNode ");
                strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, "inId") + " AS inId ");
                if (string.IsNullOrEmpty(strTreeLevelGradeField) == false)
                {
                    strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, strTreeLevelGradeField) + " AS IdParent ");
                }

                if (strWhere + string.Empty != string.Empty)
                {
                    strWhere = strWhere.Trim();
                }
                if (!string.IsNullOrEmpty(strWhere))
                {
                    // Only the text before the first colon filters the end nodes.
                    strWhere = strWhere.Split(':')[0];
                    if (!string.IsNullOrEmpty(strWhere))
                    {
                        equipTenantIDWhereClause.Append(strWhere);
                    }
                }
                // Default ordering is the tree id field ascending. The same clause drives the
                // in-memory sort below.
                if (string.IsNullOrEmpty(strTreeOneOrderByClause))
                {
                    strSqlOrderbyClause.Append(AppendSelectPrefix(dtoInfoRefType, strTreeLevelIdField) + " ASC");
                }
                else
                {
                    strSqlOrderbyClause.Append(strTreeOneOrderByClause);
                }
                // Adds each order field to the select list under an underscore alias, which
                // SortDataTable needs after the merge.
                AppendOrderByFieldToSelectFields(strSqlSelectFields, strSqlOrderbyClause.ToString());
                #region 查询表的数据(树)
                //1.末级节点按过滤条件查询
                //2.非末级节点全部查出，然后合并
                try
                {
                    DTO dto = DTOObjectPool.getDTOByName(dtoInfoRefType.Name);
                    if (!string.IsNullOrEmpty(strWhere))
                    {
                        // Example with a tenant and strWhere "Code like '1%'": " cardno='x' and
                        // Code like '1%' AND ( AccountDTO.isEndNode = 1 ) ".
                        equipTenantIDWhereClause.Append(" AND ( " + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " = 1 ) ");
                    }
                    else
                    {
                        // With no strWhere, only the tenant prefix, if any, precedes the end-node
                        // test.
                        equipTenantIDWhereClause.Append(" ( " + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " = 1 ) ");
                    }

                    UFTable ufEndNodeTable = dp.SearchTable(dto, new OqlCommand(strSqlSelectFields.ToString(),
                        equipTenantIDWhereClause.ToString(), false, true));
                    // Non-end nodes are fetched without strWhere or the tenant filter, so every
                    // branch of the tree is available.
                    UFTable uftbRes = dp.SearchTable(dto, new OqlCommand(strSqlSelectFields.ToString(),
                        AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " = 0 ", false, true));
                    // The tables have no primary key, so Merge appends the end-node rows after the
                    // branch rows.
                    uftbRes.DataTable.Merge(ufEndNodeTable.DataTable);
                    // Both queries leave order to this step. Example: "AccountDTO.Code ASC" sorts
                    // by column "AccountDTO_Code ASC".
                    uftbRes.DataTable = SortDataTable(uftbRes.DataTable, strSqlOrderbyClause.ToString());

                    string strIDs = string.Empty;
                    // Collects the inID paths of matching end nodes only.
                    foreach (DataRow dr in ufEndNodeTable.DataTable.Rows)
                    {
                        string strInID = dr["inID"].ToString();
                        if (!string.IsNullOrEmpty(strInID))
                        {
                            strIDs = strIDs + strInID + "_";
                        }
                    }
                    if (!string.IsNullOrEmpty(strIDs))
                    {
                        // The joined paths travel in DataTable.Namespace. Example: inIDs "1_4" and
                        // "1_5" give "1_4_1_5_", with a trailing underscore.
                        uftbRes.DataTable.Namespace = strIDs;
                    }
                    else
                    {
                        uftbRes.DataTable.Namespace = string.Empty;
                    }
                    return uftbRes;
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                #endregion
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 处理树型的参照数据：暂时没有删除
        /// </summary>
        /// <param name="dataSourceKey"></param>
        /// <param name="dtoInfoRefType"></param>
        /// <param name="strTreeTitle"></param>
        /// <param name="strWhere"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public UFTable GetRefSelectListTreeTable(string dataSourceKey, DTOInfo dtoInfoRefType, ref string strTreeTitle, string strWhere, string parentId)
        {
            // Loads one level of a single tree. Children of parentId are returned, or root rows
            // when parentId is empty. The select list is the same as the other overload. It always
            // uses the default account.
            UFTable ufSingeTable = GetRefSetTableByDataSourceKey(dataSourceKey, string.Empty);
            if (ufSingeTable.DataTable.Rows.Count == 0)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据!");
            }
            //表的默认排序
            string strTreeOneOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"].ToString().Trim();
            // Values are read with ToString directly, so a NULL cell becomes "" and the checks
            // below catch it.
            string strTreeLevelIdField = ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"].ToString();
            string strTreeLevelGradeField = ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
            string strTreeLevelNameField = ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"].ToString();
            strTreeTitle = ufSingeTable.DataTable.Rows[0]["TreeTitle"].ToString();
            // The name field falls back to the DTO's NameField.
            if (strTreeLevelNameField == string.Empty)
            {
                strTreeLevelNameField = dtoInfoRefType.NameField;
            }
            if (strTreeLevelNameField == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelNameField!");
            }
            if (strTreeLevelIdField == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelIdField!");
            }
            NewDTOPersister dp = null;
            StringBuilder equipTenantIDWhereClause = new StringBuilder();
            // Same named-session choice as the other overload. Here the tenant clause has no
            // trailing "and"; it is joined with " and " below.
            if (dataSourceKey.Equals("RefMultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.MultiCompany)
                {
                    equipTenantIDWhereClause.Append(string.Format(" cardno='{0}' ", TPContext.Current.User.CardNo));
                }
            }
            else
            {
                dp = new NewDTOPersister();
            }
            // The default session is opened and closed in finally.
            DBSession dbSession = GetDBSession(string.Empty);
            StringBuilder strSqlSelectFields = new StringBuilder();
            StringBuilder strSqlWhereClause = new StringBuilder();
            StringBuilder strSqlOrderbyClause = new StringBuilder();
            try
            {

                strSqlSelectFields.Append(AppendSelectPrefix(dtoInfoRefType, "ID,") +
                    AppendSelectPrefix(dtoInfoRefType, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoRefType, strTreeLevelNameField) + " AS Text ");
                if (isContainField(dtoInfoRefType, "Code") == true)
                {
                    string strSelectCodeFieldClause = " '' ";
                    strSelectCodeFieldClause = AppendSelectPrefix(dtoInfoRefType, "Code");
                    strSqlSelectFields.Append("," + strSelectCodeFieldClause + " as TCode ");
                }
                strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " AS isEndNode ");
                strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, "inId") + " AS inId ");
                if (string.IsNullOrEmpty(strTreeLevelGradeField) == false)
                {
                    strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, strTreeLevelGradeField) + " AS IdParent ");
                }
                if (!string.IsNullOrEmpty(strWhere))
                {
                    strWhere = strWhere.Trim();
                    // Only the part before the first colon filters this tree.
                    strWhere = strWhere.Split(':')[0];      //因为strWhere，以":"分开 ，左侧才参加查询
                    strSqlWhereClause.Append(strWhere);
                }

                if (!string.IsNullOrWhiteSpace(equipTenantIDWhereClause.ToString()))
                {
                    // The tenant condition starts the clause or is ANDed onto the caller's filter.
                    if (strSqlWhereClause.Length == 0)
                    {
                        strSqlWhereClause.Append(equipTenantIDWhereClause);
                    }
                    else
                    {
                        strSqlWhereClause.Append(" and " + equipTenantIDWhereClause);
                    }
                }
                //多公司分类只取未停用的
                if (dataSourceKey.Equals("RefMultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase)||
                    dataSourceKey.Equals("EapMultiCompanyClassArchDTO", StringComparison.OrdinalIgnoreCase))
                {
                    // Both multi-company keys return only rows with IsStoped = 0.
                    if (strSqlWhereClause.Length == 0)
                    {
                        strSqlWhereClause.Append(" IsStoped=0 ");
                    }
                    else
                    {
                        strSqlWhereClause.Append(" and IsStoped=0 ");
                    }
                }                
                // Without a grade field the tree is flat, and no parent condition is added.
                if (string.IsNullOrEmpty(strTreeLevelGradeField) == false)
                {
                    if (strSqlWhereClause.Length > 0)
                    {
                        strSqlWhereClause.Append(" AND ");
                    }
                    strSqlWhereClause.Append(AppendSelectPrefix(dtoInfoRefType, strTreeLevelGradeField));
                    // An empty parentId selects roots, meaning rows with a NULL parent.
                    if (string.IsNullOrEmpty(parentId))
                    {
                        strSqlWhereClause.Append(" is null ");
                    }
                    else
                    {
                        // Example: parentId "7" adds "AccountDTO.ParentID = N'7'" when the grade
                        // field is ParentID.
                        strSqlWhereClause.Append(" = N'" + EscapeSqlText(parentId) + "'");
                    }
                }
                if (string.IsNullOrEmpty(strTreeOneOrderByClause))
                {
                    strSqlOrderbyClause.Append(AppendSelectPrefix(dtoInfoRefType, strTreeLevelIdField) + " ASC");
                }
                else
                {
                    strSqlOrderbyClause.Append(strTreeOneOrderByClause);
                }
                AppendOrderByFieldToSelectFields(strSqlSelectFields, strSqlOrderbyClause.ToString());
                #region 查询表的数据(树)
                try
                {
                    DTO dto = DTOObjectPool.getDTOByName(dtoInfoRefType.Name);
                    UFTable uftbRes = dp.SearchTable(dto, new OqlCommand(strSqlSelectFields.ToString(),
                     strSqlWhereClause.ToString(), false, true));
                    // SQL order is not requested. The in-memory sort uses the underscore aliases
                    // added to the select list.
                    uftbRes.DataTable = SortDataTable(uftbRes.DataTable, strSqlOrderbyClause.ToString());
                    // Left-pads TCode with zeros to six characters. Example: "42" becomes
                    // "000042"; longer codes are unchanged. This assumes the DTO has Code, so that
                    // the TCode column exists.
                    if (dataSourceKey.Equals("RefMultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
                    {
                        foreach (DataRow dr in uftbRes.DataTable.Rows)
                        {
                            string val = dr["TCode"].ToString().PadLeft(6, '0');
                            dr["TCode"] = val;
                        }
                    }

                    return uftbRes;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                #endregion
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }
        /// <summary>
        /// Adds to dt every ancestor of its rows, taken from dtAll, by walking each row's grade
        /// (parent) field. dt.Rows.Count is re-read each pass, so appended ancestors are visited
        /// too. They are already present, and the walk stops at once.
        /// </summary>
        private void FindFatherForEachRow(DataTable dt, DataTable dtAll, string strID_Field, string strGrade_Field)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The parent value is the starting id for the upward walk.
                string strGrade = dt.Rows[i][strGrade_Field].ToString();
                FindFatherForEachRow_Circle(dt, dtAll, strGrade, strID_Field, strGrade_Field);
            }
            // Marks added rows as unchanged.
            dt.AcceptChanges();
        }
        /// <summary>
        /// Recursively copies the row whose id equals strWillAppendID from dtAll into dt, then its
        /// parent, and so on. Example: dt holds C with parent B; dtAll holds B (parent A) and A (no
        /// parent). B and then A are added, and the walk stops at the empty parent.
        /// </summary>
        private void FindFatherForEachRow_Circle(DataTable dt, DataTable dtAll, string strWillAppendID,
            string strID_Field, string strGrade_Field)
        {
            // An empty id marks the root, which ends the walk.
            if (string.IsNullOrEmpty(strWillAppendID))
            {
                return;
            }
            // Stops if the id is already in dt, comparing ignoring case. This prevents duplicates
            // and endless loops on cycles.
            for (int k = 0; k < dt.Rows.Count; k++)
            {
                //存在不添加
                if (string.Compare(dt.Rows[k][strID_Field].ToString(), strWillAppendID, true) == 0)
                {
                    return;
                }
            }
            for (int j = 0; j < dtAll.Rows.Count; j++)
            {
                //根据键值进行各个父结点查询
                if (string.Compare(dtAll.Rows[j][strID_Field].ToString(), strWillAppendID, true) == 0)
                {
                    // The whole row is copied by value through ItemArray, so both tables need the
                    // same column layout.
                    dt.Rows.Add(dtAll.Rows[j].ItemArray);
                    FindFatherForEachRow_Circle(dt, dtAll, (dtAll.Rows[j][strGrade_Field].ToString()), strID_Field, strGrade_Field);
                }
            }
        }
        /// <summary>
        /// For right-tree rows that have a relation code but no parent (top-level right rows), adds
        /// the linked left-tree row from dtLeftAll to dtLeft.
        /// </summary>
        private void FindFatherForEachRow_Parent(DataTable dtLeft, DataTable dtLeftAll, string strID_Right_Field,
            string strGrade_Right_Field, string strRelationCodeField, DataTable dtRight)
        {
            // The count is fixed before the loop.
            int iCount = dtRight.Rows.Count;
            for (int i = 0; i < iCount; i++)
            {
                //关联代码为只有末级List<String>传过来,而不是所有的List<String>(根据双表的关系及传过来的过滤条件)
                string strConnectionCode = dtRight.Rows[i][strRelationCodeField].ToString();
                string strGrade = dtRight.Rows[i][strGrade_Right_Field].ToString();
                // Only rows with a relation code and an empty grade are processed.
                if (!string.IsNullOrEmpty(strConnectionCode) && string.IsNullOrEmpty(strGrade))
                {
                    FindFatherForEachRow_Circle_Parent(dtLeft, dtLeftAll, strConnectionCode,
                        strID_Right_Field, strGrade_Right_Field, strRelationCodeField, dtRight);
                }
            }
            dtLeft.AcceptChanges();
        }
        private void FindFatherForEachRow_Circle_Parent(DataTable dtLeft, DataTable dtLeftAll, string strConnectionID,
            string strID_Right_Field, string strGrade_Right_Field, string strRelationCodeField, DataTable dtRight)
        {
            // Skips the id if dtLeft already holds it, comparing the ID column ignoring case.
            for (int k = 0; k < dtLeft.Rows.Count; k++)
            {
                if (string.Compare(dtLeft.Rows[k]["ID"].ToString(), strConnectionID, true) == 0)
                {
                    //存在不添加
                    return;
                }
            }
            // Adds matching left rows directly; unlike FindFatherForEachRow_Circle, it does not
            // walk further up.
            for (int j = 0; j < dtLeftAll.Rows.Count; j++)
            {
                //根据键值进行各个父结点查询
                if (string.Compare(dtLeftAll.Rows[j]["ID"].ToString(), strConnectionID, true) == 0)
                {
                    dtLeft.Rows.Add(dtLeftAll.Rows[j].ItemArray);
                }
            }
        }

        /// <summary>
        /// 1.根据开始的参数来找到相应的双表,
        /// 2.取出相应的双表中的:ID,CODE,NAME
        /// 3.取出成DataSet 格式
        /// 
        /// 处理双树
        /// </summary>
        /// <param name="strRefDataSourceKey">此参数并不只是表示DataSourceKey的值
        /// 还可以传来单表档案的常量</param>
        /// <param name="strCategoryData">档案名称</param>
        /// <param name="strCategoryTree">数分类名称</param>
        /// <param name="dtoInfoTreeLeft">左树Dto的信息</param>
        /// <param name="dtoInfoTreeRight">右树Dto的信息</param>
        /// <param name="strTreeTitle">Tree的标题,可以被附新值</param>
        /// <param name="strDBAccount">数据库账套,会用在查询Eap_RefSet表中</param>
        /// <returns></returns>
        public DataSet GetRefSelectListTreeDataSet(string strRefDataSourceKey, string strCategoryData,
                string strCategoryTree, DTOInfo dtoInfoTreeLeft,
                DTOInfo dtoInfoTreeRight, ref string strTreeTitle, string strDBAccount, string strWhere)
        {
            // Returns a DataSet with the left tree (ID, Value, Text, order fields) in table 0 and
            // the right tree in table 1. The right tree adds RelationCodeField, IdParent, TCode,
            // isEndNode, inId and Depth. strWhere is "leftFilter:rightFilter". Tables are named
            // after the DTOs.
            if (strCategoryData + string.Empty == string.Empty &&
                          strCategoryTree + string.Empty == string.Empty)
            {
                throw new Exception("数据档案名称和Tree分类档案名称不能为NULL!");
            }
            // Only the first configuration row is read, and all four tree fields below are
            // required.
            UFTable ufSingeTable = GetRefSetTableByDataSourceKey(strRefDataSourceKey, strDBAccount);
            if (ufSingeTable.DataTable.Rows.Count == 0)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据!");
            }

            string strTreeLevelIdField = string.Empty;
            string strTreeLevelGradeField = string.Empty;
            string strTreeLevelNameField = string.Empty;
            string strRelationCodeField = string.Empty;
            //表的默认排序
            string strTreeLeftOrderByClause = string.Empty;
            string strTreeRightOrderByClause = string.Empty;

            if (ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLeftOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"].ToString().Trim();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeTwoOrderByClause"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeRightOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeTwoOrderByClause"].ToString().Trim();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelIdField = ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelGradeField = ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelNameField = ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
            {
                strRelationCodeField = ufSingeTable.DataTable.Rows[0]["RelationCodeField"].ToString();
            }
            // Unlike the single-tree methods there are no fallbacks: a missing id, grade, name or
            // relation field throws.
            if (strTreeLevelIdField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelIdField!");
            }
            if (strTreeLevelGradeField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelGradeField!");
            }
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelNameField!");
            }
            if (strRelationCodeField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: strRelationCodeField!");
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeTitle"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeTitle = ufSingeTable.DataTable.Rows[0]["TreeTitle"].ToString();
            }
            // The session is opened here and closed in finally.
            DBSession dbSession = GetDBSession(strDBAccount);

            NewDTOPersister dp = null;
            StringBuilder strSqlWhereClause = new StringBuilder();
            // For this data source, reads use the named user-control session. A multi-company
            // deployment starts the left filter with the card number, and it is joined with " and
            // ".
            if (strRefDataSourceKey.Equals("RefMultiCompanyClassMapDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.MultiCompany)
                {
                    strSqlWhereClause.Append(string.Format(" cardno='{0}' ", TPContext.Current.User.CardNo));
                }
            }
            else
            {
                dp = new NewDTOPersister();
            }


            StringBuilder strSqlSelectFieldsLeft = new StringBuilder();
            StringBuilder strSqlOrderbyClauseLeft = new StringBuilder();

            StringBuilder strSqlSelectFieldsRight = new StringBuilder();
            StringBuilder strSqlWhereClauseRight = new StringBuilder();
            StringBuilder strSqlOrderbyClauseRight = new StringBuilder();
            try
            {
                ///返回去的数据集
                DataSet dsReturnedData = new DataSet();
                // The trimmed filter is split on every colon; only parts 0 and 1 are used.
                if (!string.IsNullOrEmpty(strWhere))
                {
                    //过滤条件可能存在前后空格问题
                    strWhere = strWhere.Trim();
                }
                string[] strWheres = null;
                if (!string.IsNullOrEmpty(strWhere))
                {
                    // Example: "Code like '1%':Depth<3" filters the left tree by Code and the
                    // right tree by Depth.
                    strWheres = strWhere.Split(':');
                }
                #region  1.先找到 Eap_RefSet 的左侧子表的数据：DataTableTreeLeft
                // Example for AccountTypeDTO: "AccountTypeDTO.ID, AccountTypeDTO.Code AS
                // Value,AccountTypeDTO.Name AS Text ".
                strSqlSelectFieldsLeft.Append(AppendSelectPrefix(dtoInfoTreeLeft, "ID, "));
                strSqlSelectFieldsLeft.Append(
                    AppendSelectPrefix(dtoInfoTreeLeft, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoTreeLeft, strTreeLevelNameField) + " AS Text ");
                // Order fields are selected under underscore aliases, as the tree methods expect.
                AppendOrderByFieldToSelectFields(strSqlSelectFieldsLeft, strTreeLeftOrderByClause);
                if (strWheres != null && string.IsNullOrEmpty(strWheres[0]) == false)
                {
                    // The left filter is ANDed onto the tenant condition when one exists.
                    strSqlWhereClause.Append((strSqlWhereClause.Length > 0 ? " and " : string.Empty) + strWheres[0]);
                }
                if (string.IsNullOrEmpty(strTreeLeftOrderByClause) == false)
                {
                    // The ORDER BY is appended to the where text that is passed to the persister.
                    strSqlOrderbyClauseLeft.Append(" ORDER BY " + strTreeLeftOrderByClause);
                }
                DTO dtoLeft = DTOObjectPool.getDTOByName(dtoInfoTreeLeft.Name);
                #endregion

                #region 2.先找到 Eap_RefSet 的右侧子表的数据：DataTableTreeRight
                strSqlSelectFieldsRight.Append(AppendSelectPrefix(dtoInfoTreeRight, "ID, "));
                strSqlSelectFieldsRight.Append(
                    AppendSelectPrefix(dtoInfoTreeRight, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoTreeRight, strTreeLevelNameField) + " AS Text," +
                    AppendSelectPrefix(dtoInfoTreeRight, strRelationCodeField) + " AS RelationCodeField ");
                // The grade field is required above, so IdParent is always selected here.
                if (string.IsNullOrEmpty(strTreeLevelGradeField) == false)
                {
                    strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, strTreeLevelGradeField) + " AS IdParent ");
                }
                if (isContainField(dtoInfoTreeRight, "Code") == true)
                {
                    string strSelectCodeFieldClause = " '' ";
                    strSelectCodeFieldClause = AppendSelectPrefix(dtoInfoTreeRight, "Code");
                    strSqlSelectFieldsRight.Append("," + strSelectCodeFieldClause + " as TCode ");
                }
                AppendOrderByFieldToSelectFields(strSqlSelectFieldsRight, strTreeRightOrderByClause);
                strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, "isEndNode") + " AS isEndNode ");
                strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, "inId") + " AS inId ");
                // Depth is selected only for the right tree.
                strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, "Depth") + " AS Depth ");
                // The right filter is used only when a second part is present and non-empty. The
                // tenant condition does not apply to it.
                if (strWheres != null && strWheres.Length > 1 && string.IsNullOrEmpty(strWheres[1]) == false)
                {
                    strSqlWhereClauseRight.Append(strWheres[1]);
                }
                if (string.IsNullOrEmpty(strTreeRightOrderByClause) == false)
                {
                    strSqlOrderbyClauseRight.Append(" ORDER BY " + strTreeRightOrderByClause);
                }
                DTO dtoRight = DTOObjectPool.getDTOByName(dtoInfoTreeRight.Name);
                #endregion

                #region 查询表的数据(树)
                // Table 0 is the left tree and table 1 the right tree; both are renamed below.
                dsReturnedData.Tables.Add(dp.SearchTable(dtoLeft, new OqlCommand(strSqlSelectFieldsLeft.ToString(),
                    strSqlWhereClause.ToString() + strSqlOrderbyClauseLeft.ToString(), false, true)).DataTable);
                dsReturnedData.Tables.Add(dp.SearchTable(dtoRight, new OqlCommand(strSqlSelectFieldsRight.ToString(),
                    strSqlWhereClauseRight.ToString() + strSqlOrderbyClauseRight.ToString(), false, true)).DataTable);
                #endregion
                dsReturnedData.Tables[0].TableName = dtoInfoTreeLeft.Name;
                dsReturnedData.Tables[1].TableName = dtoInfoTreeRight.Name;
                return dsReturnedData;
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 得到code和name字段
        /// </summary>
        /// <param name="dinfo"></param>
        /// <returns></returns>
        public string[] GetCodeAndNameFields(DTOInfo dinfo)
        {
            // Returns the DTO's configured Code and Name field names, in that order.
            return new string[] { dinfo.CodeField, dinfo.NameField };
        }

        /// <summary>
        /// 返回参照表格的XML数据
        /// </summary>
        /// <param name="dinfo">层级</param>
        /// <param name="paras">参数</param>
        /// <returns></returns>
        public string GetXMlRefData(DTOInfo dinfo, DataParas paras)
        {
            // Runs the full grid query, then serialises the table for the grid. The result is
            // "xml,total".
            UFTable ufGridRef = GetRefGridTable(dinfo, paras);
            //值中的xml特殊字符需要转义
            string str = csBE.ChangeToXmlDataFormatForSmartGrid(ufGridRef.DataTable);

            try
            {
                // Example: "<...>,125" where 125 is the paged total.
                return str + "," + ufGridRef.PagePara.TotalCount.ToString();
            }
            catch
            {
                // If reading the paged total throws, for instance because PagePara is null, the
                // number of rows returned is used instead.
                return str + "," + ufGridRef.DataTable.Rows.Count.ToString();
            }
        }

        /// <summary>
        /// 得到参照表的显示方式:是单表,多表还是多级树表
        /// </summary>
        /// <param name="strDataSourceKey"></param>
        /// <param name="strDBAccount"></param>
        /// <returns></returns>
        public int GetRefUIDisplayType(string strDataSourceKey, string strDBAccount)
        {
            // Reads the DisplayType column for a data source key, using a parameter.
            if (strDataSourceKey + string.Empty == string.Empty)
            {
                throw new Exception("参照控件没有设置DataSource属性值!");
            }
            DBSession dbSession = GetDBSession(strDBAccount);
            StringBuilder strSql = new StringBuilder();
            try
            {
                strSql.Append(" SELECT DisplayType");
                strSql.Append(" FROM Eap_RefSet");
                strSql.Append(" WHERE [DataSourceKey] = @strDataSourceKey ");
                Dictionary<string, object> paraDic = new Dictionary<string, object>();
                paraDic.Add("@strDataSourceKey", strDataSourceKey);
                UFTable ufTable = dbSession.findTable(strSql.ToString(), paraDic);
                // A missing row gives null.
                object displayType = ufTable.Count > 0 ? ufTable[0][0] : null;
                try
                {
                    // Null, DBNull (whose text is "") and non-numeric text all fail to parse and
                    // fall to 0.
                    return int.Parse(displayType.ToString());
                }
                catch
                {
                    return 0;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 得到分类的字段的值
        /// </summary>
        /// <param name="strDataSourceKey"></param>
        /// <returns></returns>
        public string GetRefCategoryTreeValue(string strDataSourceKey)
        {
            // Returns the configured CategoryTree, for example "AccountTypeDTO,AccountDTO", on the
            // default account.
            if (strDataSourceKey + string.Empty == string.Empty)
            {
                throw new Exception("参照控件没有设置DataSource属性值!");
            }
            DBSession dbSession = GetDBSession(null);
            StringBuilder strSql = new StringBuilder();
            try
            {
                strSql.Append(" SELECT CategoryTree");
                strSql.Append(" FROM Eap_RefSet");
                // The key is inserted as an N'...' literal with its quotes doubled.
                strSql.Append(" WHERE [DataSourceKey] = N'" + EscapeSqlText(strDataSourceKey) + "'");
                object categoryTree = dbSession.findValue(strSql.ToString());
                // A missing row or an empty value throws; the catch below rethrows it.
                if (categoryTree?.ToString() + string.Empty == string.Empty)
                {
                    throw new Exception("Eap_RefSet表中的CategoryTree字段值没有配置!");
                }
                return categoryTree.ToString();
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 得到分类的字段的值
        /// </summary>
        /// <param name="strDataSourceKey"></param>
        /// <returns></returns>
        public string GetRefCategoryDataValue(string strDataSourceKey)
        {
            // Returns the configured CategoryData on the default account; a missing or empty value
            // throws.
            if (strDataSourceKey + string.Empty == string.Empty)
            {
                throw new Exception("参照控件没有设置DataSource属性值!");
            }
            DBSession dbSession = GetDBSession(null);
            StringBuilder strSql = new StringBuilder();
            try
            {
                strSql.Append(" SELECT CategoryData");
                strSql.Append(" FROM Eap_RefSet");
                // The key is inserted as an N'...' literal with its quotes doubled.
                strSql.Append(" WHERE [DataSourceKey] = N'" + EscapeSqlText(strDataSourceKey) + "'");
                object categoryData = dbSession.findValue(strSql.ToString());
                if (categoryData?.ToString() + string.Empty == string.Empty)
                {
                    throw new Exception("Eap_RefSet表中的CategoryData字段值没有配置!");
                }
                return categoryData.ToString();
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 得到数据来源表的DataSourceKey列集合
        /// </summary>
        /// <returns></returns>
        public UFTable GetDataSourceCollection()
        {
            // Lists DataSourceKey and DataSourceName for every Eap_RefSet row, on the default
            // account.
            DBSession dbSession = GetDBSession(null);
            StringBuilder strSql = new StringBuilder();
            try
            {
                strSql.Append(" SELECT DataSourceKey, DataSourceName");
                strSql.Append(" FROM Eap_RefSet");
                return dbSession.findTable(strSql.ToString());
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 是否是双表档案
        /// </summary>
        /// <param name="strRefDataSourceKey"></param>
        /// <returns></returns>
        public bool IsTreeSelectMultiTable(string strRefDataSourceKey)
        {
            // True when the key's CategoryData is non-empty. A missing row or an empty value gives
            // false.
            DBSession dbSession = GetDBSession(null);
            StringBuilder strSql = new StringBuilder();
            try
            {
                strSql.Append(" SELECT CategoryData");
                strSql.Append(" FROM Eap_RefSet");
                strSql.Append(" WHERE DataSourceKey=N'" + EscapeSqlText(strRefDataSourceKey) + "'");
                // findValue may return null for a missing row; ?. with the empty-string
                // concatenation treats that as empty.
                if (dbSession.findValue(strSql.ToString())?.ToString() + string.Empty == string.Empty)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 上表格
        /// 替换员工参照的过滤条件
        /// </summary>
        /// <param name="strDataSourceKey"></param>
        /// <param name="dtoInfoRefType"></param>
        /// <param name="strRefText"></param>
        /// <param name="blnOnlyDisplayEndNode"></param>
        /// <returns></returns>
        public UFTable GetRefSelectTreeTable(string strDataSourceKey, DTOInfo dtoInfoRefType, string strRefText, string strWhere, bool blnOnlyDisplayEndNode)
        {
            // Builds the single-tree table for the upper grid. When the DTO has isEndNode, rows
            // matching the filter come back together with every non-end node, ordered in SQL.
            // Otherwise rows are filtered, then sorted in memory.
            if (strDataSourceKey + string.Empty == string.Empty)
            {
                throw new Exception("DataSourceKey不能为NULL!");
            }

            // Always reads the configuration for the default account.
            UFTable ufSingeTable = GetRefSetTableByDataSourceKey(strDataSourceKey, null);
            if (ufSingeTable.DataTable.Rows.Count == 0)
            {
                throw new Exception("预设表Eap_RefSet中没有配置参照数据!");
            }
            string strTreeLevelIdField = string.Empty;
            string strTreeLevelGradeField = string.Empty;
            string strTreeLevelNameField = string.Empty;
            string strCategoryTree = string.Empty;
            //表的默认排序

            string strTreeOneOrderByClause = string.Empty;
            if (ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeOneOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelIdField = ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelGradeField = ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelNameField = ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["CategoryTree"]?.ToString() + string.Empty != string.Empty)
            {
                strCategoryTree = ufSingeTable.DataTable.Rows[0]["CategoryTree"].ToString();
            }
            // The id and name fields fall back to the DTO's CodeField and NameField. CategoryTree
            // must still be configured.
            if (strTreeLevelIdField + string.Empty == string.Empty)
            {
                strTreeLevelIdField = dtoInfoRefType.CodeField;
            }
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                strTreeLevelNameField = dtoInfoRefType.NameField;
            }
            if (strTreeLevelIdField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelIdField!");
            }
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelNameField!");
            }
            if (strCategoryTree + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: CategoryTree!");
            }
            NewDTOPersister dp = null;
            StringBuilder strSqlWhereClause = new StringBuilder();
            // For this data source, reads use the named user-control session. A multi-company
            // deployment starts the clause with the card number.
            if (strDataSourceKey.Equals("EapMultiCompanyClassArchDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.MultiCompany)
                {
                    strSqlWhereClause.Append(string.Format(" cardno='{0}' ", TPContext.Current.User.CardNo));
                }
            }
            else
            {
                dp = new NewDTOPersister();
            }

            // The default session is opened and closed in finally.
            DBSession dbSession = GetDBSession(null);
            StringBuilder strSqlSelectFields = new StringBuilder();
            StringBuilder strSqlOrderbyClause = new StringBuilder();
            try
            {
                strSqlSelectFields.Append(AppendSelectPrefix(dtoInfoRefType, "ID, "));
                strSqlSelectFields.Append(
                    AppendSelectPrefix(dtoInfoRefType, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoRefType, strTreeLevelNameField) + " AS Text ");
                // IdParent is selected only when a grade field is configured.
                if (string.IsNullOrEmpty(strTreeLevelGradeField) == false)
                {
                    strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, strTreeLevelGradeField) + " AS IdParent ");
                }
                if (isContainField(dtoInfoRefType, "Code") == true)
                {
                    string strSelectCodeFieldClause = " '' ";
                    strSelectCodeFieldClause = AppendSelectPrefix(dtoInfoRefType, "Code");
                    strSqlSelectFields.Append("," + strSelectCodeFieldClause + " as TCode ");
                }
                // isEndNode and inId are selected only when the DTO has isEndNode.
                if (isContainField(dtoInfoRefType, "isEndNode") == true)
                {
                    strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " AS isEndNode ");
                    strSqlSelectFields.Append("," + AppendSelectPrefix(dtoInfoRefType, "inId") + " AS inId ");
                }
                // Default ordering: Code ascending if the DTO has Code, otherwise the name field.
                if (string.IsNullOrEmpty(strTreeOneOrderByClause))
                {
                    if (isContainField(dtoInfoRefType, "Code") == true)
                    {
                        strSqlOrderbyClause.Append(AppendSelectPrefix(dtoInfoRefType, "Code") + " ASC");
                    }
                    else
                    {
                        strSqlOrderbyClause.Append(AppendSelectPrefix(dtoInfoRefType, strTreeLevelNameField) + " ASC");
                    }
                }
                else
                {
                    strSqlOrderbyClause.Append(strTreeOneOrderByClause);
                }
                // Order fields are added to the select list under underscore aliases for the
                // in-memory sort path.
                AppendOrderByFieldToSelectFields(strSqlSelectFields, strSqlOrderbyClause.ToString());
                if (!string.IsNullOrEmpty(strWhere))
                {
                    //过滤条件可能存在前后空格问题
                    strWhere = strWhere.Trim();
                }
                if (strWhere + string.Empty != string.Empty)
                {
                    //过滤条件可以省略 where
                    if (strWhere.ToUpper().IndexOf("WHERE") >= 0 &&
                        strWhere.ToUpper().IndexOf("WHERE") < 3)
                    {
                        // Leading WHERE removal follows the same rule as the grid builders: every
                        // exact "where"/"WHERE" is removed.
                        strWhere = strWhere.Replace("where", string.Empty).Replace("WHERE", string.Empty);
                    }
                    // Only the part before the first colon is used.
                    string[] strPara = strWhere.Split(':');
                    if (!string.IsNullOrEmpty(strPara[0]))
                    {
                        //方便加括号的时候 防止SQL语法问题
                        strSqlWhereClause.Append((strSqlWhereClause.Length > 0 ? " and " : string.Empty) + " ( " + strPara[0] + " ) ");
                    }
                }

                #region 查询表的数据(树)
                UFTable ufGridRef = null;
                try
                {
                    DTO dto = DTOObjectPool.getDTOByName(dtoInfoRefType.Name);
                    // With isEndNode the result carries the whole tree structure plus the matching
                    // leaves.
                    if (isContainField(dtoInfoRefType, "isEndNode") == true)
                    {
                        //只显示末级判断
                        if (blnOnlyDisplayEndNode)
                        {
                            if (!string.IsNullOrEmpty(strWhere))
                            {
                                // MarketingOrganDTO never receives the end-node condition.
                                if (dtoInfoRefType.Name != "MarketingOrganDTO")
                                {
                                    strSqlWhereClause.Append(" AND ( " + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " = 1 ) ");
                                }
                            }
                            else
                            {
                                if (dtoInfoRefType.Name != "MarketingOrganDTO")
                                {
                                    strSqlWhereClause.Append((strSqlWhereClause.Length > 0 ? " and " : string.Empty) + " ( " + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " = 1 ) ");
                                }
                            }
                        }
                        string strMidWhere = string.Empty;
                        if (dtoInfoRefType.Name == "MarketingOrganDTO")
                        {
                            // MarketingOrganDTO uses the conditions as they stand, followed by the
                            // SQL order.
                            strMidWhere = string.Empty + strSqlWhereClause.ToString() + " order by " + strSqlOrderbyClause.ToString();
                        }
                        else
                        {
                            // Branch nodes are ORed in, so every non-end node is returned whatever
                            // the filter. Example: "(( Code like '1%' ) ) or (AccountDTO.isEndNode
                            // = 0 )  order by AccountDTO.Code ASC". An empty clause leaves only
                            // the order.
                            strMidWhere = (strSqlWhereClause.Length == 0 ? string.Empty : "(" + strSqlWhereClause.ToString() + ") or (" + AppendSelectPrefix(dtoInfoRefType, "isEndNode") + " = 0 )") + "  order by " +
                                 strSqlOrderbyClause.ToString();
                        }

                        ufGridRef = dp.SearchTable(dto, new OqlCommand(strSqlSelectFields.ToString(),
                            strMidWhere, false, true));

                        // Concatenates the inID of every returned row, branch nodes included, each
                        // followed by "_".
                        StringBuilder sbInIDs = new StringBuilder();
                        foreach (DataRow dr in ufGridRef.DataTable.Rows)
                        {
                            string strInID = dr["inID"].ToString();
                            if (!string.IsNullOrEmpty(strInID))
                            {
                                sbInIDs.Append(strInID).Append("_");
                            }
                        }
                        if (sbInIDs.Length > 0)
                        {
                            // The paths travel in DataTable.Namespace, as in
                            // GetRefSelectListTreeTable.
                            ufGridRef.DataTable.Namespace = sbInIDs.ToString();
                        }
                        else
                        {
                            ufGridRef.DataTable.Namespace = string.Empty;
                        }
                    }

                    else
                    {
                        // DTOs without isEndNode are filtered in SQL and sorted in memory instead.
                        ufGridRef = dp.SearchTable(dto, new OqlCommand(strSqlSelectFields.ToString(),
                            strSqlWhereClause.ToString(), false, true));
                        ufGridRef.DataTable = SortDataTable(ufGridRef.DataTable, strSqlOrderbyClause.ToString());
                    }
                }
                catch (Exception exp)
                {
                    throw exp;
                }

                return ufGridRef;
                #endregion
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="strTreeOneOrderByClause"></param>
        /// <returns></returns>
        private DataTable SortDataTable(DataTable dt, string strTreeOneOrderByClause)
        {
            // Sorts a table through its DefaultView and returns a new table. An empty clause
            // returns the same instance unsorted.
            if (!string.IsNullOrEmpty(strTreeOneOrderByClause))
            {
                // Dots become underscores to match the aliases from
                // AppendOrderByFieldToSelectFields. Example: "AccountDTO.Code ASC,
                // AccountDTO.Name" becomes "AccountDTO_Code ASC, AccountDTO_Name". A sort column
                // missing from the table makes this assignment throw.
                dt.DefaultView.Sort = strTreeOneOrderByClause.Replace('.', '_');
                dt = dt.DefaultView.ToTable();
            }

            return dt;
        }

        /// <summary>
        /// Adds the field of each order-by item to the select list. The builder must already hold a
        /// field, because every item starts with a comma.
        /// </summary>
        private void AppendOrderByFieldToSelectFields(StringBuilder strSqlSelectFieldClause, string strTreeOrderByClause)
        {
            //把order By中的字段追加到select中，别名中的'.'替换为'_'
            if (string.IsNullOrEmpty(strTreeOrderByClause) == false)
            {
                // Each comma-separated item contributes its first word. Direction words such as
                // ASC or DESC are dropped.
                foreach (string strEach in strTreeOrderByClause.Split(','))
                {
                    if (string.IsNullOrEmpty(strEach.Trim()) == false)
                    {
                        string strFieldName = strEach.Trim().Split(' ')[0];
                        // The field is used exactly as written, without a DTO prefix. Example:
                        // "AccountDTO.Code DESC" adds ",AccountDTO.Code AS AccountDTO_Code".
                        strSqlSelectFieldClause.Append("," + strFieldName + " AS " + strFieldName.Replace('.', '_'));
                    }
                }
            }
        }

        /// <summary>
        /// 得到下拉参照Tree
        /// 取参照的数据:左树、右树,以及按过滤条件查询的左右双表
        /// </summary>
        /// <param name="strDataSourceKey"></param>
        /// <param name="dtoInfoTreeLeft"></param>
        /// <param name="dtoInfoTreeRight"></param>
        /// <returns></returns>
        public DataSet GetRefSelectTreeDataSet(string strDataSourceKey, DTOInfo dtoInfoTreeLeft, 
            DTOInfo dtoInfoTreeRight, string strRefText, string strRefWhere, bool blnOnlyDisplayEndNode)
        {
            // Returns four tables for a drop-down two-tree picker. Tables 0 and 1 are the
            // unfiltered left and right trees. Tables 2 and 3 are the same queries with the left
            // and right parts of strRefWhere applied. strRefWhere has the form
            // "leftFilter:rightFilter".
            if (strDataSourceKey + string.Empty == string.Empty)
            {
                throw new Exception("DataSourceKey不能为NULL!");
            }

            // Always reads the configuration for the default account.
            UFTable ufSingeTable = GetRefSetTableByDataSourceKey(strDataSourceKey,null);
            if (ufSingeTable.DataTable.Rows.Count == 0)
            {
                throw new Exception("预设表Eap_RefSet中没有配置参照数据!");
            }

            string strTreeLevelIdField = string.Empty;
            string strTreeLevelGradeField = string.Empty;
            string strTreeLevelNameField = string.Empty;
            string strRelationCodeField = string.Empty;
            string strCategoryTree = string.Empty;
            string strCategoryData = string.Empty;
            //表的默认排序
            string strTreeLeftOrderByClause = string.Empty;
            string strTreeRightOrderByClause = string.Empty;

            if (ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLeftOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeOneOrderByClause"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeTwoOrderByClause"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeRightOrderByClause = ufSingeTable.DataTable.Rows[0]["TreeTwoOrderByClause"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelIdField = ufSingeTable.DataTable.Rows[0]["TreeLevelIdField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelGradeField = ufSingeTable.DataTable.Rows[0]["TreeLevelGradeField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"]?.ToString() + string.Empty != string.Empty)
            {
                strTreeLevelNameField = ufSingeTable.DataTable.Rows[0]["TreeLevelNameField"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["CategoryTree"]?.ToString() + string.Empty != string.Empty)
            {
                strCategoryTree = ufSingeTable.DataTable.Rows[0]["CategoryTree"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["CategoryData"]?.ToString() + string.Empty != string.Empty)
            {
                strCategoryData = ufSingeTable.DataTable.Rows[0]["CategoryData"].ToString();
            }
            if (ufSingeTable.DataTable.Rows[0]["RelationCodeField"]?.ToString() + string.Empty != string.Empty)
            {
                strRelationCodeField = ufSingeTable.DataTable.Rows[0]["RelationCodeField"].ToString();
            }
            // The id and name fields fall back to the left DTO's CodeField and NameField.
            // CategoryTree, CategoryData and RelationCodeField must be configured.
            if (strTreeLevelIdField + string.Empty == string.Empty)
            {
                strTreeLevelIdField = dtoInfoTreeLeft.CodeField;
            }
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                strTreeLevelNameField = dtoInfoTreeLeft.NameField;
            }
            if (strTreeLevelIdField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelIdField!");
            }
            if (strTreeLevelNameField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: TreeLevelNameField!");
            }
            if (strCategoryTree + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: CategoryTree!");
            }
            if (strCategoryData + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: CategoryData!");
            }
            if (strRelationCodeField + string.Empty == string.Empty)
            {
                throw new Exception("预设表Eap_RefSet中没有设置参照数据字段: RelationCodeField!");
            }

            // The default session is opened and closed in finally.
            DBSession dbSession = GetDBSession(null);
            NewDTOPersister dp = null;
            StringBuilder strSqlWhereClause = new StringBuilder();
            // For this data source, reads use the named user-control session. A multi-company
            // deployment starts the left filter with the card number followed by "and".
            if (strDataSourceKey.Equals("EapMultiCompanyClassArchDTO", StringComparison.OrdinalIgnoreCase))
            {
                DBSession sessionUftcenter = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dp = new NewDTOPersister(sessionUftcenter);
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.MultiCompany)
                {
                    strSqlWhereClause.Append(string.Format(" cardno='{0}' and ", TPContext.Current.User.CardNo));
                }
            }
            else
            {
                dp = new NewDTOPersister();
            }

            StringBuilder strSqlSelectFieldsLeft = new StringBuilder();
            StringBuilder strSqlOrderbyClauseLeft = new StringBuilder();

            StringBuilder strSqlSelectFieldsRight = new StringBuilder();
            StringBuilder strSqlWhereClauseRight = new StringBuilder();
            StringBuilder strSqlOrderbyClauseRight = new StringBuilder();
            try
            {
                ///返回去的数据集
                DataSet dsReturnedData = new DataSet();
                if (!string.IsNullOrEmpty(strRefWhere))
                {
                    //过滤条件可能存在前后空格问题
                    strRefWhere = strRefWhere.Trim();
                }
                string[] strWheres = null;
                // A leading WHERE is removed using the same rule as elsewhere, then the filter is
                // split on every colon.
                if (!string.IsNullOrEmpty(strRefWhere))
                {
                    #region  处理表的Where条件
                    //过滤条件可以省略 where
                    if (strRefWhere.ToUpper().IndexOf("WHERE") >= 0 &&
                        strRefWhere.ToUpper().IndexOf("WHERE") < 3)
                    {
                        strRefWhere = strRefWhere.Replace("where", string.Empty).Replace("WHERE", string.Empty);
                    }
                    #endregion
                    // Example: "Code like '1%':Depth<3" filters table 2 by Code and table 3 by
                    // Depth.
                    strWheres = strRefWhere.Split(':');
                }

                #region  1.先找到 Eap_RefSet 的左侧子表的数据：DataTableTreeLeft
                // Example for AccountTypeDTO: "AccountTypeDTO.ID, AccountTypeDTO.Code AS
                // Value,AccountTypeDTO.Name AS Text ".
                strSqlSelectFieldsLeft.Append(AppendSelectPrefix(dtoInfoTreeLeft, "ID, "));
                strSqlSelectFieldsLeft.Append(
                    AppendSelectPrefix(dtoInfoTreeLeft, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoTreeLeft, strTreeLevelNameField) + " AS Text ");
                if (isContainField(dtoInfoTreeLeft, "Code") == true)
                {
                    string strSelectCodeFieldClause = " '' ";
                    strSelectCodeFieldClause = AppendSelectPrefix(dtoInfoTreeLeft, "Code");
                    strSqlSelectFieldsLeft.Append("," + strSelectCodeFieldClause + " as TCode ");
                }
                AppendOrderByFieldToSelectFields(strSqlSelectFieldsLeft, strTreeLeftOrderByClause);
                // The left filter is appended directly after the tenant prefix.
                if (strWheres != null && string.IsNullOrEmpty(strWheres[0]) == false)
                {
                    strSqlWhereClause.Append(strWheres[0]);
                }
                if (string.IsNullOrEmpty(strTreeLeftOrderByClause) == false)
                {
                    strSqlOrderbyClauseLeft.Append(" ORDER BY " + strTreeLeftOrderByClause);
                }
                #region 查询表的数据(树)
                DTO dtoLeft = DTOObjectPool.getDTOByName(dtoInfoTreeLeft.Name);
                try
                {
                    // Table 0 passes only the ORDER BY as the where text, so it holds the whole
                    // left tree.
                    dsReturnedData.Tables.Add(dp.SearchTable(dtoLeft, new OqlCommand(strSqlSelectFieldsLeft.ToString(),
                        strSqlOrderbyClauseLeft.ToString(), false, true)).DataTable);
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                #endregion
                // Tables 0 and 1 are named after the DTO table names; tables 2 and 3 keep the
                // default names.
                dsReturnedData.Tables[0].TableName = dtoInfoTreeLeft.TableName;
                #endregion

                #region 2.先找到 Eap_RefSet 的右侧子表的数据：DataTableTreeRight
                strSqlSelectFieldsRight.Append(AppendSelectPrefix(dtoInfoTreeRight, "ID, "));
                strSqlSelectFieldsRight.Append(
                    AppendSelectPrefix(dtoInfoTreeRight, strTreeLevelIdField) + " AS Value," +
                    AppendSelectPrefix(dtoInfoTreeRight, strTreeLevelNameField) + " AS Text," +
                    AppendSelectPrefix(dtoInfoTreeRight, strRelationCodeField) + " AS RelationCodeField ");
                if (string.IsNullOrEmpty(strTreeLevelGradeField) == false)
                {
                    strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, strTreeLevelGradeField) + " AS IdParent ");
                }
                // TCode is selected only when the right DTO has Code.
                if (isContainField(dtoInfoTreeRight, "Code") == true)
                {
                    string strSelectCodeFieldClause = " '' ";
                    ///如果CodeField为空之后，栏目取Code会报无法识别Code错误
                    ///因为预设表取码可能为空
                    strSelectCodeFieldClause = AppendSelectPrefix(dtoInfoTreeRight, "Code");
                    strSqlSelectFieldsRight.Append("," + strSelectCodeFieldClause + " as TCode ");
                }
                AppendOrderByFieldToSelectFields(strSqlSelectFieldsRight, strTreeRightOrderByClause);
                strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, "isEndNode") + " AS isEndNode ");
                strSqlSelectFieldsRight.Append("," + AppendSelectPrefix(dtoInfoTreeRight, "inId") + " AS inId ");
                // The right filter is wrapped in parentheses; the tenant condition does not apply
                // to it.
                if (strWheres != null && strWheres.Length > 1 &&
                    string.IsNullOrEmpty(strWheres[1]) == false)
                {
                    strSqlWhereClauseRight.Append(" ( " + strWheres[1] + " ) ");
                }
                if (string.IsNullOrEmpty(strTreeRightOrderByClause) == false)
                {
                    strSqlOrderbyClauseRight.Append(" ORDER BY " + strTreeRightOrderByClause);
                }
                #region 查询表的数据(树)
                DTO dtoRight = DTOObjectPool.getDTOByName(dtoInfoTreeRight.Name);
                try
                {
                    // Table 1 holds the whole right tree in configured order.
                    dsReturnedData.Tables.Add(dp.SearchTable(dtoRight, new OqlCommand(strSqlSelectFieldsRight.ToString(),
                     strSqlOrderbyClauseRight.ToString(), false, true)).DataTable);
                }
                catch (Exception exp)
                {
                    throw exp;
                }
                #endregion
                dsReturnedData.Tables[1].TableName = dtoInfoTreeRight.TableName;
                #endregion

                #region 查找下列表
                // Table 2 is the left tree filtered by the left part, without ORDER BY.
                dsReturnedData.Tables.Add(dp.SearchTable(dtoLeft, new OqlCommand(strSqlSelectFieldsLeft.ToString(),
                    strSqlWhereClause.ToString(), false, true)).DataTable);
                // Table 3 is the right tree filtered by the right part, without ORDER BY.
                dsReturnedData.Tables.Add(dp.SearchTable(dtoRight, new OqlCommand(strSqlSelectFieldsRight.ToString(),
                    strSqlWhereClauseRight.ToString(), false, true)).DataTable);
                return dsReturnedData;

                #endregion
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }

        }

        /// <summary>
        /// Finds rows of the DTO's table whose code or name equals the trimmed text exactly.
        /// Several rows can come back.
        /// </summary>
        public UFTable GetTableByRefText(DTOInfo dtoInfo, string strRefDataSourceKey, string strRefText)
        {
            // Uses the default account; the session is closed in finally.
            DBSession dbSession = GetDBSession(null);
            StringBuilder strSql = new StringBuilder();

            try
            {
                strSql.Append(" SELECT * ");
                // A table name already starting with "[" is used as given; any other name is
                // bracketed. Example: "Account" becomes "[Account]".
                if (dtoInfo.TableName[0] == '[')
                {
                    strSql.Append(" FROM " + dtoInfo.TableName);
                }
                else
                {
                    strSql.Append(" FROM [" + dtoInfo.TableName + "]");
                }
                strSql.Append(" WHERE ");
                // The text is trimmed and its quotes doubled, then compared with both the
                // CodeField and NameField columns.
                strSql.Append(dtoInfo.CodeField + " = N'" + EscapeSqlText(strRefText.Trim()) + "' ");
                strSql.Append(" OR " + dtoInfo.NameField + " = N'" + EscapeSqlText(strRefText.Trim()) + "' ");

                return dbSession.findTable(strSql.ToString());
            }
            catch (Exception exp)
            {
                throw exp;
            }
            finally
            {
                dbSession.close();
            }
        }

        #endregion


        #region   Field
        /// <summary>
        /// Supplies column-set field rows, sort and ORDER BY clauses and XML conversion. Each
        /// RefSetBE instance has its own.
        /// </summary>
        private ColumnSetBE csBE = new ColumnSetBE();
        /// <summary>
        /// Maps a multi-language field to "field.Name". isContainField fills it and the typed-text
        /// search reads it. Nothing in this class clears it, so entries persist for the instance's
        /// lifetime and carry over between calls for different DTOs.
        /// </summary>
        private NameValueCollection Field_Prefix = new NameValueCollection(10);
        /// <summary>
        /// The field name that CompareField tests against. It is set immediately before each
        /// AllFieldslist.Exists call.
        /// </summary>
        private string strCurrentFiled = string.Empty;

        #endregion

    }
}
