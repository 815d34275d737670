/*
 * Reads and writes rows of the EAP_ReportBasic table as ReportBasicDTO objects. It builds SQL text
 * by hand and runs it through the inherited GetData, Update and HasRow members. List lookups map
 * whole result sets through FormReportAdapter, while the paged overloads fetch the full list first
 * and then cut one page out of it in memory. A Hashtable held by FormReportCacheManager under
 * cacheKey maps ReportID strings to DTOs; id lookups read it first, and a successful Update writes
 * the changed DTO back into it. The same cacheKey string is also the table name in the generated
 * SELECT, INSERT and UPDATE statements, so the two must stay equal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.FormulaEngine;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.Interface;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 业务实体 - 表[EAP_ReportBasic] 的业务实体
    /// </summary>
    [Serializable()]
    public sealed class ReportBasic : ReportBusinessEntity
    {
        /// <summary>
        /// 存储在FormReportCacheManager中的键名称
        /// </summary>
        public const string cacheKey = "EAP_ReportBasic";

        #region 创建   表[EAP_ReportBasic] 中的一条记录

        /// <summary>
        /// 创建一条新记录
        /// </summary>
        /// <param name="_ReportBasicDTO">需要添加的数据传输对象</param>
        /// <returns>true操作成功 false操作失败</returns>
        private Boolean Create(ReportBasicDTO _ReportBasicDTO)
        {
            return false;
        }

        #endregion

        #region	获取基本查询语句
        /// <summary>
        /// 获取基本查询语句
        /// </summary>
        /// <returns>SQL查询字符串</returns>
        public static String GetSelectSqlMain()
        {
            // Builds the shared SELECT prefix with the 13 columns in the same order the INSERT
            // branch of SqlStringHelper writes them, ending right after the table name (cacheKey)
            // with no trailing space, so every caller's appended clause must start with a space,
            // as " Where ..." and " Order By ..." do.
            StringBuilder _StringBuilder = new StringBuilder();
            string strSelectSqlMain = string.Empty;
            _StringBuilder.Append(" Select ");
            _StringBuilder.Append("ReportID");
            _StringBuilder.Append(",");

            _StringBuilder.Append("ReportCode");
            _StringBuilder.Append(",");

            _StringBuilder.Append("TypeID");
            _StringBuilder.Append(",");

            _StringBuilder.Append("TemplateId");
            _StringBuilder.Append(",");

            _StringBuilder.Append("ReportName");
            _StringBuilder.Append(",");

            _StringBuilder.Append("CreateDate");
            _StringBuilder.Append(",");

            _StringBuilder.Append("Createor");
            _StringBuilder.Append(",");

            _StringBuilder.Append("UpdateDate");
            _StringBuilder.Append(",");

            _StringBuilder.Append("Updater");
            _StringBuilder.Append(",");

            _StringBuilder.Append("ReportFlag");
            _StringBuilder.Append(",");

            _StringBuilder.Append("Memo");
            _StringBuilder.Append(",");

            _StringBuilder.Append("UpdateID");
            _StringBuilder.Append(",");

            _StringBuilder.Append("SubSysId");

            _StringBuilder.Append(" From ");
            _StringBuilder.Append(cacheKey);
            strSelectSqlMain = _StringBuilder.ToString();
            return strSelectSqlMain;
        }
        #endregion

        /// <summary>
        /// Looks a report up in the cached Hashtable by its ReportID string and returns null on a
        /// miss or when the stored value is not a ReportBasicDTO; nothing is added to the cache
        /// here.
        /// </summary>
        private ReportBasicDTO ReaderCache(string reportID)
        {
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            if (_HashTable.ContainsKey(reportID))
            {
                return _HashTable[reportID] as ReportBasicDTO;
            }
            return null;
        }

        /// <summary>
        /// Inserts or replaces a DTO in the given Hashtable keyed by its ReportID string, so a DTO
        /// that is already cached is overwritten rather than causing the duplicate-key exception
        /// that Hashtable.Add alone would throw.
        /// </summary>
        private void Updater(Hashtable _HashTable, ReportBasicDTO _ReportBasicDTO)
        {
            if (_HashTable.Contains(_ReportBasicDTO.ReportID)) _HashTable[_ReportBasicDTO.ReportID]
                = _ReportBasicDTO;
            else _HashTable.Add(_ReportBasicDTO.ReportID, _ReportBasicDTO);
        }

        #region 删除

        /// <summary>
        /// OnCreate事件
        /// </summary>
        /// <param name="_ReportBasicDTO">需要添加的数据传输对象</param>
        /// <returns>true操作成功 false操作失败</returns>
        internal Boolean onCreate(ReportBasicDTO _ReportBasicDTO)
        {
            return true;
        }
        #endregion
        /// <summary>
        /// Reads the cached table, upserts one DTO and hands the table back to
        /// FormReportCacheManager.Update under the same key; the write-back keeps the change in the
        /// cache manager's keeping instead of relying on the table object being shared.
        /// </summary>
        internal void UpdateCache(ReportBasicDTO _ReportBasicDTO)
        {
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            Updater(_HashTable, _ReportBasicDTO);
            FormReportCacheManager.Update(cacheKey, _HashTable);
        }

        /// <summary>
        /// Batch form of UpdateCache: every DTO in the list is upserted into one read of the cached
        /// table, and it is written back once at the end; if a ReportID repeats, the later item
        /// wins.
        /// </summary>
        internal void UpdateCahce(List<ReportBasicDTO> _List)
        {
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            foreach (ReportBasicDTO item in _List)
            {
                Updater(_HashTable, item);
            }
            FormReportCacheManager.Update(cacheKey, _HashTable);
        }


        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportBasic()
        {
        }

        #endregion

        #region 更新

        /// <summary>
        /// 更新 表[EAP_ReportBasic] 中的一条记录
        /// </summary>
        /// <param name="_ReportBasicDTO">需要添加的数据传输对象</param>
        /// <returns>操作成功标志 true操作成功 false操作失败</returns>
        public Boolean Update(ReportBasicDTO _ReportBasicDTO)
        {
            // A null DTO returns false before any SQL is built, so no database or cache work
            // happens.
            if (_ReportBasicDTO == null) return false;
            int affectNum = -1;

            #region 验证数据是否符合要求
            if (BeChanged(_ReportBasicDTO))
            {
                return false;
            }
            #endregion

            #region 创建一个较新记录

            // Builds a full UPDATE that rewrites every column of the row whose ReportID matches
            // the DTO; base.Update returns the number of rows affected.
            string _Sqlstring = SqlStringHelper(
                BEOperateType.Update, _ReportBasicDTO);
            affectNum = base.Update(_Sqlstring);
            #endregion
            // The cache is refreshed only when at least one row changed, so a DTO whose ReportID
            // matches no row never enters the cache.
            if (affectNum > 0)
            {
                UpdateCache(_ReportBasicDTO);
            }
            return affectNum > 0 ? true : false;
        }
        #endregion

        #region 验证数据是否发生变动


        /// <summary>
        /// 验证数据是否发生变动
        /// </summary>
        /// <param name="_ReportBasicDTO">业务传输对象</param>
        /// <returns>数据是否发生变动 true已变动 false未变动</returns>
        public Boolean BeChanged(ReportBasicDTO _ReportBasicDTO)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Filters on the report's own TypeID column, unlike GetReportBasicByTypeID, and orders the
        /// newest UpdateDate first.
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByReportType(Guid TypeId)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            UFTable _UFTable = GetData(GetSelectSqlMain()
                + " Where TypeID='" + TypeId + "' Order By UpdateDate Desc ");
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }


        /// <summary>
        /// 获取所有数据
        /// </summary>
        /// <returns>主表数据集</returns>
        public List<ReportBasicDTO> GetAllReportBasic()
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // Returns every row of the table, the most recently updated first; an empty list comes
            // back when the result has no DataTable.
            UFTable _UFTable = GetData(GetSelectSqlMain() + " Order By UpdateDate Desc ");
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }

        /// <summary>
        /// 拿分组得到的模板
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByTemplateID(Guid templateID)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // Returns the reports of one template in database order; GetReportBasicByName and the
            // paged template lookup both build on this list.
            UFTable _UFTable = GetData(GetSelectSqlMain()
                + " Where TemplateId='" + templateID.ToString() + "'");
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }

        public List<ReportBasicDTO> GetReportBasicByTypeID(Guid reportTypeId,
            int pageNub, int pageSize, ref int pageCount, ReportSubSysDTO subSysDTO)
        {
            // The whole list of reports under the type and its leaf sub-types is loaded, and one
            // page is then copied out of it; the subSysDTO argument does not affect the result.
            List<ReportBasicDTO> _List = GetReportBasicByTypeID(reportTypeId);
            List<ReportBasicDTO> _ListReturn =
                new List<ReportBasicDTO>();
            if (true)
            {
                int _Number = _List.Count;
                // An empty source list sets pageCount to 0 and returns an empty list.
                if (_Number == 0)
                {
                    pageCount = 0;
                    return new List<ReportBasicDTO>();
                }
                ReportBasicDTO _ReportBasicDTO = new ReportBasicDTO();
                // Ceiling division for the page count: 23 reports with pageSize 10 give (23 + 9) /
                // 10 = 3 pages.
                pageCount = (_Number + pageSize - 1) / pageSize;
                // pageNub is 1-based, so page 3 of size 10 starts at index 20; if the list holds
                // 20 or fewer items that page is past the end and an empty list is returned while
                // pageCount keeps its computed value.
                if (_Number > (pageNub - 1) * pageSize)
                {
                    // Walks one page of indexes and skips those past the end: with 23 items, page
                    // 3 visits 20 to 29 and adds only items 20, 21 and 22.
                    for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                    {
                        if (_Number > i)
                        {
                            _ReportBasicDTO = new ReportBasicDTO();
                            _ReportBasicDTO = _List[i];
                            _ListReturn.Add(_ReportBasicDTO);
                        }
                    }
                    _List.Clear();
                    return _ListReturn;
                }
                else
                {
                    _List.Clear();
                    return new List<ReportBasicDTO>();
                }
            }
        }

        /// <summary>
        /// 按照报表类型的ID获取报表的集合
        /// 包含目录下子目录下的报表
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByTypeID(Guid typeId)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            //首先获取当前目录下的所有的末级目录id
            string TypeIds = "";
            // Collects the leaf report types below typeId through ReportType, which the comment
            // above describes as covering sub-directories too.
            List<ReportTypeDTO> _reportTypeList = new ReportType().GetEndReportTypeByParentID(typeId);
            foreach (ReportTypeDTO entity in _reportTypeList)
            {
                // Joins the type ids into a quoted, comma-separated list: two types a and b give
                // 'a','b' with no trailing comma.
                TypeIds += TypeIds.Length > 0 ? ",'" + entity.TypeID + "'" : "'" + entity.TypeID + "'";
            }
            // With no leaf types the query is skipped and an empty list is returned.
            if (TypeIds.Length > 0)
            {
                // Matches reports by their template's TypeID in EAP_ReportTemplateBasic through a
                // sub-query, not by the TypeID column of the report row itself.
                UFTable _UFTable = GetData(GetSelectSqlMain()
                    + " Where TemplateId in (Select TemplateId from EAP_ReportTemplateBasic Where TypeID In (" + TypeIds + "))");
                if (_UFTable.DataTable != null)
                {
                    _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
                }
            }
            return _List;
        }

        public List<ReportBasicDTO> GetReportBasicBySubSysID(ReportSubSysDTO subSysId)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // The filter value is whatever the ReportSubSysDTO's ToString returns, inserted into
            // the SQL as it is.
            UFTable _UFTable = GetData(GetSelectSqlMain()
                + " Where SubSysId='" + subSysId.ToString() + "'");
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }

        #region 获取实体集合

        /// <summary>
        /// 按主键获取基础数据集表数据[EAP_ReportBasic]
        /// </summary>
        /// <param name="reportID">主建值</param>
        /// <returns>报表对象</returns>
        public ReportBasicDTO GetReportBasicByReportID(Guid reportID)
        {
            // Tries the cache first, keyed by the Guid's string form; a cache hit returns the
            // stored DTO itself without touching the database.
            string reportIDsting = reportID.ToString();
            ReportBasicDTO itemDTO = ReaderCache(reportIDsting);
            if (null != itemDTO) return itemDTO;

            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // On a cache miss the row is read by primary key; the result is returned but is not
            // written into the cache.
            UFTable _UFTable = GetData(SqlStringHelper(
                reportID, BEOperateType.Select));
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            // ReportID is the key, so at most one row is expected and the first one is taken.
            if (_List.Count > 0)
            {
                return _List[0];
            }
            // A missing report yields a new, empty ReportBasicDTO rather than null, so callers
            // need to check its fields, not test for null.
            return new ReportBasicDTO();
        }

        /// <summary>
        /// 根据报表名称和模板分类的id获取报表模版
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="templateTypeId"></param>
        /// <returns></returns>
        public ReportBasicDTO GetReportBasicByName(string reportName, Guid templateTypeId)
        {
            // The templateTypeId argument is used as a template id, loading that template's
            // reports and returning the first whose name matches ignoring case, or null when none
            // does.
            List<ReportBasicDTO> _List = GetReportBasicByTemplateID(templateTypeId);
            foreach (ReportBasicDTO item in _List)
            {
                if (string.Compare(item.ReportName, reportName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the cached DTOs only when every requested id was found in the cache; if even one
        /// is missing, all ids are read again from the database, and the cached hits found so far
        /// are replaced by the query result.
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByID(List<string> idList)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            foreach (string item in idList)
            {
                ReportBasicDTO itemDTO = ReaderCache(item);
                if (null != itemDTO) _List.Add(itemDTO);
            }
            // The count test means a single cache miss sends the whole set to the database;
            // duplicate ids in idList that are all cached still satisfy it, because each duplicate
            // is added again.
            if (_List.Count > 0 && _List.Count == idList.Count) return _List;
            string strSql = "";
            StringBuilder sb = new StringBuilder();
            // Each id goes through FilterSpecialValue and is quoted, giving 'a','b', before the
            // trailing comma is cut off below.
            foreach (string id in idList)
            {
                sb.Append("'").Append(FilterSpecialValue(id)).Append("',");
            }
            string tempId = sb.ToString();
            if (tempId.EndsWith(","))
            {
                tempId = tempId.Substring(0, tempId.Length - 1);
            }
            strSql = GetSelectSqlMain() + " Where ReportID in (" + tempId + ")";
            UFTable _UFTable = GetData(strSql);
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }
        #endregion

        #region SqlStringHelper

        /// <summary>
        /// 获得帮助SQL开发的简单方法
        /// </summary>
        /// <param name="reportID">指定的索引</param>
        /// <param name="_BEOperateType">操作类型</param>
        /// <returns>返回获得的SQL语句</returns>
        public static string SqlStringHelper(Guid reportID, BEOperateType _BEOperateType)
        {
            // Builds a by-key statement for Delete or Select; any other operation type leaves the
            // result as an empty string.
            String _SqlString = string.Empty;
            switch ((int)_BEOperateType)
            {

                #region Delete
                case (int)BEOperateType.Delete:
                    _SqlString = "Delete From EAP_ReportBasic Where ReportID='"
                        + reportID + "'";
                    break;
                #endregion

                #region Select
                case (int)BEOperateType.Select:
                    _SqlString = GetSelectSqlMain()
                        + " Where ReportID='" + reportID + "'";
                    break;
                #endregion
            }
            return _SqlString;
        }
        public string SqlStringHelper(BEOperateType _BEOperateType,
            ReportBasicDTO _ReportBasicDTO)
        {
            // Builds the INSERT or UPDATE text for a DTO; the Delete case and any other operation
            // type return an empty string.
            string _SqlString = string.Empty;
            StringBuilder _sb = new StringBuilder();
            switch ((int)_BEOperateType)
            {

                #region Create
                // The column list and the values below must stay in the same order; string values
                // go through FilterSpecialValue and are quoted, while the two dates are written by
                // their default ToString.
                case (int)BEOperateType.Create:
                    _sb.Append("Insert Into ");
                    _sb.Append(cacheKey);
                    _sb.Append(" ( ");
                    _sb.Append("ReportID");
                    _sb.Append(",");

                    _sb.Append("ReportCode");
                    _sb.Append(",");

                    _sb.Append("TypeID");
                    _sb.Append(",");

                    _sb.Append("TemplateId");
                    _sb.Append(",");

                    _sb.Append("ReportName");
                    _sb.Append(",");

                    _sb.Append("CreateDate");
                    _sb.Append(",");

                    _sb.Append("Createor");
                    _sb.Append(",");

                    _sb.Append("UpdateDate");
                    _sb.Append(",");

                    _sb.Append("Updater");
                    _sb.Append(",");

                    _sb.Append("ReportFlag");
                    _sb.Append(",");

                    _sb.Append("Memo");
                    _sb.Append(",");

                    _sb.Append("UpdateID");
                    _sb.Append(",");

                    _sb.Append("SubSysId");
                    _sb.Append(" ) ");

                    _sb.Append(" Values( '");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportID));
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportCode));
                    // A TypeID of length 0 or 1 is stored as SQL NULL; for a longer one the quotes
                    // around it are closed and reopened, so with TypeID "" the text runs
                    // 'code',Null,'template.
                    if (_ReportBasicDTO.TypeID.Length > 1)
                    {
                        _sb.Append("','");
                        _sb.Append(FilterSpecialValue(_ReportBasicDTO.TypeID));
                        _sb.Append("','");
                    }
                    else
                    {
                        _sb.Append("',Null");
                        _sb.Append(",'");
                    }

                    _sb.Append(FilterSpecialValue(Convert.ToString(_ReportBasicDTO.TemplateId)));
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportName));
                    _sb.Append("','");

                    _sb.Append(_ReportBasicDTO.CreateDate);
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.Createor));
                    _sb.Append("','");

                    _sb.Append(_ReportBasicDTO.UpdateDate);
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.Updater));
                    _sb.Append("','");

                    // ReportFlag is converted to an int but still sits inside quotes.
                    _sb.Append(Convert.ToInt32(_ReportBasicDTO.ReportFlag));
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.Memo));
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(Convert.ToString(_ReportBasicDTO.UpdateID)));
                    _sb.Append("','");

                    _sb.Append(FilterSpecialValue(Convert.ToString(_ReportBasicDTO.SubSysId)));
                    _sb.Append("') ");
                    _SqlString = _sb.ToString();
                    break;
                #endregion

                #region Update
                // The SET list also assigns ReportID its own value, and the WHERE clause matches
                // on that same ReportID, so this cannot change a row's key.
                case (int)BEOperateType.Update:
                    _sb.Append("Update ");
                    _sb.Append(cacheKey);
                    _sb.Append(" Set ");
                    _sb.Append("ReportID");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportID));
                    _sb.Append("',");

                    _sb.Append("ReportCode");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportCode));
                    _sb.Append("',");
                    _sb.Append("TypeID");

                    // Mirrors the INSERT rule: a TypeID shorter than two characters becomes
                    // TypeID=NULL.
                    if (_ReportBasicDTO.TypeID.Length > 1)
                    {
                        _sb.Append("='");
                        _sb.Append(FilterSpecialValue(_ReportBasicDTO.TypeID));
                        _sb.Append("',");
                    }
                    else
                    {
                        _sb.Append("=NULL");
                        _sb.Append(",");
                    }

                    _sb.Append("TemplateId");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(Convert.ToString(_ReportBasicDTO.TemplateId)));
                    _sb.Append("',");


                    _sb.Append("ReportName");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportName));
                    _sb.Append("',");

                    _sb.Append("CreateDate");
                    _sb.Append("='");
                    _sb.Append(_ReportBasicDTO.CreateDate);
                    _sb.Append("',");

                    _sb.Append("Createor");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.Createor));
                    _sb.Append("',");

                    _sb.Append("UpdateDate");
                    _sb.Append("='");
                    _sb.Append(_ReportBasicDTO.UpdateDate);
                    _sb.Append("',");

                    _sb.Append("Updater");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.Updater));
                    _sb.Append("',");

                    _sb.Append("ReportFlag");
                    _sb.Append("='");
                    _sb.Append(Convert.ToInt32(_ReportBasicDTO.ReportFlag));
                    _sb.Append("',");

                    _sb.Append("Memo");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.Memo));
                    _sb.Append("',");

                    _sb.Append("UpdateID");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(Convert.ToString(_ReportBasicDTO.UpdateID)));
                    _sb.Append("',");

                    _sb.Append("SubSysId");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(Convert.ToString(_ReportBasicDTO.SubSysId)));
                    _sb.Append("'");
                    _sb.Append(" Where ");
                    _sb.Append("ReportID");
                    _sb.Append("='");
                    _sb.Append(FilterSpecialValue(_ReportBasicDTO.ReportID));
                    _sb.Append("'");
                    _SqlString = _sb.ToString();
                    break;
                #endregion
                #region Delete
                case (int)BEOperateType.Delete:
                    break;
                    #endregion
            }
            return _SqlString;
        }
        #endregion

        /// <summary>
        /// An empty Ids array, or one whose joined text is empty, leaves out the WHERE clause, so
        /// the whole table is returned instead of an empty list.
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByIds(string[] Ids)
        {

            string id = "";
            foreach (string item in Ids)
            {
                // Each id goes through FilterSpecialValue and is quoted, and the trailing comma is
                // cut off below, so ["a","b"] becomes 'a','b'.
                id += "'" + FilterSpecialValue(item) + "',";
            }
            if (id.EndsWith(","))
            {
                id = id.Substring(0, id.Length - 1);
            }
            string strSql = GetSelectSqlMain();
            if (id.Length > 0)
            {
                strSql = GetSelectSqlMain() + " where ReportID in (" + id + ")";
            }
            UFTable _UFTable = GetData(strSql);
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }

        public List<ReportBasicDTO> GetReportBasicBySubSys(ReportSubSysDTO _ReportSubSysDTO)
        {
            // Same filter as GetReportBasicBySubSysID, using the DTO's ToString as the SubSysId
            // value.
            string _Sql = GetSelectSqlMain()
                 + " Where SubSysId='" + _ReportSubSysDTO.ToString() + "'";
            UFTable _UFTable = GetData(_Sql);
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }

        public List<ReportBasicDTO> GetReportBasicByTemplateID(
            Guid templateId, int pageNub, int pageSize, ref int pageCount,
            ReportSubSysDTO subSysDTO)
        {
            // Loads all reports of the template, applies the permission filter, then pages the
            // remaining list exactly as the type-based paged overload does.
            List<ReportBasicDTO> _List = GetReportBasicByTemplateID(templateId);
            #region 权限判断所包含的报表

            List<ReportBasicDTO> tempList = new List<ReportBasicDTO>();
            bool hasFilter = false;
            List<string> idList = new List<string>();

            ReportServiceExtend extend = new ReportServiceExtend();
            ReportTemplateBasicDTO templateDTO = new ReportTemplateBasicDTO();
            templateDTO.TemplateID = templateId.ToString();

            // GetReportId sets hasFilter to report whether a permission filter applies for this
            // sub-system and template, and returns the report ids allowed to be shown.
            idList = extend.GetReportId(subSysDTO, templateDTO, ref hasFilter);

            // With a filter in force, only reports whose ReportID matches an allowed id, ignoring
            // case, are kept in their original order; an empty allowed list leaves nothing to
            // show.
            if (hasFilter)
            {
                if (idList.Count > 0)
                {
                    foreach (ReportBasicDTO dto in _List)
                    {
                        foreach (string str in idList)
                        {
                            if (string.Compare(dto.ReportID, str, StringComparison.OrdinalIgnoreCase) == 0)
                                tempList.Add(dto);
                        }
                    }
                }
                // The filtered list replaces the full one, so the page count below is based on
                // permitted reports only.
                _List.Clear();
                _List = tempList;
            }
            #endregion
            List<ReportBasicDTO> _ListReturn =
                new List<ReportBasicDTO>();
            if (true)
            {
                int _Number = _List.Count;
                if (_Number == 0)
                {
                    pageCount = 0;
                    return new List<ReportBasicDTO>();
                }
                ReportBasicDTO _ReportBasicDTO = new ReportBasicDTO();
                // Same ceiling division: 5 permitted reports at pageSize 2 give 3 pages, and page
                // 3 holds only index 4.
                pageCount = (_Number + pageSize - 1) / pageSize;
                if (_Number > (pageNub - 1) * pageSize)
                {
                    for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                    {
                        if (_Number > i)
                        {
                            _ReportBasicDTO = new ReportBasicDTO();
                            _ReportBasicDTO = _List[i];
                            _ListReturn.Add(_ReportBasicDTO);
                        }
                    }
                    _List.Clear();
                    return _ListReturn;
                }
                else
                {
                    _List.Clear();
                    return new List<ReportBasicDTO>();
                }
            }
        }

        public List<ReportBasicDTO> GetReportBasicBySubSys(
            ReportSubSysDTO _ReportSubSysDTO, int pageNub, int pageSize, ref int pageCount)
        {
            // Pages the sub-system lookup in memory with the same arithmetic as the other paged
            // overloads, including pageCount 0 for an empty result.
            List<ReportBasicDTO> _List = GetReportBasicBySubSys(_ReportSubSysDTO);
            List<ReportBasicDTO> _ListReturn =
                new List<ReportBasicDTO>();
            if (true)
            {
                int _Number = _List.Count;
                if (_Number == 0)
                {
                    pageCount = 0;
                    return new List<ReportBasicDTO>();
                }
                ReportBasicDTO _ReportBasicDTO = new ReportBasicDTO();
                pageCount = (_Number + pageSize - 1) / pageSize;
                if (_Number > (pageNub - 1) * pageSize)
                {
                    for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                    {
                        if (_Number > i)
                        {
                            _ReportBasicDTO = new ReportBasicDTO();
                            _ReportBasicDTO = _List[i];
                            _ListReturn.Add(_ReportBasicDTO);
                        }
                    }
                    _List.Clear();
                    return _ListReturn;
                }
                else
                {
                    _List.Clear();
                    return new List<ReportBasicDTO>();
                }
            }
        }

        /// <summary>
        /// 按报表编码获得报表对象
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByCode(string reportCode)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // Several rows may share a ReportCode, so a list is returned, in database order.
            string _sql = GetSelectSqlMain()
                + " Where ReportCode ='" + FilterSpecialValue(reportCode) + "'";
            UFTable _UFTable = GetData(_sql);
            if (_UFTable.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }

        /// <summary>
        /// 判断是不是首次访问报表，如果是 则显示首次访问的页面。
        /// </summary>
        /// <returns></returns>
        public bool HasAnyReport()
        {
            // True when the table holds at least one row of any kind; the summary above uses this
            // to decide whether the first-visit page is shown.
            string sql = "select 1 from EAP_ReportBasic";
            return this.HasRow(sql);
        }

        /// <summary>
        /// 判断是否已经存在相同的报表
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public bool HasSameReport(string templateId, List<ReportKeyWordsDataDTO> keyList)
        {
            // isGroup marks a summary report, one whose KeyDeptName keyword equals "汇总"; such
            // reports are matched on template and keywords only, not on ReportCode.
            bool isGroup = false;
            /*先按单户和合计生成查询*/
            Dictionary<string, ReportKeyWordsDataDTO> keyLit = new Dictionary<string, ReportKeyWordsDataDTO>();
            // Removes duplicate keywords by KeyName, keeping the first; a later duplicate is
            // neither added nor tested for the summary value.
            foreach (ReportKeyWordsDataDTO dto in keyList)
            {
                if (!keyLit.ContainsKey(dto.KeyName))
                {
                    keyLit.Add(dto.KeyName, dto);
                    if (dto.KeyName == "KeyDeptName" && dto.KeyValue == "汇总")
                    {
                        isGroup = true;
                    }
                }
            }

            string strReportCode = "";
            // For a single-unit report, the template is loaded (new Guid throws FormatException on
            // text that is not a Guid) and the expected ReportCode is generated from its Code, the
            // value 1 and the full, not deduplicated, keyword list.
            if (!isGroup)
            {
                ReportTemplateBasicDTO txTemplate = new ReportTemplateBasicDTO();
                txTemplate = new ReportTemplateBasic().GetTemplateBasicByTemplateID(new Guid(templateId));
                ReportEntity entity = new ReportEntity();
                strReportCode = entity.CreateCode(txTemplate.Code, 1, keyList);
            }
            // Builds a keyword sub-query from the deduplicated keywords; when it is non-empty it
            // limits the match to ReportIDs it returns.
            string keyWord = new ReportKeyWordsData().CreateKeyQuery(keyLit);
            // Every branch leaves the text ending in "And", so one of the two closing clauses
            // below must always be appended.
            string sql = " Select ReportID From EAP_ReportBasic Where TemplateId='" + FilterSpecialValue(templateId) + "' And ";
            if (!isGroup)
            {
                sql += "ReportCode='" + FilterSpecialValue(strReportCode) + "' And ";
            }
            if (!string.IsNullOrEmpty(keyWord))
            {
                sql += "ReportID In (" + keyWord + ")";
            }
            else
            {
                // Without keywords, 1=1 completes the trailing And, so the check depends only on
                // template and, for non-summary reports, ReportCode.
                sql += " 1=1 ";
            }
            return this.HasRow(sql);
        }
    }
}
