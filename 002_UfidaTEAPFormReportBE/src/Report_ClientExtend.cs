/*
 * Stores and reads client extension point records in table EAP_Report_ClientExtend by building SQL
 * text and passing it to the inherited Create, Update, Del and GetData methods. Create and Update
 * run their statement only when the onCreate hook returns true, and Delete only when onDelete
 * does. Each of these reports success only when the returned count is above zero. SqlStringHelper
 * builds the insert and update text, doubling single quotes in string fields through EscapeSql.
 * The two queries share the column list from GetSelectSqlMain and map their results to DTO lists
 * with FormReportAdapter.
 */
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.FormReport.DTO;
using System;
using System.Text;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.BE
{
	/// <summary>
	/// 报表客户端扩展点注册
	/// </summary>
	[Serializable]
	public class Report_ClientExtend : ReportBusinessEntity
	{
		/// <summary>
		/// 无参构造
		/// </summary>
		public Report_ClientExtend()
		{

		}
		/// <summary>
		/// 创建客户端扩展点
		/// </summary>
		/// <param name="_Report_ClientExtendDTO"></param>
		/// <returns></returns>
		public bool Create(Report_ClientExtendDTO _Report_ClientExtendDTO)
		{
			// A null DTO gives false before any hook or SQL runs.
			if (_Report_ClientExtendDTO == null)
				return false;
			// -1 means nothing was done: if the hook declines, _v keeps this value and the method
			// returns false.
			int _v = -1;
			if (onCreate(_Report_ClientExtendDTO))
			{
				string sql = SqlStringHelper(BEOperateType.Create, _Report_ClientExtendDTO);
				_v = base.Create(sql);
			}
			// Any non-positive count, including 0 rows affected, is reported as failure.
			if (_v > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

        /// <summary>
        /// 对扩展字段新增的日志
        /// </summary>
        /// <param name="_Report_ClientExtendDTO"></param>
        /// <returns></returns>
        public bool onCreate(Report_ClientExtendDTO _Report_ClientExtendDTO)
        {
            //实现业务系统的扩展实体中的相关操作，如果不扩展则返回false即可
            return false;
        }
		/// <summary>
		/// 更新扩展点
		/// </summary>
		/// <param name="_Report_ClientExtendDTO"></param>
		/// <returns></returns>
		public bool Update(Report_ClientExtendDTO _Report_ClientExtendDTO)
		{
			if (_Report_ClientExtendDTO == null)
				return false;
			int _v = -1;
			// Update is gated by onCreate, the same hook as Create, not by a separate update hook.
			if (onCreate(_Report_ClientExtendDTO))
			{
				string sql = SqlStringHelper(BEOperateType.Update, _Report_ClientExtendDTO);
				_v = base.Update(sql);
			}
			if (_v > 0)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		/// <summary>
		/// 删除扩展点
		/// </summary>
		/// <param name="extendId"></param>
		/// <returns></returns>
		public bool Delete(Guid extendId)
		{
			int _v = -1;
			if (onDelete(extendId))
			{
				// The Guid is placed directly inside the quoted literal; its string form is hex
				// digits and hyphens, with no quotes.
				string sql = "Delete From EAP_Report_ClientExtend Where ExtendId='" + extendId + "'";
				_v = Del(sql);
			}
			if (_v > 0)
			{
				return true;
			}
			else
			{
				return false;
			}

		}
		/// <summary>
		/// Returns true unconditionally, so Delete runs its statement whenever it is called.
		/// </summary>
		public bool onDelete(Guid extendId)
		{
			return true;
		}

		//转义SQL字符串中的单引号
		private static string EscapeSql(string value)
		{
			// Doubling quotes keeps a value inside its SQL literal: O'Neil becomes O''Neil, while
			// null passes through as null.
			return value == null ? null : value.Replace("'", "''");
		}

		private string SqlStringHelper(BEOperateType _BEOperateType, Report_ClientExtendDTO _Report_ClientExtendDTO)
		{
			StringBuilder sb = new StringBuilder();
			string sqlstr = "";
			switch (_BEOperateType)
			{
				case BEOperateType.Create:
					sb.Append("Insert Into ");
					sb.Append("EAP_Report_ClientExtend");//数据表名称
					sb.Append(" ( ");
					sb.Append("ExtendId");//客户端扩展点ID
					sb.Append(",");
					sb.Append("PointId");//扩展点ID
					sb.Append(",");
					sb.Append("SubSysId");//子系统ID
					sb.Append(",");
					sb.Append("ScriptPath");//脚本文件路径
					sb.Append(",");
					sb.Append("OrderNumb");//顺序
					sb.Append(",");
					sb.Append("ExtendType");//扩展类型
					sb.Append(" ) ");
					sb.Append(" Values( '");
					// Each string field is concatenated with "" first, which turns null into an
					// empty string before EscapeSql, so an unset field is stored as ''.
					sb.Append(EscapeSql(_Report_ClientExtendDTO.ExtendId + ""));
					sb.Append("','");
					sb.Append(EscapeSql(_Report_ClientExtendDTO.PointId + ""));
					sb.Append("','");
					sb.Append(EscapeSql(_Report_ClientExtendDTO.SubSysId + ""));
					sb.Append("','");
					sb.Append(EscapeSql(_Report_ClientExtendDTO.ScriptPath + ""));
					sb.Append("','");
					// OrderNumb and ExtendType are written as their string form inside quotes,
					// without EscapeSql.
					sb.Append(_Report_ClientExtendDTO.OrderNumb);
					sb.Append("','");
					sb.Append(_Report_ClientExtendDTO.ExtendType);
					sb.Append("') ");
					sqlstr = sb.ToString();
					break;
				case BEOperateType.Update:
					sb.Append("Update ");
					sb.Append("EAP_Report_ClientExtend");
					sb.Append(" Set ");
					// ExtendId is both set and used in the Where clause from the same DTO, so the
					// update leaves the key unchanged and touches only the row with that id.
					sb.Append("ExtendId" + "='" + EscapeSql(_Report_ClientExtendDTO.ExtendId + ""));
					sb.Append("',");
					sb.Append("PointId" + "='" + EscapeSql(_Report_ClientExtendDTO.PointId + ""));
					sb.Append("',");
					sb.Append("SubSysId" + "='" + EscapeSql(_Report_ClientExtendDTO.SubSysId + ""));
					sb.Append("',");
					sb.Append("ScriptPath" + "='" + EscapeSql(_Report_ClientExtendDTO.ScriptPath + ""));
					sb.Append("',");
					sb.Append("OrderNumb" + "='" + _Report_ClientExtendDTO.OrderNumb);
					sb.Append("',");
					sb.Append("ExtendType" + "='" + _Report_ClientExtendDTO.ExtendType);
					sb.Append("'");
					sb.Append(" Where ");
					sb.Append("ExtendId" + "='" + EscapeSql(_Report_ClientExtendDTO.ExtendId + ""));
					sb.Append("'");
					sqlstr = sb.ToString();
					break;
				// Delete leaves sqlstr empty; deletion goes through Delete(Guid) instead of this
				// helper.
				case BEOperateType.Delete://删除逻辑暂不支持
					break;
			}
			return sqlstr;
		}

		private static string GetSelectSqlMain()
		{
			StringBuilder sb = new StringBuilder();

			string sqlstr = "";
			sb.Append(" Select ");
			sb.Append("ExtendId");
			sb.Append(",");
			sb.Append("PointId");
			sb.Append(",");
			sb.Append("SubSysId");
			sb.Append(",");
			sb.Append("ScriptPath");
			sb.Append(",");
			sb.Append("OrderNumb");
			sb.Append(",");
			sb.Append("ExtendType");
			sb.Append(" From ");
			sb.Append("EAP_Report_ClientExtend");
			sqlstr = sb.ToString();

			return sqlstr;
		}
		/// <summary>
		/// 按照传入条件查找扩展点
		/// </summary>
		/// <param name="report_ClientExtendDTO"></param>
		/// <returns></returns>
		public List<Report_ClientExtendDTO> GetClientExtendByDTO(Report_ClientExtendDTO report_ClientExtendDTO)
		{
			string sqlstr = "";
			// PointId filters only when it has at least two characters; null, empty or
			// one-character values fall back to filtering by ExtendType and SubSysId alone.
			if (report_ClientExtendDTO.PointId != null && report_ClientExtendDTO.PointId.Length>1)
			    sqlstr = GetSelectSqlMain() + " Where ExtendType=" + Convert.ToInt32(report_ClientExtendDTO.ExtendType) + " And SubSysId='" +EscapeSql(report_ClientExtendDTO.SubSysId + "")+"' And PointId='"+EscapeSql(report_ClientExtendDTO.PointId)+"'";
            else
                sqlstr = GetSelectSqlMain() + " Where ExtendType=" + Convert.ToInt32(report_ClientExtendDTO.ExtendType) + " And SubSysId='" + EscapeSql(report_ClientExtendDTO.SubSysId + "")+"'";

			List<Report_ClientExtendDTO> _Report_ClientExtendDTO = new List<Report_ClientExtendDTO>();
			UFTable data = GetData(sqlstr);
			// If the query yields no DataTable, the empty list created above is returned rather
			// than null.
			if (data.DataTable != null)
			{
				_Report_ClientExtendDTO = FormReportAdapter<Report_ClientExtendDTO>.AdaptToList(data);
			}

			return _Report_ClientExtendDTO;
		}
		/// <summary>
		/// 根据模型获取扩展点
		/// </summary>
		/// <returns></returns>
		public List<Report_ClientExtendDTO> GetClientExtendByModel(ReportSubSysDTO currentSubSys)
		{
			string sqlstr = "";
			// The subsystem DTO is concatenated with "", so its string form is what gets matched
			// against SubSysId; ExtendType is fixed to the integer value of ReportModel, written
			// here in quotes.
			sqlstr = GetSelectSqlMain() + " Where SubSysId='" + EscapeSql(currentSubSys + "") + "' And ExtendType='" + Convert.ToInt32(Report_ClientExtendDTO.ReportExtendType.ReportModel) + "'";
			List<Report_ClientExtendDTO> _Report_ClientExtendDTO = new List<Report_ClientExtendDTO>();
			UFTable data = GetData(sqlstr);
			if (data.DataTable != null)
			{
				_Report_ClientExtendDTO = FormReportAdapter<Report_ClientExtendDTO>.AdaptToList(data);
			}

			return _Report_ClientExtendDTO;
		}
	}
}
