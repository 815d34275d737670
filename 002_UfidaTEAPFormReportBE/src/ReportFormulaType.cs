/*
 * Manages formula type rows in EAP_ReportFormulaType by building insert, update, delete and select
 * SQL and validating input before writes. After each successful write, UpdateFile reads the whole
 * table back, turns it into XML and stores it through ConfigManager under the
 * EAP_ReportFormulaType config item, so the snapshot follows the table. Every lookup except
 * GetFormulaTypeByFormulaName goes through GetFormulaType, which loads all rows ordered by
 * Position and filters them by the subSysID field. Each public getter therefore sets that shared
 * field immediately before the call. onCreate enforces ID length and uniqueness of ID and name,
 * and onDelete refuses types that formulas still use.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;
using System.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.Config;

namespace Ufida.T.EAP.FormReport.BE
{
    [Serializable()]
    public class ReportFormulaType : ReportBusinessEntity
    {
         private ReportXmlCreateFactory _ReportXmlFactory;

        private ReportXmlAnalyseFactory<ReportFormulaTypeDTO> _ReportXmlAnalyseFactory;

        /// <summary>
        /// Rebuilds the XML from current table contents; an empty result writes nothing and returns
        /// false. Create, Update and Delete ignore this return value, so a failed file write does
        /// not change their result.
        /// </summary>
        private bool UpdateFile()
        {
            string TempXml = CreateXml();
            if (TempXml.Length > 0)
            {
                return Ufida.T.EAP.FormReport.Config.ConfigManager.GetInstance().Write(Config.ConfigItem.ReportConfigItem.EAP_ReportFormulaType, TempXml);
            }
            return false;
        }

        private string CreateXml()
        {
            // Selects all eleven columns with no filter, so the snapshot includes invisible types
            // and every subsystem.
            string strSql = GetSelectSqlMain();
            Ufida.T.EAP.Data.UFTable tab = GetData(strSql);
            return new ReportXmlCreateFactory("EAP_ReportFormulaType").CreateXml(tab.DataTable);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. Null stays null, and StringBuilder.Append(null) appends nothing, so the
        /// literal ends up as ''.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// 此方法删除,增加,修改的查询字符串
        /// </summary>
        /// <returns>Sql格式化字符串</returns>
        private string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportFormulaTypeDTO _ReportFormulaTypeDTO)
        {
            string result = string.Empty;
            StringBuilder sql = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    {
                        #region 写添加语句
                        sql.Append("Insert Into ");
                        sql.Append("EAP_ReportFormulaType");
                        sql.Append(" ( ");
                        sql.Append("TypeID");
                        sql.Append(",");
                        sql.Append("TypeName");
                        sql.Append(",");
                        sql.Append("SubSysId");
                        sql.Append(",");
                        sql.Append("Assembly");
                        sql.Append(",");
                        sql.Append("ClassName");
                        sql.Append(",");
                        sql.Append("IsVisible");
                        sql.Append(",");
                        sql.Append("Flag");
                        sql.Append(" ) ");
                        sql.Append(" Values( '");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeID));
                        sql.Append("','");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeName));
                        sql.Append("','");
                        sql.Append(_ReportFormulaTypeDTO.SubSysId);
                        sql.Append("','");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.Assembly));
                        sql.Append("','");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.ClassName));
                        // IsVisible is written unquoted as 1 or 0, while Flag is converted to its
                        // integer value and quoted. For example, a visible type with Flag value 2
                        // ends the statement with "',1,'2') ".
                        if (_ReportFormulaTypeDTO.IsVisible)
                        {
                            sql.Append("',1");
                        }
                        else
                        {
                            sql.Append("',0");
                        }
                        sql.Append(",'");
                        sql.Append(Convert.ToInt32(_ReportFormulaTypeDTO.Flag));
                        sql.Append("') ");
                        result = sql.ToString();
                        break;
                        #endregion
                    }
                // TypeID is left out of the Set list and used only as the Where key, so an update
                // can never change a type's ID.
                case BEOperateType.Update:
                    {
                        #region 写更新语句
                        sql.Append("Update ");
                        sql.Append("EAP_ReportFormulaType");
                        sql.Append(" Set ");
                        sql.Append("TypeName");
                        sql.Append("='");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeName));
                        sql.Append("',");
                        sql.Append("SubSysId");
                        sql.Append("='");
                        sql.Append(_ReportFormulaTypeDTO.SubSysId);
                        sql.Append("',");
                        sql.Append("Assembly");
                        sql.Append("='");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.Assembly));
                        sql.Append("',");
                        sql.Append("ClassName");
                        sql.Append("='");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.ClassName));
                        sql.Append("',");
                        sql.Append("IsVisible");
                        if (_ReportFormulaTypeDTO.IsVisible)
                        {
                            sql.Append("=1");
                            sql.Append(",");
                        }
                        else
                        {
                            sql.Append("=0");
                            sql.Append(",");
                        }
                        sql.Append("Flag");
                        sql.Append("='");
                        sql.Append(Convert.ToInt32(_ReportFormulaTypeDTO.Flag));
                        sql.Append("'");
                        sql.Append(" Where ");
                        sql.Append("TypeID");
                        sql.Append("='");
                        sql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeID));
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
            // Reads IdParent, IsEndNode, Position and TypeLevel in addition to the seven columns
            // that the insert and update statements write.
            StringBuilder sql = new StringBuilder();
            string result = string.Empty;
            sql.Append(" Select ");
            sql.Append("TypeID");
            sql.Append(",");
            sql.Append("TypeName");
            sql.Append(",");
            sql.Append("SubSysId");
            sql.Append(",");
            sql.Append("Assembly");
            sql.Append(",");
            sql.Append("ClassName");
            sql.Append(",");
            sql.Append("IsVisible");
            sql.Append(",");
            sql.Append("Flag");
            sql.Append(",");
            sql.Append("IdParent");
            sql.Append(",");
            sql.Append("IsEndNode");
            sql.Append(",");
            sql.Append("Position");
            sql.Append(",");
            sql.Append("TypeLevel");

            sql.Append(" From ");
            sql.Append("EAP_ReportFormulaType");
            result = sql.ToString();
            return result;
        }

        /// <summary>
        /// Filter used by GetFormulaType. ReportSubSysDTO.EAP_Report means no filtering; any other
        /// value keeps only matching or cross-system visible types.
        /// </summary>
        private ReportSubSysDTO subSysID;
        /// <summary>
        /// 获取所有取数公式类型
        /// </summary>
        /// <returns></returns>
        private List<ReportFormulaTypeDTO> GetFormulaType()
        {
            List<ReportFormulaTypeDTO> result = new List<ReportFormulaTypeDTO>();
            string strSql = GetSelectSqlMain();
            // Ordering by Position decides which row the name and ID lookups return first when
            // several rows match.
            strSql += " Order by Position ASC ";
            Ufida.T.EAP.Data.UFTable tab = GetData(strSql);
            result = FormReportAdapter<ReportFormulaTypeDTO>.AdaptToList(tab);
            // Compared as integers; EAP_Report returns the full ordered list, including invisible
            // types.
            if (Convert.ToInt32(subSysID) == (int)ReportSubSysDTO.EAP_Report)
            {
                return result;
            }
            List<ReportFormulaTypeDTO> result1 = new List<ReportFormulaTypeDTO>();
            foreach (ReportFormulaTypeDTO dto in result)
            {
                if (dto.IsVisible)
                {
                    // Keeps a visible type when its SubSysId equals the filter or its Flag is one
                    // of the four listed FormulaTypeFlag values. Invisible types are dropped even
                    // when their subsystem matches.
                    if (dto.SubSysId == subSysID || dto.Flag == FormulaTypeFlag.所有系统中使用 || dto.Flag == FormulaTypeFlag.自定义公式 || dto.Flag == FormulaTypeFlag.取数_自定义公式 || dto.Flag == FormulaTypeFlag.取数_旧平台取数)
                    {
                        result1.Add(dto);
                    }
                }
            }
            // The unfiltered list is cleared once the filtered copy is built; only result1 leaves
            // the method.
            result.Clear();
            return result1;
        }


        public ReportFormulaType()
            : base()
        {
            // The analyse factory is bound to the same table name that CreateXml uses for the
            // snapshot.
            _ReportXmlAnalyseFactory = new ReportXmlAnalyseFactory<ReportFormulaTypeDTO>("EAP_ReportFormulaType");
        }

        /// <summary>
        /// 创建取数公式类型
        /// </summary>
        /// <param name="_ReportFormulaTypeDTO"></param>
        /// <returns></returns>
        public bool Create(ReportFormulaTypeDTO _ReportFormulaTypeDTO, FormulaTypeFlag _FormulaTypeFlag)
        {
            if (_ReportFormulaTypeDTO == null)
            {
                return false;
            }
            int result = -1;
            // The flag argument overwrites any Flag already on the DTO before validation and SQL
            // generation.
            _ReportFormulaTypeDTO.Flag = _FormulaTypeFlag;
            // onCreate throws BusinessException for invalid or duplicate input instead of
            // returning false, so those cases reach the caller as exceptions.
            if (onCreate(_ReportFormulaTypeDTO))
            {
                string strSql = SqlStringHelper(BEOperateType.Create, _ReportFormulaTypeDTO);
                result = Create(strSql);
                if (result > 0)
                {
                    // The XML snapshot is refreshed only after the insert reports at least one
                    // affected row.
                    UpdateFile();
                }
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        public bool onCreate(ReportFormulaTypeDTO _ReportFormulaTypeDTO)
        {
            // TypeID must be at least 32 characters long; 32 is the Guid "N" form and 36 the
            // hyphenated form. The Guid constructor below then parses it, and text that is not a
            // Guid throws FormatException.
            if (_ReportFormulaTypeDTO.TypeName.Length < 1 || _ReportFormulaTypeDTO.TypeID.Length < 32)
            {
                throw new BusinessException("FP0007");
            }
            ReportFormulaTypeDTO tempfct = GetFormulaTypeByID(new Guid(_ReportFormulaTypeDTO.TypeID));
            // The lookups return a new DTO when nothing matches, so a found type is recognized by
            // a non-empty TypeName.
            if (tempfct.TypeName.Length > 0)
            {
                throw new BusinessException("FP0001");
            }
            // Name matching in GetFormulaTypeByName uses ==, so it is exact and case-sensitive.
            tempfct = GetFormulaTypeByName(_ReportFormulaTypeDTO.TypeName);
            if (tempfct.TypeName.Length > 0)
            {
                throw new BusinessException("FP0002");
            }
            return true;
        }

        public bool Update(ReportFormulaTypeDTO _ReportFormulaTypeDTO)
        {
            // Update skips the ID check in onCreate, but a name already used by another type is
            // rejected.
            if (_ReportFormulaTypeDTO == null)
            {
                return false;
            }
            ReportFormulaTypeDTO tempfct = GetFormulaTypeByName(_ReportFormulaTypeDTO.TypeName);
            // A name clash is tolerated only when it is the same type; TypeIDs are compared
            // ignoring case, so Guid text differing only in hex letter case counts as the same
            // type.
            if (tempfct.TypeName.Length > 0 && !string.Equals(tempfct.TypeID, _ReportFormulaTypeDTO.TypeID, StringComparison.OrdinalIgnoreCase))
            {
                throw new BusinessException("FP0002");
            }
            int result = -1;
            // The update runs without onCreate, so it has no TypeID length check or ID-existence
            // check.
            string strSql = SqlStringHelper(BEOperateType.Update, _ReportFormulaTypeDTO);
            result = base.Update(strSql);
            if (result > 0)
            {
                UpdateFile();
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        public bool Delete(Guid typeID)
        {
            int result = -1;
            if (onDelete(typeID))
            {
                // Guid.ToString() gives the hyphenated lowercase form, so only rows storing TypeID
                // in that exact text are deleted.
                string strSql = " Delete From EAP_ReportFormulaType Where TypeID='" + typeID + "'";
                result = Del(strSql);
                if (result > 0)
                {
                    UpdateFile();
                }
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        public bool onDelete(Guid typeID)
        {
            // Any formula still using this type raises FP0003, so Delete throws instead of
            // returning false in that case.
            List<ReportFormulaDTO> formulaList = new ReportFormula().GetFormulaByTypeID(typeID);
            if (formulaList.Count > 0)
            {
                throw new BusinessException("FP0003");
            }
            return true;
        }


        /// <summary>
        /// 获取所有取数公式类型
        /// </summary>
        /// <returns></returns>
        public List<ReportFormulaTypeDTO> GetAllFormulaType()
        {
            // Setting EAP_Report disables filtering, so every type is returned, visible or not,
            // ordered by Position.
            subSysID = ReportSubSysDTO.EAP_Report;
            return GetFormulaType();
        }

        /// <summary>
        /// 根据ID获取公式类型
        /// </summary>
        /// <param name="formulaTypeID"></param>
        /// <returns></returns>
        public ReportFormulaTypeDTO GetFormulaTypeByID(Guid formulaTypeID)
        {
            subSysID = ReportSubSysDTO.EAP_Report;
            List<ReportFormulaTypeDTO> result = GetFormulaType();
            foreach (ReportFormulaTypeDTO dto in result)
            {
                // Matches only when the stored TypeID text equals Guid.ToString(), the lowercase
                // hyphenated 36-character form.
                if (dto.TypeID.ToString() == formulaTypeID.ToString())
                {
                    return dto;
                }
            }
            // When nothing matches, an empty DTO is returned rather than null; callers test its
            // TypeName.
            return new ReportFormulaTypeDTO();
        }

        public ReportFormulaTypeDTO GetFormulaTypeByName(string formulaTypeName)
        {
            subSysID = ReportSubSysDTO.EAP_Report;
            List<ReportFormulaTypeDTO> result = GetFormulaType();
            foreach (ReportFormulaTypeDTO dto in result)
            {
                if (dto.TypeName.ToString() == formulaTypeName)
                {
                    return dto;
                }
            }
            return new ReportFormulaTypeDTO();
        }

        public List<ReportFormulaTypeDTO> GetFormulaTypeBySubSysID(ReportSubSysDTO _ReportSubSysDTO)
        {
            // For any subsystem other than EAP_Report, the result holds visible types of that
            // subsystem plus visible types with one of the cross-system flags.
            subSysID = _ReportSubSysDTO;
            return GetFormulaType();
        }

        public List<ReportFormulaTypeDTO> GetFormulaTypeOnlyBySubSysID(ReportSubSysDTO reportSubSysDTO)
        {
            List<ReportFormulaTypeDTO> typeList = new List<ReportFormulaTypeDTO>();
            // EAP_Report disables prefiltering, so every type is checked against the requested
            // subsystem.
            subSysID = ReportSubSysDTO.EAP_Report;
            List<ReportFormulaTypeDTO> allTypelist = GetFormulaType();
            foreach (ReportFormulaTypeDTO dto in allTypelist)
            {
                // Unlike GetFormulaTypeBySubSysID, this keeps only exact subsystem matches,
                // ignores Flag, and keeps invisible types too.
                if (dto.SubSysId == reportSubSysDTO)
                {
                    typeList.Add(dto);
                }
            }
            allTypelist.Clear();
            return typeList;
        }

        public ReportFormulaTypeDTO GetFormulaTypeByFormulaName(string formulaName)
        {
            // Finds the type through the TypeID of the formula with this exact name; the name is
            // quote-escaped before it is embedded.
            string strSql = GetSelectSqlMain() + " where TypeID=(Select TypeID From EAP_ReportFormula Where FormulaName='" + EscapeSqlValue(formulaName) + "')";
            Ufida.T.EAP.Data.UFTable tab = GetData(strSql);
            List<ReportFormulaTypeDTO> typeList = FormReportAdapter<ReportFormulaTypeDTO>.AdaptToList(tab);

            if (typeList.Count > 0)
            {
                // Only the first mapped row is returned; no match yields an empty DTO.
                return typeList[0];
            }
            return new ReportFormulaTypeDTO();
        }

    }

}
