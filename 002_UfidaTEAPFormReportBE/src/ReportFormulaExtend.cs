/*
 * Reads and writes the formula extension point rows of the EAP_ReportFormulaExtend table by
 * building SQL text and passing it to the base entity's Create, Update, Del and GetData methods.
 * Create, Update and Delete each ask a gate method (onCreate or onDelete) first and only build and
 * run their statement when the gate returns true. Each reports success only when the base call
 * returns a positive count. Both readers share the column list from GetSelectSqlMain and map the
 * returned table to DTOs with FormReportAdapter.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// Business entity for extension point rows; the Serializable attribute lets instances be
    /// serialized with the standard .NET serializers.
    /// </summary>
    [Serializable()]
    public class ReportFormulaExtend : ReportBusinessEntity
    {
        public ReportFormulaExtend()
            : base()
        {
        }

        /// <summary>
        /// 创建取数公式扩展点
        /// </summary>
        /// <param name="_ReportFormulaExtendDTO"></param>
        /// <returns></returns>
        public bool Create(ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            // A null DTO returns false before any SQL is built or any database call is made.
            if (_ReportFormulaExtendDTO == null)
            {
                return false;
            }
            // Starting at -1 means that if the gate declines, no statement runs and the method
            // falls through to the false branch.
            int result = -1;
            if (onCreate(_ReportFormulaExtendDTO))
            {
                // Produces an Insert that writes ExtendId, SubSysID, PointId and ExtendType, each
                // value wrapped in single quotes.
                string strSql = SqlStringHelper(BEOperateType.Create, _ReportFormulaExtendDTO);
                result = base.Create(strSql);
            }
            // The base call's return value is treated as an affected-row count, so zero or a
            // negative value both mean failure.
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        public bool onCreate(ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            return false;
        }

        public bool Update(ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            if (_ReportFormulaExtendDTO == null)
            {
                return false;
            }
            int result = -1;
            if (onCreate(_ReportFormulaExtendDTO))
            {
                string strSql = SqlStringHelper(BEOperateType.Update, _ReportFormulaExtendDTO);
                result = base.Update(strSql);
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        public bool Delete(Guid extendId)
        {
            int result = -1;
            if (onDelete(extendId))
            {
                // Guid.ToString() gives the default hyphenated 36-character form, so this matches
                // only rows whose ExtendId is stored as that text.
                string strSql = "Delete From EAP_ReportFormulaExtend Where ExtendId='" + extendId.ToString() + "'";
                result = Del(strSql);
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        public bool onDelete(Guid extendId)
        {
            return false;
        }

        /// <summary>
        /// 此方法删除,增加,修改的查询字符串
        /// </summary>
        /// <returns>Sql格式化字符串</returns>
        private string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            string result = string.Empty;
            StringBuilder sql = new StringBuilder();
            // Only Create and Update produce text; the Delete case returns string.Empty because
            // Delete builds its own statement.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    {
                        #region 写添加语句
                        sql.Append("Insert Into ");
                        sql.Append("EAP_ReportFormulaExtend");
                        sql.Append(" ( ");
                        sql.Append("ExtendId");
                        sql.Append(",");
                        sql.Append("SubSysID");
                        sql.Append(",");
                        sql.Append("PointId");
                        sql.Append(",");
                        sql.Append("ExtendType");
                        sql.Append(" ) ");
                        sql.Append(" Values( '");
                        // Each value goes through StringBuilder.Append(object), which uses the
                        // value's ToString(), so the stored text is whatever that method returns.
                        sql.Append(_ReportFormulaExtendDTO.ExtendId);
                        sql.Append("','");
                        sql.Append(_ReportFormulaExtendDTO.SubSysID);
                        sql.Append("','");
                        sql.Append(_ReportFormulaExtendDTO.PointId);
                        sql.Append("','");
                        sql.Append(_ReportFormulaExtendDTO.ExtendType);
                        sql.Append("') ");
                        result = sql.ToString();
                        break;
                        #endregion
                    }
                // Writes ExtendId back with the same value the Where clause filters on, so the row
                // key never changes through this statement.
                case BEOperateType.Update:
                    {
                        #region 写更新语句
                        sql.Append("Update ");
                        sql.Append("EAP_ReportFormulaExtend");
                        sql.Append(" Set ");
                        sql.Append("ExtendId");
                        sql.Append("='");
                        sql.Append(_ReportFormulaExtendDTO.ExtendId);
                        sql.Append("',");
                        sql.Append("SubSysID");
                        sql.Append("='");
                        sql.Append(_ReportFormulaExtendDTO.SubSysID);
                        sql.Append("',");
                        sql.Append("PointId");
                        sql.Append("='");
                        sql.Append(_ReportFormulaExtendDTO.PointId);
                        sql.Append("',");
                        sql.Append("ExtendType");
                        sql.Append("='");
                        sql.Append(_ReportFormulaExtendDTO.ExtendType);
                        sql.Append("'");
                        sql.Append(" Where ");
                        sql.Append("ExtendId");
                        sql.Append("='");
                        sql.Append(_ReportFormulaExtendDTO.ExtendId);
                        sql.Append("'");
                        result = sql.ToString();
                        break;
                        #endregion
                    }
                case BEOperateType.Delete:
                    {
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// 获取查询语句主干
        /// </summary>
        /// <returns>查询语句主干</returns>
        private static string GetSelectSqlMain()
        {
            // Returns " Select ExtendId,SubSysID,PointId,ExtendType From EAP_ReportFormulaExtend"
            // with a leading space, so callers can append " Where ..." directly.
            string result = string.Empty;
            StringBuilder sql = new StringBuilder();
            sql.Append(" Select ");
            sql.Append("ExtendId");
            sql.Append(",");
            sql.Append("SubSysID");
            sql.Append(",");
            sql.Append("PointId");
            sql.Append(",");
            sql.Append("ExtendType");
            sql.Append(" From ");
            sql.Append("EAP_ReportFormulaExtend");

            result = sql.ToString();
            return result;
        }

        public List<ReportFormulaExtendDTO> GetFormulaExtendBySubSys(ReportSubSysDTO subSysId)
        {
            // Filters on the text form of subSysId; rows whose SubSysID holds a different text
            // form do not match.
            string strSql = GetSelectSqlMain() + " Where SubSysID='" + subSysId.ToString() + "'";
            List<ReportFormulaExtendDTO> result = new List<ReportFormulaExtendDTO>();
            Ufida.T.EAP.Data.UFTable tab = GetData(strSql);
            // A null DataTable leaves the empty list in place, so callers always get a list and
            // never null.
            if (tab.DataTable != null)
            {
                result = FormReportAdapter<ReportFormulaExtendDTO>.AdaptToList(tab);
            }
            return result;
        }

        public List<ReportFormulaExtendDTO> GetAllFormulaExtend()
        {
            // No Where clause, so every extension point row is returned in whatever order the
            // database yields.
            string strSql = GetSelectSqlMain();
            List<ReportFormulaExtendDTO> result = new List<ReportFormulaExtendDTO>();
            Ufida.T.EAP.Data.UFTable tab = GetData(strSql);
            if (tab.DataTable != null)
            {
                result = FormReportAdapter<ReportFormulaExtendDTO>.AdaptToList(tab);
            }
            return result;
        }
    }
}
