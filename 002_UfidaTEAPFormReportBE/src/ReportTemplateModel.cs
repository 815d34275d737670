/*
 * Reads and writes the per-sheet rows of a report template (style text, sheet number, row and
 * column counts, update id, sheet name) in the EAP_ReportTemplateModel table, with a cache in
 * front. Reads go through a Hashtable held by FormReportCacheManager under cacheKey, keyed by the
 * upper-cased template id string, and fall back to the database on a miss. Create and Update run
 * one statement per sheet inside a transaction on the shared ReportBusinessEntity.Command. They
 * replace the template's cache entry only after a commit. SqlStringHelper builds the statement
 * text and CreateSqlParameter supplies the seven named values those statements expect.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport;
using Ufida.T.EAP.FormReport.DTO;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.FormReport.FormulaEngine;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 表名: EAP_ReportTemplateModel
    /// </summary>
    [System.Serializable]
    public class ReportTemplateModel : ReportBusinessEntity
    {
        /// <summary>
        /// Serves two roles: it is the table name spliced into every generated SQL statement and
        /// the key under which FormReportCacheManager stores the Hashtable of all cached templates.
        /// </summary>
        public const string cacheKey = "EAP_ReportTemplateModel";

        /// <summary>
        /// Builds a select of the seven template columns with no filter. Callers append their own
        /// Where clause.
        /// </summary>
        private static string GetSelectSqlMain()
        {
            string strSQL = string.Empty;
            StringBuilder sb = new StringBuilder();
            sb.Append(" Select ");
            sb.Append("TemplateID");
            sb.Append(",");
            sb.Append("TemplateStyle");
            sb.Append(",");
            sb.Append("Sheet");
            sb.Append(",");
            sb.Append("Rows");
            sb.Append(",");
            sb.Append("Cols");
            sb.Append(",");
            sb.Append("UpdateID");
            sb.Append(",");
            sb.Append("SheetName");
            sb.Append(" From ");
            sb.Append(cacheKey);

            strSQL = sb.ToString();
            return strSQL;
        }

        /// <summary>
        /// Loads every sheet row stored for one template straight from the table, bypassing the
        /// cache, and maps the result rows to DTOs through FormReportAdapter.
        /// </summary>
        private List<ReportTemplateModelDTO> GetTemplateModel(Guid templateID)
        {
            ReportTemplateModelDTO modelDTO = new ReportTemplateModelDTO();
             string strSQL = GetSelectSqlMain()+" Where TemplateID ='" + templateID.ToString() + "'";
             UFTable dt = GetData(strSQL);

             List<ReportTemplateModelDTO> list = FormReportAdapter<ReportTemplateModelDTO>.AdaptToList(dt);
             return list;
        }
        /// <summary>
        /// Reads the shared Hashtable, sets the template's entry to the given list, and writes the
        /// whole table back. All three steps are needed so the change is stored in the cache
        /// manager and not only in a local reference.
        /// </summary>
        public void UpdateCache(List<ReportTemplateModelDTO> modelList,string templateId)
        {
            Hashtable ht = FormReportCacheManager.GetData(ReportTemplateModel.cacheKey);
            this.Updater(ht, modelList,templateId);
            FormReportCacheManager.Update(ReportTemplateModel.cacheKey, ht);
        }
        private void Updater(Hashtable _HashTable, List<ReportTemplateModelDTO> modelList,string templateId)
        {
            // Guid strings come out in lower case, so upper-casing makes "ab12…" and "AB12…" the
            // same entry and matches the key built in GetTemplateModelByID. An existing entry is
            // overwritten and a new one is added.
            templateId = templateId.ToUpper();
            if (_HashTable.Contains(templateId))
                _HashTable[templateId] = modelList;
            else
                _HashTable.Add(templateId, modelList);
        }
        /// <summary>
        /// Drops the cached Hashtable for every template, not just one. Later reads reload each
        /// template from the database.
        /// </summary>
        public void RefreshCache()
        {
            FormReportCacheManager.RemoveAt(cacheKey);
        }


        /// <summary>
        /// Inserts one row per sheet in a single transaction. A null or empty list returns false
        /// before any database work. The result depends on the row count of the last statement run.
        /// </summary>
        internal bool Create(List<ReportTemplateModelDTO> modelList, string templateId)
        {
            if (modelList == null || modelList.Count < 1)
                return false;
            if (this.onCreate(templateId))
            {
                int i = -1;
                 try
                    {
                        string tempSql = "";

                        DBSession Command = ReportBusinessEntity.Command;
                        Command.beginTransaction();
                         foreach (ReportTemplateModelDTO modelDTO in modelList)
                        {
                            tempSql = ReportTemplateModel.SqlStringHelper(BEOperateType.Create, modelDTO);
                            SqlParameter[] p = this.CreateSqlParameter(modelDTO);
                             i = Command.executeNonQuery(tempSql, p);
                            // An insert that writes no row rolls back every sheet inserted so far,
                            // clears the parameters left on the underlying command, and stops the
                            // loop. Setting i to -1 keeps both the commit and the cache update
                            // from running.
                            if (i < 1)
                            {
                                Command.rollback();

                                Command.Command.Parameters.Clear();
                                i = -1;
                                break;
                            }
                        }
                        // Commit happens only after every insert in the list reported at least one
                        // row.
                        if (i > 0) Command.commit();
                    }
                    catch (System.Exception ex)
                    {
                        WiteLog(" Create Module Error At ReportTemplateModel.Create(xxx) \r\n" + ex.Message);
                        i = -1;
                        ReportBusinessEntity.Command.rollback();
                    }
                 // The cache is refreshed only when the last executed statement wrote a row. A
                 // logged exception sets i to -1 and rolls the transaction back.
                 if (i > 0)
                     this.UpdateCache(modelList,templateId);

                return i < 1 ? false : true;
            }
            else
                return false;
        }
        /// <summary>
        /// Always returns true for any id, so Create always goes on to the insert loop.
        /// </summary>
        internal bool onCreate(string templateId)
        {
            return true;
        }
        /// <summary>
        /// Deletes all sheet rows of the template with a single statement built by the Guid
        /// overload of SqlStringHelper. The cache is touched only when at least one row was
        /// removed, and the method returns true only in that case.
        /// </summary>
        internal bool Delete(Guid templateID)
        {
            if (this.onDelete(templateID))
            {
                string strSQL = ReportTemplateModel.SqlStringHelper(templateID, BEOperateType.Delete);
                int i = Del(strSQL);
                if (i > 0)
                    this.RemoveCache(ReportTemplateModel.cacheKey, templateID.ToString());
                return i < 1 ? false : true;
            }
            else
                return false;
        }
        /// <summary>
        /// Always returns true, so Delete always runs.
        /// </summary>
        internal bool onDelete(Guid templateID)
        {
            return true;
        }
        
        #region Constructor
        public ReportTemplateModel()
        {
        }
        #endregion

        #region BeChanged
        /// <summary>
        /// BeChanged
        /// </summary>
        /// <param name="_ReportTemplateModelDTO">_ReportTemplateModelDTO</param>
        public bool BeChanged(ReportTemplateModelDTO _ReportTemplateModelDTO)
        {           
            // Always returns false, whatever DTO is passed.
            bool tempResult = false;

            return tempResult;
        }
        #endregion

        #region Update
        /// <summary>
        /// Updates each sheet row matched by TemplateID and Sheet, all in one transaction. A null
        /// or empty list returns false without opening a transaction.
        /// </summary>
        public bool Update(List<ReportTemplateModelDTO> modelList,string templateId)
        {
            if (modelList == null || modelList.Count<1)
                return false;
            else
            {
                int i = -1;
                try
                {
                    DBSession Command = ReportBusinessEntity.Command;
                    Command.beginTransaction();
                     foreach (ReportTemplateModelDTO modelDTO in modelList)
                    {

                        string tempSql = ReportTemplateModel.SqlStringHelper(BEOperateType.Update, modelDTO);
                        SqlParameter[] p = this.CreateSqlParameter(modelDTO);
                        i=Command.executeNonQuery(tempSql, p);

                        // No matched row, for example a sheet number not present in the table,
                        // rolls back every earlier sheet update in the batch, closes the session
                        // and ends the loop with i at -1.
                        if (i < 1)
                        {
                            Command.rollback();
                            Command.Command.Parameters.Clear();
                            Command.close();
                            i = -1;
                            break;
                        }
                        // The report-data flag runs as its own statement after the sheet's count
                        // is checked. Every report row of the template is marked on each loop
                        // pass, once per sheet in the list.
                        Command.executeNonQuery("Update EAP_ReportData Set TemplateChanged=" + Convert.ToInt32(TemplateChangeFlagDTO.TemplateModuleChanged) + " Where TemplateId=@TemplateID", this.CreateSqlParameter(modelDTO));
                    }
                    // The cache is replaced with the caller's list as given, not with rows read
                    // back from the table, and only when every sheet was updated.
                    if (i > 0)
                    {
                        Command.commit();
                        this.UpdateCache(modelList,templateId);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception is logged with its message, forces a false result, and rolls
                    // back through the shared Command.
                    WiteLog("Update ReportTemplateModel Error At:ReportTemplateModel.Update(List<>) \r\n" + ex.Message);
                    i = -1;
                    ReportBusinessEntity.Command.rollback();
                }

                // True only when the last per-sheet update matched a row and the commit ran.
                return i < 1 ? false : true;
            }
        }
        #endregion

        #region CreateSqlParameter
        /// <param name="_ReportTemplateModelDTO">_ReportTemplateModelDTO</param>
        public SqlParameter[] CreateSqlParameter(ReportTemplateModelDTO _ReportTemplateModelDTO)
        {
            // The seven parameter names must match the placeholders produced by SqlStringHelper
            // for Create and Update. The same array also feeds the report-data flag statement,
            // which uses only @TemplateID.
            SqlParameter[] paramSqlParameters = new SqlParameter[7];
            
            // TemplateID is passed as VarChar, so the DTO value is compared as text against the
            // column.
            paramSqlParameters[0] = new SqlParameter("@TemplateID",SqlDbType.VarChar);
            paramSqlParameters[0].Value = _ReportTemplateModelDTO.TemplateID;
            paramSqlParameters[1] = new SqlParameter("@TemplateStyle",SqlDbType.NText);
            paramSqlParameters[1].Value = _ReportTemplateModelDTO.TemplateStyle;
            paramSqlParameters[2] = new SqlParameter("@Sheet", SqlDbType.Int);
            paramSqlParameters[2].Value = _ReportTemplateModelDTO.Sheet;
            paramSqlParameters[3] = new SqlParameter("@Rows", SqlDbType.Int);
            paramSqlParameters[3].Value = _ReportTemplateModelDTO.Rows;
            paramSqlParameters[4] = new SqlParameter("@Cols", SqlDbType.Int);
            paramSqlParameters[4].Value = _ReportTemplateModelDTO.Cols;
            paramSqlParameters[5] = new SqlParameter("@UpdateID", SqlDbType.VarChar);
            paramSqlParameters[5].Value = _ReportTemplateModelDTO.UpdateID;
            paramSqlParameters[6] = new SqlParameter("@SheetName", SqlDbType.VarChar);
            paramSqlParameters[6].Value = _ReportTemplateModelDTO.SheetName;
            return paramSqlParameters;
        }
        #endregion
        #region SqlStringHelper
        /// <param name="_BEOperateType">_BEOperateType</param>
        /// <param name="_ReportTemplateModelDTO">_ReportTemplateModelDTO</param>
        public static string SqlStringHelper(BEOperateType _BEOperateType,ReportTemplateModelDTO _ReportTemplateModelDTO)
        {
            string strSQL = string.Empty;
         
            StringBuilder sb = new StringBuilder();
                    
            // Create yields a parameterised insert of all seven columns. Update yields an update
            // keyed on TemplateID and Sheet. Delete and any other value yield an empty string from
            // this overload.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    sb.Append("Insert Into ");
                    sb.Append(cacheKey);
                    sb.Append(" ( ");
                    sb.Append("TemplateID");
                    sb.Append(",");
                    sb.Append("TemplateStyle");
                    sb.Append(",");
                    sb.Append("Sheet");
                    sb.Append(",");
                    sb.Append("Rows");
                    sb.Append(",");
                    sb.Append("Cols");
                    sb.Append(",");
                    sb.Append("UpdateID");
                    sb.Append(",");
                    sb.Append("SheetName");
                    sb.Append(" ) ");

                    sb.Append(" Values( ");
                    sb.Append("@TemplateID");
                    sb.Append(",");
                    sb.Append("@TemplateStyle");
                    sb.Append(",");
                    sb.Append("@Sheet");
                    sb.Append(",");
                    sb.Append("@Rows");
                    sb.Append(",");
                    sb.Append("@Cols");
                    sb.Append(",");
                    sb.Append("@UpdateID");
                    sb.Append(",");
                    sb.Append("@SheetName");
                    sb.Append(" ) ");

                    strSQL = sb.ToString();
                    break;
                case BEOperateType.Update:
                    sb.Append("Update ");
                    sb.Append(cacheKey);
                    sb.Append(" Set ");
                    sb.Append("TemplateID");
                    sb.Append("=");
                    sb.Append("@TemplateID");
                    sb.Append(",");
                    sb.Append("TemplateStyle");
                    sb.Append("=");
                    sb.Append("@TemplateStyle");
                    sb.Append(",");
                    sb.Append("Sheet");
                    sb.Append("=");
                    sb.Append("@Sheet");
                    sb.Append(",");
                    sb.Append("Rows");
                    sb.Append("=");
                    sb.Append("@Rows");
                    sb.Append(",");
                    sb.Append("Cols");
                    sb.Append("=");
                    sb.Append("@Cols");
                    sb.Append(",");
                    sb.Append("UpdateID");
                    sb.Append("=");
                    sb.Append("@UpdateID");
                    sb.Append(",");
                    sb.Append("SheetName");
                    sb.Append("=");
                    sb.Append("@SheetName");
                    sb.Append("");
                    // The Where clause reuses the @TemplateID and @Sheet values from the Set list,
                    // so those two key columns are rewritten to the values they already hold. Only
                    // the other five columns actually change.
                    sb.Append(" Where ");
                    sb.Append("TemplateID");
                    sb.Append("=");
                    sb.Append("@TemplateID");
                    sb.Append(" And ");
                    sb.Append("Sheet");
                    sb.Append("=");
                    sb.Append("@Sheet");
                    strSQL = sb.ToString(); break;
                // Delete text comes from the Guid overload below, so this overload has nothing to
                // build for it.
                case BEOperateType.Delete:
                     break;
                default:
                    break;
            }

            return strSQL;
        }
        #endregion
        #region SqlStringHelper
        /// <param name="_BEOperateType"></param>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public static string SqlStringHelper(Guid templateID,BEOperateType _BEOperateType)
        {
            // Embeds the Guid's hyphenated string form in quotes. Delete removes every sheet of
            // the template, Select reads every sheet of it, and any other operation gives an empty
            // string.
            switch (_BEOperateType)
            {
                case BEOperateType.Delete: return " Delete From " + cacheKey + " Where TemplateID='" + templateID + "'";
                case BEOperateType.Select: return GetSelectSqlMain()+" Where TemplateID='" + templateID + "'";
                default: return "";
            }
        }
        #endregion

        #region GetTemplateModelByID
        /// <summary>
        /// Cache-first lookup. For a Guid ab12… the key is "AB12…". A hit returns the list object
        /// stored in the Hashtable itself, so changes a caller makes to it change the cached copy.
        /// A miss loads the template from the table, stores it, and writes the Hashtable back. An
        /// empty result is cached too, so the table is not read again until Update, Create or
        /// RefreshCache runs.
        /// </summary>
        public List<ReportTemplateModelDTO> GetTemplateModelByID(Guid templateID)
        {
            string strIndex = templateID.ToString().ToUpper();

            Hashtable _HashTable = FormReportCacheManager.GetData(ReportTemplateModel.cacheKey);
            if (_HashTable.Contains(strIndex))
            {
                return (List<ReportTemplateModelDTO>)_HashTable[strIndex];
            }

            List<ReportTemplateModelDTO> list = GetTemplateModel(templateID);
            // Add is used because the key was just checked as absent. It throws if the key already
            // exists.
            _HashTable.Add(strIndex, list);
            FormReportCacheManager.Update(ReportTemplateModel.cacheKey, _HashTable);
            
            return list;
        }
        #endregion
        #region SaveTemplateModuelFromOut
        /// <param name="modelList"></param>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public bool SaveTemplateModuelFromOut(List<ReportTemplateModelDTO> modelList, Guid templateId)
        {
           // Passes the Guid's lower-case string to Update. Updater upper-cases it, so the cache
           // entry matches the one read by GetTemplateModelByID.
           return  Update(modelList, templateId.ToString());
        }
        #endregion
        #region GetTemplateModuelFromOut
        /// <param name="templateID"></param>
        /// <returns></returns>
        public List<ReportTemplateModelDTO> GetTemplateModuelFromOut(Guid templateID)
        {
            // The returned list comes from GetTemplateModel, which reads the table directly and
            // does not consult or fill the cache.
            ReportTemplateModelDTO modelDTO = new ReportTemplateModelDTO();
            string strSQL = GetSelectSqlMain () + " Where TemplateID ='" + templateID.ToString() + "'";
             UFTable dt = GetData(strSQL);
             List<ReportTemplateModelDTO> list = GetTemplateModel(templateID);
             return list;
        }
        #endregion
        #region VerifyTemplateModuel
        /// <param name="templateStyle"></param>
        /// <returns></returns>
        public bool VerifyTemplateModuel(string templateStyle)
        {
            // Always returns false, whatever style text is given.
            return false;
        }
        #endregion
    }
}
