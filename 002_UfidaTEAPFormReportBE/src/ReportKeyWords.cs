/*
 * Keeps the EAP_ReportKeyWords table and an XML copy of all its rows, stored in the config store
 * under ReportKeyWordsID, in step with each other. Reads go through GetReportKeyWords. It parses
 * the cached XML and rebuilds that XML from the table when the cache is empty, unparsable or holds
 * a different number of entries than the table. It then filters the entries by the subSysID field.
 * Create, Update and Delete each call their check method first (onCreate, OnUpdate, onDelete),
 * which throws a BusinessException code when a rule is broken. They then run the built SQL and,
 * when the base call returns a positive count, call UpdateFile so the XML follows the table.
 * subSysID is instance state written by the public getters just before GetReportKeyWords reads it,
 * so the filter applied depends on which getter ran last on this instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.FormReport.Config;
using Ufida.T.EAP.FormReport.Config.ConfigItem;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.FormReport.BE
{
	/// <summary>
	/// BE for Report KeyWords
	/// </summary>
	[Serializable]
    public class ReportKeyWords : ReportBusinessEntity
    {
		/// <summary>
		/// Subsystem filter read by GetReportKeyWords; an empty string means no filter.
		/// GetReportKeyWordsBySysID writes it, and GetAllReportKeyWords resets it to "".
		/// </summary>
		private string subSysID = string.Empty;
		/// <summary>
		/// Builds XML from the table's rows. The analyse factory made in the constructor gets the
		/// same table name, so the XML written here is what it later parses back.
		/// </summary>
		private ReportXmlCreateFactory _ReportXmlFactory = new ReportXmlCreateFactory("EAP_ReportKeyWords");
		private ReportXmlAnalyseFactory<ReportKeyWordsDTO> _ReportXmlAnalyseFactory;

        public ReportKeyWords()
        {
			_ReportXmlAnalyseFactory = new ReportXmlAnalyseFactory<ReportKeyWordsDTO>("EAP_ReportKeyWords");
        }
		#region 更新XML文件
		/// <summary>
		/// Rebuilds the whole XML from the table and writes it to the config store, returning the
		/// store's Write result. It runs after every successful write and whenever
		/// GetReportKeyWords finds the cache stale.
		/// </summary>
		private bool UpdateFile() 
		{
			string strXml = CreateXml();
			bool bResult = ConfigManager.GetInstance().Write((ReportConfigItem)(ReportConfigItem.ReportKeyWordsID), strXml);
			return bResult;
        }
		private string CreateXml()
		{
			// Ordering by ID keeps the XML entries in insertion order, so rebuilding from an
			// unchanged table gives the same text.
			string strSelect = GetSelectSqlMain() + " Order By ID ASC ";
			string strXml = string.Empty;
			UFTable reportTable = ReportBusinessEntity.GetData(strSelect);
			// When the table has no rows, strXml stays empty and an empty string is written.
			// GetReportKeyWords treats that like a missing cache on its next read.
			if (reportTable.DataTable.Rows.Count > 0)
			{
				strXml = _ReportXmlFactory.CreateXml(reportTable.DataTable);
			}
			return strXml;
		}
		#endregion
		#region Sql 语句拼装
		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string EscapeSql(object value)
		{
			// A null value becomes an empty string, so a null DTO field is written as '' and not
			// as SQL NULL.
			if (value == null)
				return string.Empty;
			// Doubles each single quote so the value stays inside its quoted literal. For example,
			// O'Neil becomes O''Neil and is read back as O'Neil.
			return value.ToString().Replace("'", "''");
		}
		/// <summary>
		/// Returns INSERT or UPDATE text for one DTO. For Delete, or any other operation, it
		/// returns the empty string.
		/// </summary>
		private string SqlStringHelper(BEOperateType _BEOperateType, ReportKeyWordsDTO _ReportKeyWordsDTO)
        {
            string SqlString = string.Empty;
            StringBuilder SqlStringBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                // ID is not in the column list, so the database supplies it. All four values,
                // KeyType included, are written as quoted strings.
                case BEOperateType.Create:
                    SqlStringBuilder.Append("Insert Into ");
                    SqlStringBuilder.Append("EAP_ReportKeyWords");
                    SqlStringBuilder.Append(" ( ");
                    SqlStringBuilder.Append("KeyName");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("KeyText");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("KeyType");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("SubSysId");
                    SqlStringBuilder.Append(" ) ");
                    SqlStringBuilder.Append(" Values( '");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyName));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyText));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyType));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.SubSysId));
                    SqlStringBuilder.Append("') ");
                    SqlString = SqlStringBuilder.ToString();
                      break;
                case BEOperateType.Update:
                      SqlStringBuilder.Append("Update ");
                      SqlStringBuilder.Append("EAP_ReportKeyWords");
                      SqlStringBuilder.Append(" Set ");
                      SqlStringBuilder.Append("KeyName");
                      SqlStringBuilder.Append("='");
                      SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyName));
                      SqlStringBuilder.Append("',");
                      SqlStringBuilder.Append("KeyText");
                      SqlStringBuilder.Append("='");
                      SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyText));
                      SqlStringBuilder.Append("',");
                      SqlStringBuilder.Append("KeyType");
                      SqlStringBuilder.Append("='");
                      SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyType));
                      SqlStringBuilder.Append("',");
                      SqlStringBuilder.Append("SubSysId");
                      SqlStringBuilder.Append("='");
                      SqlStringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.SubSysId));
                      SqlStringBuilder.Append("'");
                      SqlStringBuilder.Append(" Where ");
                      // The text stops at the column name. Update(DTO, oldKeyName) appends ='old
                      // name', so this output is not a complete statement until that is added.
                      SqlStringBuilder.Append("KeyName");
                      SqlString = SqlStringBuilder.ToString();
                      break;
                case BEOperateType.Delete:
                      break;
                
            }
            return SqlString;
        }
		#region 获取关键字总数
		/// <summary>
		/// 获取关键字总条数
		/// </summary>
		/// <returns></returns>
		private static  int GetCount()
		{
			// The row count is compared with the number of parsed XML entries to decide whether
			// the cache must be rebuilt.
			string strSql = "select count(1) from EAP_ReportKeyWords";
			UFTable result = ReportBusinessEntity.GetData(strSql);
			if (result != null && result.DataTable != null)
			{
				// count(1) returns a single row with a single column, so cell [0][0] is the whole
				// result; it is parsed through its string form.
				return int.Parse(result.DataTable.Rows[0][0].ToString());
			}
			// A null result or null DataTable counts as zero rows.
			return 0;
		}
		#endregion
		/// <summary>
		/// Column list shared by CreateXml and the direct database fallback in
		/// GetAllReportKeyWords. It has no WHERE or ORDER BY, so callers append their own.
		/// </summary>
		private static string GetSelectSqlMain()
		{
			string SqlString = string.Empty;
			StringBuilder SqlStringBuilder = new StringBuilder();
			SqlStringBuilder.Append(" Select ");
			SqlStringBuilder.Append("KeyName");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("KeyText");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("KeyType");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("SubSysId");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("ID");
			SqlStringBuilder.Append(" From ");
			SqlStringBuilder.Append("EAP_ReportKeyWords");
			SqlString = SqlStringBuilder.ToString();
			return SqlString;
		}
		#endregion
		/// <summary>
		/// 获取报表关键字
		/// </summary>
		/// <returns></returns>
		private List<ReportKeyWordsDTO> GetReportKeyWords()
		{
			// ReadCache is tried first. Only when it returns nothing is the XML rebuilt and read
			// back through Read.
			string xmlConfig = ConfigManager.GetInstance().ReadCache((ReportConfigItem)(ReportConfigItem.ReportKeyWordsID));
			if (string.IsNullOrEmpty(xmlConfig))
			{
				UpdateFile();
				xmlConfig = ConfigManager.GetInstance().Read((ReportConfigItem)(ReportConfigItem.ReportKeyWordsID));
			}
			List<ReportKeyWordsDTO> listReportKeywordDTO = _ReportXmlAnalyseFactory.AnalyseXml(xmlConfig);

			//验证内存中的关键字总数是否与数据库中的总条数相等，如果不相等使用数据库中的账套
			//解决当使用并发操作时，极个别获取内存中的账套项，会导致缺少关键字的现象。
			if ((listReportKeywordDTO == null) || (listReportKeywordDTO.Count != GetCount()))
			{
				// Example: the cache parses to 10 entries but the table holds 11. The XML is then
				// regenerated and parsed again before any filtering.
				UpdateFile();
				xmlConfig = ConfigManager.GetInstance().Read((ReportConfigItem)(ReportConfigItem.ReportKeyWordsID));
				listReportKeywordDTO = _ReportXmlAnalyseFactory.AnalyseXml(xmlConfig);
			}

			// Only the exact empty string skips filtering; the full parsed list is returned as is.
			if ("" == subSysID)
			{
				return listReportKeywordDTO;
			}
			List<ReportKeyWordsDTO> newReportKeywordDTO = new List<ReportKeyWordsDTO>();
			foreach (ReportKeyWordsDTO wordsDTO in listReportKeywordDTO)
			{
				// Matching is ordinal and case-insensitive. Matching entries go into a new list,
				// so the parsed list is not altered.
				if (string.Compare(wordsDTO.SubSysId, subSysID, StringComparison.OrdinalIgnoreCase) == 0)
				{
					newReportKeywordDTO.Add(wordsDTO);
				}
			}
			return newReportKeywordDTO;
		}

		/// <summary>
        /// 创建
        /// </summary>
        /// <param name="_ReportKeyWordsDTO"></param>
        /// <returns></returns>
        public bool Create(ReportKeyWordsDTO _ReportKeyWordsDTO)
        {
            // A null DTO yields false without throwing.
            if (_ReportKeyWordsDTO == null)
                return false;
            int rowCount = -1;
            // onCreate either returns true or throws a BusinessException, so rule failures reach
            // the caller as exceptions rather than as false.
            if (onCreate(_ReportKeyWordsDTO))
            {
                string sql = this.SqlStringHelper(BEOperateType.Create, _ReportKeyWordsDTO);
                rowCount = base.Create(sql);
				// The XML is refreshed only when the insert reports a positive count. Otherwise
				// the cache is left as it was.
				if (rowCount > 0)
				{
					UpdateFile();
				}
            }
			if (rowCount <= 0)
				return false;
			return true;
        }

        /// <summary>
        /// 创建前检查
        /// </summary>
        /// <param name="_ReportKeyWordsDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportKeyWordsDTO _ReportKeyWordsDTO)
        {
            if (_ReportKeyWordsDTO.KeyName.Length < 1)
            {
                // FP0012 is raised for an empty key name.
                throw new BusinessException("FP0012");
            }
			// This list is filtered by whatever subSysID this instance last stored, so it may not
			// cover every key. The query below checks the whole table for the same name.
			List<ReportKeyWordsDTO> listReportKeywordDTO = GetReportKeyWords();
			if (listReportKeywordDTO != null)
			{
				foreach (ReportKeyWordsDTO wordsDTO in listReportKeywordDTO)
				{
					// Plain == comparison, so here "KeyA" and "keya" are different names.
					if (wordsDTO.KeyName == _ReportKeyWordsDTO.KeyName)
					{
						throw new BusinessException("FP0013");
					}
				}
				listReportKeywordDTO.Clear();
			}
			string SqlString = "Select KeyName From EAP_ReportKeyWords Where KeyName='" + EscapeSql(_ReportKeyWordsDTO.KeyName) + "'";
			if (this.HasRow(SqlString))
			{
				throw new BusinessException("FP0013");
			}
            return true;
        }
		/// <summary>
		/// 更新,根据旧的关键字修改
		/// </summary>
		/// <param name="_ReportKeyWordsDTO"></param>
		/// <returns></returns>
		public bool Update(ReportKeyWordsDTO _ReportKeyWordsDTO,string oldKeyName)
		{
			// Order matters: check, build the UPDATE text, append the old-name value, run it, then
			// refresh the XML on a positive count.
			if(_ReportKeyWordsDTO == null)
				return false;
			if (!OnUpdate(_ReportKeyWordsDTO,oldKeyName))
			{
				return false;
			}
			int rowCount = -1;
			string sql = this.SqlStringHelper(BEOperateType.Update, _ReportKeyWordsDTO);
			// Completes the WHERE clause left open by SqlStringHelper. For example, oldKeyName
			// "KeyA" gives "... Where KeyName='KeyA'".
			sql += "='"+EscapeSql(oldKeyName)+"'";
			// Calls the inherited single-string overload, not this two-argument method; its result
			// is treated as an affected-row count.
			rowCount = this.Update(sql);
			if (rowCount > 0)
			{
				UpdateFile();
			}
			if (rowCount <= 0)
				return false;
			return true;
		}

		/// <summary>
		/// 更新之前检查是否满足更新条件并提示
		/// </summary>
		/// <returns></returns>
		public bool OnUpdate(ReportKeyWordsDTO _ReportKeyWordsDTO,string oldKeyName)
		{
			if (_ReportKeyWordsDTO == null)
				return false;
			if (_ReportKeyWordsDTO.KeyName.Length < 1)
			{
				throw new BusinessException("FP0012");
			}
			//如果名称已经改变，需要重新判断名称是否存在
			if (string.Compare(_ReportKeyWordsDTO.KeyName, oldKeyName, StringComparison.OrdinalIgnoreCase) != 0)
			{
				List<ReportKeyWordsDTO> listReportKeywordDTO = GetReportKeyWords();
				//如果从账套文件中获取到的关键字列表为空，则从数据库中获取
				if (listReportKeywordDTO == null || listReportKeywordDTO.Count < 1)
				{
					// GetAllReportKeyWords resets subSysID to "", so later GetReportKeyWords calls
					// on this instance are unfiltered until a subsystem is set again.
					listReportKeywordDTO = GetAllReportKeyWords();
				}
				if (listReportKeywordDTO != null)
				{
					foreach (ReportKeyWordsDTO wordsDTO in listReportKeywordDTO)
					{
						if (wordsDTO.KeyName == _ReportKeyWordsDTO.KeyName)
						{
							throw new BusinessException("FP0013");
						}
					}
					listReportKeywordDTO.Clear();
				}
				string SqlString = "Select KeyName From EAP_ReportKeyWords Where KeyName='" + EscapeSql(_ReportKeyWordsDTO.KeyName) + "'";
				if (this.HasRow(SqlString))
				{
					throw new BusinessException("FP0013");
				}
			}
			return true;
		}
		/// <summary>
        /// 删除操作，只能删除普通的关键字，不能删除固定的关键字
        /// </summary>
        /// <returns></returns>
        public bool Delete(string  keyName)
        {
            int rowCount = -1;
			// onDelete throws FP0014 instead of returning false, so the delete runs only for keys
			// with no rows in EAP_ReportKeyWordsData.
			if (onDelete(keyName))
			{
                //如果是自定义的关键字，则删除
                string sqlstring = " Delete From EAP_ReportKeyWords Where KeyName='" + EscapeSql(keyName) + "'";
                rowCount = Del(sqlstring);
                // A delete that matches no row leaves the XML untouched and returns false.
                if (rowCount > 0)
                {
                    UpdateFile();
                }
			}
            if (rowCount <= 0)
                return false;
            return true;
        }
		/// <summary>
		/// 删除之前检查，检查关键字是否被使用
		/// </summary>
		/// <returns></returns>
		public bool onDelete(string keyName)
		{
			// A key counts as in use when any row in EAP_ReportKeyWordsData carries its name.
			string sqlstring = "Select KeyName From EAP_ReportKeyWordsData Where KeyName='" + EscapeSql(keyName) + "'";
			if (this.HasRow(sqlstring))
			{
				throw new BusinessException("FP0014");
			}
			return true;
		}
		/// <summary>
		/// 取得指定子系统编码的关键字列表
		/// </summary>
		/// <param name="sysID"></param>
		/// <returns></returns>
		public List<ReportKeyWordsDTO> GetReportKeyWordsBySysID(string sysID)
		{
			// The filter is stored on the instance before the read, and it stays in force for
			// later calls on this instance.
			subSysID = sysID;
			return GetReportKeyWords();
		}
		/// <summary>
		/// 取得所有关键字列表
		/// </summary>
		/// <returns></returns>
		public List<ReportKeyWordsDTO> GetAllReportKeyWords()
		{
			subSysID = "";
			List<ReportKeyWordsDTO> listResult = GetReportKeyWords();
			// If the cache yields nothing, rows are read straight from the table and mapped to
			// DTOs. The reader is cleared once mapped.
			if (listResult == null || listResult.Count < 1)
			{
				string sqlstring = GetSelectSqlMain();
				UFTable reader = ReportBusinessEntity.GetData(sqlstring);
				listResult = FormReportAdapter<ReportKeyWordsDTO>.AdaptToList(reader);
				reader.Clear();
			}
			return listResult;
		}
		public List<ReportKeyWordsDTO> GetAllReportKeyWords(ReportSubSysDTO SubSys)
		{
			// Uses the DTO's string form as the subsystem id, so only entries whose SubSysId
			// equals that string, ignoring case, are returned.
			return GetReportKeyWordsBySysID(SubSys.ToString());
		}
    }
}
