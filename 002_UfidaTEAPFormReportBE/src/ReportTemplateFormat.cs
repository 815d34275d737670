/*
 * Stores report template formats in the EAP_ReportTemplateFormat table and mirrors them in a
 * shared cache under the same name. Writes go through Create, a plain insert, or Update, an IF NOT
 * EXISTS upsert that also marks rows in EAP_ReportData as format-changed. Both bind the three
 * columns through CreateSqlParameter, so the @ names in the generated SQL must match them. Reads
 * select by one Guid or by a list of string IDs and turn the rows into DTOs with
 * FormReportAdapter. The caller keeps the cache through UpdateCache, while Delete removes the
 * cache entry itself after a successful delete.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
    [Serializable]
    public class ReportTemplateFormat:ReportBusinessEntity
    {
        /// <summary>
        /// This is both the cache key and the table name in every statement built from it, so
        /// renaming it changes the SQL as well as the cache entry.
        /// </summary>
        public const string cacheKey = "EAP_ReportTemplateFormat";

        /// <summary>
        /// Returns the column list and From clause with no Where, so each caller appends its own
        /// filter, for example " Where TemplateID='…'".
        /// </summary>
        private static string GetSelectSqlMain()
        {
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();
            sb.Append(" Select ");

            sb.Append("TemplateID");
            sb.Append(",");
            sb.Append("TemplateData");
            sb.Append(",");
            sb.Append("UpdateID");

            sb.Append(" From ");
            sb.Append(cacheKey);
            sql = sb.ToString();
            return sql;
        }

        /// <summary>
        /// Reads the whole cached table, upserts one DTO into it and writes the table back; the
        /// write-back is what makes the change visible under cacheKey.
        /// </summary>
        public void UpdateCache(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            Updater(ht, _ReportTemplateFormatDTO);
            FormReportCacheManager.Update(cacheKey, ht);
        }

        /// <summary>
        /// Does the same read, upsert and write-back as the single-DTO overload, but for many DTOs,
        /// with one write for the whole list.
        /// </summary>
        private void UpdateCache(List<ReportTemplateFormatDTO> _List)
        {
            Hashtable ht = FormReportCacheManager.GetData(cacheKey);
            foreach(ReportTemplateFormatDTO oo in _List)
            {
                Updater(ht,oo);
            }
            FormReportCacheManager.Update(cacheKey, ht);
        }

        /// <summary>
        /// Both branches leave the DTO stored under its TemplateID. The Contains test keeps Add
        /// from throwing on a key already present, and when a list holds two DTOs with the same ID
        /// the later one wins.
        /// </summary>
        private void Updater(Hashtable _Hashtable, ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            if (!_Hashtable.Contains(_ReportTemplateFormatDTO.TemplateID))
            {
                _Hashtable.Add(_ReportTemplateFormatDTO.TemplateID, _ReportTemplateFormatDTO);
            }
            else
            {
                _Hashtable[_ReportTemplateFormatDTO.TemplateID] = _ReportTemplateFormatDTO;
            }
        }

        /// <summary>
        /// Inserts one row and returns true only when the statement reports at least one affected
        /// row. A null DTO, a false onCreate or any exception while binding or executing gives
        /// false. The cache is not touched here.
        /// </summary>
        internal bool Create(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            if (_ReportTemplateFormatDTO == null) return false;
            int result = -1;
            if (onCreate(_ReportTemplateFormatDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportTemplateFormatDTO);
                try
                {
                    SqlParameter[] parameters = CreateSqlParameter(_ReportTemplateFormatDTO);
                    result = base.ExecuteQuery(sql, parameters);
                }
                catch (Exception)
                {
                    result = -1;
                }
            }

            if (result <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Allows the insert only when BeChanged reports no change; as BeChanged returns false,
        /// this returns true for every DTO.
        /// </summary>
        internal bool onCreate(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            if (BeChanged(_ReportTemplateFormatDTO))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// onDelete returns true, so the delete always runs. The cache entry keyed by the Guid's
        /// string form is removed only when at least one row was deleted. Unlike Create, an
        /// exception from Del is not caught here.
        /// </summary>
        internal bool Delete(Guid templateID)
        {
            int result = -1;
            if (onDelete(templateID))
            {
                string sql = "Delete From EAP_ReportTemplateFormat Where TemplateID='" + templateID + "'";
                result = this.Del(sql);
                if (result > 0)
                {
                    RemoveCache(cacheKey, templateID.ToString());
                }
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        internal bool onDelete(Guid templateID)
        {
            return true;
        }

        


        #region 函数部分 (Functions)

        /// <summary>
        /// Returns false for every DTO, which is what lets onCreate pass.
        /// </summary>
        public bool BeChanged(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            return false;
        }

        /// <summary>
        /// Doubles each single quote so the text can sit inside a quoted SQL literal: O'Neil
        /// becomes O''Neil. Null stays null.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 功能：生成一个用于修改的数据转换参数
        /// </summary>
        /// <param name="_ReportTemplateFormatDTO">修改的源数据表</param>
        /// <returns>返回数据转换参数</returns>
        public SqlParameter[] CreateSqlParameter(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            // The three names must match the @ placeholders produced by SqlStringHelper and by the
            // existence test in Update. TemplateData goes as Image, the other two as VarChar.
            SqlParameter[] parameters = new SqlParameter[3];

            parameters[0] = new SqlParameter("@TemplateID", SqlDbType.VarChar);
            parameters[0].Value = _ReportTemplateFormatDTO.TemplateID;

            parameters[1] = new SqlParameter("@TemplateData", SqlDbType.Image);
            parameters[1].Value = _ReportTemplateFormatDTO.TemplateData;

            parameters[2] = new SqlParameter("@UpdateID", SqlDbType.VarChar);
            parameters[2].Value = _ReportTemplateFormatDTO.UpdateID;

            return parameters;
        }



        /// <summary>
        /// 功能：新增或修改报表模板格式
        /// </summary>
        public bool Update(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            if (_ReportTemplateFormatDTO == null) return false;
            int result = -1;
            string sql = "";
            StringBuilder sb = new StringBuilder();
            // Builds one batch: if no row with @TemplateID exists the insert runs, otherwise the
            // update runs, so the same call both creates and overwrites. All three statements
            // share the parameters from CreateSqlParameter.
            sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateFormat Where TemplateID= @TemplateID)\r\n  Begin \r\n");
            sb.Append(SqlStringHelper(BEOperateType.Create, _ReportTemplateFormatDTO)).Append("\r\n");
            sb.Append("End \r\n Else \r\n Begin\r\n");
            sb.Append(SqlStringHelper(BEOperateType.Update,_ReportTemplateFormatDTO)).Append("\r\n");
            sb.Append("End \r\n");

            sql = sb.ToString();

            SqlParameter[] parameters = CreateSqlParameter(_ReportTemplateFormatDTO);
            result = base.ExecuteQuery(sql, parameters);
            // The report data rows using this template are flagged with the integer value of
            // TemplateChangeFlagDTO.Format only after the template write reports affected rows.
            // The row count of that second statement does not change the return value.
            if (result > 0)
            {
                sql = " Update EAP_ReportData Set TemplateChanged=" + Convert.ToInt32(TemplateChangeFlagDTO.Format) + " Where TemplateId='" + EscapeSqlValue(_ReportTemplateFormatDTO.TemplateID) + "'";
                base.Update(sql);
            }

            if (result <= 0)
            {
                return false;
            }

            return true;
        }




        /// <summary>
        /// 功能：生成一个增删改该表的Sql语句
        /// </summary>
        /// <param name="_ReportTemplateFormatDTO">实体对象</param>
        /// <returns>返回所需要的Sql语句</returns>
        public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateFormatDTO _ReportTemplateFormatDTO)
        {
            string result = string.Empty;
            StringBuilder sqlString = new StringBuilder();

            // Create and Update return parameterized text. Delete and any other operation return
            // the empty string, so callers needing delete or select SQL use the Guid overload.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    sqlString.Append("Insert Into ");
                    sqlString.Append(cacheKey);
                    sqlString.Append(" ( ");

                    sqlString.Append("TemplateID");
                    sqlString.Append(",");
                    sqlString.Append("TemplateData");            
                    sqlString.Append(",");
                    sqlString.Append("UpdateID");

                    sqlString.Append(" ) ");
                    sqlString.Append(" Values(");
                    sqlString.Append("@TemplateID");
                    sqlString.Append(",");
                    sqlString.Append("@TemplateData");
                    sqlString.Append(",");
                    sqlString.Append("@UpdateID");
                    sqlString.Append(") ");
                    result = sqlString.ToString();
                    break;
                case BEOperateType.Update:
                    sqlString.Append("Update ");
                    sqlString.Append(cacheKey);
                    sqlString.Append(" Set ");

                    // TemplateID is set to the same @TemplateID used in the Where, so the key of
                    // the row does not change.
                    sqlString.Append("TemplateID");
                    sqlString.Append("=");
                    sqlString.Append("@TemplateID");
                    sqlString.Append(",");
                    sqlString.Append("TemplateData");
                    sqlString.Append("=");
                    sqlString.Append("@TemplateData");
                    sqlString.Append(",");              
                     sqlString.Append("UpdateID");
                    sqlString.Append("=");
                    sqlString.Append("@UpdateID");

                    sqlString.Append(" ");
                    sqlString.Append(" Where ");
                    sqlString.Append("TemplateID");
                    sqlString.Append("=");
                    sqlString.Append("@TemplateID");

                    result = sqlString.ToString();
                    break;
                case BEOperateType.Delete:
                    break;
            }
            return result;
        }

        public static string SqlStringHelper(Guid templateID, BEOperateType _BEOperateType)
        {
            // The Guid is written in its standard hyphenated form inside quotes; operations other
            // than Delete and Select give the empty string.
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    return " Delete From EAP_ReportTemplateFormat Where TemplateID='"
                      + templateID + "'";

                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where TemplateID='"
                        + templateID + "'";

                default:
                    return "";
            }
        }

        #endregion
              

         #region 数据构造部分


        public ReportTemplateFormatDTO GetReportTemplateFormatByID(Guid templateID)
        {
            // Returns the first matching row as a DTO, or null when none match.
            string sql = GetSelectSqlMain()+" Where TemplateID='" + templateID.ToString() + "'";

            Ufida.T.EAP.Data.UFTable uftable = GetData(sql);
            List<ReportTemplateFormatDTO> rtfList = FormReportAdapter<ReportTemplateFormatDTO>.AdaptToList(uftable);
            if (rtfList.Count <= 0) return null;
            return rtfList[0];
        }

        public List<ReportTemplateFormatDTO> GetReportTemplateFormatByID(List<string> idList)
        {
            string ids="";
            // Each ID is quoted with inner quotes doubled, and a null ID becomes ''. Once ids
            // holds its first quoted value (at least two characters), later IDs get a leading
            // comma, so ["a","b"] yields 'a','b'. An empty list leaves the In parentheses empty.
            foreach (string id in idList)
            {
                string safeId = (id ?? "").Replace("'", "''");
                ids += ids.Length > 1 ? ",'" + safeId + "'" : "'" + safeId + "'";
            }
            string sql = GetSelectSqlMain() + " Where TemplateID in (" + ids + ")";

            Ufida.T.EAP.Data.UFTable uftable = GetData(sql);
            List<ReportTemplateFormatDTO> rtfList = FormReportAdapter<ReportTemplateFormatDTO>.AdaptToList(uftable);
            return rtfList;
        }


        #endregion
    }
}
