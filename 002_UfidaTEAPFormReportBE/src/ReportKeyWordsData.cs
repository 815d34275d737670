/*
 * Reads and writes EAP_ReportKeyWordsData rows, which are key name/value pairs tied to a report or
 * template through the ID column, with KeyDataType separating report values from template values.
 * Two static SqlStringHelper overloads build the statement text: one takes a DTO and builds an
 * insert or update, the other takes a Guid and builds a delete or select by ID. The instance
 * methods pass that text to the base class and turn the returned count into a bool. Reads append
 * ID and KeyDataType filters to GetSelectSqlMain and map the rows to DTOs. CreateKeyQuery only
 * builds nested SELECT text that finds IDs matching several key values; it does not run it. The
 * class keeps no per-instance state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Ufida.T.EAP.DataStruct;

using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Data;
namespace Ufida.T.EAP.FormReport.BE
{
	/// <summary>
	/// BE for Report KeyWords Data
	/// </summary>
	[Serializable]
    public class ReportKeyWordsData : ReportBusinessEntity
    {
        public ReportKeyWordsData()
        {
        }
        #region Sql 语句拼装
		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string EscapeSql(object value)
		{
			// A null value becomes an empty string, so the column receives '' and not SQL NULL.
			if (value == null)
				return string.Empty;
			// Doubles single quotes so a value stays inside its quoted literal, for example it's
			// becomes it''s.
			return value.ToString().Replace("'", "''");
		}
		/// <summary>
		/// 更新、修改时使用
		/// </summary>
		/// <param name="_BEOperateType"></param>
		/// <param name="_ReportKeyWordsDataDTO"></param>
		/// <returns></returns>
        public static string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            // Only Create and Update produce text; Delete and any other operation return the empty
            // string.
            string SqlString = string.Empty;
            StringBuilder SqlStringBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    SqlStringBuilder.Append("Insert Into ");
                    SqlStringBuilder.Append("EAP_ReportKeyWordsData");
                    SqlStringBuilder.Append(" ( ");
                    SqlStringBuilder.Append("ID");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("KeyName");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("KeyValue");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("KeyDataType");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("SortId");
                    SqlStringBuilder.Append(" ) ");
                    SqlStringBuilder.Append(" Values( '");
                    // The ID Guid is appended in its string form inside quotes. KeyDataType is
                    // written as a quoted integer, while SortId, appended after the closing "',",
                    // is left unquoted.
                    SqlStringBuilder.Append(_ReportKeyWordsDataDTO.ID);
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDataDTO.KeyName));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDataDTO.KeyValue));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.KeyDataType));
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.SortId));
                    SqlStringBuilder.Append(") ");
                    SqlString = SqlStringBuilder.ToString();
                    break;
                // The statement sets ID to the value it matches on. Rows are matched on ID alone,
                // so every row with this ID receives these key fields.
                case BEOperateType.Update:
                    SqlStringBuilder.Append("Update ");
                    SqlStringBuilder.Append("EAP_ReportKeyWordsData");
                    SqlStringBuilder.Append(" Set ");
                    SqlStringBuilder.Append("ID");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(_ReportKeyWordsDataDTO.ID);
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("KeyName");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDataDTO.KeyName));
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("KeyValue");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDataDTO.KeyValue));
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("KeyDataType");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.KeyDataType));
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("SortId");
                    SqlStringBuilder.Append("=");
                    SqlStringBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.SortId));
                    SqlStringBuilder.Append("");
                    SqlStringBuilder.Append(" Where ");
                    SqlStringBuilder.Append("ID");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(_ReportKeyWordsDataDTO.ID);
                    SqlStringBuilder.Append("'");
                    SqlString = SqlStringBuilder.ToString();
                    break;
                case BEOperateType.Delete:
                    break;

            }
            return SqlString;
        }

		/// <summary>
		/// 删除和按报表模板ID查询
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="_BEOperateType"></param>
		/// <returns></returns>
        public static string SqlStringHelper(System.Guid ID, BEOperateType _BEOperateType)
        {
            string SqlString = string.Empty;
            StringBuilder SqlStringBuilder = new StringBuilder();
            // Only Delete and Select produce text here; other operations give the empty string.
            // Callers such as the delete methods append a KeyDataType condition after the ID
            // filter.
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    SqlString = "Delete From EAP_ReportKeyWordsData Where ID='" + ID + "'";
					break;
				case BEOperateType.Select:
					SqlString = GetSelectSqlMain() + " Where ID='" + ID + "'";
                    break;

            }
            return SqlString;
        }

		/// <summary>
		/// Column list for every read in this class. It has no WHERE clause, so each caller appends
		/// its own filter.
		/// </summary>
		private static string GetSelectSqlMain()
		{
			string SqlString = string.Empty;
			StringBuilder SqlStringBuilder = new StringBuilder();
			SqlStringBuilder.Append(" Select ");
			SqlStringBuilder.Append("ID");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("KeyName");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("KeyValue");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("KeyDataType");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("SortId");
			SqlStringBuilder.Append(" From ");
			SqlStringBuilder.Append("EAP_ReportKeyWordsData");
			SqlString = SqlStringBuilder.ToString();
			return SqlString;
		}
		#endregion
		#region 根据报表ID取关键字值
		/// <summary>
		/// 根据报表ID取报表关键字的值
		/// </summary>
		/// <param name="reportID"></param>
		/// <returns></returns>
		public List<ReportKeyWordsDataDTO> GetReportKeyWrodsDataByReportID(System.Guid reportID)
		{
			// Example: for reportID g the text ends "Where ID='g' And KeyDataType=" followed by
			// the integer value of the Report member.
			string sql = GetSelectSqlMain() + " Where ID='" + reportID + "' And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Report);
			return GetKeyWrodsDataByID(sql);
		}

		//根据Sql语句取关键字数据列表
		private List<ReportKeyWordsDataDTO> GetKeyWrodsDataByID(string sql)
		{
			// Runs whatever SELECT it is given. The filter comes entirely from the sql argument,
			// not from an ID parameter.
			UFTable reader = ReportBusinessEntity.GetData(sql);
			List<ReportKeyWordsDataDTO> keyWordsData = FormReportAdapter<ReportKeyWordsDataDTO>.AdaptToList(reader);
			return keyWordsData;
		}
		#endregion
		#region 根据模板ID取关键字值
		/// <summary>
		/// 根据模板ID取报表关键字的值
		/// </summary>
		/// <param name="templateID"></param>
		/// <returns></returns>
		public List<ReportKeyWordsDataDTO> GetTemplateKeyWordsDataByTemplateID(System.Guid templateID)
		{
			// Same shape as the report lookup but filtered on the Template member of KeyDataType.
			string sql = GetSelectSqlMain() + " Where ID='" + templateID + "' And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Template);
			return GetKeyWrodsDataByID(sql);
		}
		#endregion
        /// <summary>
        /// 创建时使用
        /// </summary>
        /// <param name="_ReportKeyWordsDataDTO"></param>
        /// <returns></returns>
        public bool Create(ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            if (_ReportKeyWordsDataDTO == null)
                return false;
            int rowCount = -1;
            // onCreate here has no checks and returns true, so the result depends only on the null
            // check and the count from base.Create.
            if (onCreate(_ReportKeyWordsDataDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportKeyWordsDataDTO);
                rowCount = base.Create(sql);
            }
            if (rowCount <= 0)
                return false;
            return true;
        }
		/// <summary>
		/// 批量添加数据
		/// </summary>
		/// <param name="listKeyWords"></param>
		/// <returns></returns>
		public bool Create(List<ReportKeyWordsDataDTO> listKeyWords)
		{
			// Replaces the stored set for one ID. A null list throws on Count, and an empty list
			// runs nothing and returns false.
			int rowCount = -1;
			if (listKeyWords.Count > 0)
			{
                StringBuilder sbSql = new StringBuilder();
                // Only the first item's ID is used to delete old rows, and rows of every
                // KeyDataType with that ID are removed. Items carrying other IDs are inserted
                // without any prior delete.
                string sql = "Delete From EAP_ReportKeyWordsData Where ID='" + listKeyWords[0].ID + "'";
                sbSql.Append(sql);
                sbSql.Append(";\r\n");
				for (int i = 0; i < listKeyWords.Count; i++)
				{
					// Example: three items give one DELETE followed by three INSERTs, each ended
					// by ";\r\n", all sent in one base.Create call.
					sbSql.Append(SqlStringHelper(BEOperateType.Create, listKeyWords[i])).Append(";\r\n");
				}
                sql = sbSql.ToString();
				rowCount = base.Create(sql);
                
			}
            if (rowCount <= 0)
                return false;
            return true;
		}
		/// <summary>
        /// 创建前检查
        /// </summary>
        /// <param name="_ReportKeyWordsDataDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            return true;
        }

        /// <summary>
        /// 更新暂不使用，以增加和删除来完成
        /// </summary>
        /// <param name="_ReportKeyWordsDataDTO"></param>
        /// <returns></returns>
        public bool Update(ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            if (_ReportKeyWordsDataDTO == null)
                return false;
            int rowCount = -1;
            // Uses the DTO overload, whose WHERE clause matches on ID only.
            string sql = SqlStringHelper(BEOperateType.Update, _ReportKeyWordsDataDTO);
            rowCount = this.Update(sql);
            if (rowCount <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 按报表ID删除相关报表关键字的记录 KeyDataType=5
        /// </summary>
        /// <returns></returns>
        public bool DeleteReportKeyWordsData(System.Guid reportID)
        {
            // Returns false when no row matched, even though the delete itself did not fail.
            int rowCount = -1;
            string sql = SqlStringHelper(reportID, BEOperateType.Delete);
			sql += " And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Report);
            rowCount = Del(sql);
            if (rowCount <= 0)
                return false;

            return true;
        }
		/// <summary>
		/// 按模板ID删除相关模板关键字的记录 KeyDataType=1
		/// </summary>
		/// <returns></returns>
		public bool DeleteTemplateKeyWords(System.Guid templateID)
		{
			// Only rows of the Template type for this ID are removed.
			string sql = SqlStringHelper(templateID, BEOperateType.Delete);
			sql += " And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.Template);
			try
			{
				// Unlike DeleteReportKeyWordsData, the deleted count is ignored, so this returns
				// true even when nothing matched. Any exception from Del is caught and reported
				// only as false.
				Del(sql);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		#region 统一用于导入导出

		#region 新增或编辑关键字的值
		/// <summary>
        /// 新增或编辑关键字的值
        /// </summary>
        /// <param name="keyList"></param>
        /// <returns></returns>
        public bool CreateReportKeyValue(List<ReportKeyWordsDataDTO> keyList)
        {
            // An empty list returns false without running anything. No delete is issued first, so
            // these inserts add to any existing rows for the same IDs.
            if (keyList.Count < 1)
            {
                return false;
            }
            string sql = "";
            foreach (ReportKeyWordsDataDTO keyData in keyList)
            {
                sql += SqlStringHelper(BEOperateType.Create, keyData) + ";";
            }
            int rowCount = base.Create(sql);
            if (rowCount > 0)
            {
                return true;
            }
            return false;
        }
		#endregion
		#region 获取全部关键字的值 KeyDataType=5
		/// <summary>
		/// 获取全部 关键字如KeyProof KeyPeriod KeyYear等的数据 KeyDataType=5
		/// </summary>
		/// <returns></returns>
		public List<ReportKeyWordsDataDTO> GetAllReportKeyValue()
		{
			// KeyDataType is compared with a quoted integer here, while the other reads compare it
			// unquoted.
			string sql = GetSelectSqlMain() + " Where KeyDataType='"+Convert.ToInt32(ReportKeyWordsDataTypeDTO.Report)+"'";
			return GetKeyWrodsDataByID(sql);
		}

		#endregion
		#region 生成查询条件

		/// <summary>
		/// 生成查询条件
		/// </summary>
		/// <param name="keyList"></param>
		/// <returns></returns>
		public string CreateKeyQuery(Dictionary<string, ReportKeyWordsDataDTO> keyList)
		{
			// Builds SELECT text returning IDs that hold every qualifying key value. Only entries
			// with a non-empty value and a lower-cased key name starting with "key" count. Each
			// one after the first wraps the query built so far in an ID IN (...) subquery and adds
			// its own name and value condition. An empty dictionary, or one with no qualifying
			// entries, yields the empty string.
			int i = 0;
			string keyName;
			string sql;
			string theMainSql = "";
			string keyValue;
			string newKeyValue;
			keyValue = "";
			keyName = "";
			newKeyValue = "";
			foreach (KeyValuePair<string, ReportKeyWordsDataDTO> keys in keyList)
			{
				// Key names and values are lower-cased before they go into the SQL text; only the
				// keyproof values "1" and "0" become the upper-case "Y" and "N".
				newKeyValue = keys.Value.KeyValue.ToLower();
				keyName = keys.Key.ToLower();
				if (keyName.ToLower() == "keyproof")
				{
					if (newKeyValue == "1")
					{
						newKeyValue = "Y";
					}
					if (newKeyValue == "0")
					{
						newKeyValue = "N";
					}
				}
				if (newKeyValue.Length > 0 && keyName.StartsWith("key"))
				{
					// Example: keyproof="1" then keyperiod="3". The first pass gives "select ID
					// ... (KeyName='keyproof' And KeyValue = 'Y')". The second gives "select
					// distinct ID ... where ID in( <first> )  And KeyName='keyperiod' And KeyValue
					// = '3'".
					if (i == 0)
					{
						sql = " select ID from EAP_ReportKeyWordsData Where  (KeyName='" + EscapeSql(keyName) + "' And KeyValue = '" + EscapeSql(newKeyValue) + "') ";
						keyValue = sql;
						theMainSql = sql;
					}
					else
					{
						sql = "  KeyName='" + EscapeSql(keyName) + "' And KeyValue = '" + EscapeSql(newKeyValue) + "'";
						keyValue = sql;
						theMainSql = " select distinct ID  from EAP_ReportKeyWordsData where ID in( " + theMainSql + ")  And " + keyValue;
					}
					// The counter advances only for entries that qualify, so a skipped entry never
					// takes the first, unwrapped position.
					i = i + 1;
				}
			}
			return theMainSql;
		}
		#endregion


		#endregion

	}
}
