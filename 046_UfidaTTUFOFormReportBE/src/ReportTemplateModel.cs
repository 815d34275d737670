/*
 * Stores and reads the per-sheet layout rows of report templates in the table
 * TUFO_ReportTemplateModel, and keeps them in a shared cache. The constant cacheKey names both
 * that table and the FormReportCacheManager entry. That entry is a Hashtable mapping an
 * upper-cased template ID to the DTO list for all of that template's sheets. Reads go through
 * GetTemplateModelByID, which fills the Hashtable from the database on a miss. Create and Update
 * write a whole list inside one transaction and only then replace the cached list, while Delete
 * removes the rows and then the cache entry. SqlStringHelper and CreateSqlParameter must agree on
 * the seven column names, because the INSERT and UPDATE bind them by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.TUFO.FormReport.DTO;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.TUFO.FormReport.BE;
using System.Data;
using Ufida.T.TUFO.FormReport.Upgrade;


namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// Business entity for the template layout rows, where each row is identified by a TemplateID
    /// and a Sheet number and carries style text, row and column counts, an update ID and a sheet
    /// name.
    /// </summary>
    [Serializable]
    public class ReportTemplateModel : ReportBusinessEntity
    {
        /// <summary>
        /// Serves twice: as the key of the Hashtable held by FormReportCacheManager and as the
        /// table name in every SQL statement built here, so changing it changes both.
        /// </summary>
        public const string cacheKey = "TUFO_ReportTemplateModel";

        /// <summary>
        /// Builds the column list shared by every read; the leading space and the absent WHERE let
        /// callers append a filter, giving for example " Select
        /// TemplateID,TemplateStyle,Sheet,Rows,Cols,UpdateID,SheetName From
        /// TUFO_ReportTemplateModel Where TemplateID =N'T1'".
        /// </summary>
        private static string GetSelectSqlMain()
        {
            StringBuilder stb = new StringBuilder();

            stb.Append(" Select ");

            stb.Append("TemplateID");
            stb.Append(",");
            stb.Append("TemplateStyle");
            stb.Append(",");
            stb.Append("Sheet");
            stb.Append(",");
            stb.Append("Rows");
            stb.Append(",");
            stb.Append("Cols");
            stb.Append(",");
            stb.Append("UpdateID");
            stb.Append(",");
            stb.Append("SheetName");

            stb.Append(" From ");
            stb.Append(cacheKey);

            return stb.ToString();

        }

        #region  获取模板内容缓存中存放的 List<ReportTemplateModelDTO>
        /// <summary>
        /// 获取模板内容缓存
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        private List<ReportTemplateModelDTO> GetTemplateModel(object templateID)
        {
            ReportTemplateModelDTO dto = new ReportTemplateModelDTO();
            // The ID is inlined as an N-prefixed literal with each single quote doubled, so an ID
            // such as O'K becomes N'O''K'; all rows with that TemplateID come back, one per sheet.
            DataTable dt = GetData(GetSelectSqlMain() + " Where TemplateID =N'" + templateID.ToString().Replace("'", "''") + "'");
            return FormReportAdapter<ReportTemplateModelDTO>.AdaptToList(dt);
        }

        /// <summary>
        /// 更新模板内容缓存
        /// </summary>
        /// <param name="modelList"></param>
        /// <param name="templateId"></param>
        public void UpdateCache(List<ReportTemplateModelDTO> modelList, string templateId)
        {
            
            // Reads, changes and writes back the whole Hashtable; the new list replaces any
            // earlier one for the template rather than being merged with it.
            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);
            Updater(_HashTable, modelList, templateId);
            FormReportCacheManager.Update(cacheKey, _HashTable);
        }

        private void Updater(Hashtable _HashTable, List<ReportTemplateModelDTO> modelList, string templateId)
        {
            // Keys are upper-cased here and in GetTemplateModelByID, so "t1" and "T1" share one
            // cache entry.
            templateId = templateId.ToUpper();
            // The indexer replaces an existing entry; Add is used only for a new key because
            // Hashtable.Add throws on a duplicate.
            if (_HashTable.Contains(templateId))
            {
                _HashTable[templateId] = modelList;
                return;
            }
            _HashTable.Add(templateId, modelList);
        }

        #endregion

        #region  刷新模块缓存

        /// <summary>
        /// 刷新模块缓存
        /// </summary>
        public void RefreshCache()
        {
            // Drops the whole Hashtable, so every template is loaded again from the database on
            // its next GetTemplateModelByID call.
            FormReportCacheManager.RemoveAt(cacheKey);
        }
        #endregion

        #region 模块 增 删 改
        /// <summary>
        /// 增加 模块
        /// </summary>
        /// <param name="modelList">模块 数据集合</param>
        /// <param name="templateId">模块 模板ID</param>
        /// <returns></returns>
        internal bool Create(List<ReportTemplateModelDTO> modelList, string templateId)
        {
            // A null or empty list is refused before any transaction is opened.
            if (modelList == null || modelList.Count < 1) return false;

            // i holds the affected-row count of the last INSERT and doubles as the result flag: a
            // value above zero at the end means every item was inserted and committed.
            int i = -1;
            if (onCreate(templateId))
            {

                try
                {
                    string sql = string.Empty;
                    DBSession cmd = Command;
                    cmd.beginTransaction();
                    foreach (ReportTemplateModelDTO item in modelList)
                    {
                        // Each DTO becomes one INSERT; the statement uses only named parameters,
                        // so its text is the same for every item and only the parameter values
                        // differ.
                        sql = SqlStringHelper(BEOperateType.Create, item);
                        SqlParameter[] _SqlParameters = CreateSqlParameter(item);
                        i = cmd.executeNonQuery(sql, _SqlParameters);
                        // An INSERT that affects no row aborts the whole batch: for a three-sheet
                        // list where the second insert reports 0, the first sheet's row is rolled
                        // back too and the method returns false.
                        if (i < 1)
                        {
                            cmd.rollback();
                            cmd.Command.Parameters.Clear();
                            i = -1;
                            break;
                        }
                    }

                    // Commit is skipped after the rollback above, since that transaction has
                    // already ended.
                    if (i > 0) cmd.commit();

                }
                catch (Exception _Err)
                {
                    // An exception is logged, the transaction rolled back and i set to -1, so the
                    // method returns false.
                    WiteLog(" Create Module Error At ReportTemplateModel.Create(xxx) \r\n" + _Err.Message);
                    i = -1;
                    Command.rollback();
                }

                // The cache is updated only after a successful commit, so a failed create leaves
                // any cached list for the template unchanged.
                if (i > 0) UpdateCache(modelList, templateId);
            }



            if (i > 0) return true;

            return false;
        }

        /// <summary>
        /// Hook checked before Create writes anything; it returns true for every template, so
        /// Create always proceeds.
        /// </summary>
        internal bool onCreate(string templateId)
        {
            return true;
        }

        /// <summary>
        /// 删除 模块
        /// </summary>
        /// <param name="templateID">模板模块主键</param>
        /// <returns></returns>
        internal bool Delete(object templateID)
        {
            int i = -1;
            if (onDelete(templateID))
            {
                // Del receives the DELETE statement for this template's rows.
                string sql = SqlStringHelper(templateID, BEOperateType.Delete);

                // The cache entry is removed only when Del returns a value above zero; any other
                // result makes the method return false.
                i = Del(sql);
                if (i > 0) RemoveCache(cacheKey, templateID.ToString());

            }
            if (i > 0) return true;

            return false;
        }
        /// <summary>
        /// Hook checked before Delete; it returns true for every ID, so the delete always runs.
        /// </summary>
        internal bool onDelete(object templateID)
        {
            return true;
        }


        #endregion

        #region 模块 属性变更
        /// <summary>
        /// Returns false for any DTO.
        /// </summary>
        public bool BeChanged(ReportTemplateModelDTO _ReportTemplateModelDTO)
        {
            return false;
        }
        #endregion

        #region  批量更新模块内容

        /// <summary>
        /// 更新 模块修改类型
        /// </summary>
        /// <param name="modelList"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public bool Update(List<ReportTemplateModelDTO> modelList, string templateId)
        {
            // As in Create, a null or empty list returns false without touching the database.
            if (modelList == null || modelList.Count < 1) return false;

            int i = -1;

            try
            {

                DBSession cmd = Command;

                cmd.beginTransaction();

                foreach (ReportTemplateModelDTO item in modelList)
                {
                    // Each item updates only the row matched by its TemplateID and Sheet, so
                    // Update can change existing sheets but cannot add one: an item whose sheet
                    // has no row affects 0 rows and aborts the batch.
                    string sql = SqlStringHelper(BEOperateType.Update, item);

                    SqlParameter[] _SqlParameters = CreateSqlParameter(item);
                    {
                        i = cmd.executeNonQuery(sql, _SqlParameters);

                        if (i < 1)
                        {
                            // On the failed row the transaction is rolled back and the session
                            // closed, and setting i to -1 keeps the commit and the cache refresh
                            // below from running.
                            cmd.rollback();
                            cmd.Command.Parameters.Clear();
                            cmd.close();
                            i = -1;
                            break;
                        }
                        // The ReportData update runs after the sheet's count is checked, in the
                        // same transaction, and marks every report using this template as changed.
                        cmd.executeNonQuery("Update TUFO_ReportData Set TemplateChanged=" + Convert.ToInt32(TemplateChangeFlagDTO.TrueCheck) + " Where TemplateId=N'" + ("" + item.TemplateID).Replace("'", "''") + "'");
                    }
                }

                // After the rollback above, neither the commit nor the cache refresh runs.
                if (i > 0)
                {
                    cmd.commit();
                    UpdateCache(modelList, templateId);
                }

            }
            catch (Exception _Err)
            {
                // Any exception, including one from the TUFO_ReportData update, ends here and
                // makes the method return false with the cache untouched.
                WiteLog("Update ReportTemplateModel Error At:ReportTemplateModel.Update(List<>) \r\n" + _Err.Message);
                i = -1;
                Command.rollback();
            }
            if (i > 0) return true;

            return false;
        }

        #region 建立 TemplateModelDTO 的 SqlParameters
        /// <summary>
        /// 建立 TemplateModelDTO 的 SqlParameters
        /// </summary>
        /// <param name="_ReportTemplateModelDTO"></param>
        /// <returns></returns>
        public SqlParameter[] CreateSqlParameter(ReportTemplateModelDTO _ReportTemplateModelDTO)
        {
            // Parameter names match the placeholders written by SqlStringHelper; TemplateStyle is
            // bound as NText and the three counts as Int, while TemplateID, UpdateID and SheetName
            // are VarChar.
            SqlParameter[] _SqlParameters = new SqlParameter[7];
            _SqlParameters[0] = new SqlParameter("@TemplateID", SqlDbType.VarChar);
            _SqlParameters[0].Value = _ReportTemplateModelDTO.TemplateID;

            _SqlParameters[1] = new SqlParameter("@TemplateStyle", SqlDbType.NText);
            _SqlParameters[1].Value = _ReportTemplateModelDTO.TemplateStyle;

            _SqlParameters[2] = new SqlParameter("@Sheet", SqlDbType.Int);
            _SqlParameters[2].Value = _ReportTemplateModelDTO.Sheet;

            _SqlParameters[3] = new SqlParameter("@Rows", SqlDbType.Int);
            _SqlParameters[3].Value = _ReportTemplateModelDTO.Rows;

            _SqlParameters[4] = new SqlParameter("@Cols", SqlDbType.Int);
            _SqlParameters[4].Value = _ReportTemplateModelDTO.Cols;

            _SqlParameters[5] = new SqlParameter("@UpdateID", SqlDbType.VarChar);
            _SqlParameters[5].Value = _ReportTemplateModelDTO.UpdateID;

            _SqlParameters[6] = new SqlParameter("@SheetName", SqlDbType.VarChar);
            _SqlParameters[6].Value = _ReportTemplateModelDTO.SheetName;

            return _SqlParameters;
        }
        #endregion

        #region 创建Sql语句
        /// <summary>
        /// 创建Sql语句
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportTemplateModelDTO"></param>
        /// <returns></returns>
        public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateModelDTO _ReportTemplateModelDTO)
        {
            // Delete and every other type fall through with an empty string; deletes are built by
            // the overload that takes a template ID.
            string sql = string.Empty;
            StringBuilder stb = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:


                    stb.Append("Insert Into ");
                    stb.Append(cacheKey);
                    stb.Append(" ( ");
                    stb.Append("TemplateID");
                    stb.Append(",");
                    stb.Append("TemplateStyle");
                    stb.Append(",");
                    stb.Append("Sheet");
                    stb.Append(",");
                    stb.Append("Rows");
                    stb.Append(",");
                    stb.Append("Cols");
                    stb.Append(",");
                    stb.Append("UpdateID");
                    stb.Append(",");
                    stb.Append("SheetName");
                    stb.Append(" ) ");
                    stb.Append(" Values( ");
                    stb.Append("@TemplateID");
                    stb.Append(",");
                    stb.Append("@TemplateStyle");
                    stb.Append(",");
                    stb.Append("@Sheet");
                    stb.Append(",");
                    stb.Append("@Rows");
                    stb.Append(",");
                    stb.Append("@Cols");
                    stb.Append(",");
                    stb.Append("@UpdateID");
                    stb.Append(",");
                    stb.Append("@SheetName");
                    stb.Append(" ) ");

                    sql = stb.ToString();

                    break;

                // The SET clause rewrites all seven columns, TemplateID included, from the
                // parameters, while the WHERE clause inlines the key: TemplateID "T1" with Sheet 2
                // gives "... Where TemplateID=N'T1' And Sheet=2".
                case BEOperateType.Update:
                    stb.Append("Update ");
                    stb.Append(cacheKey);
                    stb.Append(" Set ");
                    stb.Append("TemplateID");
                    stb.Append("=");
                    stb.Append("@TemplateID");
                    stb.Append(",");
                    stb.Append("TemplateStyle");
                    stb.Append("=");
                    stb.Append("@TemplateStyle");
                    stb.Append(",");
                    stb.Append("Sheet");
                    stb.Append("=");
                    stb.Append("@Sheet");
                    stb.Append(",");
                    stb.Append("Rows");
                    stb.Append("=");
                    stb.Append("@Rows");
                    stb.Append(",");
                    stb.Append("Cols");
                    stb.Append("=");
                    stb.Append("@Cols");
                    stb.Append(",");
                    stb.Append("UpdateID");
                    stb.Append("=");
                    stb.Append("@UpdateID");
                    stb.Append(",");
                    stb.Append("SheetName");
                    stb.Append("=");
                    stb.Append("@SheetName");
                    stb.Append(" Where ");
                    stb.Append("TemplateID");
                    stb.Append("=N'");
                    stb.Append(("" + _ReportTemplateModelDTO.TemplateID).Replace("'", "''"));
                    stb.Append("'");
                    stb.Append(" And ");
                    stb.Append("Sheet");
                    stb.Append("=");
                    stb.Append(_ReportTemplateModelDTO.Sheet);
                    sql = stb.ToString();
                    break;

                case BEOperateType.Delete:
                default:
                    break;
            }
            return sql;
        }

        /// <summary>
        /// 创建 Sql语句
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="_BEOperateType"></param>
        /// <returns></returns>
        public static string SqlStringHelper(object templateID, BEOperateType _BEOperateType)
        {
            // Builds statements that address all sheets of a template at once; Convert.ToString
            // turns the ID into text and single quotes are doubled as in the other statements.
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    // One DELETE removes every sheet row of the template, which is why Delete
                    // needs no list of sheets.
                    return " Delete From " + cacheKey + " Where " + "TemplateID" + "=N'" + Convert.ToString(templateID).Replace("'", "''") + "'";

                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where " + "TemplateID" + "=N'" + Convert.ToString(templateID).Replace("'", "''") + "'";

                default:
                    return string.Empty;
            }
        }

        #endregion
        #endregion
        /// <summary>
        /// 获取模板 content
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public List<ReportTemplateModelDTO> GetTemplateModelByID(object templateID)
        {
            // The upper-cased ID is the cache key, while the database query below still receives
            // the ID as given.
            string templateId = templateID.ToString().ToUpper();

            Hashtable _HashTable = FormReportCacheManager.GetData(cacheKey);

            // A hit returns the cached list object itself, so a caller that modifies it changes
            // what later callers receive.
            if (_HashTable.Contains(templateId)) return (List<ReportTemplateModelDTO>)_HashTable[templateId];


            List<ReportTemplateModelDTO> list = GetTemplateModel(templateID);

            // The loaded list is cached even when empty, so a template without rows is not queried
            // again until the cache is refreshed or replaced by UpdateCache.
            _HashTable.Add(templateId, list);

            FormReportCacheManager.Update(cacheKey, _HashTable);

            return list;
        }

        #region  外站程序 调用的方法

        #region  批量 更新 模块内容 外站上调用
        /// <summary>
        /// 保存所有Moduel 数据为本地数据 -- 外站调用
        /// </summary>
        /// <param name="modelList"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public bool SaveTemplateModuelFromOut(List<ReportTemplateModelDTO> modelList, object templateId)
        {
            // Delegates to Update, so it changes only sheets that already have rows and marks the
            // template's reports as changed.
            return Update(modelList, templateId.ToString());
        }
        #endregion

        #region 读取Model 据为本地数据  -- 外站调用
        /// <summary>
        /// 读取Model 据为本地数据
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public List<ReportTemplateModelDTO> GetTemplateModuelFromOut(object templateID)
        {
            ReportTemplateModelDTO dto = new ReportTemplateModelDTO();
            DataTable dt = GetData(GetSelectSqlMain() + " Where TemplateID =N'" + templateID.ToString().Replace("'", "''") + "'");

            // Returns rows read directly from the database; this path neither reads nor fills the
            // cache.
            return GetTemplateModel(templateID);
        }
        #endregion

        #region  外站改 模板 不影响 模块 -- 外站调用
        //模板的结构 无需与模块的数据进行对比   -- 外站调用
        /// <summary>
        /// 无需 模块 更新 -- 外站 调用
        /// </summary>
        /// <param name="templateStyle"></param>
        /// <returns></returns>
        public bool VerifyTemplateModuel(string templateStyle)
        {
            // Returns false for any style text.
            return false;
        }

        #endregion
        #endregion
    }
}
