/*
 * Stores and reads the formula check rows of report templates in TUFO_ReportFormulaCheck; each row
 * holds a template ID, the check formulas, a name, an error description and a Base or High check
 * type. Inserts go through the two CreateXxx entry points, which set the type and pass through the
 * onCreate hook to the private Create. Updates match one row by ID, deletes remove either every
 * row of a template or one row by ID, and reads return one template's rows of one type. SQL is
 * built by concatenation with quotes doubled by EscapeSql and run through the base class's Create,
 * Update, Del and GetData, with no caching.
 */
using System;
using System.Data;
using System.Text;
using System.Collections.Generic;
using System.Linq;

using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.EAP.Data;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 报表公式校验
    /// </summary>
    [Serializable]
    public class ReportFormulaCheck : ReportBusinessEntity
    {
        /// <summary>
        /// 校验公式
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO"></param>
        /// <returns>结果</returns>
        bool Create(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // A null DTO returns false before any SQL; result starts at -1, so a false onCreate
            // also ends in false.
            if (_ReportFormulaCheckDTO == null)
                return false;
            int result = -1;
            if (onCreate(_ReportFormulaCheckDTO))
            {
                String strSql = SqlStringHelper(BEOperateType.Create, _ReportFormulaCheckDTO);
                // Only a positive count from the base Create makes this return true.
                result = Create(strSql);
            }
            if (result <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        static String EscapeSql(Object value)
        {
            // Doubles each single quote so the value fits inside a quoted literal; null stays
            // null, which concatenation writes as empty text.
            return value == null ? null : value.ToString().Replace("'", "''");
        }
        
        /// <summary>
        /// 常用操作类型
        /// </summary>
        /// <param name="ID">ID值</param>
        /// <param name="_BEOperateType">操作类型</param>
        /// <returns></returns>
        public static String SqlStringHelper(Object ID, BEOperateType _BEOperateType)
        {
            // Builds template-wide statements: Delete removes, and Select reads, every check row
            // whose TemplateID equals ID; any other operation type returns String.Empty.
            String strSql = String.Empty;
            StringBuilder _ReportFormulaCheckDTOHelper = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    /* 删除指定模板的公式校验信息 */
                    strSql = "Delete From TUFO_ReportFormulaCheck Where TemplateID='" + EscapeSql(ID) + "'";
                    break;
                // GetSelectSqlMain has no WHERE clause, so this branch appends its own.
                case BEOperateType.Select:
                    /* 检索指定模板的公式校验信息 */
                    strSql = GetSelectSqlMain() + " Where TemplateID='" + EscapeSql(ID) + "'";
                    break;
            }
            return strSql;
        }

        String SqlStringHelper(BEOperateType _BEOperateType, ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Handles Create and Update only; Delete and any other type return String.Empty.
            String strSql = String.Empty;
            StringBuilder _ReportFormulaCheckDTOHelper = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    #region 新增
                    _ReportFormulaCheckDTOHelper.Append("Insert Into ");
                    _ReportFormulaCheckDTOHelper.Append("TUFO_ReportFormulaCheck");
                    _ReportFormulaCheckDTOHelper.Append(" ( ");
                    _ReportFormulaCheckDTOHelper.Append("TemplateID");
                    _ReportFormulaCheckDTOHelper.Append(",");
                    _ReportFormulaCheckDTOHelper.Append("Formulas");
                    _ReportFormulaCheckDTOHelper.Append(",");
                    _ReportFormulaCheckDTOHelper.Append("CheckName");
                    _ReportFormulaCheckDTOHelper.Append(",");
                    _ReportFormulaCheckDTOHelper.Append("ErrDescript");
                    _ReportFormulaCheckDTOHelper.Append(",");
                    _ReportFormulaCheckDTOHelper.Append("CheckType");
                    _ReportFormulaCheckDTOHelper.Append(" ) ");
                    _ReportFormulaCheckDTOHelper.Append(" Values( N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.TemplateID));
                    _ReportFormulaCheckDTOHelper.Append("',N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.Formulas));
                    _ReportFormulaCheckDTOHelper.Append("',N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.CheckName));
                    _ReportFormulaCheckDTOHelper.Append("',N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.ErrDescript));
                    _ReportFormulaCheckDTOHelper.Append("','");
                    // CheckType is written as the enum's integer inside quotes, e.g. an enum value
                    // of 1 becomes '1', and GetLevelData filters with the same quoted form.
                    _ReportFormulaCheckDTOHelper.Append(Convert.ToInt32(_ReportFormulaCheckDTO.CheckType));
                    _ReportFormulaCheckDTOHelper.Append("') ");
                    strSql = _ReportFormulaCheckDTOHelper.ToString();
                    #endregion
                    break;
                case BEOperateType.Update:
                    #region 更新
                    _ReportFormulaCheckDTOHelper.Append("Update ");
                    _ReportFormulaCheckDTOHelper.Append("TUFO_ReportFormulaCheck");
                    _ReportFormulaCheckDTOHelper.Append(" Set ");
                    _ReportFormulaCheckDTOHelper.Append("TemplateID");
                    _ReportFormulaCheckDTOHelper.Append("=N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.TemplateID));
                    _ReportFormulaCheckDTOHelper.Append("',");
                    _ReportFormulaCheckDTOHelper.Append("Formulas");
                    _ReportFormulaCheckDTOHelper.Append("=N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.Formulas));
                    _ReportFormulaCheckDTOHelper.Append("',");
                    _ReportFormulaCheckDTOHelper.Append("CheckName");
                    _ReportFormulaCheckDTOHelper.Append("=N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.CheckName));
                    _ReportFormulaCheckDTOHelper.Append("',");
                    _ReportFormulaCheckDTOHelper.Append("ErrDescript");
                    _ReportFormulaCheckDTOHelper.Append("=N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.ErrDescript));
                    _ReportFormulaCheckDTOHelper.Append("',");
                    _ReportFormulaCheckDTOHelper.Append("CheckType");
                    _ReportFormulaCheckDTOHelper.Append("='");
                    _ReportFormulaCheckDTOHelper.Append(Convert.ToInt32(_ReportFormulaCheckDTO.CheckType));
                    _ReportFormulaCheckDTOHelper.Append("'");
                    // Update rewrites every column, TemplateID included, and matches on ID alone,
                    // so the DTO's ID must be set or no row changes and the call returns false.
                    _ReportFormulaCheckDTOHelper.Append(" Where ");
                    _ReportFormulaCheckDTOHelper.Append("ID");
                    _ReportFormulaCheckDTOHelper.Append("=N'");
                    _ReportFormulaCheckDTOHelper.Append(EscapeSql(_ReportFormulaCheckDTO.ID));
                    _ReportFormulaCheckDTOHelper.Append("'");
                    strSql = _ReportFormulaCheckDTOHelper.ToString();
                    #endregion
                    break;
                case BEOperateType.Delete:
                    break;
            }
            return strSql;
        }

        /// <summary>
        /// 获取常规查询语句
        /// </summary>
        /// <returns></returns>
        static String GetSelectSqlMain()
        {
            // Column list ending in ID with no WHERE clause; callers append their own " Where
            // ...", and the rows it returns are what AdaptToList converts.
            StringBuilder _ReportFormulaCheckDTOHelper = new StringBuilder();
            _ReportFormulaCheckDTOHelper.Append(" Select ");
            _ReportFormulaCheckDTOHelper.Append("TemplateID");
            _ReportFormulaCheckDTOHelper.Append(",");
            _ReportFormulaCheckDTOHelper.Append("Formulas");
            _ReportFormulaCheckDTOHelper.Append(",");
            _ReportFormulaCheckDTOHelper.Append("CheckName");
            _ReportFormulaCheckDTOHelper.Append(",");
            _ReportFormulaCheckDTOHelper.Append("ErrDescript");
            _ReportFormulaCheckDTOHelper.Append(",");
            _ReportFormulaCheckDTOHelper.Append("CheckType");
            _ReportFormulaCheckDTOHelper.Append(",");
            _ReportFormulaCheckDTOHelper.Append("ID");
            _ReportFormulaCheckDTOHelper.Append(" From ");
            _ReportFormulaCheckDTOHelper.Append("TUFO_ReportFormulaCheck");
            return _ReportFormulaCheckDTOHelper.ToString();
        }

        /// <summary>
        /// 根据模板ID和级次获取公式校验信息集合
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <param name="_FormulaCheckTypeDTO">公式校验类型</param>
        /// <returns></returns>
        private List<ReportFormulaCheckDTO> GetLevelData(Object templateID, FormulaCheckTypeDTO _FormulaCheckTypeDTO)
        {
            // Filters one template's rows by the integer value of the check type, quoted as the
            // insert writes it.
            String strCondition = GetSelectSqlMain() + " Where CheckType=N'" + Convert.ToInt32(_FormulaCheckTypeDTO) + "' And TemplateID=N'" + EscapeSql(templateID) + "'";
            List<ReportFormulaCheckDTO> listResult = new List<ReportFormulaCheckDTO>();

            UFTable returnEntity = new UFTable();
            returnEntity = GetData(strCondition);
            // No rows gives the new empty list rather than null.
            if (returnEntity.DataTable.Rows.Count > 0)
            {
                listResult = FormReportAdapter<ReportFormulaCheckDTO>.AdaptToList(returnEntity);
                returnEntity.Clear();
                return listResult;
            }
            else
            {
                /* 当对象不包含任何结果时，返回一个空数组 */
                return listResult;
            }

        }

        #region BE基本集成
        /// <summary>
        /// 报表公式校验BE
        /// </summary>
        public ReportFormulaCheck()
        {

        }

        /// <summary>
        /// 新增基础公式校验
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO"></param>
        /// <returns></returns>
        public bool CreateBaseFormulaCheck(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Overwrites CheckType on the caller's DTO, which therefore reads Base afterwards; the
            // DTO must not be null here, since the property is set before Create's null check.
            _ReportFormulaCheckDTO.CheckType = FormulaCheckTypeDTO.Base;
            return Create(_ReportFormulaCheckDTO);
        }

        /// <summary>
        /// 新增高级公式校验
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO"></param>
        /// <returns></returns>
        public bool CreateHeighFormulaCheck(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Same as the Base entry point but sets High, which GetHighFormulaCheck later filters
            // on.
            _ReportFormulaCheckDTO.CheckType = FormulaCheckTypeDTO.High;
            return Create(_ReportFormulaCheckDTO);
        }

        /// <summary>
        /// 创建动作前方法，子类可继承此方法定制功能
        /// </summary>
        /// <returns></returns>
        public bool onCreate(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Always allows the insert; Create runs its SQL only when this returns true.
            return true;
        }

        /// <summary>
        /// 修改公式校验
        /// </summary>
        /// <param name="_ReportFormulaCheckDTO"></param>
        /// <returns></returns>
        public bool Update(ReportFormulaCheckDTO _ReportFormulaCheckDTO)
        {
            // Null returns false; the update counts as done only when the base Update reports at
            // least one changed row.
            if (_ReportFormulaCheckDTO == null)
                return false;
            String strSql = SqlStringHelper(BEOperateType.Update, _ReportFormulaCheckDTO);
            if (Update(strSql) <= 0)
                return false;
            return true;
        }
        
        /// <summary>
        /// 删除指定模板的所有公式校验信息
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <returns></returns>
        public bool Delete(Object templateID)
        {
            int result = -1;
            // Deletes every check row of the template. A compile-time string argument picks the
            // Delete(String) overload instead and deletes by row ID, so a template ID held in a
            // string must be cast to object to reach this one. It returns false when Del reports
            // zero or less.
            if (onDelete(templateID))
            {
                String strSql = " Delete From TUFO_ReportFormulaCheck Where TemplateID=N'" + EscapeSql(templateID) + "'";
                result = Del(strSql);
            }
            if (result <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 删除高级公式校验
        /// </summary>
        /// <param name="checkFormulaId"></param>
        /// <returns></returns>
        public bool Delete(String checkFormulaId)
        {
            // Deletes the single check row with this ID; false when no row matched.
            String strSql = " Delete From TUFO_ReportFormulaCheck Where ID=N'" + EscapeSql(checkFormulaId) + "'";
            if (Del(strSql) <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 删除动作前方法，子类可继承此方法定制功能
        /// </summary>
        /// <returns></returns>
        public bool onDelete(Object templateID)
        {
            // Always allows the delete, so Delete runs its SQL for any templateID.
            return true;
        }

        /// <summary>
        /// 获取指定模板对应的基础公式的具体校验公式集合
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <returns></returns>
        public List<ReportFormulaCheckDTO> GetBaseFormulaCheck(Object templateID)
        {
            return GetLevelData(templateID, FormulaCheckTypeDTO.Base);
        }

        /// <summary>
        /// 获取指定模板对应的组合公式的具体校验公式集合
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <returns></returns>
        public List<ReportFormulaCheckDTO> GetHighFormulaCheck(Object templateID)
        {
            // The Base and High readers differ only in the check type passed to GetLevelData, and
            // both return an empty list when nothing matches.
            return GetLevelData(templateID, FormulaCheckTypeDTO.High);
        }
        #endregion
    }
}
