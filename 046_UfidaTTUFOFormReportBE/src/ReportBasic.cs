/*
 * Reads and writes report header rows of the TUFO_ReportBasic table by building T-SQL text and
 * running it through the inherited GetData, Update and HasRow helpers. Result tables are mapped to
 * ReportBasicDTO lists with FormReportAdapter, and the paged getters load the whole filtered list
 * first and then cut one page out in memory. The grid queries fill {n} placeholders in a fixed
 * SELECT with select fields, joins and conditions built by CreateSqlPart or CreateSqlPartByKeyList
 * from SearchHelper.KeyWordsSettings and the user's saved advanced search plan. The same cacheKey
 * string names both the table and the FormReportCacheManager entry that holds DTOs keyed by
 * ReportID. Per-user column switches for the report list live in TUFO_ReportBasicListSetting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.DTO.Persistence;
using Ufida.T.EAP.Portal.DTO;
using Ufida.T.TUFO.FormReport.DTO;
using System.Linq;

namespace Ufida.T.TUFO.FormReport.BE
{
    ///<summary>
    ///	报表基础类
    ///</summary>
    [Serializable]
    public sealed class ReportBasic : ReportBusinessEntity
    {
        /// <summary>
        /// 缓存报表的KEY
        /// </summary>
        public const string cacheKey = "TUFO_ReportBasic";


        #region 更新缓存

        /// <summary>
        /// Returns the shared SELECT prefix for the sixteen mapped columns, from ID to
        /// ParentMenuCode. It ends right after the table name with no WHERE, ORDER BY or trailing
        /// space, so each caller appends its own " Where ..." or " Order By ..." text starting with
        /// a space. The DTO adapter maps these column names, so a column added or renamed here has
        /// to match ReportBasicDTO.
        /// </summary>
        public static string GetSelectSqlMain()
        {
            StringBuilder _builderSql = new StringBuilder();
            string _strTableName = string.Empty;

            #region Sql组装

            // The leading space lets the result be concatenated after other text without the words
            // running together.
            _builderSql.Append(" Select ");
            _builderSql.Append("ID");
            _builderSql.Append(",");
            _builderSql.Append("ReportCode");
            _builderSql.Append(",");
            _builderSql.Append("TypeID");
            _builderSql.Append(",");
            _builderSql.Append("TemplateId");
            _builderSql.Append(",");
            _builderSql.Append("ReportName");
            _builderSql.Append(",");
            _builderSql.Append("CreateDate");
            _builderSql.Append(",");
            _builderSql.Append("Createor");
            _builderSql.Append(",");
            _builderSql.Append("UpdateDate");
            _builderSql.Append(",");
            _builderSql.Append("Updater");
            _builderSql.Append(",");
            _builderSql.Append("ReportFlag");
            _builderSql.Append(",");
            _builderSql.Append("Memo");
            _builderSql.Append(",");
            _builderSql.Append("UpdateID");
            _builderSql.Append(",");
            _builderSql.Append("SubSysId");
            _builderSql.Append(",");
            _builderSql.Append("TS");
            _builderSql.Append(",");
            _builderSql.Append("MenuCode");
            _builderSql.Append(",");
            _builderSql.Append("ParentMenuCode");
            // cacheKey doubles as the table name here, so changing the cache key would also change
            // the table that every query reads.
            _builderSql.Append(" From ");
            _builderSql.Append(cacheKey);

            #endregion

            return _builderSql.ToString();
        }

        /// <summary>
        /// 更新缓存中的报表基础
        /// </summary>
        /// <param name="_ReportBasicDTO">ReportBasicDTO</param>
        internal void UpdateCache(ReportBasicDTO _ReportBasicDTO)
        {
            // The whole cached Hashtable is read, changed in place and written back under the same
            // key, so one call replaces the entire cached set, not a single entry.
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            // Replaces or adds the entry for this DTO's ReportID before the table is stored again.
            Updater(_HashTable, _ReportBasicDTO);
            FormReportCacheManager.Update(cacheKey, _HashTable);
        }

        /// <summary>
        /// 批量更新缓存中的报表基础
        /// </summary>
        /// <param name="_List">报表基础列表</param>
        internal void UpdateCahce(List<ReportBasicDTO> _List)
        {
            // The batch version reads the cache once, applies every DTO, then writes once. An
            // empty list still writes the unchanged table back.
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            foreach (ReportBasicDTO _ReportBasicDTO in _List)
            {
                // If two DTOs in the list share a ReportID, the later one wins because each call
                // overwrites the earlier entry.
                Updater(_HashTable, _ReportBasicDTO);
            }
            FormReportCacheManager.Update(cacheKey, _HashTable);
        }
        #endregion

        #region 初始化对象表全部数据

        /// <summary>
        /// Upsert keyed by ReportID: an existing key gets the new DTO, a missing key is added.
        /// Hashtable.Add would throw on a duplicate key, which the Contains check avoids.
        /// </summary>
        private void Updater(Hashtable _HashTable, ReportBasicDTO _ReportBasicDTO)
        {
            if (_HashTable.Contains(_ReportBasicDTO.ReportID))
            {
                _HashTable[_ReportBasicDTO.ReportID] = _ReportBasicDTO;
            }
            else
            {
                _HashTable.Add(_ReportBasicDTO.ReportID, _ReportBasicDTO);
            }
        }
        #endregion

        #region 创建报表基础

        #region 创建

        private bool Create(ReportBasicDTO _ReportBasicDTO)
        {
            return false;
        }
        #endregion

        #region 支持创建后数据处理

        internal bool onCreate(ReportBasicDTO _ReportBasicDTO)
        {
            return true;
        }
        #endregion

        #endregion

        #region 更新报表基础
        /// <summary>
        /// 更新动作
        /// </summary>
        /// <param name="_ReportBasicDTO">ReportBasicDTO</param>
        /// <returns>bool</returns>
        public bool Update(ReportBasicDTO _ReportBasicDTO)
        {
            #region  上传数据合法性验证

            // A null DTO returns false before any SQL is built, so the caller gets a plain failure
            // rather than an exception.
            if (_ReportBasicDTO == null)
            { return false; }

            // A true result from BeChanged cancels the update and reports failure.
            if (this.BeChanged(_ReportBasicDTO))
            { return false; }

            #endregion

            // The instance overload builds an UPDATE that sets every stored column, ID included,
            // and matches the row by the DTO's ReportID.
            string _strSql = SqlStringHelper(BEOperateType.Update, _ReportBasicDTO);
            // The inherited Update returns the affected row count. Zero means no row had that ID,
            // which is reported as false rather than as an error.
            if (Update(_strSql) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 报表是否经过修改
        /// <summary>
        /// 占位方法
        /// </summary>
        /// <param name="_ReportBasicDTO">ReportBasicDTO</param>
        /// <returns>bool</returns>
        public bool BeChanged(ReportBasicDTO _ReportBasicDTO)
        {
            return false;
        }
        #endregion

        #region 获得报表基础

        /// <summary>
        /// 根据TypeId获取报表基础列表
        /// </summary>
        /// <param name="TypeId"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByReportType(object TypeId)
        {
            // Filters on the report row's own TypeID column, not on the template's type. The list
            // comes back newest UpdateDate first.
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // The TypeId value is turned into text with ToString and has its single quotes doubled
            // by EscapeSqlValue before it goes inside N'...'.
            string _strSql = GetSelectSqlMain() + " Where "
                + "TypeID" + "=N'" + EscapeSqlValue(TypeId) + "'" + " Order By " + "UpdateDate" + " Desc ";

            // When the returned table has no DataTable, the list stays empty rather than null, so
            // callers can iterate without a check.
            UFTable _Table = ReportBasic.GetData(_strSql);
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;
        }



        /// <summary>
        /// 获取全部报表基础列表
        /// </summary>
        /// <returns></returns>
        public List<ReportBasicDTO> GetAllReportBasic()
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // No WHERE clause: every report row is returned, most recently updated first.
            string _strSql = GetSelectSqlMain() +  " Order By " + "UpdateDate" + " Desc ";

            UFTable _Table = ReportBasic.GetData(_strSql);
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;
        }

        /// <summary>
        /// 根据TemplateId获取报表基础列表
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByTemplateID(object templateID)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            // Sorting by ReportCode descending is a string sort on the code column.
            // GetReportBasicByName depends on this order to pick its first match.
            string _strSql = GetSelectSqlMain() + " Where "
                + "TemplateId" + "=N'" + EscapeSqlValue(templateID) + "' order by ReportCode desc " ;

            UFTable _Table = ReportBasic.GetData(_strSql);
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;
        }

        /// <summary>
        /// 根据报表类型获取报表基础列表
        /// 分页
        /// </summary>
        /// <param name="reportTypeId"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByTypeID(object reportTypeId, int pageNub, int pageSize, ref int pageCount, ReportSubSysDTO subSysDTO)
        {
            // Paged lookup by report type. pageNub counts from 1 and pageSize must be positive:
            // zero throws DivideByZeroException in the page-count formula. The full list is always
            // loaded first, and pageCount is set through the ref parameter on every path.
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            string _strSql = string.Empty;
            _List = GetReportBasicByTypeID(reportTypeId);

            List<ReportBasicDTO> _ListTemp = new List<ReportBasicDTO>();

            int _ColumCounts = _List.Count;
            // An empty result sets pageCount to 0 and returns a new empty list.
            if (_ColumCounts == 0)
            {
                pageCount = 0;
                return new List<ReportBasicDTO>();
            }
            ReportBasicDTO _TemReportBasicDTO = new ReportBasicDTO();

            // Ceiling division. For example, 23 rows with pageSize 10 gives (23 + 9) / 10 = 3
            // pages.
            pageCount = (_ColumCounts + pageSize - 1) / pageSize;
            // The page is returned only if its first index exists. With 23 rows and pageSize 10,
            // page 3 starts at index 20 and passes, while page 4 starts at 30 and gets an empty
            // list although pageCount stays 3.
            if (_ColumCounts > (pageNub - 1) * pageSize)
            {
                // The loop walks a whole page of indexes and the inner check keeps only those that
                // exist. On page 3 of 23 rows, indexes 20 to 29 are tried and 20, 21 and 22 are
                // kept.
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    if (_ColumCounts > i)
                    {
                        _TemReportBasicDTO = new ReportBasicDTO();
                        _TemReportBasicDTO = _List[i];
                        _ListTemp.Add(_TemReportBasicDTO);
                    }
                }
                // Clearing the full list does not affect the page, because the page holds its own
                // references to the same DTOs.
                _List.Clear();

                return _ListTemp;
            }

            _List.Clear();

            return new List<ReportBasicDTO>();

        }
        /// <summary>
        /// 根据报表类型获取报表基础
        /// </summary>
        /// <param name="typeId">报表类型ID</param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByTypeID(object typeId)
        {
            // Finds the leaf report types under typeId through
            // ReportType.GetEndReportTypeByParentID. It returns reports whose template belongs to
            // any of those types, ordered by ReportName and then ReportCode, both descending.
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            string _TemplateType = string.Empty;

            List<ReportTypeDTO> _ReportTypeDTOList = new ReportType().GetEndReportTypeByParentID(typeId);
            foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
            {
                // Builds a quoted, comma-separated IN list. Leaf types A and B give 'A','B': a
                // comma goes in front of every entry after the first.
                _TemplateType += (_TemplateType.Length > 0) ? (",'" + _ReportTypeDTO.TypeID + "'") : ("'" + _ReportTypeDTO.TypeID + "'");
            }

            if (_ReportTypeDTOList.Count > 1)
            {
                _TemplateType = _TemplateType.TrimStart(',');
            }

            // With no leaf types no query runs and the empty list is returned.
            if (_TemplateType.Length > 0)
            {
                // The subquery goes through TUFO_ReportTemplateBasic, so the match is on the
                // template's TypeID and not on the report row's own TypeID.
                string _strSql = GetSelectSqlMain() + " Where "
                    + "TemplateId" + " in (Select " + "TemplateId" + " from " + "TUFO_ReportTemplateBasic"
                    + " Where " + "TypeID" + " In (" + _TemplateType + ")) order by ReportName desc, ReportCode desc ";

                UFTable _Table = ReportBasic.GetData(_strSql);
                if (_Table.DataTable != null)
                {
                    _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
                }
            }
            return _List;
        }

        /// <summary>
        /// 根据子系统标识获取报表基础列表
        /// </summary>
        /// <param name="subSysId"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicBySubSysID(ReportSubSysDTO subSysId)
        {
            // Matches SubSysId against the ToString text of the subsystem value, with no ordering.
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            string _strSql = GetSelectSqlMain() + " Where "
               + "SubSysId" + "=N'" + subSysId.ToString() + "'";

            UFTable _Table = ReportBasic.GetData(_strSql);
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;
        }

        /// <summary>
        /// 根据ID，返回报表数据
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public ReportBasicDTO GetReportBasicByReportID(object reportID)
        {
            // Uses the static SqlStringHelper Select form, which filters on ID.
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            UFTable _Table = ReportBasic.GetData(SqlStringHelper(reportID, BEOperateType.Select));
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }

            // A missing report yields a new, empty DTO and not null, so callers must check its
            // fields. GetReportBasicByName returns null in the same case.
            if (_List.Count <= 0)
                return new ReportBasicDTO();
            else
                return _List[0];
        }


        /// <summary>
        /// 根据名称，返回DTO
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="templateTypeId"></param>
        /// <returns></returns>
        public ReportBasicDTO GetReportBasicByName(string reportName, object templateTypeId)
        {
            // Loads every report of the template and compares names with an ordinal,
            // case-insensitive test. The first hit in ReportCode-descending order wins, and null
            // means there was no match.
            List<ReportBasicDTO> reportBasicList = GetReportBasicByTemplateID(templateTypeId);
            foreach (ReportBasicDTO reportBasic in reportBasicList)
            {
                if (String.Compare(reportBasic.ReportName, reportName, StringComparison.OrdinalIgnoreCase) == 0)
                    return reportBasic;
            }

            return null;
        }

        /// <summary>
        /// Fetches reports whose ID is in idList. Each ID is escaped and single-quoted, so the list
        /// ["a","b"] becomes 'a','b' after the trailing comma is removed.
        /// </summary>
        public List<ReportBasicDTO> GetReportBasicByID(List<string> idList)
        {
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();

            string _strIdList = string.Empty;
            StringBuilder _sbId = new StringBuilder();
            foreach (string _item in idList)
            {
                _sbId.Append("'").Append(EscapeSqlValue(_item)).Append("',");
            }
            _strIdList = _sbId.ToString();
            // Every appended item ends with a comma, so exactly one trailing comma is cut off when
            // at least one ID was given.
            if (_strIdList.EndsWith(","))
                _strIdList = _strIdList.Substring(0, _strIdList.Length - 1);

            string _strSql = GetSelectSqlMain() + " Where "
               + "ID" + " in (" + _strIdList + ")";

            UFTable _Table = ReportBasic.GetData(_strSql);
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;

        }

        /// <summary>
        /// 新sql语句组装
        /// </summary>
        /// <param name="reportID"></param>
        /// <param name="_BEOperateType"></param>
        /// <returns></returns>
        public static string SqlStringHelper(object reportID, BEOperateType _BEOperateType)
        {
            // Static helper for statements keyed only by report ID. Delete and Select are built
            // here; any other operation type returns an empty string.
            string _strSql = string.Empty;
            switch (_BEOperateType)
            {

                case BEOperateType.Delete:
                    // The table name comes from cacheKey, the same string used for the cache
                    // entry.
                    _strSql = "Delete From " + ReportBasic.cacheKey + " Where "
                        + "ID" + "=N'" + EscapeSqlValue(reportID) + "'";
                    break;

                case BEOperateType.Select:
                    _strSql = GetSelectSqlMain() + " Where "
                        + "ID" + "=N'" + EscapeSqlValue(reportID) + "'";
                    break;
            }
            return _strSql;
        }
        #endregion

        #region 新sql语句组装
        /// <summary>
        /// 根据操作类型组装报表基础的SQL语句
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportBasicDTO"></param>
        /// <returns></returns>
        public string SqlStringHelper(BEOperateType _BEOperateType, ReportBasicDTO _ReportBasicDTO)
        {
            // Builds the INSERT or UPDATE text from a DTO. Both cover the same thirteen columns
            // and leave out TS, MenuCode and ParentMenuCode. The Delete case returns an empty
            // string; delete by ID is built by the static overload.
            string _strSql = string.Empty;

            StringBuilder _builderSql = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    #region Sql组装

                    _builderSql.Append("Insert Into ");
                    _builderSql.Append(ReportBasic.cacheKey);
                    _builderSql.Append(" ( ");
                    _builderSql.Append("ID");
                    _builderSql.Append(",");
                    _builderSql.Append("ReportCode");
                    _builderSql.Append(",");
                    _builderSql.Append("TypeID");
                    _builderSql.Append(",");
                    _builderSql.Append("TemplateId");
                    _builderSql.Append(",");
                    _builderSql.Append("ReportName");
                    _builderSql.Append(",");
                    _builderSql.Append("CreateDate");
                    _builderSql.Append(",");
                    _builderSql.Append("Createor");
                    _builderSql.Append(",");
                    _builderSql.Append("UpdateDate");
                    _builderSql.Append(",");
                    _builderSql.Append("Updater");
                    _builderSql.Append(",");
                    _builderSql.Append("ReportFlag");
                    _builderSql.Append(",");
                    _builderSql.Append("Memo");
                    _builderSql.Append(",");
                    _builderSql.Append("UpdateID");
                    _builderSql.Append(",");
                    _builderSql.Append("SubSysId");
                    _builderSql.Append(" ) ");
                    // The VALUES list must line up one-to-one with the column list above. Each
                    // field closes the quote of the previous one and opens its own, so the quote
                    // and comma fragments cannot be changed on their own.
                    _builderSql.Append(" Values( N'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.ReportID));
                    _builderSql.Append("',N'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.ReportCode));
                    // A TypeID of one character or fewer is written as SQL NULL. For example, ""
                    // and "5" both become NULL, while "12" is stored. A null TypeID throws here
                    // because .Length is read.
                    if (_ReportBasicDTO.TypeID.Length > 1)
                    {
                        _builderSql.Append("',N'");
                        _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.TypeID));
                        _builderSql.Append("','");
                    }
                    else
                    {
                        // The NULL branch closes ReportCode's quote, writes NULL without quotes,
                        // and opens the quote for TemplateId so that the next append lands inside
                        // it.
                        _builderSql.Append("',Null");
                        _builderSql.Append(",N'");
                    }
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.TemplateId));
                    _builderSql.Append("',N'");
                    // ReportName, Createor and Memo go through the base class FilterSpecialValue,
                    // while the ID-like fields use EscapeSqlValue.
                    _builderSql.Append(ReportBusinessEntity.FilterSpecialValue(_ReportBasicDTO.ReportName));
                    _builderSql.Append("',");
                    // The date is appended without surrounding quotes, so its whole literal form
                    // comes from TPDateTime.ToSQL.
                    _builderSql.Append(TPDateTime.ToSQL(_ReportBasicDTO.CreateDate));
                    _builderSql.Append(",N'");
                    _builderSql.Append(ReportBusinessEntity.FilterSpecialValue(_ReportBasicDTO.Createor));
                    _builderSql.Append("',");
                    _builderSql.Append(TPDateTime.ToSQL(_ReportBasicDTO.UpdateDate));
                    _builderSql.Append(",'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.Updater));
                    _builderSql.Append("','");
                    // ReportFlag is written as its integer value inside quotes. The grid queries
                    // read 3 and 2 as the two flag states.
                    _builderSql.Append(Convert.ToInt32(_ReportBasicDTO.ReportFlag));
                    _builderSql.Append("',N'");
                    _builderSql.Append(ReportBusinessEntity.FilterSpecialValue(_ReportBasicDTO.Memo));
                    _builderSql.Append("','");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.UpdateID));
                    _builderSql.Append("','");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.SubSysId));
                    _builderSql.Append("') ");

                    _strSql = _builderSql.ToString();
                    #endregion

                    break;

                case BEOperateType.Update:
                    #region Sql组装

                    // The UPDATE sets ID to the DTO's own ReportID and then matches on that same
                    // ID, so the key column is rewritten with its current value.
                    _builderSql.Append("Update ");
                    _builderSql.Append(ReportBasic.cacheKey);
                    _builderSql.Append(" Set ");
                    _builderSql.Append("ID");
                    _builderSql.Append("=N'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.ReportID));
                    _builderSql.Append("',");
                    _builderSql.Append("ReportCode");
                    _builderSql.Append("=N'");
                    _builderSql.Append(ReportBusinessEntity.FilterSpecialValue(_ReportBasicDTO.ReportCode));
                    _builderSql.Append("',");
                    _builderSql.Append("TypeID");
                    // Same NULL rule as the insert: a TypeID of length one or less clears the
                    // column.
                    if (_ReportBasicDTO.TypeID.Length > 1)
                    {
                        _builderSql.Append("=N'");
                        _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.TypeID));
                        _builderSql.Append("',");
                    }
                    else
                    {
                        _builderSql.Append("=NULL");
                        _builderSql.Append(",");
                    }

                    _builderSql.Append("TemplateId");
                    _builderSql.Append("=N'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.TemplateId));
                    _builderSql.Append("',");
                    _builderSql.Append("ReportName");
                    _builderSql.Append("=N'");
                    _builderSql.Append(ReportBusinessEntity.FilterSpecialValue(_ReportBasicDTO.ReportName));
                    _builderSql.Append("',");
                    _builderSql.Append("CreateDate");
                    _builderSql.Append("=");
                    _builderSql.Append(TPDateTime.ToSQL(_ReportBasicDTO.CreateDate));
                    _builderSql.Append(",");
                    _builderSql.Append("Createor");
                    _builderSql.Append("='");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.Createor));
                    _builderSql.Append("',");
                    _builderSql.Append("UpdateDate");
                    _builderSql.Append("=");
                    _builderSql.Append(TPDateTime.ToSQL(_ReportBasicDTO.UpdateDate));
                    _builderSql.Append(",");
                    _builderSql.Append("Updater");
                    _builderSql.Append("='");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.Updater));
                    _builderSql.Append("',");
                    _builderSql.Append("ReportFlag");
                    _builderSql.Append("='");
                    _builderSql.Append(Convert.ToInt32(_ReportBasicDTO.ReportFlag));
                    _builderSql.Append("',");
                    _builderSql.Append("Memo");
                    _builderSql.Append("=N'");
                    _builderSql.Append(ReportBusinessEntity.FilterSpecialValue(_ReportBasicDTO.Memo));
                    _builderSql.Append("',");
                    _builderSql.Append("UpdateID");
                    _builderSql.Append("='");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.UpdateID));
                    _builderSql.Append("',");
                    _builderSql.Append("SubSysId");
                    _builderSql.Append("=N'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.SubSysId));
                    _builderSql.Append("'");
                    // The WHERE clause matches by ReportID. If no row has it, the caller sees zero
                    // affected rows.
                    _builderSql.Append(" Where ");
                    _builderSql.Append("ID");
                    _builderSql.Append("=N'");
                    _builderSql.Append(EscapeSqlValue(_ReportBasicDTO.ReportID));
                    _builderSql.Append("'");

                    _strSql = _builderSql.ToString();

                    #endregion

                    break;

                // Delete is not built by this overload, so an empty string is returned.
                case BEOperateType.Delete:

                    break;
            }
            return _strSql;
        }

        /// <summary>
        /// 根据ID加载报表的数据
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByIds(string[] Ids)
        {
            // Loads reports by an array of IDs. For example ["x","y"] builds 'x','y', and a
            // trailing comma is trimmed. A null array throws at the loop.
            string _sqlTemp = string.Empty;
            foreach (string id in Ids)
            {
                _sqlTemp = _sqlTemp + "'" + EscapeSqlValue(id) + "',";
            }
            if (_sqlTemp.EndsWith(","))
                _sqlTemp = _sqlTemp.Substring(0, _sqlTemp.Length - 1);

            string _strSql = GetSelectSqlMain();
            // With an empty array no WHERE clause is added, so every report row is returned
            // instead of none.
            if (_sqlTemp.Length > 0)
                _strSql = GetSelectSqlMain() + " where " + "ID" + " in (" + _sqlTemp + ")";
            UFTable _Table = ReportBasic.GetData(_strSql);
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;
        }

        /// <summary>
        /// 加载子系统下所有报表的数据
        /// </summary>
        /// <param name="_ReportSubSysDTO"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicBySubSys(ReportSubSysDTO _ReportSubSysDTO)
        {
            // Reports of one subsystem, matched on the ToString text of the value and ordered by
            // name and then code, both descending. The paged overload relies on this order.
            string _strSql = GetSelectSqlMain() + " Where "
                + "SubSysId" + "=N'" + _ReportSubSysDTO.ToString() + "'"
                + " order by ReportName desc, ReportCode desc ";
            UFTable _Table = ReportBasic.GetData(_strSql);
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;
            
        }

        #endregion

        #region 根据模板TemplateID
        /// <summary>
        /// 根据TemplateID
        /// 分页
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByTemplateID(object templateId, int pageNub, int pageSize, ref int pageCount, ReportSubSysDTO subSysDTO)
        {
            // Paged form of the template lookup. It uses the same ceiling page count and slicing
            // as the type-based overload, so pageNub starts at 1 and pageSize must be positive.
            List<ReportBasicDTO> _List = GetReportBasicByTemplateID(templateId);

            List<ReportBasicDTO> _ListTemp = new List<ReportBasicDTO>();

            ReportTemplateBasicDTO _tplDto = new ReportTemplateBasicDTO();
            _tplDto.TemplateID = templateId.ToString();

            List<ReportBasicDTO> _ListType = new List<ReportBasicDTO>();

            int _ColumCounts = _List.Count;
            if (_ColumCounts == 0)
            {
                pageCount = 0;
                return new List<ReportBasicDTO>();
            }
            ReportBasicDTO _TemReportBasicDTO = new ReportBasicDTO();

            // For example, 7 reports with pageSize 3 give (7 + 2) / 3 = 3 pages, and page 3 holds
            // only index 6.
            pageCount = (_ColumCounts + pageSize - 1) / pageSize;
            if (_ColumCounts > (pageNub - 1) * pageSize)
            {
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    if (_ColumCounts > i)
                    {
                        _TemReportBasicDTO = new ReportBasicDTO();
                        _TemReportBasicDTO = _List[i];
                         _ListTemp.Add(_TemReportBasicDTO);
                    }
                }
                _List.Clear();
               
                return _ListTemp;
            }

            _List.Clear();

            return new List<ReportBasicDTO>();

        }
        #endregion

        #region 根据报表子系统
        /// <summary>
        /// 根据子系统和分页
        /// </summary>
        /// <param name="_ReportSubSysDTO"></param>
        /// <param name="pageNub"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicBySubSys(ReportSubSysDTO _ReportSubSysDTO, int pageNub, int pageSize, ref int pageCount)
        {
            // Paged form of the subsystem lookup, with the same page arithmetic and the same empty
            // result for a page number past the end.
            List<ReportBasicDTO> _List = GetReportBasicBySubSys(_ReportSubSysDTO);

            List<ReportBasicDTO> _ListTemp = new List<ReportBasicDTO>();

            int _ColumCounts = _List.Count;
            if (_ColumCounts == 0)
            {
                pageCount = 0;
                return new List<ReportBasicDTO>();
            }
            ReportBasicDTO _TemReportBasicDTO = new ReportBasicDTO();

            pageCount = (_ColumCounts + pageSize - 1) / pageSize;
            if (_ColumCounts > (pageNub - 1) * pageSize)
            {
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    if (_ColumCounts > i)
                    {
                        _TemReportBasicDTO = new ReportBasicDTO();
                        _TemReportBasicDTO = _List[i];
                        _ListTemp.Add(_TemReportBasicDTO);
                    }
                }
                _List.Clear();

                return _ListTemp;
            }

            _List.Clear();

            return new List<ReportBasicDTO>();

        }
        #endregion

        #region 根据报表编码
        /// <summary>
        /// 根据报表编码
        /// </summary>
        /// <param name="reportCode"></param>
        /// <returns></returns>
        public List<ReportBasicDTO> GetReportBasicByCode(string reportCode)
        {
            // Exact match on ReportCode. The value goes through FilterSpecialValue rather than
            // EscapeSqlValue, and every matching row is returned as a list.
            List<ReportBasicDTO> _List = new List<ReportBasicDTO>();
            string _strSql = GetSelectSqlMain() + " Where "
                + "ReportCode" + " =N'" + FilterSpecialValue(reportCode)
                + "'";

            UFTable _Table = ReportBasic.GetData(_strSql);
            if (_Table.DataTable != null)
            {
                _List = FormReportAdapter<ReportBasicDTO>.AdaptToList(_Table);
            }
            return _List;

        }
        #endregion

        #region 使用报表

        /// <summary>
        /// 是否有报表被使用
        /// </summary>
        /// <returns>是否有报表被使用</returns>
        public bool HasAnyReport()
        {
            // True when the report table holds at least one row. The inherited HasRow only has to
            // find the first "1".
            string _strSql = "select 1 from " + ReportBasic.cacheKey;
            return this.HasRow(_strSql);
        }

        /// <summary>
        /// 相同的报表已经存在
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public bool HasSameReport(string templateId, List<ReportKeyWordsDataDTO> keyList)
        {
            Dictionary<string, ReportKeyWordsDataDTO> dicKeyList = new Dictionary<string, ReportKeyWordsDataDTO>();
            foreach (ReportKeyWordsDataDTO _keyword in keyList)
            {
                if (String.Compare(_keyword.KeyName, "KeyProof", StringComparison.OrdinalIgnoreCase) == 0 ||
                    String.Compare(_keyword.KeyName, "KeyMonthEnd", StringComparison.OrdinalIgnoreCase) == 0 ||
                    dicKeyList.ContainsKey(_keyword.KeyName))
                    continue;

                dicKeyList.Add(_keyword.KeyName, _keyword);
            }

            string _strSql=string.Empty;
            ReportTemplateBasicDTO reportTemplateBasicDTO = new ReportTemplateBasicDTO();
            // Loads the template row so that its Code can be used to build the report-code prefix.
            reportTemplateBasicDTO = new ReportTemplateBasic().GetTemplateBasicByTemplateID(templateId);


            #region 新增加方法
            ReportEntity _BE = new ReportEntity();
            // ReportEntity turns the template code and the keyword values into a code string,
            // which is then used as a LIKE prefix on ReportCode.
            _strSql = _BE.GetReportCodeNoIndex(reportTemplateBasicDTO.Code, keyList);
            // Combines three filters: the template ID, the keyword conditions built from keyList,
            // and the code prefix. A report counts as "the same" only if it matches all three.
            UFTable _Table = GetTemplateReportDataByKeyList(templateId, keyList, "a.ReportCode like '" + _strSql + "%'");
            #endregion

            // A null table or zero rows means no such report exists.
            if (_Table != null && _Table.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 报表查询基础Table
        /// </summary>
        /// <returns></returns>
        public UFTable GetReportBasicList(ReportSubSysDTO _ReportSubSysDTO, string templateID)
        {
            DataTable reportTable = new DataTable();
            // Placeholder {0} receives the extra select fields. appendField ends each one with a
            // comma, which is why {0} sits directly before m.showindex. {1} receives the keyword
            // joins. In the CASE, flag 2, flag 3 and any other value map to the two display
            // labels, with everything except 3 sharing flag 2's label.
            string _strSql = "select a.ID DataId,a.ReportCode,a.reportName,a.Createor creator,a.memo,a.TypeId,a.TemplateId,a.TS,"
                + "CONVERT(char(10), a.createDate,120) createDate, case reportFlag when 2 then '否' when 3 then '是' else '否' end reportFlag, {0} "
                + " m.showindex ,ei1.name as taxState "
                + " from TUFO_ReportBasic a"
                + "  left join eap_enumitem ei1 on a.taxstate=ei1.id "
                + " left join tufo_reporttemplatebasic b on b.TemplateID=a.templateID "
                + " left join v_TUFO_ReportKeyWordsData_ByRow v on a.id=v.reportid "
                + " left join TUFO_ReportMonthEnum m on v.keymonth=m.month {1} "
                + " where 1=1 ";
            // A subsystem value of 0 or less adds no subsystem filter here. "GL" widens the filter
            // to the module list from FormReportAuth, and any other value must match SubSysId
            // exactly.
            if (_ReportSubSysDTO > 0)
            {
                if (_ReportSubSysDTO.ToString() == "GL")
                {
                    _strSql += " and a.SubSysId in (" + FormReportAuth.GetTemplateModuleCodeInString() + ")";
                }
                else
                {
                    _strSql += " and a.SubSysId=N'" + _ReportSubSysDTO.ToString() + "'";
                }
            }
            // Only an empty string skips the template filter.
            if (templateID != string.Empty)
                _strSql += " and a.TemplateId=N'" + EscapeSqlValue(templateID) + "'";

            // Rows are sorted by keyword year descending, then month display index descending,
            // then report code ascending.
            _strSql += "order by v.[KeyYear] desc,showindex desc,ReportCode asc";
            // Only the select fields and joins of the search plan are used. Its conditions (Item3)
            // are not placed in this query, so the saved plan does not narrow this list.
            Tuple<string, string, string> tpl = CreateSqlPart();
            _strSql = string.Format(_strSql, tpl.Item1, tpl.Item2);

            return ReportBasic.GetData(_strSql);
        }


        /// <summary>
        /// 报表查询Table
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public UFTable GetReportBasicListWhere(ReportSubSysDTO _ReportSubSysDTO, string templateID, string whereSql, bool isFind)
        {
            // Shortcut with pageIndex and pageSize of 0 passed to GetData and function-right
            // control off.
            return this.GetReportBasicListWhere(_ReportSubSysDTO, templateID, whereSql, isFind, 0, 0);
        }

        public UFTable GetReportBasicListWhere(ReportSubSysDTO _ReportSubSysDTO, string templateID, string whereSql, bool isFind, int pageIndex, int pageSize)
        {
            // Keeps paging but turns function-right control off.
            return this.GetReportBasicListWhere(_ReportSubSysDTO, templateID, whereSql, isFind, pageIndex, pageSize, false);
        }

        /// <summary>
        /// 报表查询Table
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public UFTable GetReportBasicListWhere(ReportSubSysDTO _ReportSubSysDTO, string templateID, string whereSql, bool isFind, int pageIndex, int pageSize, bool isAuthControl)
        {
            DataTable reportTable = new DataTable();
            // Placeholders: {0} select fields, {1} joins, {3} the function-right condition, {2}
            // either the search-plan conditions or the caller's whereSql. The filters appended
            // below follow "where 1=1 {3} {2}", so every fragment starts with " and ".
            string _strSql = @"select a.ID DataId,a.ReportCode,a.reportName,a.Createor creator,a.memo,a.TypeId,a.TemplateId,a.TS,
                             CONVERT(char(10), a.createDate,120) createDate, 
                             case reportFlag 
                             when 2 then '否' 
                             when 3 then '是' 
                             else '否' 
                             end reportFlag, {0} 
                             m.showindex,ei1.name as taxState  
                             from TUFO_ReportBasic a 
                             left join eap_enumitem ei1 on a.taxstate=ei1.id 
                             left join tufo_reporttemplatebasic b on b.TemplateID=a.templateID 
                             left join v_TUFO_ReportKeyWordsData_ByRow v on a.id=v.reportid 
                             left join TUFO_ReportMonthEnum m on v.keymonth=m.month {1} 
                             where 1=1  {3} {2} ";
            // Unlike GetReportBasicList, a subsystem of 0 or less is not unfiltered here. Both
            // that case and "GL" limit SubSysId to the modules from
            // ModulesOfTufoHelper.GetModulesStringByFunctionEnabled.
            if (_ReportSubSysDTO > 0 && _ReportSubSysDTO.ToString() != "GL")
            {
                _strSql += " and a.SubSysId=N'" + _ReportSubSysDTO.ToString() + "'";
            }
            else
            {
                _strSql += " and a.SubSysId in (" + new ModulesOfTufoHelper().GetModulesStringByFunctionEnabled() + ")";
            }

            // templateID carries a tree-node key of the form value#Marker or value0#value1#Marker.
            // The marker picks the filter and the segments before it supply values. The markers
            // are tested with IndexOf, so the order of the branches matters.
            if (!string.IsNullOrEmpty(templateID))
            {
                if (templateID.IndexOf("#nodeFont") > -1)
                {
                    // "#nodeFont" keys filter on a template ID taken from the first segment.
                    _strSql += " and a.TemplateId=N'" + EscapeSqlValue(templateID.Split('#')[0]) + "'";
                }
                else if (templateID.IndexOf("#Period") > -1)
                {
                    // "#Period" keys filter on KeyYear from the first segment. "#YearPeriod" does
                    // not contain "#Period", so the two markers never clash.
                    _strSql += " and  v.KeyYear=N'" + EscapeSqlValue(templateID.Split('#')[0]) + "'";
                }
                else if (templateID.IndexOf("#YearPeriod") > -1)
                {
                    // "#YearPeriod" keys carry the year in segment 0 and the month in segment 1.
                    _strSql += " and  v.KeyYear=N'" + EscapeSqlValue(templateID.Split('#')[0]) + "' and v.KeyMonth=N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'";
                }
                else if (templateID.IndexOf("#auxAccDepartment") > -1)
                {
                    // When segment 0 equals the fixed category label of this dimension, the node
                    // stands for the whole category and any row with a non-empty department is
                    // kept.
                    if (templateID.Split('#')[0].ToString() == "部门")
                    {
                        _strSql += " and  v.auxAccDepartment!='' and v.auxAccDepartment is not null";
                    }
                    else
                    {
                        _strSql += " and  ((a.ReportFlag != 3 and v.auxAccDepartment = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.auxAccDepartment = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccPerson") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "个人")
                    {
                        _strSql += " and  v.auxAccPerson!='' and v.auxAccPerson is not null";
                    }
                    else
                    {
                        _strSql += " and  ((a.ReportFlag != 3 and v.auxAccPerson = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.auxAccPerson = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccCustomerClass") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "往来单位.分类")
                    {
                        _strSql += " and  v.partnerClass!='' and v.partnerClass is not null";
                    }
                    else
                    {
                        _strSql += " and  ((a.ReportFlag != 3 and v.partnerClass = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.partnerClass = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccCustomer") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "往来单位")
                    {
                        _strSql += " and  v.auxAccCustomer!='' and v.auxAccCustomer is not null";
                    }
                    else
                    {
                        _strSql += " and  ((a.ReportFlag != 3 and v.auxAccCustomer = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.auxAccCustomer = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccInventoryClass") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "存货.分类")
                    {
                        _strSql += " and  v.inventoryClass!='' and v.inventoryClass is not null";
                    }
                    else
                    {
                        _strSql += " and  ((a.ReportFlag != 3 and v.inventoryClass = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.inventoryClass = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccInventory") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "存货")
                    {
                        _strSql += " and  v.auxAccInventory!='' and v.auxAccInventory is not null";
                    }
                    else
                    {
                        _strSql += " and  ((a.ReportFlag != 3 and v.auxAccInventory = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.auxAccInventory = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccProjectClass") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "项目.分类")
                    {
                        _strSql += " and  v.projectClass!='' and v.projectClass is not null";
                    }
                    else
                    {
                        _strSql += " and ((a.ReportFlag != 3 and v.projectClass = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.projectClass = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#auxAccProject") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "项目")
                    {
                        _strSql += " and  v.auxAccProject!='' and v.auxAccProject is not null";
                    }
                    else
                    {
                        _strSql += " and ((a.ReportFlag != 3 and v.auxAccProject = N'" + EscapeSqlValue(templateID.Split('#')[0]) + "') "
                                + "or(a.ReportFlag = 3 and v.auxAccProject = N'" + EscapeSqlValue(templateID.Split('#')[1]) + "'))";
                    }
                }
                else if (templateID.IndexOf("#AccountType") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "账套.分类")
                    {
                        _strSql += " and  v.keyAccountType!='' and v.keyAccountType is not null";
                    }
                    else
                    {
                        // Account-type and account filters use a contains match (LIKE %value%) on
                        // the keyword text instead of an equality test.
                        _strSql += " and  v.keyAccountType like '%" + EscapeSqlValue(templateID.Split('#')[0]) + "%'";
                    }
                }
                else if (templateID.IndexOf("#Account") > -1)
                {
                    if (templateID.Split('#')[0].ToString() == "账套")
                    {
                        _strSql += " and  v.keyAccount!='' and v.keyAccount is not null";
                    }
                    else
                    {
                        _strSql += " and  v.keyAccount like '%" + EscapeSqlValue(templateID.Split('#')[0]) + "%'";
                    }
                }
            }

            // The ORDER BY is appended after the subsystem and node filters and before
            // string.Format fills the placeholders.
            _strSql += " order by v.[KeyYear] desc,showindex desc,ReportCode asc";
            Tuple<string, string, string, string> tpl = CreateSqlPart(isAuthControl);
            // With isFind true the search-plan conditions fill {2}. Otherwise whereSql is inserted
            // as given after "where 1=1", so it must be empty or start with " and ".
            _strSql = string.Format(_strSql, tpl.Item1, tpl.Item2, isFind ? tpl.Item3 : whereSql, tpl.Item4);

            // The paging arguments go straight to GetData, which applies them to the final
            // statement.
            return ReportBasic.GetData(_strSql, pageIndex, pageSize);
        }

        /// <summary>
        /// 根据模板和关键字查询报表Table
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="keyList"></param>
        /// <param name="extWhereSql">附加条件</param>
        /// <returns></returns>
        public UFTable GetTemplateReportDataByKeyList(string templateId, List<ReportKeyWordsDataDTO> keyList, string extWhereSql)
        {
            // {2} takes the keyword conditions, {3} takes " and " only when extWhereSql is
            // non-empty, and {4} takes extWhereSql itself. For example, an extWhereSql of
            // a.ReportCode like 'X%' gives "where 1=1 <keyword conditions>  and a.ReportCode like
            // 'X%'".
            string _strSql = "select a.ID DataId,a.ReportCode,a.reportName,a.Createor creator,a.memo,a.TypeId,a.TemplateId,a.TS,"
                + "CONVERT(char(10), a.createDate,120) createDate, case reportFlag when 2 then '否' when 3 then '是' else '否' end reportFlag, {0} "
                + "m.showindex,ei1.name as taxState  "
                + " from TUFO_ReportBasic a"
                + "  left join eap_enumitem ei1 on a.taxstate=ei1.id"
                + " left join tufo_reporttemplatebasic b on b.TemplateID=a.templateID"
                + " left join v_TUFO_ReportKeyWordsData_ByRow v on a.id=v.reportid"
                + " left join TUFO_ReportMonthEnum m on v.keymonth=m.month {1}"
                + " where 1=1 {2} {3} {4}";
            if (!string.IsNullOrEmpty(templateId))
                _strSql += " and a.TemplateId=N'" + EscapeSqlValue(templateId) + "'";

            _strSql += "order by v.[KeyYear] desc,showindex desc,ReportCode asc";
            // Here the select fields, joins and conditions come from the given keyword list and
            // not from the user's saved search plan.
            Tuple<string, string, string> tpl = CreateSqlPartByKeyList(templateId, keyList);
            _strSql = string.Format(_strSql, tpl.Item1, tpl.Item2, tpl.Item3, string.IsNullOrEmpty(extWhereSql) ? string.Empty : " and ", extWhereSql);

            return ReportBasic.GetData(_strSql);
        }

        /// <summary>
        /// 根据关键字组装查询的字段、关联和条件
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public Tuple<string, string, string> CreateSqlPartByKeyList(string templateId, List<ReportKeyWordsDataDTO> keyList)
        {
            // Builds select fields, joins and conditions for each keyword whose name appears in
            // the keyword settings; other names are skipped. From how the tuple is used: Item1 is
            // a lookup table, Item2 its alias, Item3 the column read from it, Item4 the output
            // name and a column of v, and Item5 the value used when the keyword is empty.
            StringBuilder _sbSelect = new StringBuilder();
            Dictionary<string, Tuple<string, string, string, string, string>> _settings = SearchHelper.KeyWordsSettings;
            string _prefix = string.Empty;
            string _asField = string.Empty;
            string _field = string.Empty;
            string _alias = string.Empty;
            Tuple<string, string, string, string, string> _setting = null;
            StringBuilder _sbJoin = new StringBuilder();
            StringBuilder _sbWhere = new StringBuilder();
            foreach (ReportKeyWordsDataDTO _keyword in keyList)
            {
                if (!_settings.ContainsKey(_keyword.KeyName))
                    continue;

                _setting = _settings[_keyword.KeyName];
                // Without an alias the column is read straight from the keyword view v.
                _prefix = string.IsNullOrEmpty(_setting.Item2) ? "v." : string.Format("{0}.", _setting.Item2);
                _alias = _setting.Item2;
                _asField = string.IsNullOrEmpty(_setting.Item4) ? string.Empty : string.Format("as {0}", _setting.Item4);
                _field = string.IsNullOrEmpty(_setting.Item3) ? _keyword.KeyName : _setting.Item3;
                // An output name is passed only when there is an alias, so that flag-3 reports
                // take the value from v instead of the lookup table.
                appendField(_sbSelect, _prefix, _field, _asField, string.IsNullOrEmpty(_setting.Item2) ? string.Empty : _setting.Item4);
                if (!string.IsNullOrEmpty(_setting.Item1))
                {
                    _sbJoin.Append(" left join ");
                    _sbJoin.Append(_setting.Item1);
                    _sbJoin.Append(" ");
                    _sbJoin.Append(_alias);
                    _sbJoin.Append(" on ");
                    _sbJoin.Append("v.");
                    _sbJoin.Append(_keyword.KeyName);
                    _sbJoin.Append("=cast(");
                    _sbJoin.Append(_alias);
                    // The join also requires a.ReportFlag!=3, so flag-3 reports never match the
                    // lookup row. That is why appendField reads their value from v.
                    _sbJoin.Append(".id as varchar(30)) and a.ReportFlag!=3 ");
                }
                // Passing true means an empty keyword value still produces a condition, using the
                // setting's Item5 value.
                appendWhere(_sbWhere, _setting, _keyword.KeyName, _keyword.KeyValue, true);
            }
            return Tuple.Create(_sbSelect.ToString(), _sbJoin.ToString(), _sbWhere.ToString());
        }

        /// <summary>
        /// 获取关键字的显示名称和值
        /// </summary>
        /// <param name="listKeyWords"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetQueryNameValue(List<ReportKeyWordsDataDTO> listKeyWords)
        {
            // Maps each keyword name to a display value. Names without a setting, or whose setting
            // has no lookup table, keep their raw value. Names with a lookup table are resolved in
            // one query. A keyword name that occurs twice makes Dictionary.Add throw.
            Dictionary<string, string> _result = new Dictionary<string, string>();
            Dictionary<string, Tuple<string, string, string, string, string>> _settings = SearchHelper.KeyWordsSettings;
            Tuple<string, string, string, string, string> _setting = null;
            StringBuilder _sbValues = new StringBuilder();
            _sbValues.Append("select ");
            StringBuilder _sbFields = new StringBuilder();
            StringBuilder _sbJoin = new StringBuilder();
            int _joinCount = 0;
            string _keyValue;
            foreach (ReportKeyWordsDataDTO _keyword in listKeyWords)
            {
                string _keyName = _keyword.KeyName;
                _keyValue = _keyword.KeyValue;
                if (!_settings.ContainsKey(_keyName))
                {
                    _result.Add(_keyName, _keyValue);
                    continue;
                }

                _setting = _settings[_keyName];
                if (string.IsNullOrEmpty(_setting.Item1))
                {
                    // keyproof values "y" and "n" (any case) are swapped for fixed display labels
                    // before being stored.
                    if (_keyword.KeyName.ToLower() == "keyproof")
                    {
                        if (_keyValue.ToLower() == "y")
                            _keyValue = "是";
                        if (_keyValue.ToLower() == "n")
                            _keyValue = "否";
                    }
                    _result.Add(_keyName, _keyValue);
                }
                else
                {
                    // A comma goes in front of every joined keyword after the first, in both the
                    // literal row and the field list, so the two lists stay aligned.
                    if (_joinCount > 0)
                    {
                        _sbValues.Append(",");
                        _sbFields.Append(",");
                    }
                    _sbValues.Append("N'");
                    // An empty keyword value is replaced by "0", so the derived row always has a
                    // literal to join on.
                    _sbValues.Append(EscapeSqlValue(_keyword != null && !string.IsNullOrEmpty(_keyword.KeyValue) ? _keyword.KeyValue : "0"));
                    _sbValues.Append("'");
                    _sbValues.Append(" as ");
                    _sbValues.Append(_keyName);
                    _sbFields.Append(_setting.Item2);
                    _sbFields.Append(".");
                    _sbFields.Append(_setting.Item3);
                    _sbFields.Append(" as ");
                    _sbFields.Append(_keyName);
                    // Unlike the grid joins, this join compares v.<key> with alias.id directly and
                    // has no ReportFlag condition, because v here is the one-row literal table.
                    _sbJoin.Append(" left join ");
                    _sbJoin.Append(_setting.Item1);
                    _sbJoin.Append(" ");
                    _sbJoin.Append(_setting.Item2);
                    _sbJoin.Append(" on ");
                    _sbJoin.Append("v.");
                    _sbJoin.Append(_keyName);
                    _sbJoin.Append("=");
                    _sbJoin.Append(_setting.Item2);
                    _sbJoin.Append(".id  ");
                    _joinCount++;
                }
            }

            if (_joinCount > 0)
            {
                // The query has the form "select A.x as K1,B.y as K2 from (select N'1' as K1,N'2'
                // as K2) v left join TA A on v.K1=A.id ...", returning one row of display values
                // named by the keyword names.
                UFTable _Table = ReportBasic.GetData(string.Format("select {0} from ({1}) v {2}", _sbFields, _sbValues.ToString(), _sbJoin.ToString()), 0, 0);
                if (_Table != null && _Table.DataTable != null && _Table.DataTable.Rows.Count > 0)
                {
                    DataRow _row = _Table.DataTable.Rows[0];
                    foreach (DataColumn _column in _Table.DataTable.Columns)
                    {
                        object _value = _row[_column.ColumnName];
                        // Each column is named after its keyword through "as _keyName". DBNull,
                        // for example when no lookup row matched, becomes an empty string.
                        _result.Add(_column.ColumnName, _value != DBNull.Value ? Convert.ToString(_value) : string.Empty);
                    }
                }
            }
            return _result;
        }

        /// <summary>
        /// 根据当前查询方案组装查询的字段、关联和条件
        /// </summary>
        /// <returns></returns>
        public Tuple<string, string, string> CreateSqlPart()
        {
            // Shortcut without function-right control. The fourth item, always empty in that case,
            // is dropped.
            Tuple<string, string, string, string> tpl = CreateSqlPart(false);
            return new Tuple<string, string, string>(tpl.Item1, tpl.Item2, tpl.Item3);
        }

        /// <summary>
        /// 根据当前查询方案组装查询的字段、关联、条件和权限条件
        /// </summary>
        /// <param name="isAuthControl">是否控制功能权限</param>
        /// <returns></returns>
        public Tuple<string, string, string, string> CreateSqlPart(bool isAuthControl)
        {
            ISearchService _searchService = Ufida.T.EAP.Aop.ServiceFactory.getService<ISearchService>();
            UserInfo _userInfo = Ufida.T.EAP.Aop.Session.SessionManager.GetUserInfo();
            // The conditions come from the current user's saved advanced search plan for
            // "FormReportSI", so two users can get different rows from the same call.
            SearchPlanInfo _searchPlan = _searchService.GetCurrentSearchPlan("FormReportSI", SearchStyle.Advanced, _userInfo.UserID);
            StringBuilder _sbSelect = new StringBuilder();
            Dictionary<string, Tuple<string, string, string, string, string>> _settings = SearchHelper.KeyWordsSettings;
            string _prefix = string.Empty;
            string _asField = string.Empty;
            string _field = string.Empty;
            string _alias = string.Empty;
            Tuple<string, string, string, string, string> _setting = null;
            StringBuilder _sbJoin = new StringBuilder();
            StringBuilder _sbWhere = new StringBuilder();
            string _authWhere;
            foreach (SearchPlanItem _item in _searchPlan.SearchPlanItems)
            {
                if (_settings.ContainsKey(_item.SearchItem.FieldName))
                {
                    _setting = _settings[_item.SearchItem.FieldName];
                    // Fields without an alias get no prefix, because their field text is replaced
                    // by a CASE on v.
                    _prefix = string.IsNullOrEmpty(_setting.Item2) ? string.Empty : string.Format("{0}.", _setting.Item2);
                    _alias = _setting.Item2;
                    _asField = string.IsNullOrEmpty(_setting.Item4) ? string.Empty : string.Format("as {0}", _setting.Item4);
                    _field = string.IsNullOrEmpty(_setting.Item3) ? _item.SearchItem.FieldName : _setting.Item3;
                    if (string.IsNullOrEmpty(_setting.Item2))
                    {
                        // For view fields the stored value '0' is shown as an empty string. For
                        // example, v.KeyMonth='0' is selected as ''.
                        _field = string.Format("case when v.{0}='0' then '' else v.{0} end ", _item.SearchItem.FieldName);
                    }
                    appendField(_sbSelect, _prefix, _field, _asField, string.IsNullOrEmpty(_setting.Item2) ? string.Empty : _setting.Item4);
                    if (!string.IsNullOrEmpty(_setting.Item1))
                    {
                        _sbJoin.Append(" left join ");
                        _sbJoin.Append(_setting.Item1);
                        _sbJoin.Append(" ");
                        _sbJoin.Append(_alias);
                        _sbJoin.Append(" on ");
                        _sbJoin.Append("v.");
                        _sbJoin.Append(_item.SearchItem.FieldName);
                        _sbJoin.Append("=cast(");
                        _sbJoin.Append(_alias);
                        _sbJoin.Append(".id as varchar(30)) and a.ReportFlag!=3");
                    }
                    // The search plan's value is lowercased, while account fields use the display
                    // text (BeginText), because appendWhere sorts and compares those as account
                    // strings.
                    string _value = _item.BeginValue.ToLower();
                    if (_item.SearchItem.FieldName.ToLower() == "keyaccount" || _item.SearchItem.FieldName.ToLower() == "keyaccounttype")
                    {
                        _value = _item.BeginText;
                    }
                    // Passing false means a plan item with no value adds no condition.
                    appendWhere(_sbWhere, _setting, _item.SearchItem.FieldName, _value, false);
                }
                else
                {
                    if (_item.SearchItem.FieldName.ToLower() == "name" && !string.IsNullOrEmpty(_item.BeginValue))
                    {
                        // The "name" item holds template-basic IDs. They are replaced by the
                        // matching TemplateID list through GetDataToSqlIn, and the new value is
                        // written back into the plan item object itself.
                        _item.BeginValue = ReportBusinessEntity.GetDataToSqlIn(string.Format("select TemplateID from  TUFO_ReportTemplateBasic where id in ({0}) ", _item.BeginValue), "TemplateID");
                    }
                    // name and templateclass are filtered by value (IDs); all other non-keyword
                    // fields are filtered by their display text.
                    if (_item.SearchItem.FieldName.ToLower() == "name" || _item.SearchItem.FieldName.ToLower() == "templateclass")
                    {
                        appendWhere(_sbWhere, _setting, _item.SearchItem.FieldName, _item.BeginValue, false);
                    }
                    else
                    {
                        appendWhere(_sbWhere, _setting, _item.SearchItem.FieldName, _item.BeginText, false);
                    }
                }
            }

            _authWhere = string.Empty;
            // Users who are neither admin nor account admin see only reports whose template
            // MenuCode appears in the non-system function rights held by their actor. Admins get
            // no extra join and an empty condition.
            if (isAuthControl)
            {
                UserInfo _currentUser = Ufida.T.BAP.Base.BusinessContext.Current.UserInfo;
                if (!_currentUser.IsAdmin && !_currentUser.IsAccountAdmin)
                {
                    // The actor is the user's group when GetIdActor finds one, otherwise the user
                    // ID itself.
                    string _idActor = GetIdActor(_currentUser.UserID);
                    _sbJoin.Append(" left join (select distinct MenuCode  from EAP_HoldFunctionAuth  where idactor=");
                    _sbJoin.Append(_idActor);
                    _sbJoin.Append(" and idfunctionauth in (select id from EAP_FunctionAuth where issystem=0)) hfa  on b.MenuCode=hfa.menucode ");
                    _authWhere = " and  hfa.menucode is not null ";
                }
            }
            return Tuple.Create(_sbSelect.ToString(), _sbJoin.ToString(), _sbWhere.ToString(), _authWhere);
        }

        /// <summary>
        /// 获取用户所属的角色，没有角色时返回用户本身
        /// </summary>
        /// <param name="idActor"></param>
        /// <returns></returns>
        private string GetIdActor(string idActor)
        {
            // The group ID is used unless it is empty or equals "11", compared without regard to
            // case. In both of those cases the user ID is returned instead.
            string _groupId = new Ufida.T.EAP.Privilege.BE.User().GetGroupId(idActor);
            if (_groupId != string.Empty && !_groupId.Equals("11", StringComparison.CurrentCultureIgnoreCase))
            {
                return _groupId;
            }
            return idActor;
        }

        /// <summary>
        /// Appends one select item followed by a comma. With prefix "d.", field "name", asfield "as
        /// N" and vtfield "N", the output is "(case when a.ReportFlag=3 then v.N else d.name end)
        /// as N,". An empty vtfield gives just "d.name as N,".
        /// </summary>
        private void appendField(StringBuilder sbSelect, string prefix, string field, string asfield, string vtfield)
        {
            if (!string.IsNullOrEmpty(vtfield))
            {
                sbSelect.Append("(case when a.ReportFlag=3 then v.");
                sbSelect.Append(vtfield);
                sbSelect.Append(" else ");
            }
            sbSelect.Append(prefix);
            sbSelect.Append(field);
            if (!string.IsNullOrEmpty(vtfield))
            {
                sbSelect.Append(" end)");
            }
            sbSelect.Append(" ");
            sbSelect.Append(asfield);
            sbSelect.Append(",");
        }

        /// <summary>
        /// Appends one " and ..." condition for a field. An empty value adds nothing unless
        /// isFilterNullOrEmpty is true, in which case keyword fields fall back to their Item5
        /// default. The field name is compared in lowercase for the special cases.
        /// </summary>
        private void appendWhere(StringBuilder sbWhere, Tuple<string, string, string, string, string> tpl, string fieldName, string fieldValue, bool isFilterNullOrEmpty)
        {
            if (string.IsNullOrEmpty(fieldValue))
            {
                if (!isFilterNullOrEmpty)
                    return;
                fieldValue = string.Empty;
            }

            string _fieldName = fieldName.ToLower();
            string _fieldValue = fieldValue;
            // keyproof maps "1" to "Y" and "0" to "N". Under filtering, an empty value also
            // becomes "N".
            if (_fieldName == "keyproof")
            {
                if (_fieldValue == "1")
                    _fieldValue = "Y";
                if (_fieldValue == "0" || (isFilterNullOrEmpty && string.IsNullOrEmpty(_fieldValue)))
                    _fieldValue = "N";
            }
            // Account values are normalised by SearchHelper.sortAccountString, so the same set of
            // accounts in a different order compares equal.
            if (_fieldName == "keyaccount" || _fieldName == "keyaccounttype")
            {
                _fieldValue = SearchHelper.sortAccountString(_fieldValue);
            }

            // Fields listed in the keyword settings are compared for equality on the view column
            // v.<field>. An empty value compares against the setting's Item5.
            if (SearchHelper.KeyWordsSettings.ContainsKey(fieldName))
            {
                sbWhere.Append(" and v.");
                sbWhere.Append(fieldName);
                if (_fieldName == "keydeptname")
                {
                    if (!string.IsNullOrEmpty(_fieldValue))
                    {
                        sbWhere.Append(" = N'");
                        sbWhere.Append(EscapeSqlValue(_fieldValue));
                        sbWhere.Append("'");
                        return;
                    }
                    sbWhere.Append("=N'");
                    sbWhere.Append(SearchHelper.KeyWordsSettings[fieldName].Item5);
                    sbWhere.Append("'");
                    return;
                }
                sbWhere.Append("=N'");
                sbWhere.Append(string.IsNullOrEmpty(_fieldValue) ? SearchHelper.KeyWordsSettings[fieldName].Item5 : EscapeSqlValue(_fieldValue));
                sbWhere.Append("'");
                return;
            }

            // A template-class value is a comma list placed inside IN. It matches templates whose
            // type is in the list or whose type's parent is in it, so one level of child types is
            // included.
            if (_fieldName == "templateclass" && _fieldValue.Length > 0)
            {
                sbWhere.Append(" and  (a.TemplateId  in (SELECT TemplateId  FROM TUFO_ReportTemplateBasic WHERE TypeID IN(");
                sbWhere.Append(_fieldValue);
                sbWhere.Append(")");
                sbWhere.Append(" or TypeID in(SELECT ID FROM TUFO_reporttype WHERE IdParent in (");
                sbWhere.Append(_fieldValue);
                sbWhere.Append("))");
                sbWhere.Append("))");
            }
            // The value here is the TemplateID list produced in CreateSqlPart, used directly
            // inside IN.
            if (_fieldName == "name" && _fieldValue.Length > 0)
            {
                sbWhere.Append(" and  a.TemplateId  in  (");
                sbWhere.Append(_fieldValue);
                sbWhere.Append(")");
            }
            // Creator and report name use a contains match.
            if (_fieldName == "createor" && _fieldValue.Length > 0)
            {
                sbWhere.Append(" and a.createor like N'%");
                sbWhere.Append(EscapeSqlValue(_fieldValue));
                sbWhere.Append("%'");
            }
            if (_fieldName == "reportname" && _fieldValue.Length > 0)
            {
                sbWhere.Append(" and a.reportname like N'%");
                sbWhere.Append(EscapeSqlValue(_fieldValue));
                sbWhere.Append("%'");
            }
            // The start date is inclusive: createdate >= value.
            if (_fieldName == "createdate" && _fieldValue.Length > 0)
            {
                sbWhere.Append(" and a.createdate >= '");
                sbWhere.Append(EscapeSqlValue(_fieldValue));
                sbWhere.Append("'");
            }
            if (_fieldName == "createtodate" && _fieldValue.Length > 0)
            {
                // The end date is extended by one day. For example, an end date of day D keeps
                // every row up to midnight at the start of day D+1, which covers all of day D.
                sbWhere.Append(" and a.createdate<=dateAdd(d,1,'");
                sbWhere.Append(EscapeSqlValue(_fieldValue));
                sbWhere.Append("')");
            }
            // Only the two display labels map to flags 3 and 2. Any other text adds no flag
            // condition.
            if (_fieldName == "reportflag")
            {
                int _reportFlag = 0;
                if (_fieldValue == "是")
                    _reportFlag = 3;
                else if (_fieldValue == "否")
                    _reportFlag = 2;
                if (_reportFlag != 0)
                    sbWhere.Append(" and a.ReportFlag= " + _reportFlag.ToString());
            }
        }

        /// <summary>
        /// 获取已有报表使用的模板
        /// </summary>
        /// <returns></returns>
        public DataTable GetReportTemplateIdByReportBasic()
        {
            // The distinct template IDs in use, for example to tell which templates already have
            // reports.
            return ReportBasic.GetData("select distinct TemplateId from " + ReportBasic.cacheKey).DataTable;
        }

        /// <summary>
        /// 通过报表类型得到报表基础
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public UFTable GetReportBasicListByTypeID(object typeId)
        {
            // Same leaf-type and template lookup as GetReportBasicByTypeID, but it returns the
            // grid table with the search-plan fields and joins. With no leaf types it returns a
            // new, empty UFTable without querying.
            UFTable _Table = new UFTable();
            string _TemplateType = string.Empty;

            List<ReportTypeDTO> _ReportTypeDTOList = new ReportType().GetEndReportTypeByParentID(typeId);
            foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
            {
                _TemplateType += (_TemplateType.Length > 0) ? (",'" + _ReportTypeDTO.TypeID + "'") : ("'" + _ReportTypeDTO.TypeID + "'");
            }

            if (_ReportTypeDTOList.Count > 1)
            {
                _TemplateType = _TemplateType.TrimStart(',');
            }

            if (_TemplateType.Length > 0)
            {
                // This grid query has no tax-state join or column, unlike the other list queries,
                // so its result has one column fewer.
                string _strSql = "select a.ID DataId,a.ReportCode,a.reportName,a.Createor creator,a.memo,a.TypeId,a.TemplateId,a.TS,"
                                + "CONVERT(char(10), a.createDate,120) createDate, case a.reportFlag when 2 then '否' when 3 then '是' else '否' end  reportFlag, {0} "
                                + " m.showindex  from TUFO_ReportBasic a"
                                + " left join tufo_reporttemplatebasic b on b.TemplateID=a.templateID"
                                + " left join v_TUFO_ReportKeyWordsData_ByRow v on a.id=v.reportid "
                                + " left join TUFO_ReportMonthEnum m on v.keymonth=m.month {1} "
                                + " where 1=1 "
                                + " and a.TemplateId in (Select TemplateId from " + "TUFO_ReportTemplateBasic"
                                + " Where  TypeID In (" + _TemplateType + ")) order by v.[KeyYear] desc,showindex desc,ReportCode asc";

                Tuple<string, string, string> tpl = CreateSqlPart();
                _strSql = string.Format(_strSql, tpl.Item1, tpl.Item2);

                _Table = ReportBasic.GetData(_strSql);
            }
            return _Table;
        }

        public DataTable GetReportBasicListSetting()
        {
            // Reads the twelve column switches of the current session user. A user without a saved
            // row gets a table with no rows. null is returned only when GetData returns null.
            string _userId = (TPContext.Current.User as UserInfo).UserID;
            UFTable _DataSource = ReportBasic.GetData(" select ReportTemplateType, Period, auxAccDepartment, auxAccPerson, auxAccCustomer, auxAccCustomerClass, auxAccInventory,auxAccInventoryClass," +
                                                        " auxAccProject, auxAccProjectClass, AccountType, Account from TUFO_ReportBasicListSetting where userid='" + _userId + "'");
            if (_DataSource == null)
                return null;
            return _DataSource.DataTable;
        }

        /// <summary>
        /// SearchTypeValues is a comma-separated list of column names. Each of the twelve known
        /// columns is stored as 1 if it is listed exactly (case-sensitive) and 0 otherwise. For
        /// example "Period,Account" sets Period and Account to 1 and the other ten to 0. Unknown
        /// names are ignored.
        /// </summary>
        public void UpdateReportBasicListSetting(string SearchTypeValues)
        {
            string[] settingTypeByRef = new string[] { "ReportTemplateType", "Period", "auxAccDepartment", "auxAccPerson", 
                                                        "auxAccCustomer", "auxAccCustomerClass", "auxAccInventory", "auxAccInventoryClass",
                                                        "auxAccProject", "auxAccProjectClass", "AccountType", "Account"};
            string[] settingTypeBySet = SearchTypeValues.Split(',');
            Dictionary<string, string> settingSql = new Dictionary<string, string>();

            bool selected = false;  //判断查询语句的类型中是否包含此列
            // Entries are added in the order of settingTypeByRef, which matches the column order
            // of the INSERT below. The INSERT relies on that order when it lists the values.
            foreach (string str in settingTypeByRef)
            {
                selected = false;
                foreach (string ss in settingTypeBySet)
                {
                    if (str == ss)
                    {
                        selected = true;
                        settingSql.Add(str, "1");
                        break;
                    }
                }
                if (!selected)
                {
                    settingSql.Add(str, "0");
                }
            }
            string _userId = (TPContext.Current.User as UserInfo).UserID;
            string sql = " select * from TUFO_ReportBasicListSetting where userid='" + _userId + "'";
            UFTable dataSource = ReportBasic.GetData(sql);
            // Upsert by user: an existing settings row is updated, otherwise a row is inserted.
            if (dataSource != null && dataSource.DataTable.Rows.Count > 0)
            {
                sql = "update TUFO_ReportBasicListSetting set ";
                foreach (KeyValuePair<string, string> _keyValue in settingSql)
                {
                    sql += _keyValue.Key + " = " + _keyValue.Value + ",";
                }
                // Trim(',') removes the trailing comma left by the loop before the WHERE clause is
                // added.
                sql = sql.Trim(',') + " where userid='" + _userId + "'";
            }
            else
            {
                sql = "insert into TUFO_ReportBasicListSetting(userid,ReportTemplateType, Period, auxAccDepartment, auxAccPerson, auxAccCustomer,auxAccCustomerClass,auxAccInventory,auxAccInventoryClass," +
                        " auxAccProject, auxAccProjectClass, AccountType, Account) values('" + _userId + "',";
                foreach (KeyValuePair<string, string> _keyValue in settingSql)
                {
                    sql += _keyValue.Value + ",";
                }
                // The same trim removes the last value's comma before the closing parenthesis.
                sql = sql.Trim(',') + ")";
            }
            // The statement runs through ReportData.Execute instead of the inherited query
            // helpers.
            ReportData _service = new ReportData();
            _service.Execute(sql);
        }

        /// <summary>
        /// Lists the values in use for one keyword column. The account markers read the raw values
        /// from the view. Other tables join the reports and the lookup table named by AuxTableName:
        /// flag-3 reports show the raw value, other reports show the lookup Name, and rows are
        /// ordered by flag and then code.
        /// </summary>
        public DataTable GetAuxSettingType(string AuxTableName, string auxFieldName)
        {
            string sql = string.Empty;
            // The field name is bracket-quoted because it is placed into the SQL as an identifier.
            auxFieldName = QuoteIdentifier(auxFieldName);
            if (AuxTableName == "#AccountType" || AuxTableName == "#Account")
            {
                sql = "select " + auxFieldName + " from v_TUFO_ReportKeyWordsData_ByRow where " + auxFieldName + " != '' and " + auxFieldName + " is not null ";
            }
            else
            {
                sql = "select distinct name," + auxFieldName + ",ReportFlag,code from ( select a." + auxFieldName + ",b.ReportFlag,(case when b.ReportFlag = 3" +
                          " then a." + auxFieldName + " else c.Name end) as name,c.code from v_TUFO_ReportKeyWordsData_ByRow a" +
                          " inner join TUFO_ReportBasic b " +
                          " on b.id = a.reportid" +
                          " left join " + QuoteIdentifier(AuxTableName) + " c" +
                          " on cast(c.id as varchar(30)) = a." + auxFieldName +
                          "  where a." + auxFieldName + " != '' and a." + auxFieldName + " is not null " +
                          ") v where name is not null order by reportflag,code";
            }
            // A null UFTable gives null and a missing DataTable gives an empty DataTable, so
            // callers can tell a failed call from no data.
            UFTable data = ReportBasic.GetData(sql);
            if (data == null)
                return null;
            else if (data.DataTable != null)
                return data.DataTable;
            else
                return new DataTable();
        }

        public DataTable GetAccountAuxItem()
        {
            // Returns the search-item columns whose names contain "aux" for the search scheme
            // named TUFO_pubplan, with their IsSystem flag.
            UFTable data = ReportBasic.GetData(" select IsSystem,ColumnName from EAP_SearchItem_Ext where SearchId in (select id from EAP_SearchInfo_Ext where Name='TUFO_pubplan')  and ColumnName like '%aux%'");
            if (data == null)
                return null;
            else
                return data.DataTable;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Doubles every single quote so the value fits inside a '...' literal. For example a'b
            // becomes a''b. Any object is accepted through ToString. null returns null, which
            // string concatenation turns into an empty string.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 将表名或列名（可含架构前缀）按SQL标识符加方括号
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string QuoteIdentifier(string name)
        {
            // Splits on dots and wraps each part in brackets, doubling any closing bracket. For
            // example dbo.T]x becomes [dbo].[T]]x]. A name containing a dot is always treated as
            // schema-qualified. A null name throws.
            string[] _parts = name.Split('.');
            for (int i = 0; i < _parts.Length; i++)
            {
                _parts[i] = "[" + _parts[i].Replace("]", "]]") + "]";
            }
            return string.Join(".", _parts);
        }
    }
}
