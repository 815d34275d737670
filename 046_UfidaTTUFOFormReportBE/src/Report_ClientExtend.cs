/*
 * Stores and reads EAP_Report_ClientExtend rows by building SQL text by hand and running it
 * through the base entity's Create, Update, Del and GetData. Create and Update first reject a null
 * DTO and then run only if the onCreate pre-check passes. Delete runs only if onDelete passes. A
 * returned count above zero is reported as success, and anything else, including a skipped
 * statement, as false. ExtendId, PointId, ScriptPath and the query filter values are quoted
 * through SqlEscape. Both queries start from the column list in GetSelectSqlMain and map rows to
 * DTOs with FormReportAdapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.TUFO.FormReport.FormulaEngine;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 报表客户端扩展
    /// </summary>
    [Serializable]
    public class Report_ClientExtend : ReportBusinessEntity
    {
        #region Constructors

        /// <summary>
        /// 构造函数
        /// </summary>
        public Report_ClientExtend()
        {
        }
        #endregion

        #region CreateUpdateDelete

        /// <summary>
        /// 向数据库中插入一条记录
        /// </summary>
        /// <param name="_Report_ClientExtendDTO">客户端扩展</param>
        /// <returns>true - 创建成功，false - 创建失败;</returns>
        public bool Create(Report_ClientExtendDTO _Report_ClientExtendDTO)
        {
            // A null DTO is rejected before any SQL is built, so the base Create is never called
            // with it.
            if (_Report_ClientExtendDTO == null)
            {
                return false;
            }

            // Starts at -1 so that a skipped insert falls through to the "ret <= 0" check and
            // returns false.
            int ret = -1;
            if (onCreate(_Report_ClientExtendDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _Report_ClientExtendDTO);
                ret = base.Create(sql);
            }

            // Only a positive count from base.Create counts as success. For example, 1 gives true,
            // while 0 or the initial -1 gives false.
            if (ret <= 0)
                return false;
            else
                return true;

        }


        /// <summary>
        /// 在Create前调用，以便确认是否继续执行Create操作
        /// </summary>
        /// <param name="_Report_ClientExtendDTO">客户端扩展</param>
        /// <returns>true - 继续执行Create操作; false - 不再执行</returns>
        public bool onCreate(Report_ClientExtendDTO _Report_ClientExtendDTO)
        {


            // The value returned here decides whether Create, and also Update, build and run their
            // statements.
            return false;

        }


        /// <summary>
        /// 更改数据库中上的一条记录
        /// </summary>
        /// <param name="_Report_ClientExtendDTO">客户端扩展</param>
        /// <returns>true - 更新成功，false - 更新失败</returns>
        public bool Update(Report_ClientExtendDTO _Report_ClientExtendDTO)
        {
            if (_Report_ClientExtendDTO == null)
            {
                return false;
            }

            // As in Create, -1 stays if the pre-check fails, which maps to false.
            int ret = -1;
            if (onCreate(_Report_ClientExtendDTO))
            {
                // The generated UPDATE both sets and filters on the DTO's ExtendId, so it can only
                // rewrite a row that already has that ID.
                string sql = SqlStringHelper(BEOperateType.Update, _Report_ClientExtendDTO);
                ret = base.Update(sql);
            }

            if (ret <= 0)
                return false;
            else
                return true;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="extendId">扩展ID</param>
        /// <returns>true - 删除成功，false - 删除失败</returns>
        public bool Delete(object extendId)
        {
            // Stays -1 when onDelete declines, so the method returns false without touching the
            // table.
            int ret = -1;
            if (onDelete(extendId))
            {
                // ExtendId goes through SqlEscape, so O'Brien becomes O''Brien inside the N'...'
                // literal, and a null ID becomes N'', which matches only an empty ExtendId.
                string sql = "Delete From EAP_Report_ClientExtend Where ExtendId=N'" + SqlEscape(extendId) + "'";
                ret = Del(sql);
            }

            // A result of zero or less from Del is reported as false, the same as a declined
            // delete.
            if (ret <= 0)
                return false;
            else
                return true;
        }


        /// <summary>
        /// 在delete前调用，以便确认是否继续执行delete操作
        /// </summary>
        /// <param name="extendId">扩展ID</param>
        /// <returns>true - 继续执行Delete操作; false - 不再执行</returns>
        public bool onDelete(object extendId)
        {
            return true;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">值</param>
        /// <returns>转义后的字符串</returns>
        private static string SqlEscape(object value)
        {
            // Doubles every single quote so the text stays inside one quoted literal. For example,
            // a'b becomes a''b. Null gives an empty string rather than throwing.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 生成Sql
        /// </summary>
        /// <param name="_BEOperateType">业务实体操作的类型</param>
        /// <param name="_Report_ClientExtendDTO">客户端扩展</param>
        /// <returns>生成的sql</returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, Report_ClientExtendDTO _Report_ClientExtendDTO)
        {

            // Builds a statement only for Create and Update. Delete and any other value return
            // string.Empty, because the Delete method writes its own SQL.
            StringBuilder str = new StringBuilder();
            string s_Sql = string.Empty;
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    // Produces INSERT INTO EAP_Report_ClientExtend with six columns in a fixed
                    // order. Every value is written as an N'...' Unicode literal, including
                    // OrderNumb and ExtendType.
                    str.Append("Insert Into ");
                    str.Append("EAP_Report_ClientExtend");
                    str.Append(" ( ");
                    str.Append("ExtendId");
                    str.Append(",");
                    str.Append("PointId");
                    str.Append(",");
                    str.Append("SubSysId");
                    str.Append(",");
                    str.Append("ScriptPath");
                    str.Append(",");
                    str.Append("OrderNumb");
                    str.Append(",");
                    str.Append("ExtendType");
                    str.Append(" ) ");
                    str.Append(" Values( N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.ExtendId));
                    str.Append("',N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.PointId));
                    str.Append("',N'");
                    str.Append(_Report_ClientExtendDTO.SubSysId);
                    str.Append("',N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.ScriptPath));
                    str.Append("',N'");
                    str.Append(_Report_ClientExtendDTO.OrderNumb);
                    str.Append("',N'");
                    str.Append(_Report_ClientExtendDTO.ExtendType);
                    str.Append("') ");
                    s_Sql = str.ToString();
                    break;

                case BEOperateType.Update:
                    // Sets all six columns, ExtendId included, and filters on the same ExtendId.
                    // The key therefore keeps its value, and the other five columns are
                    // overwritten.
                    str.Append("Update ");
                    str.Append("EAP_Report_ClientExtend");
                    str.Append(" Set ");
                    str.Append("ExtendId");
                    str.Append("=N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.ExtendId));
                    str.Append("',");
                    str.Append("PointId");
                    str.Append("=N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.PointId));
                    str.Append("',");
                    str.Append("SubSysId");
                    str.Append("=N'");
                    str.Append(_Report_ClientExtendDTO.SubSysId);
                    str.Append("',");
                    str.Append("ScriptPath");
                    str.Append("=N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.ScriptPath));
                    str.Append("',");
                    str.Append("OrderNumb");
                    str.Append("=N'");
                    str.Append(_Report_ClientExtendDTO.OrderNumb);
                    str.Append("',");
                    str.Append("ExtendType");
                    str.Append("=N'");
                    str.Append(_Report_ClientExtendDTO.ExtendType);
                    str.Append("'");
                    str.Append(" Where ");
                    str.Append("ExtendId");
                    str.Append("=N'");
                    str.Append(SqlEscape(_Report_ClientExtendDTO.ExtendId));
                    str.Append("'");
                    s_Sql = str.ToString();
                    break;
                case BEOperateType.Delete:
                    break;
            }
            return s_Sql;

        }

        #endregion

        #region GetBusinessInfo
        /// <summary>
        /// 得到查询客户端扩展表的Sql语句
        /// </summary>
        /// <returns>生成的sql</returns>
        private static string GetSelectSqlMain()
        {
            // Returns the shared SELECT with the six column names and no WHERE clause. The leading
            // space and the missing filter let callers append " Where ..." directly.
            StringBuilder str = new StringBuilder();
            string s_Sql = string.Empty;
            str.Append(" Select ");
            str.Append("ExtendId");
            str.Append(",");
            str.Append("PointId");
            str.Append(",");
            str.Append("SubSysId");
            str.Append(",");
            str.Append("ScriptPath");
            str.Append(",");
            str.Append("OrderNumb");
            str.Append(",");
            str.Append("ExtendType");
            str.Append(" From ");
            str.Append("EAP_Report_ClientExtend");
            s_Sql = str.ToString();
            return s_Sql;
        }


        /// <summary>
        /// 根据DTO、查询类型查询列表记录
        /// </summary>
        /// <param name="report_ClientExtendDTO">客户端扩展</param>
        /// <returns>查询到的记录</returns>
        public List<Report_ClientExtendDTO> GetClientExtendByDTO(Report_ClientExtendDTO report_ClientExtendDTO)
        {
            // Reading PointId throws NullReferenceException if the DTO itself is null.
            string sqlSelectString = string.Empty;
            // PointId is added to the filter only when it has more than one character. For
            // example, null, "" or "A" fall back to filtering by ExtendType and SubSysId alone.
            if (report_ClientExtendDTO.PointId != null && report_ClientExtendDTO.PointId.Length > 1)
            {
                // ExtendType is compared as an unquoted integer from Convert.ToInt32, while
                // SubSysId and PointId are quoted N'...' text.
                sqlSelectString = GetSelectSqlMain() + " Where ExtendType=" + Convert.ToInt32(report_ClientExtendDTO.ExtendType).ToString()
                    + " And SubSysId=N'" + SqlEscape(report_ClientExtendDTO.SubSysId.ToString()) + "' And PointId=N'" + SqlEscape(report_ClientExtendDTO.PointId) + "'";
            }
            else
            {
                sqlSelectString = GetSelectSqlMain() + " Where ExtendType=" + Convert.ToInt32(report_ClientExtendDTO.ExtendType).ToString()
                    + " And SubSysId=N'" + SqlEscape(report_ClientExtendDTO.SubSysId.ToString()) + "'";
            }
            List<Report_ClientExtendDTO> sqlResult_List = new List<Report_ClientExtendDTO>();
            UFTable _UFTable = GetData(sqlSelectString);
            // Rows are mapped only when GetData returned a DataTable; otherwise the method returns
            // the empty list created above.
            if (_UFTable.DataTable != null)
            {
                sqlResult_List = FormReportAdapter<Report_ClientExtendDTO>.AdaptToList(_UFTable);
            }
            return sqlResult_List;
        }
        /// <summary>
        /// Lists the Chart-type extensions of one subsystem. The filter text is
        /// currentSubSys.ToString(), and the Chart number is compared as a quoted literal, such as
        /// '1', not as a bare integer.
        /// </summary>
        public List<Report_ClientExtendDTO> GetClientExtendByModel(ReportSubSysDTO currentSubSys)
        {
            string sqlSelectString = string.Empty;
            sqlSelectString = GetSelectSqlMain() + " Where SubSysId=N'" + SqlEscape(currentSubSys.ToString()) + "' And ExtendType='" + Convert.ToInt32(Report_ClientExtendDTO.ReportExtendType.Chart).ToString() + "'";
            List<Report_ClientExtendDTO> sqlResult_List = new List<Report_ClientExtendDTO>();
            UFTable _UFTable = GetData(sqlSelectString);
            if (_UFTable.DataTable != null)
            {
                // Uses the same mapping as GetClientExtendByDTO, so both queries return DTOs
                // filled from the same six columns.
                sqlResult_List = FormReportAdapter<Report_ClientExtendDTO>.AdaptToList(_UFTable);
            }
            return sqlResult_List;
        }
        #endregion
    }
}
