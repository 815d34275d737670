/*
 * Maintains the TUFO_ReportFormulaType table of formula categories and keeps a copy of it in the
 * FormulaTypeXML configuration item. Create, Update and Delete validate first: minimum ID length,
 * duplicate ID or name, and categories still used by formulas. They then run literal SQL through
 * the base entity. After a change that affects at least one row, they rebuild the XML from a full
 * read of the table and write it to config. Read methods go through GetFormulaType, which filters
 * by the private subSysID field, so each public reader sets that field right before calling it.
 * Calls on one instance therefore share that filter state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.Config;
using Ufida.T.TUFO.FormReport.Config.ConfigItem;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.TUFO.FormReport.BE
{
    [Serializable]
    public class ReportFormulaType : ReportBusinessEntity
    {
        private ReportXmlAnalyseFactory<ReportFormulaTypeDTO> _ReportXmlAnalyseFactory = new ReportXmlAnalyseFactory<ReportFormulaTypeDTO>("TUFO_ReportFormulaType");

        /// <summary>
        /// Subsystem filter read by GetFormulaType and GetRefFormulaType. Callers assign it
        /// immediately before use, and a value that converts to 0 turns filtering off.
        /// </summary>
        private ReportSubSysDTO subSysID;

        #region //私有方法
        /// <summary>
        /// Regenerates the XML from the current table and writes it to
        /// ReportConfigItem.FormulaTypeXML. An empty XML string is not written and gives false. It
        /// is called only after a successful insert, update or delete, so the config follows the
        /// table.
        /// </summary>
        private bool UpdateFile()
        {
            string s = CreateXml();
            if (s.Length > 0)
                return ConfigManager.GetInstance().Write(ReportConfigItem.FormulaTypeXML, s);
            else
                return false;
        }
        /// <summary>
        /// Reads every row through GetSelectSqlMain, with no WHERE and no ORDER BY, and lets the
        /// create factory turn the DataTable into XML text.
        /// </summary>
        private String CreateXml()
        {
            ReportXmlCreateFactory creatFactory = new ReportXmlCreateFactory("TUFO_ReportFormulaType");
            string strSql = GetSelectSqlMain();
            UFTable tab = GetData(strSql);
            return creatFactory.CreateXml(tab.DataTable);
        }

        /// <summary>
        /// Doubles each single quote for use inside a SQL literal, e.g. a'b becomes a''b. Null
        /// yields null, which Append adds as nothing.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            if (value == null)
                return null;
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 拼写SQL语句
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportFormulaTypeDTO"></param>
        /// <returns></returns>
        private string SqlStringHelper(ReportBusinessEntity.BEOperateType _BEOperateType, ReportFormulaTypeDTO _ReportFormulaTypeDTO)
        {
            // Builds the INSERT or UPDATE text for one category. For any other operation the
            // result is string.Empty. Text fields go through EscapeSqlValue, IsVisible becomes a
            // bare 1 or 0, and Flag is written as its integer value inside quotes.
            string strReturn = string.Empty;
            StringBuilder strSql = new StringBuilder();
            switch (_BEOperateType)
            {
                case ReportBusinessEntity.BEOperateType.Create:
                    strSql.Append("Insert Into ");
                    strSql.Append("TUFO_ReportFormulaType");
                    strSql.Append(" ( ");
                    strSql.Append("ID");
                    strSql.Append(",");
                    strSql.Append("TypeName");
                    strSql.Append(",");
                    strSql.Append("SubSysId");
                    strSql.Append(",");
                    strSql.Append("Assembly");
                    strSql.Append(",");
                    strSql.Append("ClassName");
                    strSql.Append(",");
                    strSql.Append("IsVisible");
                    strSql.Append(",");
                    strSql.Append("Flag");
                    strSql.Append(" ) ");
                    strSql.Append(" Values( ");
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeID));
                    strSql.Append("',");
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeName));
                    strSql.Append("',");
                    strSql.Append("N'");
                    strSql.Append(_ReportFormulaTypeDTO.SubSysId);
                    strSql.Append("',");
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.Assembly));
                    strSql.Append("',");
                    strSql.Append("N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.ClassName));
                    strSql.Append("'," );
                    if (_ReportFormulaTypeDTO.IsVisible)
                        strSql.Append("1");
                    else
                        strSql.Append("0"); 
                    strSql.Append(",'"); 

                    // Convert.ToInt32 writes the enum's numeric value rather than its name, e.g. a
                    // Flag whose underlying value is 2 is stored as '2'.
                    strSql.Append(Convert.ToInt32(_ReportFormulaTypeDTO.Flag));
                    strSql.Append("') ");

                    strReturn = strSql.ToString();
                    break;
                case ReportBusinessEntity.BEOperateType.Update:

                    // The UPDATE leaves the ID column alone and uses TypeID only in the WHERE
                    // clause, so a category's ID cannot be changed here.
                    strSql.Append("Update ");
                    strSql.Append("TUFO_ReportFormulaType");
                    strSql.Append(" Set ");
                    strSql.Append("TypeName");
                    strSql.Append("='");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeName));
                    strSql.Append("',");
                    strSql.Append("SubSysId");
                    strSql.Append("='");
                    strSql.Append(_ReportFormulaTypeDTO.SubSysId);
                    strSql.Append("',");
                    strSql.Append("Assembly");
                    strSql.Append("='");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.Assembly));
                    strSql.Append("',");
                    strSql.Append("ClassName");
                    strSql.Append("='");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.ClassName));
                    strSql.Append("',");
                    strSql.Append("IsVisible");
                    if (_ReportFormulaTypeDTO.IsVisible)
                    {
                        strSql.Append("=1");
                        strSql.Append(",");
                    }
                    else
                    {
                        strSql.Append("=0"); 
                        strSql.Append(",");
                    }
                    strSql.Append("Flag");
                    strSql.Append("='");
                    strSql.Append(Convert.ToInt32(_ReportFormulaTypeDTO.Flag));
                    strSql.Append("'");
                    strSql.Append(" Where ");
                    strSql.Append("ID");
                    strSql.Append("=N'");
                    strSql.Append(EscapeSqlValue(_ReportFormulaTypeDTO.TypeID));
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
            // The SELECT also returns IdParent, IsEndNode, Position and TypeLevel. This class
            // reads those columns but never writes them; Position drives the sort order of the
            // list readers.
            StringBuilder strSql = new StringBuilder();
            string strReturn = string.Empty;
            strSql.Append(" Select ");
            strSql.Append("ID");
            strSql.Append(",");
            strSql.Append("TypeName");
            strSql.Append(",");
            strSql.Append("SubSysId");
            strSql.Append(",");
            strSql.Append("Assembly");
            strSql.Append(",");
            strSql.Append("ClassName");
            strSql.Append(",");
            strSql.Append("IsVisible");
            strSql.Append(",");
            strSql.Append("Flag");
            strSql.Append(",");
            strSql.Append("IdParent");
            strSql.Append(",");
            strSql.Append("IsEndNode");
            strSql.Append(",");
            strSql.Append("Position");
            strSql.Append(",");
            strSql.Append("TypeLevel");
            strSql.Append(" From ");
            strSql.Append("TUFO_ReportFormulaType");

            return strSql.ToString();
        }

        /// <summary>
        /// 取得指定子系统及公有的函数分类集合
        /// </summary>
        /// <returns></returns>
        public List<ReportFormulaTypeDTO> GetRefFormulaType( ReportSubSysDTO _ReportSubSysDTO)
        {
            // Stores the requested subsystem in the shared field and loads all categories ordered
            // by Position. It returns them unfiltered when that subsystem converts to 0.
            subSysID = _ReportSubSysDTO;
            List<ReportFormulaTypeDTO> returnList = new List<ReportFormulaTypeDTO>();

            string strSql = GetSelectSqlMain() +" Order by Position ASC ";

            returnList = FormReportAdapter<ReportFormulaTypeDTO>.AdaptToList(GetData(strSql));
            if (Convert.ToInt32(subSysID) == 0) return returnList;

            List<ReportFormulaTypeDTO> relist = new List<ReportFormulaTypeDTO>();
            foreach (ReportFormulaTypeDTO a in returnList)
            {            
                // && binds tighter than ||, so the category with the fixed built-in name is kept
                // even when it is not visible. Any other category needs IsVisible plus either a
                // matching SubSysId or one of the four template flags. E.g. a visible category of
                // another subsystem with Flag PublicFormulaTemp is kept, but the same category
                // with IsVisible false is dropped.
                if (a.TypeName == "系统基础函数" || a.IsVisible == true && (a.SubSysId == subSysID || a.Flag == FormulaTypeFlag.BusinessTemp || a.Flag == FormulaTypeFlag.PublicFormulaTemp || a.Flag == FormulaTypeFlag.RefFormulaTemp || a.Flag == FormulaTypeFlag.FormAppTemp))
                {
                    relist.Add(a);
                }
            }
            returnList.Clear();
            return relist;
        }

        /// <summary>
        /// 取得所有函数分类集合
        /// </summary>
        /// <returns></returns>
        private List<ReportFormulaTypeDTO> GetFormulaType()
        {
            // Same load and Position order as GetRefFormulaType, but without the built-in-name
            // exception. When subSysID is non-zero, only visible categories that match it or carry
            // a template flag survive.
            List<ReportFormulaTypeDTO> returnList = new List<ReportFormulaTypeDTO>();

            string strSql = GetSelectSqlMain() + " Order by Position ASC ";

            returnList = FormReportAdapter<ReportFormulaTypeDTO>.AdaptToList(GetData(strSql));
            if (Convert.ToInt32(subSysID) == 0) return returnList;

            List<ReportFormulaTypeDTO> relist = new List<ReportFormulaTypeDTO>();
            foreach (ReportFormulaTypeDTO a in returnList)
            {
                if (a.IsVisible)
                {
                    if (a.SubSysId == subSysID || a.Flag == FormulaTypeFlag.BusinessTemp || a.Flag == FormulaTypeFlag.PublicFormulaTemp || a.Flag == FormulaTypeFlag.RefFormulaTemp || a.Flag == FormulaTypeFlag.FormAppTemp)
                    {
                        relist.Add(a);
                    }
                }
            }
            returnList.Clear();
            return relist;
        }
        #endregion
        #region //构造函数
        public ReportFormulaType()
        { }

        #endregion

        #region //公开方法

        #region //增加公式分类信息
        /// <summary>
        /// Overwrites the DTO's Flag with the given value before validation, so the caller's DTO is
        /// changed even if creation then fails. onCreate either returns true or throws, so a
        /// validation failure reaches the caller as a BusinessException, not as false.
        /// </summary>
        public bool Create(ReportFormulaTypeDTO _ReportFormulaTypeDTO, FormulaTypeFlag _FormulaTypeFlag)
        {
            if (_ReportFormulaTypeDTO == null)
                return false;
            int iRet = -1;
            _ReportFormulaTypeDTO.Flag = _FormulaTypeFlag;
            if (onCreate(_ReportFormulaTypeDTO))
            {
                string strSql = SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportFormulaTypeDTO);
                // This call resolves to the base entity's Create(string) overload. The XML is
                // rewritten only when the insert affected a row.
                iRet = Create(strSql);

                if (iRet > 0)
                    UpdateFile();
            }
            if (iRet <= 0)
                return false;
            else
                return true;
        }
        /// <summary>
        /// Rejects an empty name or a TypeID shorter than 32 characters with FP0007, an ID already
        /// present with FP0001, and a name already present with FP0002. The lookups return a new
        /// DTO when nothing matches, and a non-empty TypeName on the result is taken as a hit.
        /// TypeName and TypeID are read for Length, so both must be non-null.
        /// </summary>
        public bool onCreate(ReportFormulaTypeDTO _ReportFormulaTypeDTO)
        {
            if (_ReportFormulaTypeDTO.TypeName.Length < 1 || _ReportFormulaTypeDTO.TypeID.Length < 32)
            {
                throw new BusinessException("FP0007");
            }
            if (GetFormulaTypeByID(_ReportFormulaTypeDTO.TypeID).TypeName.Length > 0)
            {
                throw new BusinessException("FP0001");
            }
            if (GetFormulaTypeByName(_ReportFormulaTypeDTO.TypeName).TypeName.Length>0)
            {
                throw new BusinessException("FP0002");
            }
            return true;
        }
        #endregion

        #region //更新公式分类信息
        /// <summary>
        /// Looks up the new name and throws FP0002 if it belongs to a category whose TypeID
        /// differs, ignoring case. Keeping a category's own name passes because the IDs match:
        /// renaming A to B's name fails, while saving A with its current name succeeds. No onCreate
        /// check runs here, and a zero-row update returns false without touching the XML.
        /// </summary>
        public bool Update(ReportFormulaTypeDTO _ReportFormulaTypeDTO)
        {
            if (_ReportFormulaTypeDTO == null)
                return false;
            ReportFormulaTypeDTO tempfct = GetFormulaTypeByName(_ReportFormulaTypeDTO.TypeName);
            if (tempfct.TypeName.Length > 0 && string.Compare(tempfct.TypeID, _ReportFormulaTypeDTO.TypeID, StringComparison.OrdinalIgnoreCase) != 0)
            {
                throw new BusinessException("FP0002");
            }
            string strSql = SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportFormulaTypeDTO);
            int iRet = base.Update(strSql);
            if (iRet > 0)
                UpdateFile();

            if (iRet <= 0) return false;
            else return true;
        }
        #endregion

        #region //删除公式类别信息
        /// <summary>
        /// typeID is escaped and embedded as an N'...' literal. onDelete either returns true or
        /// throws, so a blocked delete raises FP0003 instead of returning false.
        /// </summary>
        public bool Delete(object typeID)
        {
            int iRet = -1;
            if (onDelete(typeID))
            {
                string strSql = " Delete From TUFO_ReportFormulaType Where ID=N'" + EscapeSqlValue(typeID) + "'";
                iRet = Del(strSql);
                if (iRet > 0)
                    UpdateFile();
            }

            if (iRet <= 0) return false;
            else return true;
        }
        /// <summary>
        /// Asks ReportFormula for the formulas in this category. Any count above zero blocks the
        /// delete.
        /// </summary>
        public bool onDelete(object typeID)
        {
            ReportFormula _ReportFormula = new ReportFormula();
            if (_ReportFormula.GetFormulaByTypeID(typeID).Count > 0)
            {
                throw new BusinessException("FP0003");
            }
            return true;
        }
        #endregion

        #region //取得函数集合

        public List<ReportFormulaTypeDTO> GetAllFormulaType()
        {
            // Sets the shared filter to NoLevel before GetFormulaType reads it. The order matters
            // because GetFormulaType takes no parameter.
            subSysID = ReportSubSysDTO.NoLevel;
            return GetFormulaType();
        }

        /// <summary>
        /// Scans the category list and compares IDs by their string form, case-sensitively, unlike
        /// the case-insensitive check in Update. formulaTypeID must be non-null, and a new DTO
        /// rather than null comes back when nothing matches.
        /// </summary>
        public ReportFormulaTypeDTO GetFormulaTypeByID(object formulaTypeID)
        {
            subSysID = ReportSubSysDTO.NoLevel;
            foreach (ReportFormulaTypeDTO _ReportFormulaTypeDTO in GetFormulaType())
            {
                if (_ReportFormulaTypeDTO.TypeID.ToString() == formulaTypeID.ToString())
                {
                    return _ReportFormulaTypeDTO;
                }
            }
            return new ReportFormulaTypeDTO();
        }
        /// <summary>
        /// Exact, case-sensitive name match over the NoLevel list. A new DTO is returned when no
        /// name matches.
        /// </summary>
        public ReportFormulaTypeDTO GetFormulaTypeByName(string formulaTypeName)
        {
            subSysID = ReportSubSysDTO.NoLevel;
            foreach (ReportFormulaTypeDTO _ReportFormulaTypeDTO in GetFormulaType())
            {
                if (_ReportFormulaTypeDTO.TypeName.ToString() == formulaTypeName)
                {
                    return _ReportFormulaTypeDTO;
                }
            }
            return new ReportFormulaTypeDTO();
        }
        /// <summary>
        /// Uses the given subsystem as the filter, so the result also includes visible
        /// template-flag categories from other subsystems.
        /// </summary>
        public List<ReportFormulaTypeDTO> GetFormulaTypeBySubSysID( ReportSubSysDTO _ReportSubSysDTO)
        {
            subSysID = _ReportSubSysDTO;
            return GetFormulaType();
        }
        /// <summary>
        /// Unlike GetFormulaTypeBySubSysID, keeps only categories whose SubSysId equals the
        /// argument, with no template-flag extension. It loads the NoLevel list first and filters
        /// it in memory.
        /// </summary>
        public List<ReportFormulaTypeDTO> GetFormulaTypeOnlyBySubSysID( ReportSubSysDTO reportSubSysDTO)
        {
            List<ReportFormulaTypeDTO> lst=new List<ReportFormulaTypeDTO>();
            subSysID = ReportSubSysDTO.NoLevel;
            List<ReportFormulaTypeDTO> lstAllFormula=GetFormulaType();
            foreach (ReportFormulaTypeDTO fp in lstAllFormula)
            {
                if (fp.SubSysId == reportSubSysDTO) lst.Add(fp);
            }
            lstAllFormula.Clear();
            return lst;
        }

        /// <summary>
        /// Finds the category of a named formula through a subquery on TUFO_ReportFormula. The
        /// scalar subquery expects at most one formula with that name. Returns the first row, or a
        /// new DTO when there is none.
        /// </summary>
        public ReportFormulaTypeDTO GetFormulaTypeByFormulaName(string formulaName)
        {
            List<ReportFormulaTypeDTO> returnList = new List<ReportFormulaTypeDTO>();
            string strSql = GetSelectSqlMain() + " where ID=(Select TypeID From TUFO_ReportFormula Where FormulaName=N'"+EscapeSqlValue(formulaName)+"')";
            returnList = FormReportAdapter<ReportFormulaTypeDTO>.AdaptToList(GetData(strSql));

            if (returnList.Count > 0) return returnList[0];
                
            return new ReportFormulaTypeDTO();
        }
        #endregion

        #endregion

    }
}
