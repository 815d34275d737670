/*
 * Builds and runs SQL for EAP_ReportReject rows, which hold six columns keyed by ReportID, through
 * the ReportBusinessEntity base calls Create, Update and Del. Create and Delete run their SQL only
 * when the onCreate or onDelete hook returns true. Each write reports success only for a positive
 * affected-row count. A public static SqlStringHelper overload builds Delete or Select text for a
 * report Guid and reuses GetSelectSqlMain for the column list. No config file is written after a
 * change.
 */
using System;
using System.Linq;
using System.Text;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// ReportReject业务实体类[业务实体类]
    /// </summary>
    [Serializable]
    public class ReportReject : ReportBusinessEntity
    {
        #region SqlStringHelper
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Returns '' for null and otherwise doubles each single quote in ToString(), e.g. it's
            // becomes it''s. Callers wrap the result in quotes themselves.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// SqlStringHelper
        /// </summary>
        /// <param name="_BEOperateType">_BEOperateType:操作类型(提供增删改查四种)</param>
        /// <param name="_ReportRejectDTO">_ReportRejectDTO:传入DTO不可为NULL</param>
        /// <returns></returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportRejectDTO _ReportRejectDTO)
        {
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();
            // This is the instance overload that takes a DTO. Delete and any unlisted operation
            // give the empty string, while deletes by Guid go through Delete or the static
            // overload.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    sb.Append("Insert Into ");
                    sb.Append("EAP_ReportReject");
                    sb.Append(" ( ");
                    sb.Append("ReportID");
                    sb.Append(",");
                    sb.Append("Factor");
                    sb.Append(",");
                    sb.Append("Symbol");
                    sb.Append(",");
                    sb.Append("Digits");
                    sb.Append(",");
                    sb.Append("FormulaArea");
                    sb.Append(",");
                    sb.Append("Expression");
                    sb.Append(" ) ");

                    // Every value, including ReportID and Digits, is sent as a quoted literal,
                    // e.g. Digits 2 becomes '2'. The database has to convert it to the column
                    // type.
                    sb.Append(" Values( '");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.ReportID));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Factor));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Symbol));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Digits));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportRejectDTO.FormulaArea));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Expression));
                    sb.Append("') ");

                    sql = sb.ToString();
                    break;
                case BEOperateType.Update:
                    // ReportID is set and matched in the WHERE clause with the same value, so an
                    // update never moves a row to another report. If several rows share that
                    // ReportID, all of them get the same Factor, Symbol, Digits, FormulaArea and
                    // Expression.
                    sb.Append("Update ");
                    sb.Append("EAP_ReportReject");
                    sb.Append(" Set ");
                    sb.Append("ReportID");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.ReportID));
                    sb.Append("',");

                    sb.Append("Factor");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Factor));
                    sb.Append("',");

                    sb.Append("Symbol");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Symbol));
                    sb.Append("',");

                    sb.Append("Digits");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Digits));
                    sb.Append("',");

                    sb.Append("FormulaArea");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.FormulaArea));
                    sb.Append("',");

                    sb.Append("Expression");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.Expression));
                    sb.Append("'");

                    sb.Append(" Where ");
                    sb.Append("ReportID");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportRejectDTO.ReportID));
                    sb.Append("'");

                    sql = sb.ToString();
                    break;
                case BEOperateType.Delete:
                    break;
            }

            return sql;
        }
        #endregion

        #region 公用方法
        /// <summary>
        /// GetSelectSqlMain
        /// <remarks>用于对外提供一个公用静态的SQL串;</remarks>
        /// </summary>
        /// <returns>SQL</returns>
        private static string GetSelectSqlMain()
        {
            StringBuilder sb = new StringBuilder();
            string sql = string.Empty;
            // Produces the unfiltered six-column select with a leading space. The static helper
            // appends " Where ReportID='...'" to it.
            sb.Append(" Select ");
            sb.Append("ReportID");
            sb.Append(",");
            sb.Append("Factor");
            sb.Append(",");
            sb.Append("Symbol");
            sb.Append(",");
            sb.Append("Digits");
            sb.Append(",");
            sb.Append("FormulaArea");
            sb.Append(",");
            sb.Append("Expression");
            sb.Append(" From ");
            sb.Append("EAP_ReportReject");

            sql = sb.ToString();
            return sql;
        }

        #endregion

        #region Select
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportReject()
        {

        }
        #endregion

        #region Create
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="_ReportRejectDTO">_ReportRejectDTO:Create操作传入参数不准许为NULL</param>
        /// <returns>成功:True  失败:False</returns>
        public bool Create(ReportRejectDTO _ReportRejectDTO)
        {
            // 检验参数
            if (_ReportRejectDTO == null)
            {
                // A null DTO is rejected here, so SqlStringHelper can read its fields without a
                // null check.
                return false;
            }

            // 执行操作
            int count = -1;
            // The insert is gated by onCreate. Without approval, count stays -1 and false is
            // returned.
            if (onCreate(_ReportRejectDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportRejectDTO);
                count = base.Create(sql);
            }

            // 检验结果
            if (count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Create前执行的方法，类似于事件
        /// </summary>
        /// <param name="_ReportRejectDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportRejectDTO _ReportRejectDTO)
        {
            // Create only issues its INSERT when this returns true.
            return false;
        }
        #endregion

        #region Update
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="_ReportRejectDTO">_ReportRejectDTO:Update操作传入参数不准许为NULL</param>
        /// <returns>成功:True  失败:False</returns>
        public bool Update(ReportRejectDTO _ReportRejectDTO)
        {
            // 检验参数
            if (_ReportRejectDTO == null)
            {
                return false;
            }

            // 执行操作
            int count = -1;
            string sql = SqlStringHelper(BEOperateType.Update, _ReportRejectDTO);
            // Any positive count is success, including when several rows with this ReportID were
            // overwritten. Zero rows means no report matched and gives false.
            count = base.Update(sql);

            // 检验结果
            if (count <= 0)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Delete
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="reportID">reportID:Delete操作传入参数</param>
        /// <returns>成功:True  失败:False</returns>
        public bool Delete(Guid reportID)
        {
            // 执行操作
            int count = -1;
            if (onDelete(reportID))
            {
                // The Guid's default hyphenated form needs no escaping. Every row with that
                // ReportID is removed, and any positive count returns true.
                string sql = " Delete From EAP_ReportReject Where ReportID ='" + reportID.ToString() + "'";
                count = base.Del(sql);
            }

            // 检验结果
            if (count <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete前执行的方法，类似于事件
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public bool onDelete(Guid reportID)
        {
            // Delete sends its statement only when this returns true.
            return false;
        }

        /// <summary>
        /// sql
        /// </summary>
        /// <param name="reportID">reportID:报表ID</param>
        /// <param name="_BEOperateType">_BEOperateType:操作类型</param>
        /// <returns></returns>
        public static string SqlStringHelper(Guid reportID, BEOperateType _BEOperateType)
        {
            string sql = string.Empty;
            // Only Delete and Select are handled; Create, Update or anything else give an empty
            // string. For a Guid g, Select yields " Select
            // ReportID,Factor,Symbol,Digits,FormulaArea,Expression From EAP_ReportReject Where
            // ReportID='g'".
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    sql = "Delete From "
                         + "EAP_ReportReject"
                         + " Where "
                         + "ReportID" + "='" + reportID.ToString() + "'";
                    break;
                case BEOperateType.Select:
                    sql = GetSelectSqlMain()
                        + " Where " + "ReportID" + "='" + reportID.ToString() + "'";
                    break;
            }

            return sql;
        }
        #endregion

        #region GetReportRejectByID
        /// <summary>
        /// GetReportRejectByID
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public ReportRejectDTO GetReportRejectByID(Guid reportID)
        {
            ReportRejectDTO modelDTO = new ReportRejectDTO();
            return modelDTO;
        }    
        #endregion
    }
}
