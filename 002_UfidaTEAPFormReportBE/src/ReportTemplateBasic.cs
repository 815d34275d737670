/*
 * Keeps a business entity for the template basic table. It builds SQL for inserts, updates,
 * selects and deletes, maps result rows to DTOs and holds a per-tenant cache of all templates. The
 * cache is a Hashtable fetched from FormReportCacheManager under cacheKey, which is the session's
 * data source plus a fixed suffix. Inside it, that same key holds a Dictionary from TemplateID to
 * DTO. The constructor checks that dictionary against the table's row count and calls ReadAllData
 * when it is missing or out of step. Create and Update write to the database and then insert or
 * replace the DTO in the cached dictionary, and Delete removes it. The public Get methods store
 * their key in typeId or templateId before calling the private Load method that reads it.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;

using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Aop;
using System.Log;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Privilege.DTO;
using System.Web.UI;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SMTemplate;
using Ufida.T.CodeBehind;

namespace Ufida.T.EAP.FormReport.BE
{
    #region  ReportTemplateBasic

    /// <summary>
    /// 模板基本信息表
    /// </summary>
    [Serializable]
    public class ReportTemplateBasic : ReportBusinessEntity
    {
        #region 私有变量
        /// <summary>
        /// Holds the type Guid string set by GetTemplateBasicByTypeID; LoadTemplateByTypeId parses
        /// it back with new Guid, so it must be set before that call.
        /// </summary>
        private String typeId = String.Empty;
        /// <summary>
        /// Holds the template Guid string set by GetTemplateBasicByTemplateID; LoadTemplateById
        /// puts it into its WHERE clause.
        /// </summary>
        private String templateId = String.Empty;
        #endregion

        #region 构造函数
        /// <summary>
        /// Each construction checks the tenant's cache and rebuilds it from the table when it is
        /// absent, empty or holds a different number of templates than the table.
        /// </summary>
        public ReportTemplateBasic()
            : base()
        {
            templateId = "";
            typeId = "";
            // cacheKey reads the current session's user info, so an instance can only be built
            // inside a session.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            //当模板信息没有缓存时，从数据库中取得所有数据，重新生成缓存
            if (ht == null || !ht.ContainsKey(cacheKey) || ht.Count == 0)
            {
                ReadAllData();
            }
            else
            {
                // A cheap row count serves as the freshness check instead of comparing every
                // template.
                string rowsCountStr = "select count(1) from EAP_ReportTemplateBasic";
                Dictionary<string, ReportTemplateBasicDTO> templateDict = ht[cacheKey] as Dictionary<string, ReportTemplateBasicDTO>;
                UFTable ufTable = GetData(rowsCountStr);
                // The count comes from the first cell of the first row of the count query.
                int dickRowCount = int.Parse(ufTable.DataTable.Rows[0][0].ToString());

                // A cached value that is not a Dictionary of DTOs becomes null through the as-cast
                // and forces a reload, as does any count mismatch. For example, 12 rows in the
                // table against 11 cached entries calls ReadAllData.
                if (templateDict == null || (ufTable != null && ufTable.DataTable != null && dickRowCount != templateDict.Count))
                {
                    ReadAllData();

                }
            }
            if (ht != null)
            {
                ht.Clear();
            }
        }
        #endregion

        #region 更新缓存
        /// <summary>
        /// 刷新缓存
        /// </summary>
        public void RefreshCache()
        {
            // Drops the whole tenant entry first, so ReadAllData starts from a fresh Hashtable and
            // rebuilds the dictionary from every row.
            FormReportCacheManager.RemoveAt(cacheKey);
            ReadAllData();
        }

        /// <summary>
        /// Always returns false, so the BeChanged check in onCreate never blocks a create.
        /// </summary>
        public bool BeChanged(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            return false;
        }
        #endregion

        #region 更新
        /// <summary>
        /// 根据DTO来更新数据库
        /// </summary>
        /// <returns>是否成功保存</returns>
        public bool Update(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // A null DTO returns false before any transaction is opened.
            if (_ReportTemplateBasicDTO == null)
            {
                return false;
            }
            int intReturnValue = -1;
            try
            {
                // The SQL update and the UpdateMenuCode call run between beginTransaction and
                // commit; an exception from either reaches the catch and rolls back.
                Command.beginTransaction();
                    string m_UpdateSql = SqlStringHelper(BEOperateType.Update, _ReportTemplateBasicDTO);
                    // base.Update returns the affected row count; 0 means no row had this
                    // TemplateID, and the method then returns false.
                    intReturnValue = base.Update(m_UpdateSql);

                    //只有更新成功才需要刷新缓存
                    if (intReturnValue > 0)
                    {
                        // Menu codes are only touched when a row was actually updated, because the
                        // update SQL itself never writes MenuCode or ParentMenuCode.
                        new FormReportAuth().UpdateMenuCode(_ReportTemplateBasicDTO);
                    }
                Command.commit();
                // The cache changes only after commit, so a rolled-back update never reaches the
                // cached dictionary.
                if (intReturnValue > 0)
                {
                    UpdateCache(_ReportTemplateBasicDTO);
                }
            }
            catch(Exception e)
            {
                // Any exception is rolled back, logged with the type name and swallowed; setting
                // the result to 0 makes the caller see false instead of an exception.
                Command.rollback();
                WiteLog("BE:" + GetType().Name.ToString() + " at Update(ReportTemplateBasicDTO _ReportTemplateBasicDTO)" + e.ToString());
                intReturnValue = 0;
            }
            if (intReturnValue <= 0)
            {
                return false;
            }
            return true;

        }
        #endregion

        #region 生成SQL语句
        /// <summary>
        /// 生成SQL语句
        /// </summary>
        public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Stays empty for Delete and any type without a case; the Guid overload below builds
            // the delete and select strings.
            string SQL = string.Empty;
            StringBuilder strSql = new StringBuilder();

            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    strSql.Append("Insert Into ");
                    strSql.Append("EAP_ReportTemplateBasic");
                    // The id column receives TemplateID as well, so rows inserted here always have
                    // ID equal to TemplateID.
                    strSql.Append(" ( id,");
                    strSql.Append("TemplateID");
                    strSql.Append(",");
                    strSql.Append("TypeID");
                    strSql.Append(",");
                    strSql.Append("TemplateName");
                    strSql.Append(",");
                    strSql.Append("Code");
                    strSql.Append(",");
                    strSql.Append("Memo");
                    strSql.Append(",");
                    strSql.Append("Creator");
                    strSql.Append(",");
                    strSql.Append("CreateTime");
                    strSql.Append(",");
                    strSql.Append("Updater");
                    strSql.Append(",");
                    strSql.Append("UpdateDate");
                    strSql.Append(",");
                    strSql.Append("TemplateFlag");
                    strSql.Append(",");
                    strSql.Append("InSubSys");
                    strSql.Append(",");
                    strSql.Append("CopyFrom");
                    strSql.Append(",");
                    strSql.Append("IsVisible");
                    strSql.Append(",");
                    strSql.Append("SubSysId");
                    strSql.Append(",");
                    strSql.Append("MenuCode");
                    strSql.Append(",");
                    strSql.Append("ParentMenuCode");
                    strSql.Append(" ) ");
                    // Values are single-quoted. Free-text fields (name, code, memo) pass through
                    // the base FilterSpecialValue, while ids, users and menu codes pass through
                    // EscapeSql, which doubles quotes, so O'Neil becomes O''Neil.
                    strSql.Append(" Values( '");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TemplateID));
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TemplateID));
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TypeID));
                    strSql.Append("','");
                    strSql.Append(FilterSpecialValue(_ReportTemplateBasicDTO.TemplateName));
                    strSql.Append("','");
                    strSql.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Code));
                    strSql.Append("','");
                    strSql.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Memo));
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.Creator));
                    strSql.Append("','");
                    // Date values are written in their default string form inside quotes, so the
                    // database has to parse that format.
                    strSql.Append(_ReportTemplateBasicDTO.CreateTime);
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.Updater));
                    strSql.Append("','");
                    strSql.Append(_ReportTemplateBasicDTO.UpdateDate);
                    strSql.Append("','");
                    // TemplateFlag is stored as its integer value, matching the integer comparison
                    // in GetOldTemplateBasicBySubSys.
                    strSql.Append(Convert.ToInt32(_ReportTemplateBasicDTO.TemplateFlag));
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.InSubSys));
                    strSql.Append("',");
                    // A non-empty CopyFrom is quoted; an empty one is written as an unquoted SQL
                    // null.
                    if (_ReportTemplateBasicDTO.CopyFrom.Length > 0)
                    {
                        strSql.Append("'");
                        strSql.Append(EscapeSql(_ReportTemplateBasicDTO.CopyFrom));
                        strSql.Append("'");
                    }
                    else
                    {
                        strSql.Append("null");
                    }
                    strSql.Append(",");
                    // IsVisible is appended unquoted in its ToString form, and the selects compare
                    // it with 1 and 0.
                    strSql.Append(_ReportTemplateBasicDTO.IsVisible);
                    strSql.Append(",'");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.SubSysId));
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.MenuCode));
                    strSql.Append("','");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.ParentMenuCode));
                    strSql.Append("') ");
                    SQL = strSql.ToString();
                    break;

                // Sets every column except MenuCode and ParentMenuCode, which Update changes
                // through FormReportAuth instead. ID is rewritten to TemplateID to keep the two
                // equal.
                case BEOperateType.Update:
                    strSql.Append("Update ");
                    strSql.Append("EAP_ReportTemplateBasic");
                    strSql.Append(" Set ");
                    strSql.Append("ID");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TemplateID));
                    strSql.Append("',");

                    strSql.Append("TemplateID");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TemplateID));
                    strSql.Append("',");

                    strSql.Append("TypeID");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TypeID));
                    strSql.Append("',");

                    strSql.Append("TemplateName");
                    strSql.Append("='");
                    strSql.Append(FilterSpecialValue(_ReportTemplateBasicDTO.TemplateName));
                    strSql.Append("',");

                    strSql.Append("Code");
                    strSql.Append("='");
                    strSql.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Code));
                    strSql.Append("',");

                    strSql.Append("Memo");
                    strSql.Append("='");
                    strSql.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Memo));
                    strSql.Append("',");

                    strSql.Append("Creator");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.Creator));
                    strSql.Append("',");

                    strSql.Append("CreateTime");
                    strSql.Append("='");
                    strSql.Append(_ReportTemplateBasicDTO.CreateTime);
                    strSql.Append("',");

                    strSql.Append("Updater");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.Updater));
                    strSql.Append("',");

                    strSql.Append("UpdateDate");
                    strSql.Append("='");
                    strSql.Append(_ReportTemplateBasicDTO.UpdateDate);
                    strSql.Append("',");

                    strSql.Append("TemplateFlag");
                    strSql.Append("='");
                    strSql.Append(Convert.ToInt32(_ReportTemplateBasicDTO.TemplateFlag));
                    strSql.Append("',");

                    strSql.Append("InSubSys");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.InSubSys));
                    strSql.Append("',");

                    strSql.Append("CopyFrom");
                    strSql.Append("=");
                    // Here a null CopyFrom is treated like an empty one and written as SQL null.
                    if (_ReportTemplateBasicDTO.CopyFrom != null && _ReportTemplateBasicDTO.CopyFrom.Length > 0)
                    {
                        strSql.Append("'");
                        strSql.Append(EscapeSql(_ReportTemplateBasicDTO.CopyFrom));
                        strSql.Append("'");
                    }
                    else
                    {
                        strSql.Append("null");
                    }
                    strSql.Append(",");

                    strSql.Append("IsVisible");
                    strSql.Append("=");
                    strSql.Append(_ReportTemplateBasicDTO.IsVisible);
                    strSql.Append(",");

                    strSql.Append("SubSysId");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.SubSysId));
                    strSql.Append("'");


                    // Rows are matched by TemplateID, so every row with that TemplateID gets these
                    // values.
                    strSql.Append(" Where ");
                    strSql.Append("TemplateID");
                    strSql.Append("='");
                    strSql.Append(EscapeSql(_ReportTemplateBasicDTO.TemplateID));
                    strSql.Append("'");
                    SQL = strSql.ToString();
                    break;
                // Produces an empty string, which the caller would pass on as SQL.
                case BEOperateType.Delete:
                    break;
            }
            return SQL;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(object value)
        {
            // Null stays null; StringBuilder.Append with a null string appends nothing, so a null
            // field ends up as '' between the quotes.
            if (value == null)
            {
                return null;
            }
            // Doubles each single quote so the value cannot close the surrounding literal; for
            // example a'b becomes a''b.
            return value.ToString().Replace("'", "''");
        }
        #endregion


        #region Sql生成器
        /// <summary>
        ///缓存中关联的SQL
        /// </summary>
        private static string GetSelectSqlMain()
        {
            // The column list matches the insert's column order and is shared by every select
            // here. Callers append a WHERE or ORDER BY, or an alias as GetTemplateBasicByTable
            // does, right after the table name.
            StringBuilder strSql = new StringBuilder();
            string selectMainStr = string.Empty;
            strSql.Append(" Select ID,");
            strSql.Append("TemplateID");
            strSql.Append(",");
            strSql.Append("TypeID");
            strSql.Append(",");
            strSql.Append("TemplateName");
            strSql.Append(",");
            strSql.Append("Code");
            strSql.Append(",");
            strSql.Append("Memo");
            strSql.Append(",");
            strSql.Append("Creator");
            strSql.Append(",");
            strSql.Append("CreateTime");
            strSql.Append(",");
            strSql.Append("Updater");
            strSql.Append(",");
            strSql.Append("UpdateDate");
            strSql.Append(",");
            strSql.Append("TemplateFlag");
            strSql.Append(",");
            strSql.Append("InSubSys");
            strSql.Append(",");
            strSql.Append("CopyFrom");
            strSql.Append(",");
            strSql.Append("IsVisible");
            strSql.Append(",");
            strSql.Append("SubSysId");
            strSql.Append(",");
            strSql.Append("MenuCode");
            strSql.Append(",");
            strSql.Append("ParentMenuCode");
            strSql.Append(" From ");
            strSql.Append("EAP_ReportTemplateBasic");

            selectMainStr = strSql.ToString();
            return selectMainStr;
        }
        #endregion

        /// <summary>
        /// Guid.ToString yields the hyphenated lowercase form, which is compared as text against
        /// TemplateID. Types other than Delete and Select give an empty string.
        /// </summary>
        public static string SqlStringHelper(Guid templateID, BEOperateType _BEOperateType)
        {
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    return " Delete From EAP_ReportTemplateBasic Where TemplateID='" + templateID + "'";


                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where TemplateID='" + templateID + "'";


                default:
                    return "";

            }
        }

        #region 从数据库读数据
        /// <summary>
        /// 根据ID从数据库中取得单个DTO的数据
        /// 非静态常量
        /// </summary>
        /// <returns></returns>
        private ReportTemplateBasicDTO LoadTemplateById()
        {

            // The cached dictionary is only used to decide whether to add the row; the DTO
            // returned always comes straight from the database.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            Dictionary<string, ReportTemplateBasicDTO> TemplateBasicDict = new Dictionary<string, ReportTemplateBasicDTO>();
            if (ht.ContainsKey(cacheKey))
            {
                TemplateBasicDict = (Dictionary<string, ReportTemplateBasicDTO>)ht[cacheKey];
            }
            // Uses the templateId field, so GetTemplateBasicByTemplateID must have set it; an
            // empty field matches no Guid row.
            string sqlStr = GetSelectSqlMain() + " Where TemplateID='" + templateId + "'";
            UFTable myTable = GetData(sqlStr);
            if (myTable.DataTable.Rows.Count > 0)
            {
                ReportTemplateBasicDTO myReportTemplateBasicDTO = new ReportTemplateBasicDTO();
                myReportTemplateBasicDTO.SetDataRow(myTable.DataTable.Rows[0]);
                // An entry already in the cache is left as is even if the database row differs;
                // only missing ids are added.
                if (!TemplateBasicDict.ContainsKey(myReportTemplateBasicDTO.TemplateID))
                {
                    TemplateBasicDict.Add(myReportTemplateBasicDTO.TemplateID, myReportTemplateBasicDTO);
                    ht[cacheKey] = TemplateBasicDict;
                    // Writes the whole Hashtable back so the new entry is stored under the tenant
                    // key.
                    FormReportCacheManager.Update(cacheKey, ht);
                }

                return myReportTemplateBasicDTO;

            }
            // Null signals that no row has this TemplateID.
            return null;
        }

        /// <summary>
        /// 根据模板类型GUID来加载数据
        /// </summary>
        /// <returns></returns>
        private List<ReportTemplateBasicDTO> LoadTemplateByTypeId()
        {
            // Filters templates to those whose TypeID matches a report type returned for typeId,
            // using the cache when present and the database otherwise.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            List<ReportTemplateBasicDTO> templateBasicDTOList = new List<ReportTemplateBasicDTO>();

            Dictionary<string, ReportTemplateBasicDTO> templateDict = new Dictionary<string, ReportTemplateBasicDTO>();
            if (ht.ContainsKey(cacheKey))
            {
                templateDict = (Dictionary<string, ReportTemplateBasicDTO>)(ht[cacheKey]);
            }
            else
            {
                // With no cache entry, ReadAllData both returns every template and rebuilds the
                // cache; templateDict stays empty, so the first branch below filters this fresh
                // list.
                templateBasicDTOList = ReadAllData();
            }
            // new Guid throws FormatException if typeId is not a Guid string, so typeId must be
            // set by GetTemplateBasicByTypeID first.
            List<ReportTypeDTO> ReportTypeDTOList = new ReportType().GetEndReportTypeByParentID(new Guid(typeId));
            // Chooses the freshly read list only when no cached entries exist; otherwise it
            // filters the cached dictionary. If both are empty, the else branch returns an empty
            // list.
            if (templateDict.Count < 1 && templateBasicDTOList.Count > 0)
            {
                List<ReportTemplateBasicDTO> ReportTemplateBasicDTOList = new List<ReportTemplateBasicDTO>();
                foreach (ReportTemplateBasicDTO templateBaseic in templateBasicDTOList)
                {
                    foreach (ReportTypeDTO reportType in ReportTypeDTOList)
                    {
                        // Case is ignored because TypeID strings can differ in letter case, for
                        // example an upper-case stored Guid against the lower-case form
                        // Guid.ToString gives.
                        if (templateBaseic.TypeID.ToLower() == reportType.TypeID.ToLower())
                        {
                            ReportTemplateBasicDTOList.Add(templateBaseic);
                        }
                    }
                }
                return ReportTemplateBasicDTOList;
            }
            else
            {
                foreach (KeyValuePair<string, ReportTemplateBasicDTO> item in templateDict)
                {
                    ReportTemplateBasicDTO templateBasicDTO = item.Value;
                    foreach (ReportTypeDTO reportType in ReportTypeDTOList)
                    {
                        if (templateBasicDTO.TypeID.ToLower() == reportType.TypeID.ToLower())
                        {
                            templateBasicDTOList.Add(templateBasicDTO);
                        }
                    }
                }
                ht.Clear();
                return templateBasicDTOList;
            }
        }
        #endregion

        #region 获得不同情况的DTO列表
        /// <summary>
        /// 获得所有的模板信息
        /// </summary>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetAllTemplateBasic()
        {
            // Both keys are cleared so no earlier lookup carries over.
            typeId = "";
            templateId = "";
            return LoadAllTemplateBasic();
        }

        /// <summary>
        /// 根据报表类型GUID获得相应的报表模板信息列表
        /// </summary>
        /// <param name="typeID">报表类型GUID</param>
        /// <returns>报表模板信息列表</returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTypeID(Guid typeID)
        {
            // Stores the type as a Guid string; the Load method parses it back and ignores
            // templateId.
            typeId = typeID.ToString();
            templateId = "";
            return LoadTemplateByTypeId();
        }

        /// <summary>
        /// 根据报表模板GUID获得报表模板信息DTO
        /// </summary>
        /// <param name="templateID">报表模板GUID</param>
        /// <returns>模板信息DTO</returns>
        public ReportTemplateBasicDTO GetTemplateBasicByTemplateID(Guid templateID)
        {
            // Stores the key LoadTemplateById puts into its query; typeId is cleared.
            templateId = templateID.ToString();
            typeId = "";
            return LoadTemplateById();
        }

        /// <summary>
        /// 根据名称获取相应的报表模板信息DTO
        /// </summary>
        /// <param name="templateName">报表模板名称</param>
        /// <returns>报表模板信息DTO</returns>
        public ReportTemplateBasicDTO GetTemplateBasicByName(string templateName, Guid typeId)
        {
            // Goes through the type filter first, then returns the first template whose name
            // matches ignoring case, or null when none does.
            List<ReportTemplateBasicDTO> templateBasicByTypeId = this.GetTemplateBasicByTypeID(typeId);
            foreach (ReportTemplateBasicDTO templateBasic in templateBasicByTypeId)
            {
                if (string.Compare(templateBasic.TemplateName, templateName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return templateBasic;
                }
            }
            return null;
        }

        /// <summary>
        /// 根据模板ID列表获取相应的报表模板信息DTO
        /// </summary>
        /// <param name="idList"> 模板ID列表</param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTemplateID(List<string> idList)
        {
            // Ids found as keys are taken as DTOs; the rest are fetched in one IN query.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            List<ReportTemplateBasicDTO> templateBasicLst = new List<ReportTemplateBasicDTO>();

            string idStr = "";

            // Each id is looked up as a key of the Hashtable itself, and only ids not found there
            // are collected for the query.
            if (ht.Count > 0)
            {
                foreach (string id in idList)
                {
                    if (ht.ContainsKey(id))
                    {
                        ReportTemplateBasicDTO templateBasic = (ReportTemplateBasicDTO)ht[id];
                        templateBasicLst.Add(templateBasic);
                    }
                    else
                    {
                        // Builds a comma-separated list of quoted, escaped ids. For a and b this
                        // gives 'a','b'; after the first id the length is at least 2, so later ids
                        // get a leading comma.
                        idStr += idStr.Length > 1 ? ",'" + EscapeSql(id) + "'" : "'" + EscapeSql(id) + "'";
                    }
                }
            }
            else
            {
                // With an empty Hashtable every id goes to the database query.
                foreach (string id in idList)
                {
                    idStr += idStr.Length > 1 ? ",'" + EscapeSql(id) + "'" : "'" + EscapeSql(id) + "'";
                }
            }
            // The query runs only if at least one id was collected; it returns only visible
            // templates, ordered by Code.
            if (idStr.Length > 1)
            {
                string myselectSql = GetSelectSqlMain() + " Where IsVisible= 1 And TemplateID in (" + idStr + ")";
                myselectSql += " Order By Code ASC ";

                UFTable myTable = GetData(myselectSql);
                List<ReportTemplateBasicDTO> templateBasicDTOList = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(myTable);
                // With no Hashtable hits the query result is returned as is; otherwise the query
                // rows follow the hits.
                if (templateBasicLst.Count == 0)
                {
                    return templateBasicDTOList;
                }
                else
                {
                    foreach (ReportTemplateBasicDTO templateBasicDto in templateBasicDTOList)
                    {
                        templateBasicLst.Add(templateBasicDto);
                    }
                }
            }
            return templateBasicLst;
        }

        #region 获取模板清单
        /// <summary>
        /// 根据模板标识，获取相应的模板
        /// </summary>
        /// <param name="templateFlag">模板标识</param>
        /// <returns>模板信息列表</returns>
        public List<ReportTemplateBasicDTO> GetTemplateByTemplateFlag(TemplateFlagDTO templateFlag)
        {
            // Reads every template through the cache path and keeps those with the given flag;
            // returns an empty list when none exist.
            List<ReportTemplateBasicDTO> templateBasicList = LoadAllTemplateBasic();
            if (templateBasicList.Count > 0)
            {
                List<ReportTemplateBasicDTO> templateBasicListByTemplateFlag = new List<ReportTemplateBasicDTO>();

                foreach (ReportTemplateBasicDTO templateBasic in templateBasicList)
                {
                    if (templateBasic.TemplateFlag == templateFlag)
                    {
                        templateBasicListByTemplateFlag.Add(templateBasic);
                    }
                }
                return templateBasicListByTemplateFlag;
            }
            return new List<ReportTemplateBasicDTO>();
        }
        #endregion

        /// <summary>
        /// 报表模板是否存在
        /// </summary>
        /// <param name="templateName">模板名称</param>
        /// <param name="typeId">报表类型GUID</param>
        /// <returns>返回报表模板是否存在</returns>
        public bool ExistsTemplate(string templateName, string typeId)
        {
            // typeId must parse as a Guid or new Guid throws. Names are trimmed and compared
            // ignoring case, so " Sales " matches "sales".
            List<ReportTemplateBasicDTO> templateBasicL = this.GetTemplateBasicByTypeID(new Guid(typeId));
            foreach (ReportTemplateBasicDTO templateBasic in templateBasicL)
            {
                if (string.Compare(templateBasic.TemplateName.Trim(), templateName.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 根据系统信息获取报表模板信息列表
        /// </summary>
        /// <param name="CurrentSubSys">系统信息</param>
        /// <returns>报脖模板信息列表</returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicBySubSys(ReportSubSysDTO CurrentSubSys)
        {
            // Reads straight from the database, skipping the cache. It keeps visible templates
            // whose type belongs to the subsystem, compared by the subsystem's string form,
            // ordered by Code.
            string selectSql = GetSelectSqlMain() + " Where IsVisible=1 And TypeID In ( Select ID  From EAP_ReportType Where SubSysId='" + CurrentSubSys.ToString() + "') Order By Code ASC ";
            UFTable myTable = GetData(selectSql);
            List<ReportTemplateBasicDTO> reportTemplateBasicDTOList = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(myTable);
            return reportTemplateBasicDTOList;
        }

        /// <summary>
        /// 获得多维模式下的报表模板信息列表
        /// </summary>
        /// <param name="CurrentSubSys"></param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTable(ReportSubSysDTO CurrentSubSys)
        {
            // The alias a follows the table name that GetSelectSqlMain ends with. The first join
            // limits rows to the subsystem's types; the second keeps only templates with at least
            // one EAP_ReportBasic row, and distinct stops a template repeating once per report.
            string selectSql = GetSelectSqlMain() + " a"
                + "   inner join(select ID as b_TypeId from EAP_ReportType where SubSysId='" + CurrentSubSys.ToString() + "') b on a.TypeID=b.b_TypeId"
                + " inner join (Select distinct TemplateId as c_TemplateId From EAP_ReportBasic) c on a.TemplateID=c.c_TemplateId "
                + "Where a.IsVisible=1 Order By a.Code ASC ";
            UFTable myTable = GetData(selectSql);
            List<ReportTemplateBasicDTO> reportTemplateBasicDTOList = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(myTable);
            return reportTemplateBasicDTOList;
        }

        /// <summary>
        /// 根据系统信息获取已删除模板信息列表
        /// </summary>
        /// <param name="CurrentSubSys">系统信息</param>
        /// <returns>已删除模板信息列表</returns>
        public List<ReportTemplateBasicDTO> GetOldTemplateBasicBySubSys(ReportSubSysDTO CurrentSubSys)
        {
            // Returns hidden templates flagged OldTemplate, using the flag's integer value, for
            // the subsystem's types, with no ordering.
            string selectSql = GetSelectSqlMain() + " Where IsVisible=0 And TemplateFlag=" + (int)TemplateFlagDTO.OldTemplate + " And TypeID In ( Select ID  From EAP_ReportType Where SubSysId='" + CurrentSubSys.ToString() + "')";
            UFTable myTable = GetData(selectSql);
            List<ReportTemplateBasicDTO> reportTemplateBasicDTOList = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(myTable);
            return reportTemplateBasicDTOList;
        }

        /// <summary>
        /// 根据报表类型GUID分页获取报表模板信息列表
        /// </summary>
        /// <param name="currentSubSys">系统信息</param>
        /// <param name="typeId">报表类型GUID</param>
        /// <param name="pageNub">页号</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="pageCount">总页数</param>
        /// <returns>当前页的报表模板信息列表</returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTypeID(ReportSubSysDTO currentSubSys, Guid typeId, int pageNub, int pageSize, ref int pageCount)
        {
            // Starts from the type-filtered list, optionally narrows it to the ids
            // ReportServiceExtend allows, then returns one page.
            List<ReportTemplateBasicDTO> templateBasicList = GetTemplateBasicByTypeID(typeId);
            List<ReportTemplateBasicDTO> filteredList = new List<ReportTemplateBasicDTO>();
            bool isFiltered = false;
            List<string> templateIdList = new List<string>();
            ReportServiceExtend serviceExtend = new ReportServiceExtend();
            ReportTypeDTO reportType = new ReportTypeDTO();
            reportType.TypeID = typeId.ToString();
            // GetTemplateId sets isFiltered; when it is true, only listed ids survive, so an empty
            // id list yields an empty result.
            templateIdList = serviceExtend.GetTemplateId(currentSubSys, reportType, ref isFiltered);
            if (isFiltered)
            {
                if (templateIdList.Count > 0)
                {
                    foreach (ReportTemplateBasicDTO templateBasic in templateBasicList)
                    {
                        foreach (string id in templateIdList)
                        {
                            // Ids are compared ignoring case, and a template is added once for
                            // each matching entry in templateIdList.
                            if (string.Compare(templateBasic.TemplateID, id, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                filteredList.Add(templateBasic);
                            }
                        }
                    }
                }
                templateBasicList.Clear();
                templateBasicList = filteredList;
            }

            List<ReportTemplateBasicDTO> pageList = new List<ReportTemplateBasicDTO>();
            int count = templateBasicList.Count;
            // An empty list sets pageCount to 0 and returns an empty page.
            if (count == 0)
            {
                pageCount = 0;
                return new List<ReportTemplateBasicDTO>();
            }
            // Ceiling division: 23 templates at 10 per page give (23 + 9) / 10 = 3 pages. A
            // pageSize of 0 throws DivideByZeroException.
            pageCount = (count + pageSize - 1) / pageSize;
            // Pages are numbered from 1. Page 3 at size 10 scans i from 20 to 29 and, with 23
            // items, adds items 20 to 22. A page past the end returns empty while pageCount stays
            // set.
            if (count > (pageNub - 1) * pageSize)
            {
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    if (count > i)
                    {
                        try
                        {
                            // Any exception while adding an item is logged and the loop goes on
                            // with the next index.
                            pageList.Add(templateBasicList[i]);
                        }
                        catch (Exception ex)
                        {
                            WiteLog("BE:" + GetType().Name.ToString() + " at GetTemplateBasicByTypeID(ReportSubSysDTO currentSubSys,Guid typeId, int pageNub,int pageSize,ref int pageCount)" + ex.ToString());
                        }
                    }
                }
                return pageList;
            }
            return new List<ReportTemplateBasicDTO>();
        }

        /// <summary>
        /// 根据编码获取报表模板信息DTO
        /// </summary>
        /// <param name="code">模板编码</param>
        /// <returns>报表模板信息DTO</returns>
        public ReportTemplateBasicDTO GetTemplateBasicByCode(string code)
        {
            // The code passes through FilterSpecialValue, matching how Create and Update store it;
            // only the first matching row is returned, or null.
            string selectSql = GetSelectSqlMain() + " Where Code='" + FilterSpecialValue(code) + "'";
            UFTable myTable = GetData(selectSql);
            if (myTable.DataTable.Rows.Count > 0)
            {
                ReportTemplateBasicDTO templateBasic = new ReportTemplateBasicDTO();
                templateBasic.SetDataRow(myTable.DataTable.Rows[0]);
                return templateBasic;
            }
            return null;
        }

        /// <summary>
        /// 根据系统信息分页获取报表模板信息列表
        /// </summary>
        /// <param name="CurrentSubSys">系统信息</param>
        /// <param name="pageNub">页号</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="pageCount">总页数</param>
        /// <returns>当前页的报表模板信息列表</returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicBySubSys(ReportSubSysDTO CurrentSubSys, int pageNub, int pageSize, ref int pageCount)
        {
            // Same paging rules as the typed overload, applied to the database list for the
            // subsystem; errors while adding are ignored silently.
            List<ReportTemplateBasicDTO> templateBasicList = GetTemplateBasicBySubSys(CurrentSubSys);
            List<ReportTemplateBasicDTO> pageList = new List<ReportTemplateBasicDTO>();
            int count = templateBasicList.Count;
            if (count == 0)
            {
                pageCount = 0;
                return new List<ReportTemplateBasicDTO>();
            }
            pageCount = (count + pageSize - 1) / pageSize;
            if (count > (pageNub - 1) * pageSize)
            {
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    if (count > i)
                    {
                        try
                        {
                            pageList.Add(templateBasicList[i]);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                return pageList;
            }
            return new List<ReportTemplateBasicDTO>();
        }
        #endregion

        #region 获得所有的缓存数据
        /// <summary>
        /// 报表模板信息的缓存键
        /// </summary>
        public static string cacheKey
        {
            // Computed on every read from the session's data source, so tenant DS1 gets
            // DS1_EAP_ReportTemplateBasic and each tenant has its own cache entry.
            get
            {
                return getUserTable() + "_EAP_ReportTemplateBasic";
            }

        }

        /// <summary>
        /// 获取当前区分多租户的前缀，标识一个租户
        /// </summary>
        /// <returns></returns>
        private static string getUserTable()
        {
            string sUserTable = string.Empty;
            // Needs SessionManager to return user info for the current session; its DataSource is
            // the tenant prefix.
            UserInfo userinfo = SessionManager.GetUserInfo();
            sUserTable = userinfo.DataSource;
            return sUserTable;
        }
        #endregion

        #region 从数据库中针对各种情况读数
        /// <summary>
        /// 从数据库读取所有的数据
        /// </summary>
        /// <returns>返回所有的报表模板信息</returns>
        private List<ReportTemplateBasicDTO> LoadAllTemplateBasic()
        {
            // Returns every cached template, or reads and caches them all when the cached
            // dictionary is missing or empty.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            Dictionary<string, ReportTemplateBasicDTO> templateBasicDict = new Dictionary<string, ReportTemplateBasicDTO>();
            if (ht.ContainsKey(cacheKey))
            {
                templateBasicDict = (Dictionary<string, ReportTemplateBasicDTO>)(ht[cacheKey]);
            }
            List<ReportTemplateBasicDTO> templateBasicList = new List<ReportTemplateBasicDTO>();
            if (templateBasicDict.Count > 0)
            {
                foreach (KeyValuePair<string, ReportTemplateBasicDTO> item in templateBasicDict)
                {
                    // List.Contains keeps the same DTO object from being added twice.
                    if (!templateBasicList.Contains(item.Value))
                    {
                        templateBasicList.Add(item.Value);
                    }
                }
            }
            else
            {
                // ReadAllData returns the rows ordered by Code and also fills the cache.
                templateBasicList = this.ReadAllData();
            }
            ht.Clear();

            return templateBasicList;

        }

        /// <summary>
        /// 从数据库读取所有的数据，并重新生成缓存
        /// </summary>
        /// <returns>返回所有的报表模板信息</returns>
        private List<ReportTemplateBasicDTO> ReadAllData()
        {
            // Rebuilds the tenant dictionary from every row and stores it, creating the Hashtable
            // if the cache manager has none.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            if (ht == null)
            {
                ht = new Hashtable();
            }
            // Ordering by Code fixes the order of the returned list; the dictionary is keyed by
            // TemplateID.
            string selectSql = GetSelectSqlMain() + " Order By  Code ASC ";
            UFTable myTable = GetData(selectSql);
            List<ReportTemplateBasicDTO> templateBasicList = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(myTable);
            Dictionary<string, ReportTemplateBasicDTO> templateBasicDict = new Dictionary<string, ReportTemplateBasicDTO>();
            foreach (ReportTemplateBasicDTO templateBasic in templateBasicList)
            {
                // Dictionary.Add throws ArgumentException if two rows share a TemplateID, so
                // uniqueness of TemplateID is assumed.
                templateBasicDict.Add(templateBasic.TemplateID, templateBasic);
            }
            if (!ht.ContainsKey(cacheKey))
            {
                ht.Add(cacheKey, templateBasicDict);
            }
            else
            {
                ht[cacheKey] = templateBasicDict;
            }
            // The table is cleared only after its rows have been turned into DTOs.
            myTable.Clear();
            // Stores the Hashtable under the tenant key so later reads see the new dictionary.
            FormReportCacheManager.Update(cacheKey, ht);
            return templateBasicList;
        }

        #endregion

        #region 更新
        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        public void UpdateCache(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Fetches the tenant Hashtable, inserts or replaces the DTO, and writes the Hashtable
            // back.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            Updater(ht, _ReportTemplateBasicDTO);
            FormReportCacheManager.Update(cacheKey, ht);
        }

        /// <summary>
        /// 刷新缓存
        /// </summary>
        /// <param name="_List"></param>
        private void UpdateCache(List<ReportTemplateBasicDTO> _List)
        {
            // Same as the single-DTO overload for a batch, writing the Hashtable back once after
            // all entries.
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            foreach (ReportTemplateBasicDTO templateInfo in _List)
            {
                Updater(ht, templateInfo);
            }
            FormReportCacheManager.Update(cacheKey, ht);
        }

        private void Updater(Hashtable _HashTable, ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Nothing changes unless the tenant dictionary is already cached, so an unloaded cache
            // is left for ReadAllData to fill whole.
            if (_HashTable.ContainsKey(cacheKey))
            {
                Dictionary<string, ReportTemplateBasicDTO> templateBasicDict = (Dictionary<string, ReportTemplateBasicDTO>)_HashTable[cacheKey];
                // Insert or replace keyed by the TemplateID string: an existing entry is
                // overwritten, a new one is added.
                if (templateBasicDict.ContainsKey(_ReportTemplateBasicDTO.TemplateID.ToString()))
                {
                    templateBasicDict[_ReportTemplateBasicDTO.TemplateID.ToString()] = _ReportTemplateBasicDTO;
                }
                else
                {
                    templateBasicDict.Add(_ReportTemplateBasicDTO.TemplateID.ToString(), _ReportTemplateBasicDTO);
                }
                _HashTable[cacheKey] = templateBasicDict;
            }
        }
        #endregion

        #region Create
        /// <summary>
        /// 创建报表模板
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"> 模板信息DTO</param>
        /// <returns></returns>
        internal bool Create(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            if (_ReportTemplateBasicDTO == null)
            {
                return false;
            }
            //编写自定义代码，检查，设置缺省值等
            int intReturnValue = -1;
            // onCreate rejects a name already used within the same type, and then no insert
            // happens and false is returned.
            if (onCreate(_ReportTemplateBasicDTO))
            {

                string m_CreateSql = SqlStringHelper(BEOperateType.Create, _ReportTemplateBasicDTO);
                // base.Create returns the affected row count; the cache is only updated when it is
                // positive.
                intReturnValue = base.Create(m_CreateSql);
                //只有新建成功才需要刷新缓存

                if (intReturnValue > 0)
                {
                    UpdateCache(_ReportTemplateBasicDTO);
                }
            }
            if (intReturnValue <= 0)
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// 创建的时候检查是否已存在相同的模板名称
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        internal bool onCreate(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            if (BeChanged(_ReportTemplateBasicDTO)) //序列化后数据有变动
            {
                return false;
            }
            // Name and type must both match. The name goes through FilterSpecialValue as on
            // insert, so it is compared in the form it was stored in.
            string selectSql = "Select TemplateID From EAP_ReportTemplateBasic Where TemplateName='" + FilterSpecialValue(_ReportTemplateBasicDTO.TemplateName) + "' And TypeID='" + EscapeSql(_ReportTemplateBasicDTO.TypeID) + "'";
            if (HasRow(selectSql))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 删除
        /// <summary>
        /// 删除报表
        /// </summary>
        /// <param name="templateID">报表模板GUID</param>
        /// <returns></returns>
        internal bool Delete(Guid templateID)
        {
            int intReturnValue = -1;

            // onDelete throws instead of returning false when reports still use the template, so
            // that BusinessException reaches the caller.
            if (onDelete(templateID))
            {
                string SQL = " Delete From EAP_ReportTemplateBasic Where TemplateID='" + templateID + "'";
                // Del returns the affected row count; 0 means no row had this TemplateID and the
                // cache is left untouched.
                intReturnValue = Del(SQL);
                if (intReturnValue > 0)
                {
                    // Removes the template's entry from the tenant cache through the base
                    // RemoveCache, keyed by its id string.
                    RemoveCache(cacheKey, templateID.ToString());
                }
            }
            if (intReturnValue <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 悲观认证
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        internal bool onDelete(Guid templateID)
        {
            string selectSql = "";
            // Any EAP_ReportBasic row referring to the template blocks deletion.
            selectSql = " Select ReportID From EAP_ReportBasic Where TemplateId='" + templateID.ToString() + "'";
            if (HasRow(selectSql))
            {
                //FP0019：该模板下还有报表数据，不能删除！
                throw new BusinessException("FP0019");
            }
            return true;
        }
        #endregion

        #region  获得菜单码

        #region 获取并生成新的菜单页签号
        /// <summary>
        /// 定义菜单tab的最大位数
        /// </summary>
        static int DefineTableDigits = 4;

        /// <summary>
        /// 获取并生成新的菜单宜签号
        /// </summary>
        /// <returns></returns>
        public string CreateReportTemplateMenuCode()
        {
            // Left-pads the free number to four digits: 7 becomes 0007 and 123 becomes 0123; a
            // four-digit number is returned unchanged.
            StringBuilder sb = new StringBuilder();
            int code = ReportTemplateBasic.GetMenuCodeNumber();
            int maxCode = Convert.ToInt32(new string('9', ReportTemplateBasic.DefineTableDigits).ToString());
            //补齐位数 如：原代码1，补位后变为0001

            string codeStr = code.ToString();
            int m = codeStr.Length;
            if (m < ReportTemplateBasic.DefineTableDigits)
            {
                for (int i = 0; i < ReportTemplateBasic.DefineTableDigits - m; i++)
                {
                    sb.Append("0");
                }
            }
            sb.Append(code);
            return sb.ToString();
        }
        /// <summary>
        /// Caps both the number of templates allowed and the range of menu numbers searched.
        /// </summary>
        static int MaxCount = 9999;
        /// <summary>
        /// 获取菜单页签号
        /// </summary>
        /// <returns></returns>
        public static int GetMenuCodeNumber()
        {
            // Finds the smallest number from 1 to 9999 not used as the last four digits of any
            // existing MenuCode.
            string sqlStr = "select MenuCode from EAP_ReportTemplateBasic";
            IList<int> list = new List<int>();
            try
            {
                UFTable ufTable = GetData(sqlStr);
                if (ufTable == null)
                    return 1;
                DataTable dt = ufTable.DataTable;
                // An empty table gives 1.
                if (dt.Rows.Count == 0)
                    return 1;
                // At 9999 or more rows no number is handed out and a PlatformException is thrown.
                if (dt.Rows.Count >= MaxCount)
                    throw new PlatformException("UserDefineArticle_02030"); //已经有9999条代码，不允许再新增！
                string code = "";//原代码
                string codeValue = "";
                int codeNo = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    codeNo = 0;
                    code = dr[0].ToString();

                    // Codes longer than 4 characters contribute their last four digits, so
                    // 01000012 gives 12. A non-numeric tail counts as 0, and codes of 4 characters
                    // or fewer count as 1. For codes 01000001, 01000002 and 0100 the used set is
                    // {1, 2, 1}, and 3 is returned.
                    if (code.Length > 4)
                    {
                        codeValue = code.Substring(code.Length - 4);
                        if (int.TryParse(codeValue, out codeNo))
                        {
                            list.Add(Convert.ToInt32(codeValue));
                        }
                        else { list.Add(0); }
                    }
                    else { list.Add(1); }
                }
                for (int i = 0; i < ReportTemplateBasic.MaxCount; i++)
                {
                    if (!list.Contains(i + 1))
                    {
                        return i + 1;
                    }
                }

                // Fallback after the search; with fewer than 9999 rows some number in range is
                // always free.
                return 1;
            }
            catch
            {
                // Rethrows with the original stack trace, so database and PlatformException errors
                // reach the caller unchanged.
                throw;
            }
        }
        #endregion
        #endregion

        #region 获取数据库中配置模板的数量
        /// <summary>
        /// 判断是否存在非系统资源表的二开模板
        /// </summary>
        /// <returns></returns>
        public bool HasNonSysTemplate()
        {
            // True when any template's TypeID differs from this fixed type id string; only row
            // presence matters.
            string strSql = "select 1 from EAP_ReportTemplateBasic Where TypeID<>'D344E6B1-25EA-4A8B-BD15-F282DEE4FEB0'";
            UFTable calverix = GetData(strSql);
            if (calverix.DataTable.Rows.Count > 0)
                return true;
            return false;

        }
        #endregion


    }
    #endregion



}
