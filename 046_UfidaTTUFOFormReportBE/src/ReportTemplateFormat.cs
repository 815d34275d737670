/*
 * Persists report template formats in TUFO_ReportTemplateFormat and mirrors them in a cached
 * hashtable keyed by TemplateID. The cacheKey constant is used both as that cache key and as the
 * table name in the generated SQL. Writes go through SqlStringHelper, which emits Insert or Update
 * text whose placeholders CreateSqlParameter fills. Update wraps both in an If Not Exists upsert
 * and then flags dependent report data for upgrade. Reads build a Select on the same four columns
 * and adapt the resulting table to DTOs, and Delete removes the row and, when a row went away, its
 * cache entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data.SqlClient;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.Config;
using Ufida.T.TUFO.FormReport.FormulaEngine;
using Ufida.T.TUFO.FormReport.Upgrade;
using System.Data;
using Ufida.T.EAP.AopBase;
namespace Ufida.T.TUFO.FormReport.BE
{
	[Serializable]
	public class ReportTemplateFormat : ReportBusinessEntity
	{
		/// <summary>
		/// Serves both as the key into FormReportCacheManager and as the table name in
		/// GetSelectSqlMain and SqlStringHelper, so changing it changes the SQL too.
		/// </summary>
		public const string cacheKey = "TUFO_ReportTemplateFormat";
		/// <summary>
		/// Doubles each single quote so the value can sit inside an N'...' literal; for example A'1
		/// becomes A''1. A null value returns null, which string concatenation treats as empty.
		/// </summary>
		private static string EscapeSqlValue(object value)
		{
			return value == null ? null : value.ToString().Replace("'", "''");
		}
		/// <summary>
		/// Yields " Select TemplateID,TemplateData,TemplateBilloneData,UpdateID From
		/// TUFO_ReportTemplateFormat" with no Where clause; callers append their own filter.
		/// </summary>
		private static string GetSelectSqlMain()
		{
            string strReturn = string.Empty;
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.Append(" Select ");
			strBuilder.Append("TemplateID");
			strBuilder.Append(",");
			strBuilder.Append("TemplateData");
			strBuilder.Append(",");
			strBuilder.Append("TemplateBilloneData");
			strBuilder.Append(",");
			strBuilder.Append("UpdateID");
			strBuilder.Append(" From ");
			strBuilder.Append(ReportTemplateFormat.cacheKey);
			return strBuilder.ToString();
		}
		/// <summary>
		/// Reads the whole cached hashtable, upserts one DTO into it and writes the table back
		/// under the same key.
		/// </summary>
		public void UpdateCache(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			Hashtable myHashtable = FormReportCacheManager.GetData(cacheKey);
			Updater(myHashtable, _ReportTemplateFormatDTO);
			FormReportCacheManager.Update(cacheKey, myHashtable);
		}
		/// <summary>
		/// Same read, upsert and write-back as the single-DTO overload, but the table is written
		/// back once after every DTO in the list has been applied.
		/// </summary>
		private void UpdateCache(List<ReportTemplateFormatDTO> _List)
		{
			Hashtable myHashtable = FormReportCacheManager.GetData(cacheKey);
			foreach (ReportTemplateFormatDTO myDTO in _List)
			{
				Updater(myHashtable, myDTO);
			}
			FormReportCacheManager.Update(cacheKey, myHashtable);
		}
		/// <summary>
		/// Adds the DTO under its TemplateID when absent, otherwise replaces the stored entry, so
		/// the last DTO with a given TemplateID wins.
		/// </summary>
		private void Updater(Hashtable _Hashtable, ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			if (!_Hashtable.Contains(_ReportTemplateFormatDTO.TemplateID))
			{
				_Hashtable.Add(_ReportTemplateFormatDTO.TemplateID, _ReportTemplateFormatDTO);
				return;
			}
			_Hashtable[_ReportTemplateFormatDTO.TemplateID] = _ReportTemplateFormatDTO;
		}
		/// <summary>
		/// Returns false for a null DTO, when onCreate vetoes, or when the insert throws or reports
		/// no affected rows; the cache is not touched here.
		/// </summary>
		internal bool Create(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			if (_ReportTemplateFormatDTO == null)
			{
				return false;
			}
			int intResult = -1;
			if (this.onCreate(_ReportTemplateFormatDTO))
			{
				// Parameterized Insert whose values come from CreateSqlParameter, so the
				// placeholder names in both places must match.
				string strSQL = SqlStringHelper(BEOperateType.Create, _ReportTemplateFormatDTO);
				try
				{
					SqlParameter[] sqlPara = this.CreateSqlParameter(_ReportTemplateFormatDTO);
					intResult = this.ExecuteQuery(strSQL, sqlPara);
				}
				catch
				{
					// Any exception from binding or executing is swallowed and surfaces only as a
					// false result.
					intResult = -1;
				}
			}
			if (intResult <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Allows the insert only when BeChanged reports no change; BeChanged as shown returns
		/// false, so every non-null DTO passes.
		/// </summary>
		internal bool onCreate(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			if (this.BeChanged(_ReportTemplateFormatDTO))
			{
				return false;
			}
			return true;
		}
		internal bool Delete(object templateID)
		{
			int intResult = -1;
			if (this.onDelete(templateID))
			{
				// TemplateID is matched as a Unicode literal with its quotes doubled by
				// EscapeSqlValue.
				string strSqlDelete = "Delete From TUFO_ReportTemplateFormat Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
				intResult = this.Del(strSqlDelete);
				// The cache entry is removed only after at least one row was deleted, so a delete
				// that matched nothing leaves the cache as it was.
				if (intResult > 0)
				{
					RemoveCache(cacheKey, templateID.ToString());
				}
			}
			if (intResult <= 0)
			{
				return false;
			}
			return true;
		}
		internal bool onDelete(object templateID)
		{
			return true;
		}
		public bool BeChanged(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			return false;
		}
		/// <summary>
		/// Binds the four DTO fields to the placeholders used by both branches of SqlStringHelper;
		/// the two data fields are typed Image and the ids VarChar.
		/// </summary>
		public SqlParameter[] CreateSqlParameter(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
            SqlParameter[] parameters = {
					  new SqlParameter("@TemplateID",SqlDbType.VarChar),
                      new SqlParameter("@TemplateData",SqlDbType.Image),
                      new SqlParameter("@TemplateBilloneData",SqlDbType.Image),
                      new SqlParameter("@UpdateID",SqlDbType.VarChar)
                      };
            parameters[0].Value = _ReportTemplateFormatDTO.TemplateID;
            parameters[1].Value = _ReportTemplateFormatDTO.TemplateData;
			parameters[2].Value = _ReportTemplateFormatDTO.TemplateBilloneData;
			parameters[3].Value = _ReportTemplateFormatDTO.UpdateID;
				
			return parameters;
		}
		/// <summary>
		/// Upserts in one batch: the Insert runs when no row has this TemplateID, otherwise the
		/// Update, and both share the parameters from CreateSqlParameter. Returns false for a null
		/// DTO or when no row was affected.
		/// </summary>
		public bool Update(ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			if (_ReportTemplateFormatDTO == null)
			{
				return false;
			}
			int intResult = -1;
			string strSQL = string.Empty;
			StringBuilder strAppend = new StringBuilder();
			
			strAppend.Append(" If Not Exists(Select TemplateID From TUFO_ReportTemplateFormat Where TemplateID= N'" + EscapeSqlValue(_ReportTemplateFormatDTO.TemplateID) + "')\r\n  Begin \r\n");
			strAppend.Append(ReportTemplateFormat.SqlStringHelper(global::Ufida.T.TUFO.FormReport.BE.ReportBusinessEntity.BEOperateType.Create, _ReportTemplateFormatDTO)).Append("\r\n");
			strAppend.Append("End \r\n Else \r\n Begin\r\n");
            strAppend.Append(ReportTemplateFormat.SqlStringHelper(global::Ufida.T.TUFO.FormReport.BE.ReportBusinessEntity.BEOperateType.Update, _ReportTemplateFormatDTO)).Append("\r\n");
			strAppend.Append("End \r\n");
			strSQL = strAppend.ToString();
			SqlParameter[] sqlPara = this.CreateSqlParameter(_ReportTemplateFormatDTO);
			
			intResult = this.ExecuteQuery(strSQL, sqlPara);
            
            
            // Only a successful upsert marks the dependent TUFO_ReportData rows; the flag is
            // written as the integer value of the enum member.
            if (intResult > 0)
            {
                // 更新报表的模板变化标记为05，强制表样升级

                strSQL = " Update TUFO_ReportData Set TemplateChanged=" + Convert.ToInt32(TemplateChangeFlagDTO.CheckToUpgrade)
                    + " Where TemplateId=N'" + EscapeSqlValue(_ReportTemplateFormatDTO.TemplateID) + "'";
                // Resolves to an Update overload taking SQL text, not to this method; its result
                // is ignored, so the return value reflects only the upsert.
                this.Update(strSQL);
            }

			if (intResult <= 0)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Builds the Insert or Update text for one DTO; Delete and any other operation yield an
		/// empty string. The Update sets all four columns from parameters but filters on a literal
		/// TemplateID, e.g. ID A'1 ends in "Where TemplateID=N'A''1'".
		/// </summary>
		public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateFormatDTO _ReportTemplateFormatDTO)
		{
			string strReturn = string.Empty;
			StringBuilder strCacheSql = new StringBuilder();
			switch (_BEOperateType)
			{
				case BEOperateType.Create:
                    strCacheSql.Append("Insert Into ");
                    strCacheSql.Append(cacheKey);
                    strCacheSql.Append(" ( ");
                    strCacheSql.Append("TemplateID");
                    strCacheSql.Append(",");
                    strCacheSql.Append("TemplateData");
                    strCacheSql.Append(",");
                    strCacheSql.Append("TemplateBilloneData");
                    strCacheSql.Append(",");
                    strCacheSql.Append("UpdateID");
					strCacheSql.Append(" ) ");
					strCacheSql.Append(" Values(");
					strCacheSql.Append("@TemplateID");
					strCacheSql.Append(",");
					strCacheSql.Append("@TemplateData");
					strCacheSql.Append(",");
					strCacheSql.Append("@TemplateBilloneData");
					strCacheSql.Append(",");
					strCacheSql.Append("@UpdateID");
					strCacheSql.Append(") ");
					strReturn = strCacheSql.ToString();
					break;
				case BEOperateType.Update:
					strCacheSql.Append("Update ");
                    strCacheSql.Append(cacheKey);
                    strCacheSql.Append(" Set ");
                    strCacheSql.Append("TemplateID");
					strCacheSql.Append("=");
					strCacheSql.Append("@TemplateID");
					strCacheSql.Append(",");
					strCacheSql.Append("TemplateData");
					strCacheSql.Append("=");
					strCacheSql.Append("@TemplateData");
					strCacheSql.Append(",");
					strCacheSql.Append("TemplateBilloneData");
					strCacheSql.Append("=");
					strCacheSql.Append("@TemplateBilloneData");
					strCacheSql.Append(",");
					strCacheSql.Append("UpdateID");
					strCacheSql.Append("=");
					strCacheSql.Append("@UpdateID");
					strCacheSql.Append(" ");
					strCacheSql.Append(" Where ");
					strCacheSql.Append("TemplateID");
					strCacheSql.Append("=N'");
					strCacheSql.Append(EscapeSqlValue(_ReportTemplateFormatDTO.TemplateID));
					strCacheSql.Append("'");
					strReturn = strCacheSql.ToString();
					break;
				case BEOperateType.Delete:
					break;
			}
			return strReturn;
		}
		/// <summary>
		/// Builds Delete or Select text filtered on one TemplateID; any other operation returns an
		/// empty string.
		/// </summary>
		public static string SqlStringHelper(object templateID, BEOperateType _BEOperateType)
		{
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    return " Delete From TUFO_ReportTemplateFormat Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
            }
            return string.Empty;
		}
		/// <summary>
		/// Returns the first matching row as a DTO, or null when none matches; templateID must not
		/// be null because ToString is called on it.
		/// </summary>
		public ReportTemplateFormatDTO GetReportTemplateFormatByID(object templateID)
		{
            UFTable allDataTable = GetData(GetSelectSqlMain() + " Where TemplateID=N'" + EscapeSqlValue(templateID.ToString()) + "'");
            List<ReportTemplateFormatDTO> list = FormReportAdapter<ReportTemplateFormatDTO>.AdaptToList(allDataTable);
			if (list.Count > 0)
			{
				return list[0];
			}
			return null;
		}

		/// <summary>
		/// Returns every DTO whose TemplateID is in the list, using one Select with an IN filter.
		/// </summary>
		public List<ReportTemplateFormatDTO> GetReportTemplateFormatByID(List<string> idList)
		{
			string idStr = string.Empty;
			foreach (string id in idList)
			{
				// Builds a quoted, comma-separated IN list: for ids X and Y, idStr becomes 'X' and
				// then 'X','Y'. The Length > 1 test separates later entries because the first one
				// already adds two quote characters.
				idStr += idStr.Length > 1 ? ",'" + EscapeSqlValue(id) + "'" : "'" + EscapeSqlValue(id) + "'";
			}
            UFTable allDataTable = GetData(GetSelectSqlMain() + " Where TemplateID in (" + idStr + ")");
            List<ReportTemplateFormatDTO> list = FormReportAdapter<ReportTemplateFormatDTO>.AdaptToList(allDataTable);
            return list;
		}
	}
}
