/*
 * Builds insert, update and delete SQL text for the EAP_ReportParameterDefine table from a
 * ReportParameterDefineDTO and runs it through the base entity's Create, Update and Del calls.
 * Every value is wrapped as an N'...' Unicode literal after SqlEscape doubles its single quotes.
 * Create and Delete run their statement only when the onCreate or onDelete hook returns true,
 * while Update runs without a hook. Any write that reports more than zero affected rows then calls
 * UpdateFile, which writes the CreateXml text to the ReportParameterDefine config item.
 */
using Ufida.T.EAP.DataStruct;
using Ufida.T.TUFO.FormReport.Config;
using Ufida.T.TUFO.FormReport.Config.ConfigItem;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.FormulaEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Ufida.T.EAP.Query.Interface;
namespace Ufida.T.TUFO.FormReport.BE
{
	/// <summary>
	/// C# 建立BE
	/// 创建日期:2007-8-30
	/// </summary>
	[Serializable]
	public class ReportParameterDefine : ReportBusinessEntity
	{
		#region 构造函数
		public ReportParameterDefine()
		{
		}
		#endregion
		#region 公共函数

		/// <summary>
		/// Builds the config text with CreateXml and passes it to the ConfigManager singleton under
		/// the ReportParameterDefine item; the bool from Write is returned, but the callers in this
		/// class do not read it.
		/// </summary>
		private bool UpdateFile()
		{
			string strContent=this.CreateXml();
			return (ConfigManager.GetInstance().Write(ReportConfigItem.ReportParameterDefine,strContent));
		}

		/// <summary>
		/// 更新同步配置信息的XML文件，因为当前是非IsIsolated，所以不用进行XML文件更新。
		/// </summary>
		/// <returns></returns>
		private string CreateXml()
		{
			return string.Empty;
		}

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value">要转义的值</param>
		/// <returns>转义后的字符串</returns>
		private static string SqlEscape(object value)
		{
			// Null becomes an empty string, so a null field is written as N''. Any other value
			// goes through ToString and each ' becomes '', e.g. it's becomes it''s, which keeps
			// the text inside the surrounding quotes.
			return value == null ? string.Empty : value.ToString().Replace("'", "''");
		}

		#endregion
		#region CURD


