/*
 * Stores formula checks for report templates in EAP_ReportFormulaCheck, each row tied to a
 * TemplateID and tagged with a CheckType of either the base or the high kind. The public create
 * methods stamp the CheckType and pass the DTO to the private Create, which builds an Insert
 * through the instance SqlStringHelper and reports success by affected row count. Reads select by
 * template and check type through GetLevelData; deletes work either for a whole template or for
 * one check ID. No cache is involved, so every call goes to the database.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Config;
using Ufida.T.EAP.FormReport.FormulaEngine;

namespace Ufida.T.EAP.FormReport.BE
{
   
    [Serializable]
    public class ReportFormulaCheck : ReportBusinessEntity
    {
        #region boolean oper
        /// <summary>
        /// Within this class it is reached only through CreateBaseFormulaCheck and
        /// CreateHeighFormulaCheck, which set CheckType first.
        /// </summary>
        private bool Create(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            if (_ReportFormulaCheckDTO == null) { return false; }

            int iCreateResult = -1;
            // onCreate here always returns true, so every non-null DTO reaches the Insert; success
            // means base.Create reported at least one affected row.
            if (onCreate(_ReportFormulaCheckDTO))
            {
                string sql=this.SqlStringHelper(BEOperateType.Create, _ReportFormulaCheckDTO);
                iCreateResult = base.Create(sql);
            }
            if (iCreateResult <= 0) { return false; }

            return true;
        }
        #endregion

        #region

        #region "SqlStringHelper"

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value">要写入SQL的值</param>
        /// <returns>转义后的字符串</returns>
        private static string EscapeSql(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Static builder keyed by template id: Delete removes every check of the template and
        /// Select returns them all; any other operation yields an empty string.
        /// </summary>
        public static string SqlStringHelper( Guid ID,BEOperateType _BEOperateType)
        {
            string sql = string.Empty;
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    sql =  "Delete From EAP_ReportFormulaCheck Where TemplateID='" + ID + "'";
                    break;
                case BEOperateType.Select:

                    // This class's GetSelectSqlMain ends after the table name with no Where, so
                    // the Where is added here.
                    sql = GetSelectSqlMain() + " Where TemplateID='" + ID + "'";
                    break;
                default:
                    break;
            }
            return sql;
        }

        /// <summary>
        /// 创建、修改、删除语句
        /// </summary>
        /// <param name="_BEOperateType">执行的操作：创建、修改、删除</param>
        /// <param name="_ReportFormulaCheckDTO">传入的参数化实体类型:_ReportFormulaCheckDTO</param>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            string sql = string.Empty;
            StringBuilder Builder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    Builder.Append("Insert Into ");
                    Builder.Append("EAP_ReportFormulaCheck");
                    Builder.Append(" ( ");
                    Builder.Append("TemplateID");
                    Builder.Append(",");
                    Builder.Append("Formulas");
                    Builder.Append(",");
                    Builder.Append("CheckName");
                    Builder.Append(",");
                    Builder.Append("ErrDescript");
                    Builder.Append(",");
                    Builder.Append("ID");
                    Builder.Append(",");
                    Builder.Append("CheckType");
                    Builder.Append(" ) ");
                    Builder.Append(" Values( '");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.TemplateID));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.Formulas));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.CheckName));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.ErrDescript));
                    Builder.Append("','");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.ID));
                    Builder.Append("','");
                    // CheckType is stored as its enum's integer value, written inside quotes like
                    // the other columns.
                    Builder.Append(Convert.ToInt32(_ReportFormulaCheckDTO.CheckType));
                    Builder.Append("') ");
                    sql = Builder.ToString();
                    break;
                // Every column except ID is set and the row is matched by ID, so this can also
                // move a check to another TemplateID or change its CheckType.
                case BEOperateType.Update:
                    Builder.Append("Update ");
                    Builder.Append("EAP_ReportFormulaCheck");
                    Builder.Append(" Set ");
                    Builder.Append("TemplateID");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.TemplateID));
                    Builder.Append("',");
                    Builder.Append("Formulas");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.Formulas));
                    Builder.Append("',");
                    Builder.Append("CheckName");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.CheckName));
                    Builder.Append("',");
                    Builder.Append("ErrDescript");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.ErrDescript));
                    Builder.Append("',");
                    Builder.Append("CheckType");
                    Builder.Append("='");
                    Builder.Append(Convert.ToInt32(_ReportFormulaCheckDTO.CheckType));
                    Builder.Append("'");
                    Builder.Append(" Where ");
                    Builder.Append("ID");
                    Builder.Append("='");
                    Builder.Append(EscapeSql(_ReportFormulaCheckDTO.ID));
                    Builder.Append("'");
                    sql = Builder.ToString();
                    break;
                // No statement is built for Delete through a DTO; it returns an empty string, and
                // deletes go through Delete(Guid) or Delete(string) instead.
                case BEOperateType.Delete:
                    break;
                default:
                    break;
            }
            return sql;
        }

        /// <summary>
        /// 获得Select方法中的核心sql
        /// </summary>
        private static string GetSelectSqlMain()
        {
            StringBuilder SelectSqlMain = new StringBuilder();
            string select = string.Empty;
            SelectSqlMain.Append(" Select ");
            SelectSqlMain.Append("TemplateID");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("Formulas");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("CheckName");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("ErrDescript");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("CheckType");
            SelectSqlMain.Append(",");
            SelectSqlMain.Append("ID");
            SelectSqlMain.Append(" From ");
            SelectSqlMain.Append("EAP_ReportFormulaCheck");
            select = SelectSqlMain.ToString();
            return select;
        }
        #endregion


        #region

        /// <summary>
        /// 查找基础约束
        /// </summary>
        /// <param name="templateID">Guid格式</param>
        /// <param name="_FormulaCheckTypeDTO">基础约束:BaseFormulaCheck</param>
        /// <returns>公式约束List</returns>
        private List<ReportFormulaCheckDTO> GetLevelData(Guid templateID, FormulaCheckTypeDTO _FormulaCheckTypeDTO)
        {
            // Filters on both the check type, compared as a quoted integer, and the template; the
            // Guid is spliced in its default text form.
            string sql = GetSelectSqlMain() + " Where CheckType='" + Convert.ToInt32(_FormulaCheckTypeDTO) + "' And TemplateID='" + templateID + "'";
            List<ReportFormulaCheckDTO> lst = new List<ReportFormulaCheckDTO>();
            UFTable ufTable = ReportBusinessEntity.GetData(sql);

            // No matching rows returns the empty list created above, never null.
            if (ufTable.DataTable.Rows.Count > 0)
            {
                lst = FormReportAdapter<ReportFormulaCheckDTO>.AdaptToList(ufTable);
                ufTable.Clear();
                return lst;
            }
            return lst;
        }
        #endregion

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ReportFormulaCheck():base()
        { 
            
        }

        #endregion

        #region

        #region Create

        /// <summary>
        /// 创建一条数据
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO">传入的参数化实体类型:_ReportFormulaCheckDTO</param>
        public bool CreateBaseFormulaCheck(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Overwrites any CheckType the caller had set, so the stored kind depends only on
            // which create method is called.
            _ReportFormulaCheckDTO.CheckType = FormulaCheckTypeDTO.BaseFormulaCheck;
            return Create(_ReportFormulaCheckDTO);
        }

        /// <summary>
        /// 创建一条数据
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO">传入的参数化实体类型:_ReportFormulaCheckDTO</param>
        public bool CreateHeighFormulaCheck(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            _ReportFormulaCheckDTO.CheckType = FormulaCheckTypeDTO.HeightFormulaCheck;
            return Create(_ReportFormulaCheckDTO);
        }


        /// <summary>
        /// BE Create执行之前的数据检查
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO">传入的参数化实体类型:_ReportFormulaCheckDTO</param>
        public bool onCreate(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        { 
            return true;
        }


        #endregion

        #region Update

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO">传入的参数化实体类型:_ReportFormulaCheckDTO</param>
        public bool Update(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Unlike create, no pre-check runs; a null DTO returns false, otherwise the result
            // depends only on the affected row count.
            if (_ReportFormulaCheckDTO == null) { return false; }

            int iUpdateResult = -1;
           
            string sql=this.SqlStringHelper(BEOperateType.Update, _ReportFormulaCheckDTO);
            // Zero rows are affected when no row has the DTO's ID, and the method then returns
            // false.
            iUpdateResult = base.Update(sql);
            // iUpdateResult > 0 if update success
            if (iUpdateResult <= 0) { return false; }
            return true;
        }
        #endregion

        #region Delete

        /// <summary>
        /// 删除公式检查项
        /// </summary>
        /// <param name="templateID">Guid格式</param>
        public bool Delete(Guid templateID)
        {
            int iDeleteResult = -1;
            // onDelete always returns true here, so the delete always runs.
            if (onDelete(templateID))
            {
                string sql = " Delete From EAP_ReportFormulaCheck Where TemplateID='" + templateID + "'";
                // Removes all checks of the template in one statement; a template without checks
                // affects zero rows and returns false.
                iDeleteResult = Del(sql);
            }
            if (iDeleteResult <= 0) { return false; }
            return true;
        }

        /// <summary>
        /// 删除公式检查项
        /// </summary>
        /// <param name="checkFormulaId">Guid格式</param>
        public bool Delete(string checkFormulaId)
        {
            int iDeleteResult = -1;
            // Removes a single check by its ID; the id is escaped because it is a free-form string
            // rather than a Guid.
            string sql = " Delete From EAP_ReportFormulaCheck Where ID='" + EscapeSql(checkFormulaId) + "'";
            iDeleteResult = Del(sql);
            if (iDeleteResult <= 0) { return false; }
            return true;
        }

        /// <summary>
        /// BE Delete执行之前的数据检查
        /// </summary>
        /// <param name="templateID">Guid格式</param>
        public bool onDelete(Guid templateID)
        {

            return true;
        }

        #endregion

        #region Select

        /// <summary>
        /// 查找基础约束
        /// </summary>
        /// <param name="templateID">Guid格式</param>
        /// <returns>基础约束:BaseFormulaCheck</returns>
        public List<ReportFormulaCheckDTO> GetBaseFormulaCheck(Guid templateID)
        {
            // Returns only checks stored with the BaseFormulaCheck type for this template.
            return this.GetLevelData(templateID, FormulaCheckTypeDTO.BaseFormulaCheck);
        }

        /// <summary>
        /// 查找高级约束
        /// </summary>
        /// <param name="templateID">Guid格式</param>
        /// <returns>高级约束:HighFormulaCheck</returns>
        public List<ReportFormulaCheckDTO> GetHighFormulaCheck(Guid templateID)
        {
            // Matches the HeightFormulaCheck enum member, the same one CreateHeighFormulaCheck
            // stores.
            return this.GetLevelData(templateID, FormulaCheckTypeDTO.HeightFormulaCheck);
        }

        #endregion

        #endregion

    }

    
}
