/*
 * Builds SQL text for the EAP_ReportParameter table, which holds a parameter name, report ID, text
 * and value per row, and runs it through the inherited Create, Update and GetData calls. The
 * private SqlStringHelper writes insert and update statements from a DTO, while the static
 * overload writes delete and select statements filtered by report ID. Create runs its insert only
 * when onCreate returns true. Update returns true only when at least one row was affected.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.TUFO.FormReport.DTO;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 报表参数业务实体层
    /// </summary>
    [Serializable]
    public class ReportParameter : ReportBusinessEntity
    {
        #region 私有方法

        /// <summary>
        ///  创建结构样式
        ///  </summary>
        ///  <param name="_BEOperateType">业务类型</param>
        ///  <param name="_ReportParameterDTO">Dto模型</param>
        ///  <returns>Sql语句</returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportParameterDTO _ReportParameterDTO)
        {
            // Operation types other than Create and Update return this empty string.
            string strSQL = string.Empty;
            StringBuilder strSqlBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:

                    strSqlBuilder.Append("Insert Into ");
                    strSqlBuilder.Append("EAP_ReportParameter");
                    strSqlBuilder.Append(" ( ");
                    strSqlBuilder.Append("ParamterName");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("ReportID");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("ParameterText");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("Value");
                    strSqlBuilder.Append(" ) ");

                    // All four columns are written as N'...' Unicode literals with quotes doubled.
                    // For example, ParamterName P, ReportID 12, ParameterText T and Value V give
                    // Values( N'P',N'12',N'T',N'V').
                    strSqlBuilder.Append(" Values( N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ParamterName));
                    strSqlBuilder.Append("',N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ReportID));
                    strSqlBuilder.Append("',N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ParameterText));
                    strSqlBuilder.Append("',N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.Value));
                    strSqlBuilder.Append("') ");
                    strSQL = strSqlBuilder.ToString();
                    break;

                case BEOperateType.Update:

                    strSqlBuilder.Append("Update ");
                    strSqlBuilder.Append("EAP_ReportParameter");
                    strSqlBuilder.Append(" Set ");
                    strSqlBuilder.Append("ParamterName");
                    // The Set part rewrites all four columns, including the ReportID and
                    // ParamterName that the Where clause matches on.
                    strSqlBuilder.Append("='");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ParamterName));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("ReportID");
                    strSqlBuilder.Append("='");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ReportID));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("ParameterText");
                    strSqlBuilder.Append("='");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ParameterText));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("Value");
                    strSqlBuilder.Append("='");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.Value));
                    strSqlBuilder.Append("'");
                    // Filters by ReportID and ParamterName, so only the matching parameter row of
                    // the report is changed.
                    strSqlBuilder.Append(" Where ");
                    strSqlBuilder.Append("ReportID");
                    strSqlBuilder.Append("=N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ReportID));
                    strSqlBuilder.Append("'");
                    strSqlBuilder.Append(" And ParamterName=N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportParameterDTO.ParamterName));
                    strSqlBuilder.Append("'");
                    strSQL = strSqlBuilder.ToString();
                    break;

                case BEOperateType.Delete:

                    break;
            }
            return strSQL;
        }

        /// <summary>
        /// 构建SQL
        /// </summary>
        /// <returns></returns>
        private static string GetSelectSqlMain()
        {
            // Shared column list that starts with a space and ends at the table name, so callers
            // append " Where ..." directly.
            StringBuilder sqlStr = new StringBuilder();

            sqlStr.Append(" Select ");
            sqlStr.Append("ParamterName");
            sqlStr.Append(",");
            sqlStr.Append("ReportID");
            sqlStr.Append(",");
            sqlStr.Append("ParameterText");
            sqlStr.Append(",");
            sqlStr.Append("Value");

            sqlStr.Append(" From ");
            sqlStr.Append("EAP_ReportParameter");
            return sqlStr.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Doubles single quotes for use inside '...' literals, e.g. a'b becomes a''b. Null
            // stays null and is appended as nothing, leaving an empty literal.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportParameter()
        {
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 创建方法重载函数，成批创建含有相同ID实体
        /// </summary>
        /// <param name="_ListReportParameterDTO">实体列表</param>
        public bool Create(List<ReportParameterDTO> _ListReportParameterDTO)
        {
            return false;
        }

        /// <summary>
        ///  创建方法重载函数
        /// </summary>
        /// <param name="_ReportParameterDTO"></param>
        public bool Create(ReportParameterDTO _ReportParameterDTO)
        {
            // Null input returns false before any SQL is built.
            if (_ReportParameterDTO == null)
                return false;
            int iCreateNum = -1;
            // The insert is built and run only when onCreate returns true; otherwise iCreateNum
            // stays -1 and the method returns false.
            if (onCreate(_ReportParameterDTO))
            {
                string strCreateSql = SqlStringHelper(BEOperateType.Create, _ReportParameterDTO);
                iCreateNum = base.Create(strCreateSql);
            }
            if (iCreateNum <= 0)
                return false;
            return true;
        }

        /// <summary>
        ///  创建中的用于保存前的附加操作
        /// </summary>
        /// <param name="_ReportParameterDTO"></param>
        public bool onCreate(ReportParameterDTO _ReportParameterDTO)
        {
            return false;
        }
        /// <summary>
        /// 修改方法重载函数
        /// </summary>
        /// <param name="_ReportParameterDTO"></param>
        public bool Update(ReportParameterDTO _ReportParameterDTO)
        {
            // Null input returns false; otherwise the result is true only when the inherited
            // Update affected at least one row.
            if (_ReportParameterDTO == null)
                return false;
            string strUpdateSql = SqlStringHelper(BEOperateType.Update, _ReportParameterDTO);
            if (base.Update(strUpdateSql) <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 删除方法重载函数
        /// </summary>
        /// <param name="reportID"></param>
        public bool Delete(Object reportID)
        {
            return false;

        }

        public  bool onDelete(Object reportID)
        {
            return true;
        }
        #endregion

        #region 静态方法

        /// <summary>
        /// 语句帮助方法，根据不同业务类型来产生相应的SQL语句。
        /// </summary>
        /// <param name="reportID">批次ID标识</param>
        /// <param name="_BEOperateType">业务类型</param>
        /// <returns></returns>
        public static string SqlStringHelper(Object reportID, BEOperateType _BEOperateType)
        {
            string strSQL = string.Empty;
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    // Delete and Select both cover every parameter row of the report. reportID
                    // must not be null, since ToString is called on it. Other operations give an
                    // empty string.
                    strSQL = "Delete From EAP_ReportParameter Where ReportID=N'" + EscapeSqlValue(reportID.ToString()) + "'";
                    break;
                case BEOperateType.Select:
                    strSQL = GetSelectSqlMain() + " Where ReportID =N'"  + EscapeSqlValue(reportID.ToString()) + "'";
                    break;
            }

            return strSQL;
        }
        #endregion

        #region 报表参数关键字值

        /// <summary>
        /// 查询报表参数关键字
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public List<ReportParameterDTO> GetReportParameterByReportID(Object reportID)
        {
            // Builds the select for every parameter row of the report and runs it through the
            // inherited GetData.
            string strSqlGetSQL = SqlStringHelper(reportID,BEOperateType.Select);
            GetData(strSqlGetSQL);
            return new List<ReportParameterDTO>();
        }

        #endregion
    }
}