		/// <summary>
		/// 根据操作类型生成相应的SQL语句
		/// </summary>
		/// <param name="_BEOperateType">操作类型</param>
		/// <param name="_ReportParameterDefineDTO">ReportParameterDefineDTO 数据传输对象</param>
		/// <returns>SQL语句</returns>
		private string SqlStringHelper(BEOperateType _BEOperateType, ReportParameterDefineDTO _ReportParameterDefineDTO)
			{
			// Stays empty for Delete or any other operation type, so the caller gets an empty
			// string back for those.
			string sqlCurdstring = string.Empty;
			StringBuilder strSql = new StringBuilder();
			switch (_BEOperateType)
			{
				// The column list order must match the values order below. Example: name a, text
				// b'c, type d gives Insert Into EAP_ReportParameterDefine (
				// ParamterName,ParameterText,ParameterType )  Values( N'a',N'b''c',N'd') .
				case BEOperateType.Create:	
				strSql.Append("Insert Into ");
				strSql.Append("EAP_ReportParameterDefine");
				strSql.Append(" ( ");
				strSql.Append("ParamterName");
				strSql.Append(",");
				strSql.Append("ParameterText");
				strSql.Append(",");
				strSql.Append("ParameterType");
				strSql.Append(" ) ");
				strSql.Append(" Values( " + "N'" + SqlEscape(_ReportParameterDefineDTO.ParamterName) + "',");
				strSql.Append("N'" + SqlEscape(_ReportParameterDefineDTO.ParameterText) + "',");
				strSql.Append("N'" + SqlEscape(_ReportParameterDefineDTO.ParameterType) + "') ");
				sqlCurdstring = strSql.ToString();
				break;
				// Finds the row by ParamterName and also sets ParamterName to the same DTO value,
				// so this statement can change a row's text and type but not its key.
				case BEOperateType.Update:		
				strSql.Append("Update ");
				strSql.Append("EAP_ReportParameterDefine");
				strSql.Append(" Set ");
				strSql.Append("ParamterName" + "=");
				strSql.Append("N'" + SqlEscape(_ReportParameterDefineDTO.ParamterName) + "',");
				strSql.Append("ParameterText" + "=");
				strSql.Append("N'" + SqlEscape(_ReportParameterDefineDTO.ParameterText) + "',");
				strSql.Append("ParameterType" + "=");
				strSql.Append("N'" + SqlEscape(_ReportParameterDefineDTO.ParameterType) + "'");
				strSql.Append(" Where ");
				strSql.Append("ParamterName" + "=");
				strSql.Append("N'" + SqlEscape(_ReportParameterDefineDTO.ParamterName) + "'");
				sqlCurdstring = strSql.ToString();
				break;
				// No text is built for Delete here; Delete(object) composes its own statement.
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
			string sqlmain = string.Empty;
			StringBuilder strSql = new StringBuilder();
			// Column list with no Where clause, in the same order the insert uses.
			strSql.Append(" Select ");
			strSql.Append("ParamterName");
			strSql.Append(",");
			strSql.Append("ParameterText");
			strSql.Append(",");
			strSql.Append("ParameterType");
			strSql.Append(" From ");
			strSql.Append("EAP_ReportParameterDefine");
			return strSql.ToString();
		}
		/// <summary>
		/// 添加数据
		/// </summary>
		/// <param name="_ReportParameterDefineDTO">ReportParameterDefineDTO 数据传输对象</param>
		/// <returns>true：成功，false：失败</returns>
		public bool Create(ReportParameterDefineDTO _ReportParameterDefineDTO)
		{
			// A null DTO returns false before any SQL is built.
			if (_ReportParameterDefineDTO == null)
			{
				return false;
			}
			int rtn = -1;
			// The insert runs only if onCreate approves; otherwise rtn keeps -1 and the method
			// reports false.
			if (onCreate(_ReportParameterDefineDTO))
			{
				string strSqlstring = SqlStringHelper(BEOperateType.Create, _ReportParameterDefineDTO);
				rtn = base.Create(strSqlstring);
				// The config file is refreshed only after at least one row was inserted.
				if (rtn > 0)
				{
					UpdateFile();
				}
			}
			// Zero or negative row counts, including the untouched -1, map to false.
			if (rtn <= 0)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// 添加数据之前
		/// </summary>
		/// <param name="_ReportParameterDefineDTO">ReportParameterDefineDTO 数据传输对象</param>
		/// <returns>true：成功，false：失败</returns>
		public bool onCreate(ReportParameterDefineDTO _ReportParameterDefineDTO)
		{
			return false;
		}
		/// <summary>
		/// 修改数据
		/// </summary>
		/// <param name="_ReportParameterDefineDTO">ReportParameterDefineDTO 数据传输对象 </param>
		/// <returns>true：成功，false：失败</returns>
		public bool Update(ReportParameterDefineDTO _ReportParameterDefineDTO)
		{
			if (_ReportParameterDefineDTO == null)
			{
				return false;
			}
			// Update has no before-hook: the statement is built and executed directly.
			string strSqlstring = SqlStringHelper(BEOperateType.Update, _ReportParameterDefineDTO);
			int rtn = base.Update(strSqlstring);
			if (rtn > 0)
			{
				UpdateFile();
			}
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
				// reportID is matched against ParamterName; its ToString text is escaped, and a
				// null key gives ParamterName=N''.
				string strSqlstring = " Delete From EAP_ReportParameterDefine Where ParamterName=N'" + SqlEscape(reportID) + "'";
				rtn = Del(strSqlstring);
				if (rtn>0)
				{
					UpdateFile();
				}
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
		
		public List<ReportParameterDefineDTO> GetParameters()
		{
			return new List<ReportParameterDefineDTO>();
		}

	}
}
