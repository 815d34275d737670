/*
 * Reads and writes TUFO_ReportFormat rows, each holding a ReportID, a FormatData blob and an
 * UpdateID, and mirrors them in a Hashtable kept by FormReportCacheManager under cacheKey. Create
 * and Update both send an IF NOT EXISTS upsert. Its insert and update text comes from
 * SqlStringHelper and its three parameters from CreateSqlParameter. The cache entry is refreshed
 * only after a positive count. Lookups by ID try the cache first and query the table on a miss.
 * The static SqlStringHelper overload supplies the delete and select text that ReportEntity
 * batches when removing a report.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Ufida.T.TUFO.FormReport.DTO;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using System.Data.SqlClient;
using System.Collections;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// TUFO_ReportFormat的实体类
    [Serializable]
    public sealed class ReportFormat : ReportBusinessEntity
    {
        /// <summary>
        /// 存放在缓存中的Key值。
        /// </summary>
        public const string cacheKey = "TUFO_ReportFormat";

        /// <summary>
        /// Doubles single quotes for use inside N'...' literals; a null value yields null.
        /// </summary>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// A null DTO returns false. The body matches Update: one upsert keyed on ReportID, with
        /// the cache written only when ExecuteQuery returns a positive count.
        /// </summary>
        public bool Create(ReportFormatDTO _ReportFormatDTO)
        {
            if (_ReportFormatDTO == null)
                return false;
            int iResult = -1;
            if (onCreate(_ReportFormatDTO))
            {
                StringBuilder strBuilder = new StringBuilder();

                string sql = string.Empty;
                // The existence check on ReportID picks the insert or the update, so calling
                // Create for a report that already has a format row overwrites that row.
                strBuilder.Append(" If Not Exists(Select ReportID From " + ReportFormat.cacheKey + " Where ReportID= N'" + EscapeSql(_ReportFormatDTO.ReportID) + "')\r\n  Begin \r\n");
                strBuilder.Append(this.SqlStringHelper(BEOperateType.Create, _ReportFormatDTO)).Append("\r\n");
                strBuilder.Append("End \r\n Else \r\n Begin\r\n");
                strBuilder.Append(this.SqlStringHelper(BEOperateType.Update, _ReportFormatDTO)).Append("\r\n");
                strBuilder.Append("End \r\n");
                sql = strBuilder.ToString();

                SqlParameter[] paras = CreateSqlParameter(_ReportFormatDTO);

                iResult = ExecuteQuery(sql, paras);
                if (iResult > 0)
                {
                    UpdateCache(_ReportFormatDTO);
                }
            }
            if (iResult <= 0)
                return false;
            return true;
        }

        private bool Delete(object reportID)
        {
            return false;
        }

        public SqlParameter[] CreateSqlParameter(ReportFormatDTO _ReportFormatDTO)
        {
            SqlParameter[] paras = new SqlParameter[]{
                 new SqlParameter() 
                 , new SqlParameter() 
                 , new SqlParameter() 
                };
            paras[0].ParameterName = "@ReportID";
            paras[0].SqlDbType = SqlDbType.VarChar;
            paras[0].Value = _ReportFormatDTO.ReportID;
            paras[1] = new SqlParameter();
            paras[1].ParameterName = "@FormatData";
            paras[1].SqlDbType = SqlDbType.Image;
            paras[1].Value = _ReportFormatDTO.FormatData;
            paras[2] = new SqlParameter();
            paras[2].ParameterName = "@UpdateID";
            paras[2].SqlDbType = SqlDbType.VarChar;
            paras[2].Value = _ReportFormatDTO.UpdateID;
            return paras;
        }

        /// <summary>
        /// 获取所有需要的字段的Sql Select脚本。
        /// </summary>
        /// <returns>Sql Select脚本</returns>
        private static string GetSelectSqlMain()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(" Select ");
            strBuilder.Append("ReportID");
            strBuilder.Append(",");
            strBuilder.Append("FormatData");
            strBuilder.Append(",");
            strBuilder.Append("UpdateID");
            strBuilder.Append(" From ");
            strBuilder.Append(ReportFormat.cacheKey);
            return strBuilder.ToString();
        }

        /// <summary>
        /// Replaces an existing entry for the ReportID or adds a new one; Hashtable.Add alone would
        /// throw on a key that is already present.
        /// </summary>
        private void Updater(Hashtable _HashTable, ReportFormatDTO _ReportFormatDTO)
        {
            if (_HashTable.Contains(_ReportFormatDTO.ReportID))
            {
                _HashTable[_ReportFormatDTO.ReportID] = _ReportFormatDTO;
            }
            else
            {
                _HashTable.Add(_ReportFormatDTO.ReportID, _ReportFormatDTO);
            }
        }

        /// <summary>
        /// Allows the write whenever BeChanged returns false, which this class's BeChanged always
        /// does.
        /// </summary>
        internal bool onCreate(ReportFormatDTO _ReportFormatDTO)
        {
            if (BeChanged(_ReportFormatDTO))
                return false;
            return true;
        }

        /// <summary>
        /// 更新缓存
        /// </summary>
        /// <param name="_ReportFormatDTO">值对象</param>
        internal void UpdateCache(ReportFormatDTO _ReportFormatDTO)
        {
            // Fetches the cached table, applies the single entry and stores the table back under
            // cacheKey.
            Hashtable _HashTable = FormReportCacheManager.GetData(ReportFormat.cacheKey);
            Updater(_HashTable, _ReportFormatDTO);
            FormReportCacheManager.Update(ReportFormat.cacheKey, _HashTable);
        }

        /// <summary>
        /// Batch form called by ReportEntity after a commit; it applies every DTO and then writes
        /// the table back once.
        /// </summary>
        internal void UpdateCahce(List<ReportFormatDTO> _List)
        {
            Hashtable _HashTable = FormReportCacheManager.GetData(ReportFormat.cacheKey);
            foreach (ReportFormatDTO _ReportFormatDTO in _List)
            {
                Updater(_HashTable, _ReportFormatDTO);
            }
            FormReportCacheManager.Update(ReportFormat.cacheKey, _HashTable);
        }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ReportFormat() { }

        public bool BeChanged(ReportFormatDTO _ReportFormatDTO)
        {
            return false;
        }

        /// <summary>
        /// 修改一笔TUFO_ReportFormat记录
        /// </summary>
        /// <param name="_ReportFormatDTO">ReportFormatDTO值对象</param>
        /// <returns>是否成功</returns>
        public bool Update(ReportFormatDTO _ReportFormatDTO)
        {
            if (_ReportFormatDTO == null)
                return false;
            int iResult = -1;
            if (onCreate(_ReportFormatDTO))
            {
                StringBuilder strBuilder = new StringBuilder();
                strBuilder.Append(" If Not Exists(Select ReportID From " + ReportFormat.cacheKey + " Where ReportID= N'" + EscapeSql(_ReportFormatDTO.ReportID) + "')\r\n  Begin \r\n");
                strBuilder.Append(this.SqlStringHelper(BEOperateType.Create, _ReportFormatDTO)).Append("\r\n");
                strBuilder.Append("End \r\n Else \r\n Begin\r\n");
                strBuilder.Append(this.SqlStringHelper(BEOperateType.Update, _ReportFormatDTO)).Append("\r\n");
                strBuilder.Append("End \r\n");
                string sql = strBuilder.ToString();

                SqlParameter[] paras = CreateSqlParameter(_ReportFormatDTO);

                iResult = ExecuteQuery(sql, paras);
                if (iResult > 0)
                {
                    UpdateCache(_ReportFormatDTO);
                }
            }
            if (iResult <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 根据BEOperateType与ReportFormatDTO值对象帮助生成Sql脚本
        /// </summary>
        public String SqlStringHelper(BEOperateType _BEOperateType, ReportFormatDTO _ReportFormatDTO)
        {
            // Create returns a fully parameterized insert. Update sets all three columns from
            // parameters but finds the row through an escaped ReportID literal. Delete, and any
            // other operation type, returns an empty string.
            String sqlString = string.Empty;
            StringBuilder strBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    strBuilder.Append("Insert Into ");
                    strBuilder.Append(ReportFormat.cacheKey);
                    strBuilder.Append(" ( ");
                    strBuilder.Append("ReportID");
                    strBuilder.Append(",");
                    strBuilder.Append("FormatData");
                    strBuilder.Append(",");
                    strBuilder.Append("UpdateID");
                    strBuilder.Append(" ) ");
                    strBuilder.Append(" Values(");
                    strBuilder.Append("@ReportID");
                    strBuilder.Append(",");
                    strBuilder.Append("@FormatData");
                    strBuilder.Append(",");
                    strBuilder.Append("@UpdateID");
                    strBuilder.Append(") ");
                     
                    sqlString = strBuilder.ToString();
                    break;
                case BEOperateType.Update:
                    strBuilder.Append("Update ");
                    strBuilder.Append(ReportFormat.cacheKey);
                    strBuilder.Append(" Set ");
                    strBuilder.Append("ReportID");
                    strBuilder.Append("=");
                    strBuilder.Append("@ReportID");
                    strBuilder.Append(",");
                    strBuilder.Append("FormatData");
                    strBuilder.Append("=");
                    strBuilder.Append("@FormatData");
                    strBuilder.Append(",");
                    strBuilder.Append("UpdateID");
                    strBuilder.Append("=");
                    strBuilder.Append("@UpdateID");
                    strBuilder.Append("   ");
                    strBuilder.Append(" Where ");
                    strBuilder.Append("ReportID");
                    strBuilder.Append("=N'");
                    strBuilder.Append(EscapeSql(_ReportFormatDTO.ReportID));
                    strBuilder.Append("'");

                    sqlString = strBuilder.ToString();
                    break;
                case BEOperateType.Delete:
                    break;
            }
            return sqlString;
        }

        /// <summary>
        /// Delete and Select build their text from the escaped ID literal; any other operation type
        /// returns an empty string.
        /// </summary>
        public static String SqlStringHelper(object reportID, BEOperateType _BEOperateType)
        {
            string result = string.Empty;
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    result = "Delete From " + ReportFormat.cacheKey + " Where ReportID=N'" + EscapeSql(reportID) + "'";
                    break;
                case BEOperateType.Select:
                    result = GetSelectSqlMain() + " Where ReportID=N'" + EscapeSql(reportID) + "'";
                    break;
            }
            return result;
        }

        /// <summary>
        /// 根据主键获取TUFO_ReportFormat对象并缓存
        /// </summary>
        /// <param name="reportID">TUFO_ReportFormat的主键</param>
        /// <returns>ReportFormatDTO对象</returns>
        public ReportFormatDTO GetReportFormatByID(object reportID)
        {
            // The cache key is reportID.ToString(), so a null reportID throws here. On a miss the
            // row is read from the table and added to the cached Hashtable before being returned,
            // and null is returned when no row exists.
            Hashtable ht = FormReportCacheManager.GetData(ReportFormat.cacheKey);
            if (ht.Contains(reportID.ToString()))
                return ht[reportID.ToString()] as ReportFormatDTO;
            List<ReportFormatDTO> lstformat = FormReportAdapter<ReportFormatDTO>.AdaptToList(GetData(GetSelectSqlMain() + " Where ReportID =N'" + EscapeSql(reportID) + "'"));
            if (lstformat.Count > 0)
            {
                ht.Add(lstformat[0].ReportID, lstformat[0]);
                return lstformat[0];
            }
            return null;
        }

        public List<ReportFormatDTO> GetReportFormatByID(List<string> idList)
        {
            List<ReportFormatDTO> lstFormat = new List<ReportFormatDTO>();
            foreach (string id in idList)
            {
                Hashtable ht = FormReportCacheManager.GetData(ReportFormat.cacheKey);
                if (ht.Contains(id.ToString()))
                    lstFormat.Add((ReportFormatDTO)ht[id.ToString()]);
            }
            // Cached results are used only when every ID was found. Example: three IDs with two of
            // them cached fall through to a single IN query for all three.
            if (lstFormat.Count > 0 && lstFormat.Count == idList.Count)
                return lstFormat;
            StringBuilder strBuilder = new StringBuilder();
            foreach (string id in idList)
            {
                strBuilder.Append("'").Append(EscapeSql(id)).Append("',");
            }
            string strIds = strBuilder.ToString();
            // Drops the trailing comma left by the loop, so 'a','b', becomes 'a','b'.
            if (strIds.EndsWith(","))
                strIds = strIds.Substring(0, strIds.Length - 1);
            UFTable table = GetData(GetSelectSqlMain() + " Where ReportID in (" + strIds + ")");
            // When the query returns no DataTable, the partly filled list from the cache is
            // returned unchanged; rows read here are not added to the cache.
            if (table.DataTable != null)
                lstFormat = FormReportAdapter<ReportFormatDTO>.AdaptToList(table);
            return lstFormat;
        }
    }
}
