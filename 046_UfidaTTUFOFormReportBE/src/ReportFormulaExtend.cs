/*
 * Reads and writes rows of the EAP_ReportFormulaExtend table. Each row links an extend ID to a
 * subsystem, a point ID and an extend type. Create, Update and Delete each call a gate method
 * (onCreate or onDelete) first. They build literal SQL only when the gate returns true, run it
 * through the base entity's Create, Update or Del, and report success only when the affected count
 * is above zero. The two query methods share one SELECT of the four columns and map the result to
 * DTO lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.FormReport.DTO;

namespace Ufida.T.TUFO.FormReport.BE
{
    [Serializable]
    public class ReportFormulaExtend : ReportBusinessEntity
    {
        #region //构造函数
        public ReportFormulaExtend()
        { }
        #endregion

        #region //公开方法

        #region //增加函数扩展配置
        /// <summary>
        /// Returns false for a null DTO without touching the database. Otherwise iRet starts at -1
        /// and changes only if the insert runs, so any path that skips the insert also gives false.
        /// </summary>
        public bool Create(ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            if (_ReportFormulaExtendDTO == null)
                return false;

            int iRet = -1;
            if (onCreate(_ReportFormulaExtendDTO))
            {
                string strSql = SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportFormulaExtendDTO);
                iRet = base.Create(strSql);
            }
            if (iRet <= 0) return false;
            else return true;
        }
        /// <summary>
        /// Gate for both Create and Update: the SQL text is built and run only when this returns
        /// true.
        /// </summary>
        public bool onCreate(ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            return false;
        }
        #endregion

        #region //更新函数扩展配置
        /// <summary>
        /// Uses the same onCreate gate as Create. The UPDATE it builds is keyed on the DTO's
        /// ExtendId, so the row to change must already carry that ID.
        /// </summary>
        public bool Update(ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            if (_ReportFormulaExtendDTO == null)
                return false;

            int iRet = -1;
            if (onCreate(_ReportFormulaExtendDTO))
            {
                string strSql = SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportFormulaExtendDTO);
                iRet = base.Update(strSql);
            }

            if (iRet <= 0) return false;
            else return true;
        }
        #endregion

        #region //删除函数扩展配置
        /// <summary>
        /// extendId is turned to text, quote-escaped and embedded in the WHERE clause as an N'...'
        /// literal. ToString is called on it directly, so it must not be null.
        /// </summary>
        public bool Delete(object extendId)
        {
            int iRet = -1;
            if (onDelete(extendId))
            {
                string s = "Delete From EAP_ReportFormulaExtend Where ExtendId=N'" + EscapeSqlValue(extendId.ToString()) + "'";
                iRet = Del(s);
            }

            if (iRet <= 0) return false;
            else return true;
        }
        /// <summary>
        /// Gate for Delete: the DELETE statement is built and run only when this returns true.
        /// </summary>
        public bool onDelete(object extendId)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. Null stays null, and Append then adds nothing.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            if (value == null)
                return null;
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Builds the INSERT or UPDATE text for one DTO. Any other operation type, Delete included,
        /// leaves the builder unused and returns string.Empty.
        /// </summary>
        private string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportFormulaExtendDTO _ReportFormulaExtendDTO)
        {
            string strReturn = string.Empty;
            StringBuilder strSql = new StringBuilder();
            switch (_BEOperateType)
            {
                case ReportBusinessEntity.BEOperateType.Create:
                    strSql.Append("Insert Into ");
                    strSql.Append("EAP_ReportFormulaExtend");
                    strSql.Append(" ( ");
                    strSql.Append("ExtendId");
                    strSql.Append(","); 
                    strSql.Append("SubSysID"); 
                    strSql.Append(","); 
                    strSql.Append("PointId"); 
                    strSql.Append(","); 
                    strSql.Append("ExtendType");
                    strSql.Append(" ) ");
                    // Values follow the order of the column list above (ExtendId, SubSysID,
                    // PointId, ExtendType), each written as an N'...' Unicode literal.
                    strSql.Append(" Values( "); 
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.ExtendId));
                    strSql.Append("',"); 
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.SubSysID));
                    strSql.Append("',");
                     
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.PointId));
                    strSql.Append("',");
                     
                    strSql.Append("N'");
                    strSql.Append(_ReportFormulaExtendDTO.ExtendType);
                    strSql.Append("') ");

                    strReturn = strSql.ToString();
                    break;
                case ReportBusinessEntity.BEOperateType.Update:

                    // ExtendId is both set and used as the key with the same value, so this
                    // statement cannot move a row to a new ID. Only SubSysID, PointId and
                    // ExtendType take new values.
                    strSql.Append("Update ");
                    strSql.Append("EAP_ReportFormulaExtend");
                    strSql.Append(" Set "); 
                    strSql.Append("ExtendId");
                    strSql.Append("='"); 
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.ExtendId));
                    strSql.Append("',"); 
                    strSql.Append("SubSysID");
                    strSql.Append("='");
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.SubSysID));
                    strSql.Append("',");
                    strSql.Append("PointId");
                    strSql.Append("='");
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.PointId));
                    strSql.Append("',");
                    strSql.Append("ExtendType");
                    strSql.Append("='");
                    strSql.Append(_ReportFormulaExtendDTO.ExtendType);
                    strSql.Append("'");
                    strSql.Append(" Where ");
                    strSql.Append("ExtendId");
                    strSql.Append("=N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaExtendDTO.ExtendId));
                    strSql.Append("'");

                    strReturn = strSql.ToString();
                    break;
                case ReportBusinessEntity.BEOperateType.Delete:
                    break;
            }

            return strReturn;
        }
        //SQL 拼写
        private static string GetSelectSqlMain()
        {
            // Shared SELECT of the four columns with no WHERE clause. Callers append their own
            // filter after the table name.
            string strReturn = string.Empty;

            StringBuilder strSql = new StringBuilder();
            strSql.Append(" Select ");
            strSql.Append("ExtendId");
            strSql.Append(",");
            strSql.Append("SubSysID");
            strSql.Append(",");
            strSql.Append("PointId");
            strSql.Append(",");
            strSql.Append("ExtendType");
            strSql.Append(" From ");
            strSql.Append("EAP_ReportFormulaExtend");
            return strSql.ToString();
        }

        /// <summary>
        /// Filters on the subsystem value's ToString text. When GetData yields no DataTable, the
        /// empty list created first is returned rather than null.
        /// </summary>
        public List<ReportFormulaExtendDTO> GetFormulaExtendBySubSys(ReportSubSysDTO subSysId)
        {
            string strSql = GetSelectSqlMain() + " Where SubSysID=N'" + subSysId.ToString()+"'";

            List<ReportFormulaExtendDTO> returnList = new List<ReportFormulaExtendDTO>();
            UFTable tab = GetData(strSql);
            if (tab.DataTable != null)
            {
                returnList = FormReportAdapter<ReportFormulaExtendDTO>.AdaptToList(tab);
            }
            return returnList;
        }

        /// <summary>
        /// Returns every row of the table unfiltered, or an empty list when GetData gives no
        /// DataTable.
        /// </summary>
        public List<ReportFormulaExtendDTO> GetAllFormulaExtend()
        {
            string strSql = GetSelectSqlMain();

            List<ReportFormulaExtendDTO> returnList = new List<ReportFormulaExtendDTO>();
            UFTable tab = GetData(strSql);
            if (tab.DataTable != null)
            {
                returnList = FormReportAdapter<ReportFormulaExtendDTO>.AdaptToList(tab);
            }
            return returnList;
        }
        #endregion

    }
}
