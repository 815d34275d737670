/*
 * Maintains the report formula definitions stored in TUFO_ReportFormula and keeps them in two
 * caches held by FormReportCacheManager as Hashtables keyed by FormulaId. The cacheKey table holds
 * formulas outside option-flagged types, and the cacheKeyRefFormulas table holds visible formulas.
 * Every constructor calls Start, which loads the main cache only when its key is absent. Readers
 * serve from a cache and fall back to SQL on a miss, adding what they find. Create, Update and
 * Delete validate the input, build SQL in SqlStringHelper with quotes doubled by EscapeSql, run it
 * through the base class, and change the main cache only when the returned count is above zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 报表公式
    /// </summary>
    [Serializable]
    public class ReportFormula : ReportBusinessEntity
    {
        #region 成员变量

        /// <summary>
        /// 报表参照公式缓存的key
        /// </summary>
        public const String cacheKeyRefFormulas = "TUFO_RefFormulas_ReportFormula";
        /// <summary>
        /// 报表公式缓存的key
        /// </summary>
        public const String cacheKey = "TUFO_ReportFormula";
        /// <summary>
        /// Built lazily by GetRefFormulas and, being static, shared by all instances; it holds the
        /// full column select limited to IsVisible=1 and is never rebuilt once set.
        /// </summary>
        private static String refFormulasSelectSql = String.Empty;

        #endregion

        #region 缓存处理

        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="_ReportFormulaDTO"></param>
        void UpdateCache(ReportFormulaDTO _ReportFormulaDTO)
        {
            // Inserts or overwrites the entry keyed by FormulaId, so an existing formula's cached
            // DTO is replaced, and then the whole table is written back under cacheKey with
            // Update.
            Hashtable htResult = FormReportCacheManager.GetData(cacheKey);
            if (!htResult.Contains(_ReportFormulaDTO.FormulaId))
            {
                htResult.Add(_ReportFormulaDTO.FormulaId, _ReportFormulaDTO);
            }
            else
            {
                htResult[_ReportFormulaDTO.FormulaId] = _ReportFormulaDTO;
            }
            FormReportCacheManager.Update(cacheKey, htResult);
        }
        /// <summary>
        /// Batch form of UpdateCache: it reads the main cache once, applies each DTO in list order
        /// so a later duplicate FormulaId wins, and writes the table back once.
        /// </summary>
        void UpdateCache(List<ReportFormulaDTO> List)
        {
            Hashtable htResult = FormReportCacheManager.GetData(cacheKey);
            foreach (ReportFormulaDTO _ReportFormulaDTO in List)
            {
                if (!htResult.Contains(_ReportFormulaDTO.FormulaId))
                {
                    htResult.Add(_ReportFormulaDTO.FormulaId, _ReportFormulaDTO);
                }
                else
                {
                    htResult[_ReportFormulaDTO.FormulaId] = _ReportFormulaDTO;
                }
            }
            FormReportCacheManager.Update(cacheKey, htResult);
        }
        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="key"></param>
        void RemoveCache(string key)
        {
            // Hashtable.Remove does nothing for an absent key, so removing a formula that was
            // never cached still writes the unchanged table back.
            Hashtable htResult = FormReportCacheManager.GetData(cacheKey);
            htResult.Remove(key);
            FormReportCacheManager.Update(cacheKey, htResult);
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static String EscapeSql(Object value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, e.g.
            // it's becomes it''s; a null value yields null, which string concatenation and
            // StringBuilder.Append both write as empty text.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取查询语句
        /// </summary>
        /// <returns></returns>
        static String GetSelectSqlMain()
        {
            // Gives the main formula query: all columns from TUFO_ReportFormula, keeping only rows
            // whose TypeID is not the ID of a TUFO_ReportFormulaType row flagged
            // FormulaTypeFlag.Option. Callers append more conditions with " and ...", which works
            // because this text already ends in a WHERE clause.
            return GetSelectSqlMain(" Where Flag=" + Convert.ToInt32(FormulaTypeFlag.Option).ToString()); 
        }
        static String GetSelectSqlMain(String where)
        {
            StringBuilder sb = new StringBuilder();
            // Column list and FROM come from GetAllFormulasSelectSql, so every formula query
            // returns the same columns for ToSetDataRow and the adapter to read.
            sb.Append(ReportFormula.GetAllFormulasSelectSql());
            sb.Append(" Where ");
            sb.Append("TypeID");
            sb.Append(" Not In (Select ");
            // The subquery excludes whole formula types: a formula is dropped when its TypeID
            // equals the ID of any option-flagged type.
            sb.Append("ID From TUFO_ReportFormulaType Where Flag=" + Convert.ToInt32(FormulaTypeFlag.Option).ToString() + ")");

            return sb.ToString();
        }

        /// <summary>
        /// 获取所有字段的查询语句
        /// </summary>
        /// <returns></returns>
        static String GetAllFormulasSelectSql()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" Select ");
            sb.Append("Id");
            sb.Append(",");
            sb.Append("TypeID");
            sb.Append(",");
            sb.Append("FormulaCode");
            sb.Append(",");
            sb.Append("FormulaName");
            sb.Append(",");
            sb.Append("FormulaTitle");
            sb.Append(",");
            sb.Append("FormulaFormat");
            sb.Append(",");
            sb.Append("FormulaDescription");
            sb.Append(",");
            sb.Append("FormulaHelp");
            sb.Append(",");
            sb.Append("IsHasReference");
            sb.Append(",");
            sb.Append("ReferenceUrl");
            sb.Append(",");
            sb.Append("Example");
            sb.Append(",");
            sb.Append("ShowIndex");
            sb.Append(",");
            sb.Append("LinkUrl");
            sb.Append(" From ");
            // cacheKey doubles as the table name here and in SqlStringHelper's insert and update,
            // so changing that constant changes the table those statements use.
            sb.Append(ReportFormula.cacheKey);
            return sb.ToString();
        }

        /// <summary>
        /// 获取可参照公式列表
        /// </summary>
        /// <returns></returns>
        public List<ReportFormulaDTO> GetRefFormulas()
        {
            // Checked and set without locking; every caller assigns the same text, so a repeated
            // assignment leaves an identical string.
            if (String.IsNullOrEmpty(refFormulasSelectSql)) refFormulasSelectSql = GetAllFormulasSelectSql() + " where IsVisible=1";

            // Served from the reference cache; when that table is empty, getCacheFormulas loads
            // the visible rows once and returns them sorted by ShowIndex.
            return getCacheFormulas(ReportFormula.cacheKeyRefFormulas, refFormulasSelectSql);
        }

        /// <summary>
        /// 根据ID获取参照公式信息
        /// </summary>
        /// <param name="formulaID">公式ID</param>
        /// <returns></returns>
        public ReportFormulaDTO GetRefFormulaByID(Object formulaID)
        {
            // Looks up by formulaID.ToString(), the same text form as the FormulaId keys; a null
            // formulaID throws here.
            Hashtable htResult = FormReportCacheManager.GetData(ReportFormula.cacheKeyRefFormulas);
            /* 检索缓存 */
            if (htResult.Contains(formulaID.ToString()))
            {
                return htResult[formulaID.ToString()] as ReportFormulaDTO;
            }

            /* 缓存中不存在，则直接查询 */
            UFTable returnEntity = new UFTable();
            // A cache miss reads the row by Id alone, without the IsVisible filter, so an
            // invisible formula found this way is still added to the reference cache.
            returnEntity = GetData(GetAllFormulasSelectSql() + " where Id=N'" + EscapeSql(formulaID) + "'");
            // A missing DataTable and an empty result both end in null, so callers must check the
            // return value.
            if (returnEntity.DataTable != null)
            {
                if (returnEntity.DataTable.Rows.Count > 0)
                {
                    ReportFormulaDTO _result = new ReportFormulaDTO();
                    _result.ToSetDataRow(returnEntity.DataTable.Rows[0]);
                    returnEntity.Clear();
                    /* 将结果补充到缓存 */
                    htResult.Add(_result.FormulaId, _result);
                    // Writes the fetched DTO back so the next lookup of this Id is served from the
                    // reference cache.
                    FormReportCacheManager.Update(ReportFormula.cacheKeyRefFormulas, htResult);
                    return _result;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        List<ReportFormulaDTO> getCacheFormulas(String cachKey, String sql, String dsName = "")
        {
            /* 检索缓存 */
            Hashtable htResult = FormReportCacheManager.GetData(cachKey);
            // An empty table from the cache manager counts as not loaded; CacheDataFormulas is
            // called with an empty dsName, so the default data source is queried, and the table is
            // fetched again.
            if (htResult.Count == 0)
            {
                CacheDataFormulas(cachKey, sql, "");
                htResult = FormReportCacheManager.GetData(cachKey);
            }

            // If nothing was loaded the table is still empty, and null is returned rather than an
            // empty list.
            if (htResult != null && htResult.Count > 0)
            {
                List<ReportFormulaDTO> listFormulas = new List<ReportFormulaDTO>();
                foreach (DictionaryEntry element in htResult)
                {
                    listFormulas.Add((ReportFormulaDTO)element.Value);
                }
                htResult.Clear();
                // List.Sort is not stable, so formulas with equal ShowIndex come back in no fixed
                // order; e.g. indexes 2,1,2 sort to 1,2,2 with the two 2s in either order.
                listFormulas.Sort(
                    delegate(ReportFormulaDTO a, ReportFormulaDTO b)
                    {
                        return a.ShowIndex.CompareTo(b.ShowIndex);
                    }
             );

                return listFormulas;
            }
            return null;
        }

        /// <summary>
        /// 缓存公式数据
        /// </summary>
        /// <param name="cachKey"></param>
        /// <param name="sql"></param>
        /// <param name="dsName"></param>
        public void CacheDataFormulas(String cachKey, String sql, String dsName = "")
        {
            // Returns at once when the key exists, even with an empty table, so this method fills
            // only a key that is absent.
            if (FormReportCacheManager.Exists(cachKey)) return;

            UFTable returnEntity = new UFTable();
            // A non-empty dsName selects that data source through the GetData overload; otherwise
            // the default source is queried.
            if (!String.IsNullOrEmpty(dsName))
            {
                returnEntity = GetData(sql, dsName);
            }
            else
            {
                returnEntity = GetData(sql);
            }


            Hashtable htResult = new Hashtable();
            if (returnEntity.DataTable != null && returnEntity.DataTable.Rows.Count > 0)
            {
                foreach (DataRow row in returnEntity.DataTable.Rows)
                {
                    ReportFormulaDTO _ReportFormulaDTO = new ReportFormulaDTO();
                    _ReportFormulaDTO.ToSetDataRow(row);
                    // Hashtable.Add throws ArgumentException if two rows share a FormulaId, which
                    // stops the load before AddTo runs.
                    htResult.Add(_ReportFormulaDTO.FormulaId, _ReportFormulaDTO);
                }
                // AddTo runs only when rows were found, so an empty result leaves the key absent
                // and the next call queries again.
                FormReportCacheManager.AddTo(cachKey, htResult);
            }
            returnEntity.Clear();
            
        }
        #endregion

        #region 基本操作

        /// <summary>
        /// Builds the statement text for one operation from the DTO, passing each string value
        /// through EscapeSql into a quoted literal; an operation type with no case returns
        /// String.Empty.
        /// </summary>
        string SqlStringHelper(BEOperateType _BEOperateType, ReportFormulaDTO _ReportFormulaDTO)
        {
            string strSql = String.Empty;
            StringBuilder _ReportFormulaHelper = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    #region 新增
                    _ReportFormulaHelper.Append("Insert Into ");
                    _ReportFormulaHelper.Append(ReportFormula.cacheKey);
                    _ReportFormulaHelper.Append(" ( ");
                    _ReportFormulaHelper.Append("Id,TypeID");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("FormulaCode");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("FormulaName");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("FormulaTitle");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("FormulaFormat");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("FormulaDescription");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("FormulaHelp");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("IsHasReference");
                    _ReportFormulaHelper.Append(",");
                    _ReportFormulaHelper.Append("ReferenceUrl");
                    _ReportFormulaHelper.Append(" ) ");
                    // Column order in VALUES must match the column list above; Id is the caller's
                    // FormulaId, the one the duplicate check, the cache and Delete go by.
                    _ReportFormulaHelper.Append(" Values( N'" + EscapeSql(_ReportFormulaDTO.FormulaId) + "',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.TypeID));
                    _ReportFormulaHelper.Append("',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaCode));
                    _ReportFormulaHelper.Append("',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaName));
                    _ReportFormulaHelper.Append("',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaTitle));
                    _ReportFormulaHelper.Append("',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaFormat));
                    _ReportFormulaHelper.Append("',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaDescription));
                    _ReportFormulaHelper.Append("',N'");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaHelp));
                    // IsHasReference is written as a bare 1 or 0, so each branch closes the
                    // FormulaHelp quote and opens the ReferenceUrl one; e.g. true produces
                    // ...',1,'<ReferenceUrl>').
                    if (_ReportFormulaDTO.IsHasReference)
                    {
                        _ReportFormulaHelper.Append("',");
                        _ReportFormulaHelper.Append("1,'");
                    }
                    else
                    {
                        _ReportFormulaHelper.Append("',");
                        _ReportFormulaHelper.Append("0,'");
                    }
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.ReferenceUrl));
                    _ReportFormulaHelper.Append("') ");
                    strSql = _ReportFormulaHelper.ToString();
                    #endregion
                    break;
                case BEOperateType.Delete:
                    #region 删除
                    // Deletes by Id alone; only FormulaId is read from the DTO in this branch.
                    strSql = " Delete From TUFO_ReportFormula Where Id=N'" + EscapeSql(_ReportFormulaDTO.FormulaId) + "'";
                    #endregion
                    break;
                case BEOperateType.Update:
                    #region 更新
                    _ReportFormulaHelper.Append("Update ");
                    _ReportFormulaHelper.Append(ReportFormula.cacheKey);
                    _ReportFormulaHelper.Append(" Set ");
                    _ReportFormulaHelper.Append("TypeID");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.TypeID));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("FormulaCode");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaCode));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("FormulaName");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaName));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("FormulaTitle");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaTitle));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("FormulaFormat");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaFormat));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("FormulaDescription");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaDescription));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("FormulaHelp");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaHelp));
                    _ReportFormulaHelper.Append("',");
                    _ReportFormulaHelper.Append("IsHasReference");
                    if (_ReportFormulaDTO.IsHasReference)
                    {
                        _ReportFormulaHelper.Append("=1,");
                    }
                    else
                    {
                        _ReportFormulaHelper.Append("=0,");
                    }
                    _ReportFormulaHelper.Append("ReferenceUrl");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.ReferenceUrl));
                    _ReportFormulaHelper.Append("'");
                    // Matches on Id together with TypeID, and TypeID comes from the same DTO as
                    // the new value, so only a row whose stored TypeID already equals the DTO's is
                    // changed; otherwise the count is zero and Update returns false.
                    _ReportFormulaHelper.Append(" Where ");
                    _ReportFormulaHelper.Append("Id");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.FormulaId));
                    _ReportFormulaHelper.Append("' And ");
                    _ReportFormulaHelper.Append("TypeID");
                    _ReportFormulaHelper.Append("='");
                    _ReportFormulaHelper.Append(EscapeSql(_ReportFormulaDTO.TypeID));
                    _ReportFormulaHelper.Append("'");
                    strSql = _ReportFormulaHelper.ToString();
                    #endregion
                    break;
            }
            return strSql;
        }
        #endregion

        /// <summary>
        /// 报表公式构造器
        /// </summary>
        public ReportFormula()
        {
            // Every new instance loads the main cache if its key is absent, so constructing an
            // instance can query the database.
            Start("");
        }
        public ReportFormula(String dsName)
        {
            // dsName reaches only Start, which uses it only when it fills an absent main cache.
            Start(dsName);
        }

        /// <summary>
        /// 新增方法
        /// </summary>
        /// <param name="_ReportFormulaDTO">实体</param>
        /// <returns>结果</returns>
        public bool Create(ReportFormulaDTO _ReportFormulaDTO)
        {
            // onCreating throws BusinessException on invalid or duplicate input, so in those cases
            // no insert is built or run.
            onCreating(_ReportFormulaDTO);

            String strSql = SqlStringHelper(BEOperateType.Create, _ReportFormulaDTO);
            // Only a positive count from the base Create updates the main cache and returns true;
            // zero or less returns false with the cache untouched.
            int result = Create(strSql);
            if (result > 0)
            {
                UpdateCache(_ReportFormulaDTO);
            }
            if (result <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 创建动作前方法，子类可继承此方法定制功能
        /// </summary>
        /// <returns></returns>
        void onCreating(ReportFormulaDTO _ReportFormulaDTO)
        {
            // A null DTO, or an empty FormulaCode, FormulaName or TypeID, raises FP0005; the three
            // strings must be non-null because their Length is read directly.
            if (_ReportFormulaDTO == null)
            {
                throw new BusinessException("FP0005");
            }
            if (_ReportFormulaDTO.FormulaCode.Length < 1 || _ReportFormulaDTO.FormulaName.Length < 1 || _ReportFormulaDTO.TypeID.Length < 1)
            {
                throw new BusinessException("FP0005");
            }

            /*唯一性检测，公式名称不能重复；按ID检索，判断是否已经存在此公式，相当于ID不能重复的功能*/
            System.Data.DataTable dtExist = GetData(" Select TOP 1 1 From TUFO_ReportFormula Where FormulaName=N'" + EscapeSql(_ReportFormulaDTO.FormulaName) + "' or Id=N'" + EscapeSql(_ReportFormulaDTO.FormulaId) + "'").DataTable;
            // One query covers both rules: any row with the same FormulaName or the same Id raises
            // FP0004; duplicate FormulaCode values are not checked.
            if (null != dtExist && dtExist.Rows.Count > 0)
            {
                throw new BusinessException("FP0004");
            }
        }

        /// <summary>
        /// 修改方法
        /// </summary>
        /// <param name="_ReportFormulaDTO">实体</param>
        /// <returns>结果</returns>
        public bool Update(ReportFormulaDTO _ReportFormulaDTO)
        {
            // Validation throws before SQL is built; the cache is refreshed only on a positive
            // count, so an update whose WHERE matches nothing leaves the cached DTO unchanged.
            onUpdating(_ReportFormulaDTO);
            String strSql = SqlStringHelper(BEOperateType.Update, _ReportFormulaDTO);

            int result = Update(strSql);
            if (result > 0)
            {
                UpdateCache(_ReportFormulaDTO);
            }
            if (result <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 修改动作前方法，子类可继承此方法定制功能
        /// </summary>
        /// <returns></returns>
        void onUpdating(ReportFormulaDTO _ReportFormulaDTO)
        {
            // Update checks the fields as Create does, and the name against the other formulas only.
            if (_ReportFormulaDTO == null || _ReportFormulaDTO.FormulaCode.Length < 1 || _ReportFormulaDTO.FormulaName.Length < 1 || _ReportFormulaDTO.TypeID.Length < 1)
            {
                throw new BusinessException("FP0005");
            }
            // Counts rows with the same name but a different Id through SqlParameter values, so a
            // formula may keep its own name; any count above zero raises FP0004.
            if (Command.getCount(cacheKey, "FormulaName=@name and Id<>@id", new System.Data.SqlClient.SqlParameter("@name", _ReportFormulaDTO.FormulaName), new System.Data.SqlClient.SqlParameter("@id", _ReportFormulaDTO.FormulaId)) > 0)
            {
                throw new BusinessException("FP0004");
            }
        }

        /// <summary>
        /// 删除方法
        /// </summary>
        /// <param name="formulaID">公式ID</param>
        /// <returns>结果</returns>
        public bool Delete(Object formulaID)
        {
            // Only FormulaId is set, which is all the Delete branch of SqlStringHelper reads; a
            // null formulaID throws at ToString.
            ReportFormulaDTO _ReportFormulaDTO = new ReportFormulaDTO();
            _ReportFormulaDTO.FormulaId = formulaID.ToString();
            String strSql = SqlStringHelper(BEOperateType.Delete, _ReportFormulaDTO);
            int result = Del(strSql);
            if (result > 0)
            {
                // Uses the same ToString text as the cache key, matching the FormulaId keys
                // written by Start and UpdateCache.
                RemoveCache(formulaID.ToString());
            }
            if (result <= 0)
                return false;
            return true;
        }


        /// <summary>
        /// 根据含数据类型的唯一ID获取ReportFormulaDTO
        /// </summary>
        /// <param name="formulaID">公式ID</param>
        /// <returns>公式实体对象</returns>
        public ReportFormulaDTO GetFormulaByFormulaID(Object formulaID)
        {
            /* 检索缓存 */
            Hashtable htResult = FormReportCacheManager.GetData(cacheKey);
            // Checks the main cache first; a miss reads the row with the main query, so a formula
            // of an option-flagged type is not found there and null is returned.
            if (htResult.Contains(formulaID.ToString()))
            {
                return htResult[formulaID.ToString()] as ReportFormulaDTO;
            }

            /* 缓存中不存在，则直接查询 */
            UFTable returnEntity = new UFTable();
            // Appending " and Id=..." works because GetSelectSqlMain already ends in a WHERE
            // clause.
            returnEntity = GetData(GetSelectSqlMain() + " and Id=N'" + EscapeSql(formulaID) + "'");
            if (returnEntity.DataTable != null)
            {
                if (returnEntity.DataTable.Rows.Count > 0)
                {
                    ReportFormulaDTO _result = new ReportFormulaDTO();
                    _result.ToSetDataRow(returnEntity.DataTable.Rows[0]);
                    returnEntity.Clear();
                    /* 将结果补充到缓存 */
                    htResult.Add(_result.FormulaId, _result);
                    // Adds the fetched DTO so later lookups of this Id hit the main cache.
                    FormReportCacheManager.Update(cacheKey, htResult);
                    return _result;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 根据所属类型ID获取公式列表信息
        /// </summary>
        /// <param name="typeID">类型ID</param>
        /// <returns></returns>
        public List<ReportFormulaDTO> GetFormulaByTypeID(Object typeID)
        {
            // Converts the object to text and delegates; a null typeID throws here.
            return GetFormulaByTypeID(typeID.ToString());
            
        }
        public List<ReportFormulaDTO> GetFormulaByTypeID(String typeID)
        {

            Hashtable htResult = FormReportCacheManager.GetData(cacheKey);
            List<ReportFormulaDTO> listResult = new List<ReportFormulaDTO>();


            /* 检索缓存 */
            if (htResult != null && htResult.Count > 0)
            {
                // Any non-empty main cache is taken as complete: entries are filtered by TypeID in
                // Hashtable order, not by ShowIndex, and a type with no cached formulas yields an
                // empty list without a query.
                foreach (DictionaryEntry element in htResult)
                {
                    // String == is an ordinal, case-sensitive comparison, so TypeID text must
                    // match exactly.
                    if (((ReportFormulaDTO)element.Value).TypeID == typeID)
                    {
                        listResult.Add((ReportFormulaDTO)element.Value);
                    }
                }
                htResult.Clear();
                return listResult;
            }
            
            /* 缓存中不存在，则直接查询 */
            String strCondition = GetSelectSqlMain() + " and TypeID='" + EscapeSql(typeID) + "' Order By ShowIndex Asc ";

            // With an empty cache the type's formulas are read in ShowIndex order with the main
            // query, mapped by FormReportAdapter, and merged into the main cache by FormulaId; the
            // returned list keeps the SQL order.
            UFTable returnEntity = new UFTable();
            returnEntity = GetData(strCondition);
            listResult = FormReportAdapter<ReportFormulaDTO>.AdaptToList(returnEntity);

            returnEntity.Clear();
            UpdateCache(listResult);
            return listResult;
        }

        /// <summary>
        /// 获取所有公式集合，包括IsVisible为false的内置函数
        /// </summary>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public List<ReportFormulaDTO> GetAllFormulaSupport(String dsName = "")
        {
            // Always queries the database and bypasses both caches, with no option-type or
            // visibility filter; nothing found gives an empty list, not null.
            List<ReportFormulaDTO> listResult = new List<ReportFormulaDTO>();

            /* 检索数据库中的全部公式信息 */
            String cacheSelectSql = GetAllFormulasSelectSql() + " Order by ShowIndex ASC, TypeID";

            UFTable returnEntity = new UFTable();
            if (!String.IsNullOrEmpty(dsName))
            {
                returnEntity = GetData(cacheSelectSql, dsName);
            }
            else
            {
                returnEntity = GetData(cacheSelectSql);
            }
            if (returnEntity.DataTable != null)
            {
                if (returnEntity.DataTable.Rows.Count > 0)
                {
                    // Rows arrive ordered by ShowIndex then TypeID, and the list keeps that order.
                    foreach (DataRow row in returnEntity.DataTable.Rows)
                    {
                        ReportFormulaDTO dto = new ReportFormulaDTO();
                        dto.ToSetDataRow(row);
                        listResult.Add(dto);
                    }
                }
                returnEntity.Clear();
            }
            return listResult;
        }

        /// <summary>
        /// 获取所有公式集合
        /// </summary>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public List<ReportFormulaDTO> GetAllFormula(String dsName = "")
        {
            // An empty main cache triggers Start with an empty name, so the default data source is
            // used, and the table is then read again.
            Hashtable htResult = FormReportCacheManager.GetData(cacheKey);
            if (htResult.Count == 0)
            {
                Start("");
                htResult = FormReportCacheManager.GetData(cacheKey);
            }


            /* 检索缓存 */
            if (htResult != null && htResult.Count > 0)
            {
                List<ReportFormulaDTO> listFormulas = new List<ReportFormulaDTO>();
                foreach (DictionaryEntry element in htResult)
                {
                    listFormulas.Add((ReportFormulaDTO)element.Value);
                }
                htResult.Clear();

                //冒泡排序进行排序显示
                for (int i = 0; i < listFormulas.Count - 1; i++)
                {
                    for (int j = 0; j < listFormulas.Count - 1 - i; j++)
                    {
                        // Swaps only on a strictly greater ShowIndex, so the sort is stable and
                        // equal indexes keep their Hashtable order; e.g. ShowIndex 3,1,2 becomes
                        // 1,3,2 and then 1,2,3 in the first outer pass.
                        if (listFormulas[j].ShowIndex > listFormulas[j + 1].ShowIndex)
                        {
                            ReportFormulaDTO temp = listFormulas[j];
                            listFormulas[j] = listFormulas[j + 1];
                            listFormulas[j + 1] = temp;
                        }
                    }
                }

                return listFormulas;
            }
            // Null is returned, not an empty list, when the cache is still empty after Start.
            return null;
        }

        /// <summary>
        /// 缓存所有公式
        /// </summary>
        public void Start(String dsName = "")
        {
            // Does nothing when the main cache key exists, including with an empty table, so
            // normally only the first load queries the database.
            if (FormReportCacheManager.Exists(cacheKey)) return;

            /* 检索数据库中的全部公式信息，将结果进行缓存 */
            String cacheSelectSql = GetSelectSqlMain() + " Order by ShowIndex ASC, TypeID";

            // Loads formulas outside option-flagged types; the ORDER BY is lost once rows go into
            // the Hashtable, which is why readers sort again.
            UFTable returnEntity = new UFTable();
            if (!String.IsNullOrEmpty(dsName))
            {
                returnEntity = GetData(cacheSelectSql, dsName);
            }
            else
            {
                returnEntity = GetData(cacheSelectSql);
            }


            Hashtable htResult = new Hashtable();
            if (returnEntity.DataTable != null && returnEntity.DataTable.Rows.Count > 0)
            {
                foreach (DataRow row in returnEntity.DataTable.Rows)
                {
                    ReportFormulaDTO _ReportFormulaDTO = new ReportFormulaDTO();
                    _ReportFormulaDTO.ToSetDataRow(row);
                    // Hashtable.Add throws ArgumentException on a repeated FormulaId, which ends
                    // the load before AddTo.
                    htResult.Add(_ReportFormulaDTO.FormulaId, _ReportFormulaDTO);
                }
                // Added only when rows exist; an empty result leaves the key absent, so each new
                // instance queries again.
                FormReportCacheManager.AddTo(cacheKey, htResult);
            }
            returnEntity.Clear();
        }

        /// <summary>
        /// 根据子系统ID获取公式接口信息
        /// </summary>
        /// <param name="_ReportSubSysDTO">子系统实例</param>
        /// <returns>公式实体列表</returns>
        public List<ReportFormulaDTO> GetFormulaBySubSysID(ReportSubSysDTO _ReportSubSysDTO)
        {
            // The subsystem's formula types come from ReportFormulaType; each type's formulas are
            // then fetched through GetFormulaByTypeID, which uses the main cache whenever it has
            // entries.
            List<ReportFormulaTypeDTO> listTypes = new ReportFormulaType().GetFormulaTypeBySubSysID(_ReportSubSysDTO);
            List<ReportFormulaDTO> listResult = new List<ReportFormulaDTO>();

            if (listTypes.Count > 0)
            {
                if (listResult.Count == 1)
                {
                    return GetFormulaByTypeID(listTypes[0].TypeID);
                }
                else
                {
                    foreach (ReportFormulaTypeDTO _FormulaType in listTypes)
                    {
                        // A formula already collected is skipped, as judged by List.Contains with
                        // the DTO's equality; the result follows type order and then each type's
                        // list order.
                        foreach (ReportFormulaDTO _Formula in GetFormulaByTypeID(_FormulaType.TypeID))
                        {
                            if (!listResult.Contains(_Formula))
                            {
                                listResult.Add(_Formula);
                            }
                        }
                    }
                    return listResult;
                }
            }
            else
            {
                /* 当对象不包含任何结果时，返回一个空数组 */
                return listResult;
            }
        }
        
        /// <summary>
        /// 根据Key检索公式
        /// </summary>
        /// <param name="key">关键字</param>
        /// <returns>结果集</returns>
        public List<Ufida.T.TUFO.FormReport.DTO.ReportFormulaDTO> GetFormulaByKey(String key)
        {
            // Matches the key as a substring of FormulaName or FormulaTitle within the main query;
            // only quotes are escaped, so % and _ in the key act as LIKE wildcards.
            String strCondition = ReportFormula.GetSelectSqlMain() + " and (FormulaName like '%" + EscapeSql(key) + "%' or FormulaTitle like '%" + EscapeSql(key) + "%')";

            UFTable returnEntity = new UFTable();
            List<ReportFormulaDTO> listResult = new List<ReportFormulaDTO>();
            returnEntity = GetData(strCondition);
            listResult = FormReportAdapter<ReportFormulaDTO>.AdaptToList(returnEntity);

            returnEntity.Clear();
            // Every match is merged into the main cache, which can make an empty cache non-empty
            // and so change what GetFormulaByTypeID and GetAllFormula treat as complete.
            UpdateCache(listResult);
            return listResult;
        }

        /// <summary>
        /// 根据名称获取公式实体对象
        /// </summary>
        /// <param name="formulaName">公式名称</param>
        /// <returns></returns>
        public Ufida.T.TUFO.FormReport.DTO.ReportFormulaDTO GetFormulaByName(String formulaName)
        {
            // Scans GetAllFormula in ShowIndex order and returns the first formula whose name
            // equals formulaName under ordinal, case-insensitive comparison, or null when none
            // matches.
            foreach (Ufida.T.TUFO.FormReport.DTO.ReportFormulaDTO _ReportFormulaDTO in GetAllFormula())
            {
                if (String.Compare(_ReportFormulaDTO.FormulaName, formulaName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return _ReportFormulaDTO;
                }
            }
            return null;
        }
    }
}
