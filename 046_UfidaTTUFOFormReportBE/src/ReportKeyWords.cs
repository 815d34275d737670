/*
 * Manages report keyword rows in table TUFO_ReportKeyWords and keeps an XML copy of the whole
 * table in a config cache. Create, Update and Delete each run a check method first. They then
 * build SQL text with single quotes doubled and run it through inherited helpers, rebuilding the
 * cached XML only when rows were affected. Reads go through GetReportKeyWords, which rebuilds the
 * cache when it is empty, parses to null or disagrees with the table's row count, then filters by
 * subsystem. That filter is the instance field subSysID, so every read, including those inside
 * onCreate and OnUpdate, uses whatever value the last caller set.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.Config;
using Ufida.T.TUFO.FormReport.Config.ConfigItem;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 关键字 业务实体类
    /// </summary>
    [Serializable]
    public class ReportKeyWords : ReportBusinessEntity
    {
        /// <summary>
        /// Subsystem filter read by GetReportKeyWords: an empty string returns every keyword, and
        /// any other value returns only matching ones. It is instance state, so it keeps its value
        /// across calls on the same object.
        /// </summary>
        string subSysID = string.Empty;

        /// <summary>
        /// 报表实体保存 ReportXmlFactory 工厂
        /// </summary>
        private ReportXmlAnalyseFactory<ReportKeyWordsDTO> _ReportXmlAnalyseFactory;

        /// <summary>
        /// 新增插入默认构造函数
        /// </summary>
        public ReportKeyWords()
        {
            // Parses the cached XML back into keyword DTOs; CreateXml produces that XML from the
            // same table.
            _ReportXmlAnalyseFactory = new ReportXmlAnalyseFactory<ReportKeyWordsDTO>("TUFO_ReportKeyWords");
        }

        //查询实体主表数据，包含了：将实体数据保存到缓存文件时用
        ReportXmlCreateFactory _ReportXmlFactory = new ReportXmlCreateFactory("TUFO_ReportKeyWords");

        #region 缓存类方法

        /// <summary>
        /// 更新关键字缓存
        /// </summary>
        /// <returns></returns>
        private bool UpdateFile()
        {
            //得到新的XML字符          
            string xml = CreateXml();

            //保存关键字xml到缓存中
            return ConfigManager.GetInstance().Write(ReportConfigItem.ReportKeyWords, xml);
        }

        /// <summary>
        /// 生成XML字符型（以报表的为准），（保存在文件中）
        /// </summary>
        /// <returns></returns>
        private string CreateXml()
        {
            // Ordering by ID gives the cached XML a stable row order, so two rebuilds of an
            // unchanged table yield the same text.
            string sql = GetSelectSqlMain() + " Order By ID ASC ";
            string xml = string.Empty;
            UFTable _DataSet = GetData(sql);
            // An empty table leaves xml as the empty string, and that empty text is written to the
            // cache, so the next read sees empty text and rebuilds again.
            if (_DataSet.DataTable.Rows.Count > 0)
            {
                xml = _ReportXmlFactory.CreateXml(_DataSet.DataTable);
            }
            return xml;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // Doubling quotes keeps the value inside the N'...' literal it is appended into, e.g.
            // O'Neil becomes O''Neil. Null is passed through, and StringBuilder.Append of null
            // adds nothing, so a null field ends up as N''.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 关键字 sql拼接语句
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <returns></returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportKeyWordsDTO _ReportKeyWordsDTO)
        {
            string sql = string.Empty;
            System.Text.StringBuilder _StringBuilder = new System.Text.StringBuilder();
            // Only Create and Update produce text; any other operation type leaves sql empty.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    _StringBuilder.Append("Insert Into ");
                    _StringBuilder.Append("TUFO_ReportKeyWords");
                    _StringBuilder.Append(" ( ");
                    _StringBuilder.Append("KeyName");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("KeyText");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("KeyType");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("SubSysId");
                    _StringBuilder.Append(" ) ");
                    _StringBuilder.Append(" Values( N'");

                    _StringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyName));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyText));
                    _StringBuilder.Append("',N'");
                    // KeyType is converted to its string form and stored as a quoted Unicode
                    // literal, like the text columns.
                    _StringBuilder.Append(EscapeSql(Convert.ToString(_ReportKeyWordsDTO.KeyType)));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.SubSysId));
                    _StringBuilder.Append("') ");
                    sql = _StringBuilder.ToString();
                    break;
                case BEOperateType.Update:
                    _StringBuilder.Append("Update ");
                    _StringBuilder.Append("TUFO_ReportKeyWords");
                    _StringBuilder.Append(" Set ");
                    _StringBuilder.Append("KeyName");
                    _StringBuilder.Append("=N'");
                    _StringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyName));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("KeyText");
                    _StringBuilder.Append("=N'");
                    _StringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.KeyText));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("KeyType");
                    _StringBuilder.Append("=N'");
                    _StringBuilder.Append(EscapeSql(Convert.ToString(_ReportKeyWordsDTO.KeyType)));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("SubSysId");
                    _StringBuilder.Append("=N'");
                    _StringBuilder.Append(EscapeSql(_ReportKeyWordsDTO.SubSysId));
                    _StringBuilder.Append("'");
                    // The Where clause ends at the column name with no comparison; the caller must
                    // append "=N'...'" (Update appends the old name) before the text is valid SQL.
                    _StringBuilder.Append(" Where ");
                    _StringBuilder.Append("KeyName");
                    sql = _StringBuilder.ToString();
                    break;
            }
            return sql;
        }

        /// <summary>
        /// 得到总数
        /// </summary>
        /// <returns></returns>
        private static int GetCount()
        {
            // The row count is used by GetReportKeyWords to detect a cache that no longer matches
            // the table.
            UFTable _DataSet = GetData("select count(1) from TUFO_ReportKeyWords");
            if (_DataSet != null && _DataSet.DataTable != null)
            {
                return int.Parse(_DataSet.DataTable.Rows[0][0].ToString());
            }
            return 0;
        }

        /// <summary>
        /// 查询关键字主表字段
        /// </summary>
        /// <returns></returns>
        private static string GetSelectSqlMain()
        {
            string sql = string.Empty;
            System.Text.StringBuilder _StringBuilder = new System.Text.StringBuilder();
            _StringBuilder.Append(" Select ");
            _StringBuilder.Append("KeyName");
            _StringBuilder.Append(",");
            _StringBuilder.Append("KeyText");
            _StringBuilder.Append(",");
            _StringBuilder.Append("KeyType");
            _StringBuilder.Append(",");
            _StringBuilder.Append("SubSysId");
            _StringBuilder.Append(",");
            _StringBuilder.Append("ID");
            _StringBuilder.Append(" From ");
            _StringBuilder.Append("TUFO_ReportKeyWords");
            return _StringBuilder.ToString();
        }

        /// <summary>
        /// 获得关键字列表（子系统ID为空时则获取全部关键字）
        /// </summary>
        /// <returns></returns>
        private List<ReportKeyWordsDTO> GetReportKeyWords()
        {
            // First try the cached XML; when it is empty, regenerate it from the table and read it
            // back.
            string xml = ConfigManager.GetInstance().ReadCache(ReportConfigItem.ReportKeyWords);

            if (string.IsNullOrEmpty(xml))
            {
                UpdateFile();
                xml = ConfigManager.GetInstance().Read(ReportConfigItem.ReportKeyWords);
            }
            //反序列化为关键字列表
            List<ReportKeyWordsDTO> _ReportKeyWordsList = _ReportXmlAnalyseFactory.AnalyseXml(xml);

            // Even non-empty XML is rebuilt when its keyword count differs from the table, e.g.
            // the cache lists 5 keywords after another process inserted a 6th. Each read therefore
            // costs one count query.
            if (_ReportKeyWordsList == null || _ReportKeyWordsList.Count !=GetCount())
            {
                UpdateFile();
                xml = ConfigManager.GetInstance().Read(ReportConfigItem.ReportKeyWords);                
                _ReportKeyWordsList = _ReportXmlAnalyseFactory.AnalyseXml(xml); 
            }

            // The == here compares string values, so only an exact empty string skips filtering. A
            // null subSysID goes to the filter branch, where string.Compare(null, null) is 0, so
            // only DTOs whose SubSysId is also null match.
            if (string.Empty == subSysID)
            {
                //返回全部的关键字信息
                return _ReportKeyWordsList;
            }
            else
            {
                //创建子系统相关关键字信息的临时对象
                List<ReportKeyWordsDTO> _tempReportKeyWordsList = new List<ReportKeyWordsDTO>();

                // Matching is ordinal and case-insensitive, so a filter of "gl" keeps keywords
                // whose SubSysId is "GL".
                foreach (ReportKeyWordsDTO _ReportKeyWordsDTO in _ReportKeyWordsList)
                {
                    //与当前子系统Id相同才返回 
                    if (string.Compare(_ReportKeyWordsDTO.SubSysId, subSysID, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _tempReportKeyWordsList.Add(_ReportKeyWordsDTO);
                    }
                }

                return _tempReportKeyWordsList;
            }
        }

        #endregion

        #region 公共接口

        /// <summary>
        /// 新建关键字
        /// </summary>
        /// <returns></returns>
        public bool Create(ReportKeyWordsDTO _ReportKeyWordsDTO)
        {
            // A null DTO returns false rather than throwing; the other failures come from onCreate
            // as BusinessException.
            if (_ReportKeyWordsDTO == null)
            {
                return false;
            }
            int iResult = -1;
            // onCreate either throws or returns true, so in practice this branch always runs when
            // no exception is raised.
            if (onCreate(_ReportKeyWordsDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportKeyWordsDTO);
                // The inherited Create overload runs the SQL text; a positive result means a row
                // was inserted, and only then is the cache rebuilt.
                iResult = this.Create(sql);
                if (iResult > 0)
                {
                    //更新关键字缓存中的文件
                    this.UpdateFile();
                }
            }
            // False means no row was inserted, i.e. the statement affected zero rows.
            if (iResult <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查关键字是否有创建权限
        /// </summary>
        /// <returns></returns>
        public bool onCreate(ReportKeyWordsDTO _ReportKeyWordsDTO)
        {
           
            //检查是否存在相同的关键字名
            if (_ReportKeyWordsDTO.KeyName.Length < 1)
            {
                throw new BusinessException("FP0012");//为空不能使用
            }
            string keyName = _ReportKeyWordsDTO.KeyName;
            
            // The duplicate scan uses the list filtered by the current subSysID, and its ==
            // comparison is case-sensitive. The direct query below then checks the whole table,
            // catching names that the filtered or stale list missed.
            List<ReportKeyWordsDTO> _ReportKeyWordsList = GetReportKeyWords();
            if (_ReportKeyWordsList != null)
            {
                foreach (ReportKeyWordsDTO _ReportKeyWords in _ReportKeyWordsList)
                {
                    if (_ReportKeyWords.KeyName == keyName)
                    {
                        throw new BusinessException("FP0013");//已存在相同的关键字呢称
                    }
                }
                _ReportKeyWordsList.Clear();
            }
           
            // Any row with this name in the table rejects the new keyword with FP0013, the same
            // error as a match found in the list.
            string sql = "Select KeyName From TUFO_ReportKeyWords Where KeyName=N'" + EscapeSql(keyName) + "'";
            if (this.HasRow(sql))
            {
                throw new BusinessException("FP0013");//已存在相同的关键字呢称
            }
            return true;
        }

      

        /// <summary>
        /// 更新关键字
        /// </summary>
        /// <returns></returns>
        public bool Update(ReportKeyWordsDTO _ReportKeyWordsDTO, string oldKeyName)
        {
            if (_ReportKeyWordsDTO == null)
            {
                return false;
            }
            // OnUpdate returns false only for a null DTO, which is already handled above, so
            // failures here arrive as BusinessException.
            if (!this.OnUpdate(_ReportKeyWordsDTO, oldKeyName))
            {
                return false;//不具有更新权限
            }
            string sql = this.SqlStringHelper(BEOperateType.Update, _ReportKeyWordsDTO);
            //按旧关键字名定位待更新的记录
            sql += "=N'" + EscapeSql(oldKeyName) + "'";
            int iResult = this.Update(sql);
            if (iResult > 0)
            {
                //更新关键字缓存中的文件
                this.UpdateFile();
            }
            if (iResult <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查关键字是否有更新权限
        /// </summary>
        /// <returns></returns>
        public bool OnUpdate(ReportKeyWordsDTO _ReportKeyWordsDTO, String oldKeyName)
        {
            if (_ReportKeyWordsDTO == null)
            {
                return false;
            }
            //检查是否存在相同的关键字名
            if (_ReportKeyWordsDTO.KeyName.Length < 1)
            {
                throw new BusinessException("FP0012");//为空不能使用
            }
            //如果没有改名则不处理后续的数据检查
            if (string.Compare(_ReportKeyWordsDTO.KeyName, oldKeyName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            List<ReportKeyWordsDTO> _ReportKeyWordsList = GetReportKeyWords();
            if (_ReportKeyWordsList == null || _ReportKeyWordsList.Count < 1)
            {
                // The fallback GetAllReportKeyWords resets subSysID to empty, so after this path
                // later reads on the same instance are no longer filtered.
                _ReportKeyWordsList = this.GetAllReportKeyWords();
            }
            if (_ReportKeyWordsList != null)
            {
                foreach (ReportKeyWordsDTO _ReportKeyWords in _ReportKeyWordsList)
                {
                    if (_ReportKeyWords.KeyName == _ReportKeyWordsDTO.KeyName)
                    {
                        throw new BusinessException("FP0013");//已存在相同的关键字呢称
                    }
                }
                _ReportKeyWordsList.Clear();
            }
            // The table check runs even when the list scan passed, because the list may be
            // filtered by subsystem.
            string sql = "Select KeyName From TUFO_ReportKeyWords Where KeyName=N'" + EscapeSql(_ReportKeyWordsDTO.KeyName) + "'";
            if (this.HasRow(sql))
            {
                throw new BusinessException("FP0013");//已存在相同的关键字呢称
            }
            return true;
        }

        /// <summary>
        /// 删除关键字
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public bool Delete(string keyName)
        {
            int result = -1;
            if (this.onDelete(keyName))
            {
                string sql = " Delete From TUFO_ReportKeyWords Where KeyName=N'" + EscapeSql(keyName) + "'";
                // Del returns the affected row count; an unknown name deletes nothing, so Delete
                // returns false and the cache is left as it was.
                result = this.Del(sql);
                if (result > 0)
                {
                    //更新关键字缓存中的文件
                    this.UpdateFile();
                }
            }
            if (result <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 检查关键字是否有删除权限
        /// </summary>
        /// <returns></returns>
        public bool onDelete(string keyName)
        {
            // Any row in TUFO_ReportKeyWordsData that uses this name blocks the delete with
            // FP0014. Delete itself has no other precondition.
            string sql = "Select KeyName From TUFO_ReportKeyWordsData Where KeyName=N'" + EscapeSql(keyName) + "'";
            if (this.HasRow(sql))
            {
                throw new BusinessException("FP0014");//被引用不能删除       
            }
            return true;
        }

        /// <summary>
        /// 获得指定子系统的关键字列表
        /// </summary>
        /// <param name="sysID"></param>
        /// <returns></returns>
        public List<ReportKeyWordsDTO> GetReportKeyWordsBySysID(string sysID)
        {
            // The filter is stored on the instance before the read and stays set for later calls,
            // including the lists read by onCreate and OnUpdate.
            this.subSysID = sysID;            
            return GetReportKeyWords();
        }

        /// <summary>
        /// 获得关键字的列表
        /// </summary>
        /// <returns></returns>
        public List<ReportKeyWordsDTO> GetAllReportKeyWords()
        {
            // Clearing the filter makes GetReportKeyWords return every keyword.
            this.subSysID = string.Empty; 
            List<ReportKeyWordsDTO> _ReportKeyWordsList = GetReportKeyWords();
            if (_ReportKeyWordsList == null || _ReportKeyWordsList.Count < 1)
            {
                // When the cache yields nothing, the table is queried directly without ordering
                // and adapted to DTOs; the table is cleared once the list has been built from it.
                UFTable _DataSet = GetData(GetSelectSqlMain());
                _ReportKeyWordsList = FormReportAdapter<ReportKeyWordsDTO>.AdaptToList(_DataSet);
                _DataSet.Clear();
            }
            return _ReportKeyWordsList;
        }

        /// <summary>
        /// 获得关键字的列表
        /// </summary>
        /// <returns></returns>
        public List<ReportKeyWordsDTO> GetAllReportKeyWords(ReportSubSysDTO SubSys)
        {
            // The DTO's string form is used as the subsystem id. Like GetReportKeyWordsBySysID,
            // this leaves that id set as the instance filter.
            return GetReportKeyWordsBySysID(SubSys.ToString());
        }

        #endregion



    }

}
