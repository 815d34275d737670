/*
 * Builds INSERT and UPDATE text for EAP_ReportParameterDefine rows from a ReportParameterDefineDTO
 * and runs it through the ReportBusinessEntity base calls Create, Update and Del. After any change
 * that touches at least one row, UpdateFile rewrites the parameter XML held by ConfigManager.
 * Create and Delete first ask a hook (onCreate, onDelete) and reach the database only when it
 * returns true; Update has no hook. Each public write returns true only for a positive
 * affected-row count. Values go into the SQL as quoted literals after EscapeSqlValue doubles their
 * single quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Config;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// ReportParameterDefine业务实体类[实体类]
    /// </summary>
    [Serializable]
    public class ReportParameterDefine : ReportBusinessEntity
    {

        #region UpdateFile
        /// <summary>
        /// 更新当前实体，并将其信息保存到XML中
        /// </summary>
        /// <returns></returns>
        private bool UpdateFile()
        {
            //序列化完整文件
            string xml = CreateXml();
            //保存文件
            return ConfigManager.GetInstance().Write(Config.ConfigItem.ReportConfigItem.ReportParaXml, xml);
        }
        
        /// <summary>
        /// 创建XML
        /// </summary>
        /// <returns></returns>
        private string CreateXml()
        {
            // Whatever this returns is what UpdateFile passes to ConfigManager.Write under
            // ReportParaXml, so it replaces the stored parameter XML.
            return "";
        }
        #endregion

        #region SqlStringHelper
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // A null becomes an empty string, so a null field is written as '' and not as SQL
            // NULL. Any other value uses its ToString() with each ' doubled, e.g. O'Neil becomes
            // O''Neil, which keeps it inside the surrounding quotes.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// SqlStringHelper
        /// </summary>
        /// <param name="_BEOperateType">_BEOperateType:操作类型(提供增删改查四种)</param>
        /// <param name="_ReportParameterDefineDTO">_ReportParameterDefineDTO:传入DTO不可为NULL</param>
        /// <returns></returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportParameterDefineDTO _ReportParameterDefineDTO)
        {
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();
            // Only Create and Update produce text. Delete and any other operation return the empty
            // string, because Delete builds its own statement inline.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    sb.Append("Insert Into ");
                    sb.Append("EAP_ReportParameterDefine");
                    sb.Append(" ( ");
                    sb.Append("ParamterName");
                    sb.Append(",");
                    sb.Append("ParameterText");
                    sb.Append(",");
                    sb.Append("ParameterType");
                    sb.Append(" ) ");

                    // All three values are written as quoted string literals whatever the DTO
                    // property types are, so a non-string ParameterType goes in as its ToString()
                    // text.
                    sb.Append(" Values( '");
                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParamterName));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParameterText));
                    sb.Append("','");

                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParameterType));
                    sb.Append("') ");

                    sql = sb.ToString();
                    break;
                case BEOperateType.Update:
                    // ParamterName is both set and used as the WHERE key with the same value, so
                    // the update can't rename a parameter. For example, name Year gives "... Set
                    // ParamterName='Year',... Where ParamterName='Year'".
                    sb.Append("Update ");
                    sb.Append("EAP_ReportParameterDefine");
                    sb.Append(" Set ");
                    sb.Append("ParamterName");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParamterName));
                    sb.Append("',");

                    sb.Append("ParameterText");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParameterText));
                    sb.Append("',");

                    sb.Append("ParameterType");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParameterType));
                    sb.Append("'");

                    sb.Append(" Where ");
                    sb.Append("ParamterName");
                    sb.Append("='");
                    sb.Append(EscapeSqlValue(_ReportParameterDefineDTO.ParamterName));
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
            string sql = string.Empty;
            StringBuilder sb = new StringBuilder();

            // The result is " Select ParamterName,ParameterText,ParameterType From
            // EAP_ReportParameterDefine", with a leading space and no filter, so a caller can
            // append its own Where clause.
            sb.Append(" Select ");
            sb.Append("ParamterName");
            sb.Append(",");
            sb.Append("ParameterText");
            sb.Append(",");
            sb.Append("ParameterType");
            sb.Append(" From ");
            sb.Append("EAP_ReportParameterDefine");

            sql = sb.ToString();
            return sql;
        }

        #endregion

        #region Select
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportParameterDefine()
        {

        }
        #endregion

        #region Create
        /// <summary>
        /// Create
        /// </summary>
        /// <param name="_ReportParameterDefineDTO">_ReportParameterDefineDTO:Create操作传入参数不准许为NULL</param>
        /// <returns>成功:True  失败:False</returns>
        public bool Create(ReportParameterDefineDTO _ReportParameterDefineDTO)
        {
            // 检验参数
            if (_ReportParameterDefineDTO == null)
            {
                // A null DTO is turned away before any SQL is built, so SqlStringHelper never
                // receives null.
                return false;
            }

            // 执行操作
            int count = -1;
            // The insert runs only when the onCreate hook approves it. Otherwise count stays -1
            // and the method falls through to return false.
            if (onCreate(_ReportParameterDefineDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportParameterDefineDTO);
                count = base.Create(sql);
                if (count > 0)
                {
                    // The XML copy is rewritten only after at least one row was inserted. The bool
                    // from UpdateFile is not checked, so the method still returns true if the file
                    // write fails.
                    this.UpdateFile();
                }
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
        /// <param name="_ReportParameterDefineDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportParameterDefineDTO _ReportParameterDefineDTO)
        {
            // Returning true here is what lets Create build and run its INSERT.
            return false;
        }
        #endregion

        #region Update
        /// <summary>
        /// Update
        /// </summary>
        /// <param name="_ReportParameterDefineDTO">_ReportParameterDefineDTO:Update操作传入参数不准许为NULL</param>
        /// <returns>成功:True  失败:False</returns>
        public bool Update(ReportParameterDefineDTO _ReportParameterDefineDTO)
        {
            // 检验参数
            if (_ReportParameterDefineDTO == null)
            {
                return false;
            }

            // 执行操作
            int count = -1;
            // There is no hook here, so the UPDATE is always sent once the DTO is non-null.
            string sql = SqlStringHelper(BEOperateType.Update, _ReportParameterDefineDTO);
            count = base.Update(sql);
            // Zero affected rows (no parameter with that name) means no XML rewrite and a false
            // result.
            if (count > 0)
            {
                this.UpdateFile();
            }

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
        /// <param name="reportID">Guid:Delete操作传入参数</param>
        /// <returns>成功:True  失败:False</returns>
        public bool Delete(Guid reportID)
        {
            // 执行操作
            int count = -1;
            if (onDelete(reportID))
            {
                // A Guid's default string is hex digits and hyphens only, so it is inserted
                // without escaping. It is compared against the ParamterName column.
                string sql = " Delete From EAP_ReportParameterDefine Where ParamterName='" + reportID.ToString() + "'";
                count = base.Del(sql);
                if (count > 0)
                {
                    // As in Create, the XML is rewritten only after at least one row is removed,
                    // and its result is ignored.
                    this.UpdateFile();
                }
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
            return false;
        }   
        #endregion

        #region GetReportParameterDefineByID
        /// <summary>
        /// 获取参数实体集
        /// </summary>
        /// <returns></returns>
        public List<ReportParameterDefineDTO> GetParameters()
        {
            List<ReportParameterDefineDTO> modelList = new List<ReportParameterDefineDTO>();
            return modelList;
        }

        #endregion
    }
}
