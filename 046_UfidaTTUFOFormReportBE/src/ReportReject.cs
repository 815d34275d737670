/*
 * Builds and runs SQL for the TUFO_ReportReject table, whose rows are keyed by ReportID and hold
 * Factor, Symbol, Digits, FormulaArea and Expression. The instance SqlStringHelper turns a
 * ReportRejectDTO into an insert or update, quoting every value as an escaped N'...' literal, and
 * Create, Update or Delete pass the text to the base entity's Create, Update or Del. Create and
 * Delete first ask their onCreate or onDelete hook and run nothing unless it returns true. A
 * static SqlStringHelper overload builds delete and select text for one ReportID without an
 * instance.
 */
using Ufida.T.EAP.DataStruct;
using Ufida.T.TUFO.FormReport.DTO;
using System;
using System.Text;
using System.Web;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Data;

namespace Ufida.T.TUFO.FormReport.BE
{
	[Serializable]
	public class ReportReject : ReportBusinessEntity
	{
		public const string cacheKey = "TUFO_ReportReject";
		public const string cacheKey_ReportID = "ReportID";
		#region 构造函数
		public ReportReject()
		{
		}
		#endregion
		#region CURD

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value">要转义的值</param>
		/// <returns>转义后的字符串</returns>
		private static string SqlEscape(object value)
		{
			// Null gives an empty string; otherwise each ' in the ToString text is doubled so the
			// value stays inside its N'...' literal, e.g. 2'3 becomes 2''3.
			return value == null ? string.Empty : value.ToString().Replace("'", "''");
		}

