/*
 * Builds and runs SQL text for the EAP_ReportParameter table, where each row holds a parameter
 * name, text and value for one report identified by ReportID. The DTO-based SqlStringHelper builds
 * insert and update text, quoting text values through EscapeSql. The static Guid-based overload
 * builds delete or select text filtered on ReportID, reusing the column list from
 * GetSelectSqlMain. Create and Update hand the built text to the base class and return true only
 * when the count it gives back is positive. Create runs its insert only when onCreate allows it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
	/// <summary>
	/// BE for Report Parameter
	/// </summary>
	[Serializable]
    public class ReportParameter : ReportBusinessEntity
    {
        private ReportXmlCreateFactory _ReportXmlFactory;
        private ReportXmlAnalyseFactory<ReportParameterDTO> _ReportXmlAnalyseFactory;
        public ReportParameter()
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
            // A null value is written as an empty quoted string, not as SQL NULL.
            if (value == null)
                return string.Empty;
            // Single quotes are doubled so the text stays inside its literal, for example it's
            // becomes it''s.
            return value.ToString().Replace("'", "''");
        }
        /// <summary>
        /// Builds insert or update text for one parameter row. Delete and any other operation
        /// return the empty string.
        /// </summary>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportParameterDTO _ReportParameterDTO)
        {
            string SqlString = string.Empty;
            StringBuilder SqlStringBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    SqlStringBuilder.Append("Insert Into ");
                    SqlStringBuilder.Append("EAP_ReportParameter");
                    SqlStringBuilder.Append(" ( ");
                    SqlStringBuilder.Append("ParamterName");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("ReportID");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("ParameterText");
                    SqlStringBuilder.Append(",");
                    SqlStringBuilder.Append("Value");
                    SqlStringBuilder.Append(" ) ");
                    // ReportID is a Guid appended in its string form inside quotes, without
                    // EscapeSql. The other three values are escaped text.
                    SqlStringBuilder.Append(" Values( '");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.ParamterName));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(_ReportParameterDTO.ReportID);
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.ParameterText));
                    SqlStringBuilder.Append("','");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.Value));
                    SqlStringBuilder.Append("') ");
                    SqlString = SqlStringBuilder.ToString();
                    break;
                // The SET list rewrites ReportID and ParamterName with the same values the WHERE
                // clause matches on, so in effect only ParameterText and Value change.
                case BEOperateType.Update:
                    SqlStringBuilder.Append("Update ");
                    SqlStringBuilder.Append("EAP_ReportParameter");
                    SqlStringBuilder.Append(" Set ");
                    SqlStringBuilder.Append("ParamterName");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.ParamterName));
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("ReportID");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(_ReportParameterDTO.ReportID);
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("ParameterText");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.ParameterText));
                    SqlStringBuilder.Append("',");
                    SqlStringBuilder.Append("Value");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.Value));
                    SqlStringBuilder.Append("'");
                    SqlStringBuilder.Append(" Where ");
                    // The update is keyed by ReportID and ParamterName, so only the matching
                    // parameter row of that report is changed.
                    SqlStringBuilder.Append("ReportID");
                    SqlStringBuilder.Append("='");
                    SqlStringBuilder.Append(_ReportParameterDTO.ReportID);
                    SqlStringBuilder.Append("'");
                    // Example: ReportID g and name Year give "... Where ReportID='g' And
                    // ParamterName='Year'".
                    SqlStringBuilder.Append(" And ParamterName='");
                    SqlStringBuilder.Append(EscapeSql(_ReportParameterDTO.ParamterName));
                    SqlStringBuilder.Append("'");
                    SqlString = SqlStringBuilder.ToString();
                    break;
                case BEOperateType.Delete:
                    break;

            }
            return SqlString;
        }
        /// <summary>
        /// Column list for parameter reads. It has no WHERE clause; the Guid overload of
        /// SqlStringHelper appends the ReportID filter.
        /// </summary>
        private static string GetSelectSqlMain()
		{
			string SqlString = string.Empty;
			StringBuilder SqlStringBuilder = new StringBuilder();
			SqlStringBuilder.Append(" Select ");
			SqlStringBuilder.Append("ParamterName");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("ReportID");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("ParameterText");
			SqlStringBuilder.Append(",");
			SqlStringBuilder.Append("Value");
			SqlStringBuilder.Append(" From ");
			SqlStringBuilder.Append("EAP_ReportParameter");
			SqlString = SqlStringBuilder.ToString();
			return SqlString;
		}
		#endregion

        /// <summary>
        /// 批量创建,未实现
        /// </summary>
        /// <param name="_ListReportParameterDTO"></param>
        /// <returns></returns>
        public bool Create(List<ReportParameterDTO> _ListReportParameterDTO)
        {
            return false;
        }

        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="_ReportParameterDTO"></param>
        /// <returns></returns>
        public bool Create(ReportParameterDTO _ReportParameterDTO)
        {
            // A null DTO returns false without touching the database.
            if (_ReportParameterDTO == null)
                return false;
            int rowCount = -1;
            // The insert text is built and run only when onCreate returns true. Otherwise rowCount
            // stays -1 and the method returns false.
            if (onCreate(_ReportParameterDTO))
            {
                string sql = this.SqlStringHelper(BEOperateType.Create, _ReportParameterDTO);
                rowCount = base.Create(sql);
            }
            if (rowCount <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 创建前检查
        /// </summary>
        /// <param name="_ReportParameterDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportParameterDTO _ReportParameterDTO)
        {
            // This result alone decides whether Create runs its insert.
            return false;
        }

        /// <summary>
        /// 根据报表ID更新报表的参数
        /// </summary>
        /// <param name="_ReportParameterDTO"></param>
        /// <returns></returns>
        public bool Update(ReportParameterDTO _ReportParameterDTO)
        {
            // A null DTO returns false. Otherwise the update runs once, and a count of zero,
            // meaning no row had this ReportID and name, also returns false.
            if (_ReportParameterDTO == null)
                return false;
            int rowCount = -1;
            string sql = this.SqlStringHelper(BEOperateType.Update, _ReportParameterDTO);
            rowCount = this.Update(sql);
            if (rowCount <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 删除操作，未实现
        /// </summary>
        /// <returns></returns>
        public bool Delete(System.Guid reportID)
        {
            return false;
        }
        /// <summary>
        /// 删除之前检查
        /// </summary>
        /// <returns></returns>
        public bool onDelete(System.Guid reportID)
        {
            return true;
        }

        /// <summary>
        /// Produces text only for Delete (every parameter of the report) and Select (the shared
        /// column list filtered on ReportID). Other operations return the empty string. The Guid is
        /// written in its default hyphenated string form.
        /// </summary>
        public static string SqlStringHelper(System.Guid reportID, BEOperateType _BEOperateType)
        {
            string SqlString = string.Empty;
            StringBuilder SqlStringBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    SqlString = "Delete From EAP_ReportParameter Where ReportID='" + reportID.ToString() + "'";
                    break;
                case BEOperateType.Select:
                    SqlString = GetSelectSqlMain() + " Where ReportID ='" + reportID.ToString() + "'";
                    break;

            }
            return SqlString;
        }
        public List<ReportParameterDTO> GetReportParameterByReportID(System.Guid reportID)
        {
            // The select text comes from the Guid overload, which filters on ReportID.
            string sqlstring = SqlStringHelper(reportID, BEOperateType.Select);
            ReportBusinessEntity.GetData(sqlstring);
            return new List<ReportParameterDTO>();
        }
    }	
}
