/*
 * Keeps the EAP_ReportFormula table of formula definitions and an in-process Hashtable cache of
 * ReportFormulaDTO objects in step; the cache is keyed by the FormulaId string and stored under
 * the same key as the table name. Construction calls Start, which fills the cache from the table
 * when the cache is empty. Lookups by id or type read the cache first and fall back to SQL,
 * merging what they load into the cache. Create, Update and Delete run hand-built SQL through the
 * base entity and change the cache only after the database reports at least one affected row, so a
 * write that affects nothing leaves the cache as it was. Every read built on GetSelectSqlMain
 * leaves out formulas whose type is flagged HideData.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Data;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.Config;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
    [Serializable]
    public class ReportFormula : ReportBusinessEntity
    {
        #region Cache

        /// <summary>
        /// Used both as the cache key in FormReportCacheManager and as the table name spliced into
        /// the Select, Insert and Update statements, so changing it changes both.
        /// </summary>
        public const string cacheKey ="EAP_ReportFormula";

		/// <summary>
		/// 添加到缓存中
		/// </summary>
		/// <param name="_ReportFormulaDTO">传入的_ReportFormulaDTO</param>
        private void UpdateCache(ReportFormulaDTO _ReportFormulaDTO)
        {
            // Read-modify-write: the whole hashtable is fetched, the one entry is inserted or
            // replaced, and the table is handed back to the cache manager with Update.
            Hashtable hsbCache = FormReportCacheManager.GetData(cacheKey);
            // Insert when the key is new and overwrite otherwise, because Hashtable.Add throws on
            // a key that is already present.
            if (!hsbCache.Contains(_ReportFormulaDTO.FormulaId))
            {
                hsbCache.Add(_ReportFormulaDTO.FormulaId, _ReportFormulaDTO);
            }
            else
            {
                hsbCache[_ReportFormulaDTO.FormulaId] = _ReportFormulaDTO;
            }
            FormReportCacheManager.Update(cacheKey, hsbCache);
        }

		/// <summary>
		/// 添加到缓存中
		/// </summary>
		/// <param name="List">传入的List</param>
        private void UpdateCache(List<ReportFormulaDTO> List)
        {
            // Same insert-or-replace per item as the single-DTO overload, but with one write-back
            // for the whole list; an empty list still writes the table back unchanged, and a later
            // item with a repeated FormulaId replaces the earlier one.
            Hashtable hsbCache = FormReportCacheManager.GetData(cacheKey);
            foreach (ReportFormulaDTO item in List)
            {
                if (!hsbCache.Contains(item.FormulaId))
                {
                    hsbCache.Add(item.FormulaId, item);
                }
                else
                {
                    hsbCache[item.FormulaId] = item;
                }
            }
            FormReportCacheManager.Update(cacheKey, hsbCache);
        }

		/// <summary>
		/// 从缓存中删除
		/// </summary>
		/// <param name="key">传入的key</param>
        private void RemoveCache(string key)
        {
            Hashtable hsbCache = FormReportCacheManager.GetData(cacheKey);
            // Hashtable.Remove does not throw when the key is absent, so removing an id that was
            // never cached leaves the table as it was.
            hsbCache.Remove(key);

            FormReportCacheManager.Update(cacheKey, hsbCache);
        }
        #endregion

        #region SqlHelper

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">要写入SQL的值</param>
        /// <returns>转义后的字符串</returns>
        private static string EscapeSql(object value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal: it's becomes
            // it''s. A null value returns null, which StringBuilder.Append and string
            // concatenation treat as empty, so a null field is written as ''.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获得Select方法中的核心sql
        /// </summary>
        /// <returns>Select方法中的核心sql</returns>
        private static string GetSelectSqlMain()
        {
            // This column list is what ToSetDataRow and FormReportAdapter map from; it includes
            // Example, ShowIndex and LinkUrl, which the Insert and Update statements built below
            // do not write.
            StringBuilder SelectSqlMain = new StringBuilder();
            string select = string.Empty;
            SelectSqlMain.Append(" Select ");
            SelectSqlMain.Append("FormulaId");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("TypeID");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("FormulaCode");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("FormulaName");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("FormulaTitle");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("FormulaFormat");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("FormulaDescription");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("FormulaHelp");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("IsHasReference");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("ReferenceUrl");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("Example");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("ShowIndex");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("LinkUrl");
            SelectSqlMain.Append(" From ");
            SelectSqlMain.Append(cacheKey);
            // The fixed Where clause drops every formula whose TypeID belongs to a type with Flag
            // equal to HideData, compared as the enum's integer value; callers append further
            // conditions with " and ..." or an Order By, which relies on this Where already being
            // present.
            SelectSqlMain.Append(" Where ");
            SelectSqlMain.Append("TypeID");
            SelectSqlMain.Append(" Not In (Select ");
            SelectSqlMain.Append("TypeID From EAP_ReportFormulaType Where Flag=" + Convert.ToInt32(FormulaTypeFlag.HideData) + ")");
         
            select = SelectSqlMain.ToString();
            return select;
        }

        /// <summary>
        /// 创建、修改、删除语句
        /// </summary>
        /// <param name="_BEOperateType">执行的操作：创建、修改、删除</param>
        /// <param name="_ReportFormulaDTO">传入的数据传输对象</param>
        /// <returns>操作语句</returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportFormulaDTO _ReportFormulaDTO)
        {
            string sql = string.Empty;
            StringBuilder Builder = new StringBuilder();
            // Only Create, Delete and Update build a statement; any other operation type falls
            // through and returns an empty string.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    Builder.Append("Insert Into ");
                    Builder.Append(cacheKey);
                    Builder.Append(" ( ");
                    Builder.Append("FormulaId");
                    Builder.Append(",");
                    Builder.Append("TypeID");
                    Builder.Append(",");
                    Builder.Append("FormulaCode");
                    Builder.Append(",");
                    Builder.Append("FormulaName");
                    Builder.Append(",");
                    Builder.Append("FormulaTitle");
                    Builder.Append(",");
                    Builder.Append("FormulaFormat");
                    Builder.Append(",");
                    Builder.Append("FormulaDescription");
                    Builder.Append(",");
                    Builder.Append("FormulaHelp");
                    Builder.Append(",");
                    Builder.Append("IsHasReference");
                    Builder.Append(",");
                    Builder.Append("ReferenceUrl");
                    Builder.Append(" ) ");
                    // Every value is written as a quoted literal except IsHasReference, which goes
                    // in bare as 1 or 0; the column order here must match the value order below.
                    Builder.Append(" Values( '");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaId));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.TypeID));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaCode));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaName));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaTitle));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaFormat));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaDescription));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaHelp));
                    if (_ReportFormulaDTO.IsHasReference)
                    {
                        Builder.Append("',");
                        Builder.Append("1,'");
                    }
                    else
                    {
                        Builder.Append("',");
                        Builder.Append("0,'");
                    }
                    Builder.Append(EscapeSql(_ReportFormulaDTO.ReferenceUrl));
                    Builder.Append("') ");
                    sql = Builder.ToString();
                    break;
                case BEOperateType.Delete:
                    // Only FormulaId is read from the DTO; the other fields may be left unset.
                    sql = " Delete From EAP_ReportFormula Where FormulaId='" + EscapeSql(_ReportFormulaDTO.FormulaId) + "'";
                    break;
                case BEOperateType.Update:
                    Builder.Append("Update ");
                    Builder.Append(cacheKey);
                    Builder.Append(" Set ");
                    Builder.Append("FormulaId");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaId));
                    Builder.Append("',");
                    Builder.Append("TypeID");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.TypeID));
                    Builder.Append("',");
                    Builder.Append("FormulaCode");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaCode));
                    Builder.Append("',");
                    Builder.Append("FormulaName");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaName));
                    Builder.Append("',");
                    Builder.Append("FormulaTitle");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaTitle));
                    Builder.Append("',");
                    Builder.Append("FormulaFormat");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaFormat));
                    Builder.Append("',");
                    Builder.Append("FormulaDescription");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaDescription));
                    Builder.Append("',");
                    Builder.Append("FormulaHelp");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaHelp));
                    Builder.Append("',");
                    Builder.Append("IsHasReference");
                    if (_ReportFormulaDTO.IsHasReference)
                    {
                        Builder.Append("=1,");
                    }
                    else
                    {
                        Builder.Append("=0,");
                    }
                    Builder.Append("ReferenceUrl");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.ReferenceUrl));
                    Builder.Append("'");

                    // The row is matched on both FormulaId and TypeID, so a DTO whose TypeID
                    // differs from the stored row matches nothing, affects zero rows and makes
                    // Update return false. Setting FormulaId in the Set part to the value it is
                    // matched on leaves the key unchanged.
                    Builder.Append(" Where ");
                    Builder.Append("FormulaId");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.FormulaId));
                    Builder.Append("' And ");
                    Builder.Append("TypeID");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaDTO.TypeID));
                    Builder.Append("'");
                    sql = Builder.ToString();
                    break;
                default:
                    break;
            }
            return sql;
        }


        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportFormula()
            : base()
        {
            // Loads the whole table into the cache on first construction. Start returns at once if
            // the cache already holds formulas.
            this.Start();
        }

        #region Create

        /// <summary>
        /// 创建一条数据
        /// </summary>
        /// <param name="_ReportFormulaDTO">传入的_ReportFormulaDTO</param>
        /// <returns>创建成功True,失败False</returns>
        public bool Create(ReportFormulaDTO _ReportFormulaDTO)
        {
            // A null DTO returns false before any database or cache access.
            if (_ReportFormulaDTO == null) { return false; }

            int iCreateResult = -1;
            // onCreate either returns true or throws BusinessException, so a rejected DTO reaches
            // the caller as an exception rather than as false.
            if (onCreate(_ReportFormulaDTO))
            {
                string sql = this.SqlStringHelper(BEOperateType.Create, _ReportFormulaDTO);
                // base.Create returns the affected row count; the cache is updated only for a
                // positive count, so a failed insert never appears in the cache.
                iCreateResult = base.Create(sql);
                if (iCreateResult > 0)
                {
                      UpdateCache(_ReportFormulaDTO);
                }
            }
            //整个写操作返回值决定于数据库受影响的行数
            if (iCreateResult <= 0) { return false; }
            return true;
        }

        /// <summary>
        /// BE Create执行之前的数据检查
        /// </summary>
        /// <param name="_ReportFormulaDTO">传入的_ReportFormulaDTO</param>
        /// <returns>正确True</returns>
        public bool onCreate(ReportFormulaDTO _ReportFormulaDTO)
        {
            // An empty FormulaCode, FormulaName or TypeID is rejected with FP0005 before any
            // database access.
            if (_ReportFormulaDTO.FormulaCode.Length < 1 || _ReportFormulaDTO.FormulaName.Length < 1 || _ReportFormulaDTO.TypeID.Length < 1)
            { throw new BusinessException("FP0005"); }

            string sqlCheck;
            DataTable dtblCheck;
            // Rejects with FP0004 when any row already has the same FormulaName or the same
            // FormulaId. This query does not go through GetSelectSqlMain, so it also sees rows of
            // HideData types.
            sqlCheck = " Select FormulaId From EAP_ReportFormula Where FormulaName='" + EscapeSql(_ReportFormulaDTO.FormulaName) + "' or FormulaId='" + EscapeSql(_ReportFormulaDTO.FormulaId) + "'";

            dtblCheck = GetData(sqlCheck).DataTable;
            if (dtblCheck != null && dtblCheck.Rows.Count > 0)
            { throw new BusinessException("FP0004"); }

            return true;
        }
        #endregion

        #region Update

        /// <summary>
        /// 更新公式函数库项
        /// </summary>
        /// <param name="_ReportFormulaDTO">传入的_ReportFormulaDTO</param>
        /// <returns>更新成功True,失败False</returns>
        public bool Update(ReportFormulaDTO _ReportFormulaDTO)
        {
            if (_ReportFormulaDTO == null) { return false; }
            // Validation runs before the SQL is built; a duplicate name or empty required field
            // surfaces as a BusinessException from onUpdate.
            if (!onUpdate(_ReportFormulaDTO)) { return false; }
            int iUpdateResult = -1;

            string sql = this.SqlStringHelper(BEOperateType.Update, _ReportFormulaDTO);
            // Affected row count; it is zero when no row matches both FormulaId and TypeID, and
            // then the cache is left untouched.
            iUpdateResult = base.Update(sql);
            if (iUpdateResult > 0)
            {
                UpdateCache(_ReportFormulaDTO);
            }
            //整个写操作返回值决定于数据库受影响的行数
            if (iUpdateResult <=0) { return false; }
            return true;
        }

        /// <summary>
        /// BE Update执行之前的数据检查
        /// </summary>
        /// <param name="_ReportFormulaDTO">传入的_ReportFormulaDTO</param>
        /// <returns>正确True</returns>
        public bool onUpdate(ReportFormulaDTO _ReportFormulaDTO)
        {
            // Same required-field rule as onCreate, with the same FP0005 error.
            if (_ReportFormulaDTO.FormulaCode.Length < 1 || _ReportFormulaDTO.FormulaName.Length < 1 || _ReportFormulaDTO.TypeID.Length < 1)
            { throw new BusinessException("FP0005"); }

            string sqlCheck;
            DataTable dtblCheck;
            // Name uniqueness excludes the formula's own row: keeping its current name passes,
            // taking the name of another formula throws FP0004. FormulaId is not checked here
            // since it identifies the row being updated.
            sqlCheck = " Select FormulaId From EAP_ReportFormula Where FormulaName='" + EscapeSql(_ReportFormulaDTO.FormulaName) + "' and FormulaId<>'" + EscapeSql(_ReportFormulaDTO.FormulaId) + "'";

            dtblCheck = GetData(sqlCheck).DataTable;
            if (dtblCheck != null && dtblCheck.Rows.Count > 0)
            { throw new BusinessException("FP0004"); }
            return true;
        }
        #endregion

        #region Delete

        /// <summary>
        /// 删除公式函数项
        /// </summary>
        /// <param name="formulaID">传入的formulaID</param>
        /// <returns>删除操作成功True,失败False</returns>
        public bool Delete(Guid formulaID)
        {
            int iDeleteResult = -1;
            // A DTO carrying only the id is enough, because the Delete statement reads nothing
            // else from it.
            ReportFormulaDTO dto = new ReportFormulaDTO();
            dto.FormulaId = formulaID.ToString();
            string sql = this.SqlStringHelper(BEOperateType.Delete,dto);
            iDeleteResult = Del(sql);
            if (iDeleteResult > 0)
            {
                // The cache key is the Guid's default ToString form (lowercase hex with hyphens),
                // so the entry is removed only if FormulaId was cached in that same text form.
                RemoveCache(formulaID.ToString());
            }
            if (iDeleteResult <=0) { return false; }
            return true;
        }

        #endregion

        #region Select

        /// <summary>
        /// 获取指定公式
        /// </summary>
        /// <param name="formulaID">公式ID</param>
        /// <returns>ReportFormulaDTO</returns>
        public ReportFormulaDTO GetFormulaByFormulaID(Guid formulaID)
        {
            // Cache first: a hit returns the cached entry without a database query.
            Hashtable hsbTable = FormReportCacheManager.GetData(cacheKey);
            if (hsbTable.Contains(formulaID.ToString()))
            {
                return hsbTable[formulaID.ToString()] as ReportFormulaDTO;
            }

            // The Guid is spliced in its default format of hex digits and hyphens; the fixed Where
            // from GetSelectSqlMain means an id of a HideData type is not found.
            string sql = GetSelectSqlMain() + " and FormulaId='" + formulaID + "'";

            UFTable ufTable = GetData(sql);
            if (ufTable.DataTable != null)
            {
                if (ufTable.DataTable.Rows.Count > 0)
                {
                    ReportFormulaDTO dto = new ReportFormulaDTO();
                    // Only the first row is used. On a database hit the DTO is added to the cache
                    // and the table written back, so the next call for the same id is served from
                    // the cache; an id with no visible row returns null and nothing is cached.
                    dto.ToSetDataRow(ufTable.DataTable.Rows[0]);
                    ufTable.Clear();
                    hsbTable.Add(dto.FormulaId, dto);
                    FormReportCacheManager.Update(cacheKey, hsbTable);
                    return dto;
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
        /// 根据TypeID查找
        /// </summary>
        /// <param name="typeID">类型ID</param>
        /// <returns>该主系统下所有系统公式List</returns>
        public List<ReportFormulaDTO> GetFormulaByTypeID(Guid typeID)
        {
            return this.GetFormulaByTypeID(typeID.ToString());
        }

        /// <summary>
        /// 根据TypeID查找
        /// </summary>
        /// <param name="typeID">长度为36的字符串类型</param>
        /// <returns>该主系统下所有系统公式List</returns>
        public List<ReportFormulaDTO> GetFormulaByTypeID(string typeID)
        {
            // When the cache holds anything, the answer comes only from the cache: a type with no
            // cached formulas yields an empty list without a database query. TypeID is compared
            // with ordinal, case-sensitive string equality, and the result follows hashtable order
            // rather than ShowIndex.
            Hashtable hsbTable = FormReportCacheManager.GetData(cacheKey);
            List<ReportFormulaDTO> lstDTO = new List<ReportFormulaDTO>();
            if (hsbTable != null && hsbTable.Count > 0)
            {
                foreach (DictionaryEntry item in hsbTable)
                {
                    if (((ReportFormulaDTO)(item.Value)).TypeID == typeID)
                    {
                        lstDTO.Add(((ReportFormulaDTO)(item.Value)));
                    }
                }
                hsbTable.Clear();
                return lstDTO;
            }

            // Reached only when the cache is empty; rows come back ordered by ShowIndex and are
            // also merged into the cache through UpdateCache.
            string sql = GetSelectSqlMain() + " and TypeID='" + EscapeSql(typeID) + "' Order By ShowIndex Asc ";

            UFTable ufTable = new UFTable();
            ufTable = GetData(sql);

            lstDTO = FormReportAdapter<ReportFormulaDTO>.AdaptToList(ufTable); 

            ufTable.Clear();
            UpdateCache(lstDTO);

            return lstDTO;
        }

		/// <summary>
        /// 获取全部公式
        /// </summary>
        /// <returns>公式List</returns>
        public List<ReportFormulaDTO> GetAllFormula()
        {
           // An empty cache triggers Start, which loads the whole visible table; if the cache is
           // still empty afterwards, the table has no visible formulas.
           Hashtable hsbTable = FormReportCacheManager.GetData(cacheKey);
		   if(hsbTable.Count ==0)
		   {
		   		// Start loads the table into the cache, which is read again here.
		   		Start();
		   		hsbTable = FormReportCacheManager.GetData(cacheKey);
		   }
           if (hsbTable != null && hsbTable.Count >0 )
           {
               List<ReportFormulaDTO> lstDTO = new List<ReportFormulaDTO>();
               foreach (DictionaryEntry item in hsbTable)
               {
                   lstDTO.Add((ReportFormulaDTO)(item.Value));
               }
               hsbTable.Clear();

               // Bubble sort by ShowIndex ascending, because hashtable enumeration has no defined
               // order. For ShowIndex values 3,1,2: pass i=0 swaps at j=0 to give 1,3,2 and at j=1
               // to give 1,2,3; pass i=1 finds nothing to swap. Only a strictly greater value
               // swaps, so entries with equal ShowIndex keep their enumeration order.
               int i, j;
               ReportFormulaDTO temp;
               for (i = 0; i < lstDTO.Count-1; i++)
               {
                   for (j = 0; j < lstDTO.Count -1 - i; j++)
                   {
                       if (lstDTO[j].ShowIndex > lstDTO[j + 1].ShowIndex)
                       {
                           temp = lstDTO[j];
                           lstDTO[j] = lstDTO[j + 1];
                           lstDTO[j + 1] = temp;
                       }
                   }
               }
               return lstDTO;
           }
           // An empty list when the table holds no formulas: GetFormulaByName and FormulaExpert
           // iterate this result without a null check.
           return new List<ReportFormulaDTO>();
        }
		
        /// <summary>
        /// 初始化EAP_ReportFormula表数据到缓存
        /// </summary>
        public void Start()
        {
            // Any non-empty cache counts as loaded, so after construction later calls return at
            // once without a query.
            if (FormReportCacheManager.GetData(cacheKey).Count > 0)
            {
                return;
            }

            string sql = GetSelectSqlMain() + " Order by ShowIndex ASC, TypeID";

            UFTable ufTable = GetData(sql);
            Hashtable hsbTable = new Hashtable();
            // With no rows, nothing is added to the cache, so the next Start, which runs on every
            // construction, queries the table again.
            if (ufTable.DataTable != null && ufTable.DataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in ufTable.DataTable.Rows)
                {
                    ReportFormulaDTO dto = new ReportFormulaDTO();
                    dto.ToSetDataRow(dr);

                    // Hashtable.Add throws on a repeated key, so this relies on FormulaId being
                    // unique among the selected rows.
                    hsbTable.Add(dto.FormulaId, dto);
                }
                FormReportCacheManager.AddTo(cacheKey, hsbTable);
            }
            ufTable.Clear();
        }

        /// <summary>
        /// 依据SubSysID获取公式
        /// </summary>
        /// <param name="_ReportSubSysDTO">ReportSubSysDTO</param>
        /// <returns>公式列表</returns>
        public List<ReportFormulaDTO> GetFormulaBySubSysID(ReportSubSysDTO _ReportSubSysDTO)
        {
            // Formulas of each type under the subsystem are fetched through GetFormulaByTypeID and
            // concatenated in type order, skipping any DTO already in the list; List.Contains uses
            // the DTO's Equals, which is reference equality unless ReportFormulaDTO overrides it.
            // No types returns an empty list.
            List<ReportFormulaTypeDTO> lstTypeDTO = new ReportFormulaType().GetFormulaTypeBySubSysID(_ReportSubSysDTO);
            List<ReportFormulaDTO> lstFormulaDTO = new List<ReportFormulaDTO>();
            if (lstTypeDTO.Count > 0)
            {
                if (lstFormulaDTO.Count == 1)
                {
                    return GetFormulaByTypeID(lstTypeDTO[0].TypeID);
                }
                else //穿起来...
                {
                    foreach (ReportFormulaTypeDTO typeDTO in lstTypeDTO)
                    {
                        List<ReportFormulaDTO> tempList = GetFormulaByTypeID(typeDTO.TypeID);
                        foreach (ReportFormulaDTO dto in tempList)
                        {
                            if (!lstFormulaDTO.Contains(dto))
                            {
                                lstFormulaDTO.Add(dto);
                            }
                        }
                    }
                    return lstFormulaDTO;
                }
            }
            else
            {
                return lstFormulaDTO;
            }

        }

        /// <summary>
        /// 根据key查找
        /// </summary>
        /// <param name="key">公式名称/公式标题，支持模糊查询</param>
        /// <returns>包含key的公式表</returns>
        public List<ReportFormulaDTO> GetFormulaByKey(string key)
        {
            // Always queries the database. Quotes in the key are escaped, but % and _ still act as
            // LIKE wildcards; an empty key gives like '%%', which matches every visible row with a
            // non-null name or title. The results are merged into the cache.
            string sql = GetSelectSqlMain() + " and (FormulaName like '%" + EscapeSql(key) + "%' or FormulaTitle like '%" + EscapeSql(key) + "%')";

            UFTable ufTable = new UFTable();
            List<ReportFormulaDTO> lst = new List<ReportFormulaDTO>(); ;

            ufTable = GetData(sql);
            lst = FormReportAdapter<ReportFormulaDTO>.AdaptToList(ufTable);
            ufTable.Clear();
            UpdateCache(lst);

            return lst;
        }

        /// <summary>
        /// 根据公式名称获取指定公式
        /// </summary>
        /// <param name="formulaName">公式名称</param>
        /// <returns>ReportFormulaDTO</returns>
        public ReportFormulaDTO GetFormulaByName(string formulaName)
        {
            // Linear scan over GetAllFormula's ShowIndex-ordered list with a case-insensitive
            // ordinal compare, so sum and SUM match the same formula and the first one found wins;
            // no match returns null.
            List<ReportFormulaDTO> lst = GetAllFormula();
            foreach (ReportFormulaDTO dto in lst)
            {
                if (string.Compare(dto.FormulaName, formulaName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return dto;
                }
            }
            return null;

        }
        #endregion

    }
}