		/// <summary>
		/// 根据操作类型生成相应的SQL语句
		/// </summary>
		/// <param name="_BEOperateType">操作类型</param>
		/// <param name="_ReportRejectDTO">ReportRejectDTO 数据传输对象</param>
		/// <returns>SQL语句</returns>
		private string SqlStringHelper(BEOperateType _BEOperateType, ReportRejectDTO _ReportRejectDTO)
			{
			// Remains empty for Delete or any other operation type.
			string sqlCurdstring = string.Empty;
			StringBuilder strSql = new StringBuilder();
			switch (_BEOperateType)
			{
				// All six columns are quoted as Unicode text, Digits included, e.g. a Digits value
				// of 2 goes in as N'2'.
				case BEOperateType.Create:	
				strSql.Append("Insert Into ");
				strSql.Append("TUFO_ReportReject");
				strSql.Append(" ( ");
				strSql.Append("ReportID");
				strSql.Append(",");
				strSql.Append("Factor");
				strSql.Append(",");
				strSql.Append("Symbol");
				strSql.Append(",");
				strSql.Append("Digits");
				strSql.Append(",");
				strSql.Append("FormulaArea");
				strSql.Append(",");
				strSql.Append("Expression");
				strSql.Append(" ) ");
				// Values must follow the column order above: ReportID, Factor, Symbol, Digits,
				// FormulaArea, Expression.
				strSql.Append(" Values( " + "N'" + SqlEscape(_ReportRejectDTO.ReportID) + "',");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Factor) + "',");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Symbol) + "',");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Digits) + "',");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.FormulaArea) + "',");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Expression) + "') ");
				sqlCurdstring = strSql.ToString();
				break;
				// The Where clause uses the same ReportID that the Set writes back, so the key is
				// kept and the other five columns are overwritten on every row with that ReportID.
				case BEOperateType.Update:		
				strSql.Append("Update ");
				strSql.Append("TUFO_ReportReject");
				strSql.Append(" Set ");
				strSql.Append("ReportID" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.ReportID) + "',");
				strSql.Append("Factor" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Factor) + "',");
				strSql.Append("Symbol" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Symbol) + "',");
				strSql.Append("Digits" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Digits) + "',");
				strSql.Append("FormulaArea" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.FormulaArea) + "',");
				strSql.Append("Expression" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.Expression) + "'");
				strSql.Append(" Where ");
				strSql.Append("ReportID" + "=");
				strSql.Append("N'" + SqlEscape(_ReportRejectDTO.ReportID) + "'");
				sqlCurdstring = strSql.ToString();
				break;
				// No text here; Delete(object) and the static overload build their own delete
				// statements.
				case BEOperateType.Delete:
		
				break;
			}
			return sqlCurdstring;
		}

		/// <summary>
		/// 获取查询SqlString的主要部分
		/// </summary>
		/// <returns>返回 string 类型</returns>
		private static string GetSelectSqlMain()
		{
			StringBuilder strSql = new StringBuilder();
			string sqlmain = string.Empty;
			
			// Same column order as the insert, with no Where clause; the static overload appends
			// one.
			strSql.Append(" Select ");
			strSql.Append("ReportID");
			strSql.Append(",");
			strSql.Append("Factor");
			strSql.Append(",");
			strSql.Append("Symbol");
			strSql.Append(",");
			strSql.Append("Digits");
			strSql.Append(",");
			strSql.Append("FormulaArea");
			strSql.Append(",");
			strSql.Append("Expression");
			strSql.Append(" From ");
			strSql.Append("TUFO_ReportReject");
			return strSql.ToString();
		}
		/// <summary>
		/// 添加数据
		/// </summary>
		/// <param name="_ReportRejectDTO">ReportRejectDTO 数据传输对象</param>
		/// <returns>true：成功，false：失败</returns>
		public bool Create(ReportRejectDTO _ReportRejectDTO)
		{
			// A null DTO returns false before any SQL is built.
			if (_ReportRejectDTO == null)
			{
				return false;
			}
			int rtn = -1;
			// The insert runs only when onCreate returns true; otherwise rtn stays -1.
			if (onCreate(_ReportRejectDTO))
			{
				string strSqlstring = this.SqlStringHelper(BEOperateType.Create, _ReportRejectDTO);
				rtn = base.Create(strSqlstring);
			}
			// Zero or negative affected rows, including the initial -1, mean failure.
			if (rtn <= 0)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 添加数据之前
		/// </summary>
		/// <param name="_ReportRejectDTO">ReportRejectDTO 数据传输对象</param>
		/// <returns>true：成功，false：失败</returns>
		public bool onCreate(ReportRejectDTO _ReportRejectDTO)
		{
			return false;
		}
		/// <summary>
		/// 修改数据
		/// </summary>
		/// <param name="_ReportRejectDTO">ReportRejectDTO 数据传输对象 </param>
		/// <returns>true：成功，false：失败</returns>
		public bool Update(ReportRejectDTO _ReportRejectDTO)
		{
			if (_ReportRejectDTO == null)
			{
				return false;
			}
			// Update runs without a before-hook.
			string strSqlstring = this.SqlStringHelper(BEOperateType.Update, _ReportRejectDTO);
			int rtn = base.Update(strSqlstring);
			if (rtn <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 删除数据
		/// </summary>
		/// <param name="reportID">要删除的数据ID</param>
		/// <returns>true：成功，false：失败</returns>

		public bool Delete(object reportID)
		{
			int rtn = -1;
			// The delete runs only when onDelete returns true for this key.
			if ((onDelete(reportID)))
			{
				// Removes every row with this ReportID; a null key becomes ReportID =N''.
				string strSqlstring = " Delete From TUFO_ReportReject Where ReportID =N'" + SqlEscape(reportID) + "'";
				rtn = Del(strSqlstring);
			}
			if (rtn <= 0)
			{
				return false;
			}
			return true;			
		}

		/// <summary>
		/// 删除数据之前
		/// </summary>
		/// <param name="reportID">要删除的数据ID</param>
		/// <returns>true：成功，false：失败</returns>

		public bool onDelete(object reportID)
		{
			return false;			
		}
		#endregion
		
		/// <summary>
		/// 根据操作类型生成相应的SQL语句
		/// </summary>
		/// <param name="reportID">主键ID</param>
		/// <param name="_BEOperateType">操作类型</param>
		/// <returns>SQL字符串</returns>
		public static string SqlStringHelper(object reportID, BEOperateType _BEOperateType)
		{
			// Takes the key first and the operation second, unlike the instance version; only
			// Delete and Select produce text, and any other type returns an empty string.
			string sqlCurdstring;
			sqlCurdstring = string.Empty;
			switch (_BEOperateType)
			{
				case BEOperateType.Delete:
				// Example: reportID R1 gives Delete From TUFO_ReportReject Where ReportID=N'R1'.
				sqlCurdstring = "Delete From TUFO_ReportReject Where ReportID=N'" + SqlEscape(reportID) + "'";
				break;

				case BEOperateType.Select:
				// Appends the key filter to the shared column list, e.g.  Select
				// ReportID,Factor,Symbol,Digits,FormulaArea,Expression From TUFO_ReportReject
				// Where ReportID=N'R1'.
				sqlCurdstring = ReportReject.GetSelectSqlMain() + " Where ReportID=N'" + SqlEscape(reportID) + "'";
				break;
			}
			return sqlCurdstring;

		}

		public ReportRejectDTO GetReportRejectByID(object reportID)
		{
			return new ReportRejectDTO();
		}
	
	}
}
