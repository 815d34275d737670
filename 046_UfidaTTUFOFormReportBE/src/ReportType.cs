/*
 * Maintains the tree of report categories stored in the TUFO_ReportType table and keeps an XML
 * copy of the visible categories in the configuration store. Writes are SQL text built by string
 * concatenation, with EscapeSqlText doubling single quotes. After a successful create, update or
 * delete, UpdateFile regenerates the XML from the database so later reads see the change. Reads go
 * through GetReportType, which parses that XML and filters it by the subSysID field; each getter
 * falls back to a direct query when the parsed list gives no result. Each node stores its level, a
 * HasChild/IsEndNode pair and an InId path of its ancestors' IDs joined by underscores, and the
 * create, update and delete methods keep these in step.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.TUFO.FormReport.Config;
using Ufida.T.TUFO.FormReport.Config.ConfigItem;
using Ufida.T.TUFO.FormReport.DTO;
using System;
using System.Collections.Generic;
using System.Text;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 报表的BE类
    /// </summary>
    [Serializable]
    public class ReportType : ReportBusinessEntity
    {
        #region 变量声明
        /// <summary>
        /// Turns the cached XML back into ReportTypeDTO lists inside GetReportType; it starts as
        /// null and is created in the constructor.
        /// </summary>
        private ReportXmlAnalyseFactory<ReportTypeDTO> _ReportXmlAnalyseFactory=null;
        /// <summary>
        /// Serializes rows of TUFO_ReportType into the XML text that UpdateFile stores; it is given
        /// the same table name as the parsing factory above.
        /// </summary>
        private ReportXmlCreateFactory _ReportXmlFactory = new ReportXmlCreateFactory("TUFO_ReportType");
        #endregion

        #region 构造函数
        public ReportType()
        {
            _ReportXmlAnalyseFactory = new ReportXmlAnalyseFactory<ReportTypeDTO>("TUFO_ReportType");
        }

        #endregion

        #region 私有方法
        /// <summary>
        /// 生成报表分类转为XML文件
        /// </summary>
        /// <returns></returns>
        private bool UpdateFile()
        {
            // Rebuilds the XML in full from the current database rows rather than patching the old
            // cache, so every insert, update or delete that has already run is reflected.
            string _XMLInformationStr = this.CreateXml();
            // The result is whatever the configuration store's Write reports; Create, Update and
            // Delete ignore it, so their own return value depends only on affected row counts.
            return ConfigManager.GetInstance().Write(ReportConfigItem.REPORT_TYPE_INFO, _XMLInformationStr);
        }
        /// <summary>
        /// 根据报表分类的相关信息,生成XML文件
        /// </summary>
        /// <returns></returns>
        private string CreateXml()
        {
            // Supplies the subsystem list that is spliced verbatim into the IN clause below, so
            // its text must already be a valid SQL value list.
            ModulesOfTufoHelper _ModulesOfTufoHelper = new ModulesOfTufoHelper();
            // Only categories in the Create state, of subsystems whose functions are enabled, go
            // into the cache, ordered by NumbID so readers get creation order.
            UFTable _UFTable = GetData(GetSelectSqlMain() + " where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + " and SubSysId in (" + _ModulesOfTufoHelper.GetModulesStringByFunctionEnabled() + ") Order By NumbID ASC ");

            // Hands the raw DataTable to the create factory, whose output is the text UpdateFile
            // writes under REPORT_TYPE_INFO.
            return this._ReportXmlFactory.CreateXml(_UFTable.DataTable);
        }

        /// <summary>
        /// 帮助生成执行SQL语句
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportTypeDTO"></param>
        /// <returns></returns>
        private string SqlStringHelper(BEOperateType _BEOperateType, ReportTypeDTO _ReportTypeDTO)
        {
            string _SqlStr = string.Empty;
            StringBuilder _StringBuilder = new StringBuilder();
            // Only Create and Update produce SQL; any other operation value leaves the result as
            // the empty string set above.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    {
                        // The column list here and the VALUES list below must stay in the same
                        // order: Name, Code, CreateDate, IsSystem, IDParent, TypeLevel, SubSysId,
                        // TypeState, HasChild.
                        _StringBuilder.Append("Insert Into ");
                        _StringBuilder.Append("TUFO_ReportType");
                        _StringBuilder.Append(" ( ");
                        _StringBuilder.Append("Name");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("Code");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("CreateDate");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("IsSystem");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("IDParent");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("TypeLevel");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("SubSysId");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("TypeState");
                        _StringBuilder.Append(",");
                        _StringBuilder.Append("HasChild");
                        _StringBuilder.Append(" ) ");
                        _StringBuilder.Append(" Values( N'");
                        // Name and Code go through FilterSpecialValue, the other text fields
                        // through EscapeSqlText; all are placed inside N'...' literals so Unicode
                        // text is kept.
                        _StringBuilder.Append(FilterSpecialValue(_ReportTypeDTO.TypeName));
                        _StringBuilder.Append("',N'");
                        _StringBuilder.Append(FilterSpecialValue(_ReportTypeDTO.TypeCode));
                        _StringBuilder.Append("',");
                        // The date is appended without surrounding quotes, so TPDateTime.ToSQL's
                        // output must already be a complete SQL expression.
                        _StringBuilder.Append(TPDateTime.ToSQL(_ReportTypeDTO.CreateDate));
                        _StringBuilder.Append(",N'");
                        _StringBuilder.Append(EscapeSqlText(_ReportTypeDTO.IsSystem));
                        _StringBuilder.Append("',");
                        // An empty ParentID writes SQL NULL, making the row top-level; the
                        // top-level lookups elsewhere test IDParent is null, not an empty string.
                        if (_ReportTypeDTO.ParentID.Length < 1)
                        {
                            _StringBuilder.Append("null");
                        }
                        else
                        {
                            _StringBuilder.Append("N'");
                            _StringBuilder.Append(EscapeSqlText(_ReportTypeDTO.ParentID));
                            _StringBuilder.Append("'");
                        }
                        _StringBuilder.Append(",N'");
                        // TypeLevel and the state number are written inside quotes while HasChild
                        // is not, leaving the conversion to the column types to the database.
                        _StringBuilder.Append(_ReportTypeDTO.TypeLevel);
                        _StringBuilder.Append("',N'");
                        _StringBuilder.Append(EscapeSqlText(_ReportTypeDTO.SubSysId));
                        _StringBuilder.Append("','");
                        _StringBuilder.Append(Convert.ToInt32(_ReportTypeDTO.State));
                        _StringBuilder.Append("',");
                        _StringBuilder.Append(_ReportTypeDTO.HasChild);
                        // Appending select @@identity makes the batch return the identity value
                        // generated by this insert, which Create reads through executeScalar as
                        // both the new ID and NumbID.
                        _StringBuilder.Append(");select @@identity; ");
                        _SqlStr = _StringBuilder.ToString();
                        break;
                    }
                case BEOperateType.Update:
                    {
                        // Update rewrites name, code, parent, level, subsystem and state of the
                        // row whose ID equals TypeID; CreateDate, IsSystem and HasChild are left
                        // as stored.
                        _StringBuilder.Append("Update ");
                        _StringBuilder.Append("TUFO_ReportType");
                        _StringBuilder.Append(" Set ");
                        _StringBuilder.Append("Name");
                        _StringBuilder.Append("=N'");
                        _StringBuilder.Append(FilterSpecialValue(_ReportTypeDTO.TypeName));
                        _StringBuilder.Append("',");
                        _StringBuilder.Append("Code");
                        _StringBuilder.Append("=N'");
                        _StringBuilder.Append(FilterSpecialValue(_ReportTypeDTO.TypeCode));
                        _StringBuilder.Append("',");
                        // IDParent is written only when ParentID is not empty;
                        // otherwise the stored parent is left as it is.
                        if (_ReportTypeDTO.ParentID.Length > 0)
                        {
                            _StringBuilder.Append("IDParent");
                            _StringBuilder.Append("=N'");
                            _StringBuilder.Append(EscapeSqlText(_ReportTypeDTO.ParentID));
                            _StringBuilder.Append("',");
                        }
                        _StringBuilder.Append("TypeLevel");
                        _StringBuilder.Append("=N'");
                        _StringBuilder.Append(_ReportTypeDTO.TypeLevel);
                        _StringBuilder.Append("',");
                        _StringBuilder.Append("SubSysId");
                        _StringBuilder.Append("=N'");
                        _StringBuilder.Append(EscapeSqlText(_ReportTypeDTO.SubSysId));
                        _StringBuilder.Append("',");
                        _StringBuilder.Append("TypeState");
                        _StringBuilder.Append("='");
                        _StringBuilder.Append(Convert.ToInt32(_ReportTypeDTO.State));
                        _StringBuilder.Append("'");
                        // TypeState is the last assignment, so no comma precedes Where; a column
                        // added after it needs its own leading comma.
                        _StringBuilder.Append(" Where ");
                        _StringBuilder.Append("ID");
                        _StringBuilder.Append("=N'");
                        _StringBuilder.Append(EscapeSqlText(_ReportTypeDTO.TypeID));
                        _StringBuilder.Append("'");
                        _SqlStr = _StringBuilder.ToString();
                        break;
                    }
                case BEOperateType.Delete:
                    {
                        break;
                    }
            }
            return _SqlStr;
        }
        
        /// <summary>
        /// Returns the column list with a leading space and no WHERE clause, so each caller appends
        /// its own where text; this column order is what FormReportAdapter and the XML factory
        /// receive.
        /// </summary>
        private static string GetSelectSqlMain()
        {
            StringBuilder _StringBuilder = new StringBuilder();
            _StringBuilder.Append(" Select ");
            _StringBuilder.Append("ID");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Name");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Code");
            _StringBuilder.Append(",");
            _StringBuilder.Append("CreateDate");
            _StringBuilder.Append(",");
            _StringBuilder.Append("IsSystem");
            _StringBuilder.Append(",");
            _StringBuilder.Append("IDParent");
            _StringBuilder.Append(",");
            _StringBuilder.Append("TypeLevel");
            _StringBuilder.Append(",");
            _StringBuilder.Append("SubSysId");
            _StringBuilder.Append(",");
            _StringBuilder.Append("HasChild");
            _StringBuilder.Append(",");
            _StringBuilder.Append("NumbID");
            _StringBuilder.Append(",");
            _StringBuilder.Append("TypeState");
            _StringBuilder.Append(",");
            _StringBuilder.Append("InId");
            _StringBuilder.Append(" From ");
            _StringBuilder.Append("TUFO_ReportType");
            return _StringBuilder.ToString();
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlText(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // it's becomes it''s; Convert.ToString turns a null object into an empty string, so a
            // null ID yields an empty literal.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 获取报表分类信息
        /// </summary>
        /// <returns></returns>
        private List<ReportTypeDTO> GetReportType()
        {
            //到静态配置文件读取报表的分类信息!
            string xmlStr = ConfigManager.GetInstance().Read(ReportConfigItem.REPORT_TYPE_INFO);
            List<ReportTypeDTO> _ReportTypeDTOList = new List<ReportTypeDTO>();
            if (_ReportTypeDTOList == null || _ReportTypeDTOList.Count < 1)
            {
                // Regenerates the cached XML from the database, reads it back and parses it, so
                // the list reflects the current rows.
                this.UpdateFile();
                xmlStr = ConfigManager.GetInstance().Read(ReportConfigItem.REPORT_TYPE_INFO);
                _ReportTypeDTOList = this._ReportXmlAnalyseFactory.AnalyseXml(xmlStr);
            }
            // subSysID is the instance field set by the public getters before calling here; empty
            // means no subsystem filter, and the whole parsed list is returned.
            if (string.Empty == subSysID)
            {
                return _ReportTypeDTOList;
            }
            List<ReportTypeDTO> _ReportTypeList = new List<ReportTypeDTO>();
            if (_ReportTypeDTOList != null)
            {
                foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
                {
                    // Matching is an exact string comparison on SubSysId, e.g. a subSysID of "3"
                    // keeps only categories whose SubSysId is "3".
                    if (_ReportTypeDTO.SubSysId == subSysID)
                    {
                        _ReportTypeList.Add(_ReportTypeDTO);
                    }
                }
                // With a filter, the result is an empty list rather than null when nothing
                // matches; null comes back only when parsing produced no list at all.
                return _ReportTypeList;
            }
            return null;
        }

        /// <summary>
        /// Filter shared by the getters through GetReportType. GetReportTypeBySubSysId sets it,
        /// while GetAllReportType, GetReportTypeByID, GetReportTypeByParentID and the other lookups
        /// reset it to empty first, so a filter from an earlier call does not narrow a later
        /// unfiltered call on the same instance. Being a field, it is shared by all calls made on
        /// one instance.
        /// </summary>
        private string subSysID = string.Empty; 
        #endregion
        
        #region 公开函数Create(创建一个ReportType记录)
        /// <summary>
        /// create the report classification
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <returns></returns>
        public bool  Create(ReportTypeDTO _ReportTypeDTO)
        {
            if (_ReportTypeDTO == null)
            {
                return false;
            }
            // Stays -1 when validation fails, which makes the method return false without touching
            // the database.
            int _Count = -1;
            // onCreate checks that a name is present, that the ID is unused and that no sibling
            // already has the name, before any SQL runs.
            if (this.onCreate(_ReportTypeDTO))
            {
                string _SqlStr = this.SqlStringHelper(BEOperateType.Create, _ReportTypeDTO);
                // executeScalar returns the @@identity value from the insert batch; the same
                // number becomes both the string TypeID and the integer NumbID used for ordering.
                object _ObjTypeID = Command.executeScalar(_SqlStr, false);
                _ReportTypeDTO.TypeID = _ObjTypeID.ToString();
                _ReportTypeDTO.NumbID=int.Parse(_ObjTypeID.ToString());
                _SqlStr = string.Empty;
                //执行成功后,更新父项的HasChild值
                if (_ReportTypeDTO.ParentID.Length > 0)
                {
                    StringBuilder _Str = new StringBuilder();
                    // Marks the parent as having children (HasChild=1, isEndNode=0) now that it
                    // gains this node.
                    _Str.Append(this.CreateUpdateSQL(_ReportTypeDTO.ParentID, 1));
                    _SqlStr = _Str.ToString();
                }
                Command.executeNonQuery(_SqlStr);
                string _ParentInId = string.Empty;
                // Fetches the parent's InId path so the new node's path can extend it.
                string _SqlSelect = "Select Inid from TUFO_ReportType where ID=N'" + EscapeSqlText(_ReportTypeDTO.ParentID) + "'";
                UFTable _UFTable = Command.findTable(_SqlSelect);
                if (_UFTable != null && _UFTable.DataTable != null && _UFTable.DataTable.Rows.Count > 0)
                {
                    _ParentInId = _UFTable.DataTable.Rows[0][0].ToString();
                }
                // Builds the path by appending this ID to the parent's: parent InId "3_8" and new
                // ID 17 give "3_8_17"; a top-level node, or a parent with no InId, gives just
                // "17".
                if (_ParentInId.Length > 0)
                {
                    _ParentInId = _ParentInId + "_" + _ReportTypeDTO.TypeID;
                }
                else
                {
                    _ParentInId = _ReportTypeDTO.TypeID;
                }
                // The new row is flagged as a leaf (isEndNode=1) and gets its path and NumbID;
                // this update's row count alone decides success, and only a positive count
                // rebuilds the XML cache.
                string _SqlUpdate = "update TUFO_ReportType set isEndNode=1,InId='" + EscapeSqlText(_ParentInId) + "',numbid='" + _ReportTypeDTO.NumbID.ToString() + "' Where ID=N'" + EscapeSqlText(_ReportTypeDTO.TypeID) + "'";
                _Count = Command.executeNonQuery(_SqlUpdate);
                if (_Count > 0)
                {
                    this.UpdateFile();
                }
            }
            if (_Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 创建之前的校验
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <returns></returns>
        public bool onCreate(ReportTypeDTO _ReportTypeDTO)
        {
            // Validation order: a name must be present, then the ID must not already exist, then
            // no sibling may share the name.
            if (_ReportTypeDTO.TypeName.Length < 1)
            {
                return false;
            }
            // GetReportTypeByID returns an empty DTO instead of null when nothing is found, so a
            // non-empty TypeName means the ID is already taken.
            if (this.GetReportTypeByID(_ReportTypeDTO.TypeID).TypeName.Length > 0)
            {
                return false;
            }
            // Under a parent, duplicates are looked up by parent and name; at top level the
            // single-argument overload compares only with rows whose IDParent is null.
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                if (this.GetReportTypeByName((object)_ReportTypeDTO.ParentID , _ReportTypeDTO.TypeName).TypeName.Length > 0)
                {
                    return false;
                }
            }
            else if (this.GetReportTypeByName(_ReportTypeDTO.TypeName).TypeName.Length > 0)
                {
                    return false;
                }
            return true;
        }
        #endregion

        #region 公开函数Update(修改一个ReportType记录)
        /// <summary>
        /// 更新报表分类
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <returns></returns>
        public bool Update(ReportTypeDTO _ReportTypeDTO)
        {
            if (_ReportTypeDTO == null)
            {
                return false;
            }
            bool IsSuccess = false;
            // Loads the stored record by ID so its current name, before the change, can be used to
            // find the menu tree entry.
            ReportTypeDTO _ReportType = this.GetReportTypeByID(_ReportTypeDTO.TypeID);
            if (!string.IsNullOrEmpty(_ReportType.TypeName))
            {
                // Asks the privilege menu service for the menu tree ID tied to the stored category
                // name and stores it as the MenuTree_ID dynamic field on the DTO that is later
                // passed to FormReportAuth.UpdateMenuTree.
                var menuTreeID = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IMenuService>().GetAuthMenuTreeID(_ReportType.TypeName);
                _ReportTypeDTO.SetDynamicFieldValue("MenuTree_ID", menuTreeID);
            }

            int _Count = -1;
            // OnUpdate requires ID and name and rejects a name or code clash with another sibling;
            // a failure returns false before any SQL is built.
            if (!this.OnUpdate(_ReportTypeDTO))
            {
                return false;
            }
            // The old record is read before any SQL runs because its ParentID is needed to
            // recompute the flags of the parent the node may be leaving.
            ReportTypeDTO _ReportTypeOld = this.GetReportTypeByID(_ReportTypeDTO.TypeID);
            string _SqlStr = this.SqlStringHelper(BEOperateType.Update, _ReportTypeDTO);
            // When the node has a parent, that parent is marked HasChild=1, isEndNode=0 in the
            // same batch.
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                StringBuilder _Str = new StringBuilder();
                _Str.Append(_SqlStr);
                _Str.Append(";");
                _Str.Append(this.CreateUpdateSQL(_ReportTypeDTO.ParentID, 1));
                _SqlStr = _Str.ToString();
            }
            string _ParentInId = string.Empty;
            // Same path derivation as in Create: the parent's InId plus "_" plus this ID, or the
            // ID alone when no parent path is found.
            string _SqlSelect = "Select Inid from TUFO_ReportType where ID=N'" + EscapeSqlText(_ReportTypeDTO.ParentID) + "'";
            UFTable _UFTable = Command.findTable(_SqlSelect);
            if (_UFTable != null && _UFTable.DataTable != null && _UFTable.DataTable.Rows.Count > 0)
            {
                _ParentInId = _UFTable.DataTable.Rows[0][0].ToString();
            }
            if (_ParentInId.Length > 0)
            {
                _ParentInId = _ParentInId + "_" + _ReportTypeDTO.TypeID;
            }
            else
            {
                _ParentInId = _ReportTypeDTO.TypeID;
            }
            string _SqlUpdate = "update TUFO_ReportType set InId='" + EscapeSqlText(_ParentInId) + "' Where ID=N'" + EscapeSqlText(_ReportTypeDTO.TypeID) + "'";
            _SqlStr = _SqlStr + ";" + _SqlUpdate;
            // Recomputes the old parent's flags after a move: if any row still names it as
            // IDParent it keeps HasChild=1, IsEndNode=0, otherwise it becomes a leaf with
            // HasChild=0, IsEndNode=1. It runs after the row's own update in the batch, so the
            // existence check already sees the new IDParent.
            string _SqlAddition = "If Exists(select Id from TUFO_ReportType where IDParent=N'" + EscapeSqlText(_ReportTypeOld.ParentID) + "') begin ";
            _SqlAddition = _SqlAddition + " update TUFO_ReportType Set HasChild=1,IsEndNode=0 Where ID=N'" + EscapeSqlText(_ReportTypeOld.ParentID) + "'  End  Else Begin ";
            _SqlAddition = _SqlAddition + " update TUFO_ReportType Set HasChild=0,IsEndNode=1 Where ID=N'" + EscapeSqlText(_ReportTypeOld.ParentID) + "'  End ";
            // The batch runs the row and new-parent updates first, then the InId update, then the
            // old-parent recomputation, and finally the descendant level changes produced by
            // StructChildSql, all sent as one string.
            _SqlStr = _SqlStr + ";" + _SqlUpdate + ";" + _SqlAddition + ";" + this.StructChildSql(_ReportTypeDTO.TypeLevel, _ReportTypeDTO);
            //开始事务
            try
            {
                // The batch, the XML refresh and the menu tree update all run inside one
                // transaction; a false result from UpdateMenuTree rolls back and returns false
                // even though base.Update reported changed rows.
                Command.beginTransaction();
                // base.Update's count decides both whether the cache is rebuilt and what the
                // method returns.
                _Count = base.Update(_SqlStr);
                if (_Count > 0)
                {
                    this.UpdateFile();
                }
                //根据当前条件获取xml文件，验证xml文件中的菜单对象是否存在。如果不存在就插入数据
                FormReportAuth _FormReportAuth = new FormReportAuth();
                IsSuccess = _FormReportAuth.UpdateMenuTree(_ReportTypeDTO);
                if (!IsSuccess)
                {
                    Command.rollback();
                    return IsSuccess;
                }
                //事务提交
                Command.commit();
            }
            catch (Exception e)
            {
                //事务回滚
                Command.rollback();
                // Any exception rolls the transaction back and is rethrown as a PlatformException
                // with the original exception passed along.
                throw new PlatformException("修改分类错误", e);
            }
            if (_Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 更新子节点的IsEndNode
        /// </summary>
        /// <param name="parentLevel"></param>
        /// <param name="selfDTO"></param>
        /// <returns></returns>
        private string StructChildSql(int parentLevel,ReportTypeDTO selfDTO)
        {
            //获取所有的报表类型信息
            List<ReportTypeDTO> _TypeDTOList = this.GetAllReportType();
            // Keyed by TypeLevel, so at most one descendant per level is kept; walking the list in
            // order, tempId moves to each match, so the dictionary holds a chain self, child,
            // grandchild and so on, as far as the list order allows.
            Dictionary<int,ReportTypeDTO> _TypeDTODict = new Dictionary<int,ReportTypeDTO>();
            string tempId  = selfDTO.TypeID;
            foreach (ReportTypeDTO _ReportTypeDTO in _TypeDTOList)
            {
                //如果父ID相同，且没有相同的层数的时候
                if (string.Compare(_ReportTypeDTO.ParentID, tempId, StringComparison.OrdinalIgnoreCase) == 0 &&!_TypeDTODict.ContainsKey(_ReportTypeDTO.TypeLevel))
                {
                    _TypeDTODict.Add (_ReportTypeDTO.TypeLevel,_ReportTypeDTO);
                    tempId = _ReportTypeDTO.TypeID;
                }
            }
            StringBuilder _Str = new StringBuilder();
            if(_TypeDTODict.Count > 0)
            {
                foreach (KeyValuePair<int, ReportTypeDTO> _Item in _TypeDTODict)
                {
                    // Each chain entry gets the next level after parentLevel, and every row
                    // sharing that entry's parent is set to it. Example: a node at level 2 with
                    // child A and grandchild B, taking entries in the order they were added, gives
                    // TypeLevel=3 for rows under the node and TypeLevel=4 for rows under A.
                    parentLevel=parentLevel + 1;
                    _Str.Append( " Update TUFO_ReportType Set TypeLevel=" + parentLevel.ToString() +" Where IDParent=N'" + EscapeSqlText(_Item.Value.ParentID) + "';");
                }
            }
            return _Str.ToString();
        }

        /// <summary>
        /// 修改前的校验
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <returns></returns>
        private bool OnUpdate(ReportTypeDTO _ReportTypeDTO)
        {
            // Both ID and name are required; without TypeID there is no row for the update to
            // target.
            if (_ReportTypeDTO.TypeID.Length < 1 || _ReportTypeDTO.TypeName.Length < 1)
            {
                return false;
            }
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                // With a parent, any other row under the same parent sharing the name or the code
                // blocks the update; the node's own row is excluded by ID<>.
                string _SqlSelect = "Select Name From TUFO_ReportType Where (ID<>'" + EscapeSqlText(_ReportTypeDTO.TypeID) + "' and (Name=N'" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "' or Code=N'" + FilterSpecialValue(_ReportTypeDTO.TypeCode) + "')) and IDParent=N'" + EscapeSqlText(_ReportTypeDTO.ParentID) + "'";
                if (HasRow(_SqlSelect))
                {
                    return false;
                }
            }
            else
            {
                // At top level only the name is checked, and only among rows whose IDParent is
                // null.
                string _SqlSelect = "Select Name From TUFO_ReportType Where (ID<>'" + EscapeSqlText(_ReportTypeDTO.TypeID) + "' and Name=N'" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "') and IDParent is null ";
                if (HasRow(_SqlSelect))
                {
                    return false;
                }
            }
           
            return true;
        }
        #endregion

        #region 公开函数Delete(删除一个ReportType记录)
        /// <summary>
        /// 删除报表分类
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool Delete(object typeId)
        {
            int _Count = -1;
            // onDelete refuses a category that still has child categories or report templates.
            if (this.onDelete(typeId))
            {
                string _SqlStr = "Delete From TUFO_ReportType Where ID=N'" + EscapeSqlText(typeId) + "'";
                // The parent check is placed before the delete because it counts the siblings
                // through the row being deleted: if the parent has at most one child, that child
                // is this row, so the parent is reset to a leaf (HasChild=0, IsEndNode=1). For a
                // top-level row IDParent is null, the comparisons match nothing and no parent row
                // is updated.
                _SqlStr = " if Exists   (       select counter from       ( select count(*) as counter from TUFO_ReportType where           IDParent=(select IDParent from TUFO_ReportType where ID=N'" + EscapeSqlText(typeId) + "' )       )   as T1 where counter<=1   )  \r\n Begin \r\n" +
                    "Update TUFO_ReportType Set HasChild=0,IsEndNode=1 Where ID=(select IDParent from TUFO_ReportType where ID=N'" + EscapeSqlText(typeId) + "' ) \r\n" +
                    " End \r\n"+ _SqlStr;
                
                // Del's count decides success and whether the XML cache is rebuilt.
                _Count = Del(_SqlStr);
                if (_Count > 0)
                {
                    this.UpdateFile();
                }
            }
            if (_Count > 0)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 检查是否存在必要的关联
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool onDelete(object typeId)
        {
            string _SqlSelect = string.Empty;
            // Any row naming this ID as its parent blocks deletion.
            _SqlSelect = "Select ID From TUFO_ReportType where IDParent=N'" + EscapeSqlText(typeId) + "'";
            if (HasRow(_SqlSelect))
            {
                return false;
            }
            // A row in TUFO_ReportTemplateBasic whose TypeID is this category also blocks
            // deletion.
            _SqlSelect = "Select TemplateID From TUFO_ReportTemplateBasic where TypeID=N'" + EscapeSqlText(typeId) + "'";
            //是否存在模板
            if (HasRow(_SqlSelect))
            {
                return false;
            }
            return true;
        }
        
        #endregion

        #region 公开函数GetAllReportType(获取所有的报表分类信息)
        /// <summary>
        /// 获取所有的报表分类信息
        /// </summary>
        /// <returns></returns>
        public List<ReportTypeDTO> GetAllReportType()
        {
            // Clears the subsystem filter so GetReportType returns every parsed category.
            subSysID = string.Empty;
            List<ReportTypeDTO> _ReportTypeDTOList = null;
            _ReportTypeDTOList = GetReportType();
            // If the cache gives nothing, the same query CreateXml uses (Create state, enabled
            // subsystems, NumbID order) runs directly and its rows are adapted to DTOs.
            if (_ReportTypeDTOList == null || _ReportTypeDTOList.Count < 1)
            {
                //获取用户有权限的模块dll
                ModulesOfTufoHelper _ModulesOfTufoHelper = new ModulesOfTufoHelper();
                UFTable _UFTable = GetData(GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + " and SubSysId in (" + _ModulesOfTufoHelper.GetModulesStringByFunctionEnabled() + ")   Order By NumbID ASC ");
                _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();
            }
            return _ReportTypeDTOList;
        }
        /// <summary>
        /// 根据创建工具的标识获取报表分类信息
        /// </summary>
        /// <param name="sysId">0:BIP,1:Equip,2:Hirs,3:Oa,4:Member,5:Wpm,6:Assets,7:Isv</param>
        /// <returns></returns>
        public List<ReportTypeDTO> GetReportTypeBySubSysId(string sysId)
        {
            // Sets the filter GetReportType applies; it stays set until another getter resets it.
            subSysID = sysId;
            List<ReportTypeDTO> _ReportTypeDTOList = null;

            _ReportTypeDTOList = GetReportType();
            if (_ReportTypeDTOList == null || _ReportTypeDTOList.Count < 1)
            {
                // This fallback filters by SubSysId only, without the enabled-module list that
                // GetAllReportType uses.
                UFTable _UFTable = GetData(GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) +" And SubSysId=N'" + EscapeSqlText(sysId.ToString()) + "' Order By NumbID ASC ");
                _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();
            }
            return _ReportTypeDTOList;
        }
        #endregion

        #region 公开函数GetReportTypeByID(根据分类ID获取报表分类信息)
        /// <summary>
        /// 根据分类ID获取报表分类信息
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public ReportTypeDTO GetReportTypeByID(object typeID)
        {
            subSysID = string.Empty;
            // The string "root" is mapped to ID 1 before any lookup.
            if (typeID != null && typeID.ToString() == "root")
            {
                typeID = 1;
            }
            List<ReportTypeDTO> _ReportTypeDTOList = new List<ReportTypeDTO>();
            // GetAllReportType runs first and resets subSysID again; the match below is an exact
            // string comparison with typeID.ToString().
            _ReportTypeDTOList = GetAllReportType();
            if (_ReportTypeDTOList != null)
            {
                foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
                {
                    if (_ReportTypeDTO.TypeID == typeID.ToString())
                    {
                        return _ReportTypeDTO;
                    }
                }
            }
           
            // Not in the cached list, so the table is queried directly, still limited to the
            // Create state.
            UFTable _UFTable = GetData(GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + " And ID=N'" + EscapeSqlText(typeID.ToString()) + "'");
            _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
            _UFTable.Clear();
            if (_ReportTypeDTOList.Count > 0)
            {
                return _ReportTypeDTOList[0];
            }
            // Not found gives an empty DTO rather than null; callers test TypeName.Length to tell
            // the two apart.
            return new ReportTypeDTO();
        }
        #endregion

        #region 公开函数GetReportTypeByParentID(根据分类父ID获取报表分类信息)
        /// <summary>
        /// 根据分类父ID获取报表分类信息
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public List<ReportTypeDTO> GetReportTypeByParentID(object typeID)
        {
            subSysID = string.Empty;
            List<ReportTypeDTO> _ReportTypeDTOList = new List<ReportTypeDTO>();
            _ReportTypeDTOList = GetAllReportType();
            // A null argument means parent ID "1"; the string "root" instead selects all level-0
            // categories.
            string tempParentId = typeID == null ? "1" : typeID.ToString();
            List<ReportTypeDTO> _Result = new List<ReportTypeDTO>();
            if (_ReportTypeDTOList != null)
            {
                foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
                {
                    // Parent matching here is exact and case-sensitive, unlike GetEndNode and
                    // StructChildSql, which ignore case.
                    if (_ReportTypeDTO.ParentID == tempParentId || (tempParentId == "root" && _ReportTypeDTO.TypeLevel == 0))
                    {
                        _Result.Add(_ReportTypeDTO);
                    }
                }
            }
            if(_Result.Count>0)
            {
                return _Result;
            }
            else
            {
                // The database fallback, unlike the cached path, leaves out system categories
                // (IsSystem=0) and sorts by NumbID.
                string tempStr = GetSelectSqlMain()
                    + " Where TypeState=" 
                    + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) 
                    + " And IDParent='" 
                    + EscapeSqlText(tempParentId) 
                    + "' And IsSystem=0  Order By NumbID ASC ";
                
                
                // For "root" the fallback selects by TypeLevel 0 instead of by IDParent.
                if (tempParentId == "root")
                {
                    tempStr = GetSelectSqlMain() 
                        + " Where TypeState=" 
                        + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) 
                        + " And TypeLevel='" 
                        + "0" 
                        + "' And IsSystem=0  Order By NumbID ASC ";
                }
                UFTable _UFTable = GetData(tempStr);
                _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();
                return _ReportTypeDTOList;
            }
           
            
        }
        #endregion

        #region 获取指定类别下的最后一级的分类
        /// <summary>
        /// 获取某类SYSID对应的最后一级报表
        /// </summary>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public List<ReportTypeDTO> GetEndReportTypeByParentID(object parentId)
        {
            subSysID = string.Empty;
            List<ReportTypeDTO> _ReportTypeDTOList = new List<ReportTypeDTO>();
            _ReportTypeDTOList = GetAllReportType();
            List<ReportTypeDTO> _LastLevelList = new List<ReportTypeDTO>();
            List<ReportTypeDTO> _Result = new List<ReportTypeDTO>();
            if (_ReportTypeDTOList != null)
            {
                // One pass splits the categories into two groups: the given category itself when
                // it is a leaf (HasChild 0), and its direct children for further expansion.
                foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
                {
                    if (_ReportTypeDTO.HasChild ==0 && _ReportTypeDTO.TypeID.ToLower() == parentId.ToString() )
                    {
                        _Result.Add(_ReportTypeDTO);
                    }
                    else
                        if (_ReportTypeDTO.ParentID.ToLower() == parentId.ToString().ToLower() )
                        {
                            _LastLevelList.Add(_ReportTypeDTO);
                        }
                }
            }
            // Leaf children are taken as they are; children with their own children are expanded
            // by GetEndNode until leaves are reached.
            if (_LastLevelList.Count > 0)
            {
                foreach (ReportTypeDTO reportTypeDTO in _LastLevelList)
                {
                    if (reportTypeDTO.HasChild ==0 )
                    {
                        _Result.Add(reportTypeDTO);
                    }
                    else
                    {
                        this.GetEndNode(_ReportTypeDTOList, reportTypeDTO,ref _Result);
                    }
                }
            }
            if (_Result.Count > 0)
            {
                return _Result;
            }
            else
            {
                // Fallback by path: wrapping InId in underscores and matching %[_]id[_]% finds
                // leaves with the id anywhere in their path, [_] being a literal underscore in a
                // LIKE pattern. For id 8, InId "3_8_17" becomes "_3_8_17_" and matches, while
                // "3_18" does not.
                string tempStr = GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + " And HasChild=0 " +
                    " And  '_'+inid+'_'  like N'%[_]" + EscapeSqlText(parentId.ToString()) + "[_]%' And IsSystem=0  Order By NumbID ASC ";
                UFTable _UFTable = GetData(tempStr);
                _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();
                return _ReportTypeDTOList;
            }
        }
        /// <summary>
        /// 递归获取最后一级节点
        /// </summary>
        /// <param name="allList"></param>
        /// <param name="curDTO"></param>
        /// <param name="result"></param>
        private void GetEndNode(List<ReportTypeDTO> allList, ReportTypeDTO curDTO, ref List<ReportTypeDTO> result)
        {
            // Depth-first walk over the full list: each child of curDTO, matched by ID ignoring
            // case, is added when its HasChild is 0, otherwise its own children are searched the
            // same way. HasChild is the only leaf test, so a node flagged with children but with
            // none listed adds nothing.
            foreach (ReportTypeDTO dto in allList)
            {
                if (string.Compare(curDTO.TypeID, dto.ParentID, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (dto.HasChild ==0)
                    {
                        result.Add(dto);
                    }
                    else
                    {
                        this.GetEndNode(allList, dto, ref result);
                    }
                }
            }

        }
        #endregion

        #region 私有函数GetReportTypeByName(根据分类父ID和分类名称获取报表分类信息)
        /// <summary>
        /// 根据分类父ID和分类名称获取报表分类信息
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private ReportTypeDTO GetReportTypeByName(object parentId, string typeName)
        {
            // Checks the cached list first with exact parent and name comparisons, then the
            // database, and returns an empty DTO when neither has a match.
            subSysID = string.Empty;
            List<ReportTypeDTO> _ReportTypeDTOList = new List<ReportTypeDTO>();
            _ReportTypeDTOList = GetAllReportType();
            foreach (ReportTypeDTO _ReportTypeDTO in _ReportTypeDTOList)
            {
                if (_ReportTypeDTO.ParentID == parentId.ToString() && _ReportTypeDTO.TypeName == typeName)
                {
                    return _ReportTypeDTO;
                }
            }
            UFTable _UFTable = GetData(GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + " And IDParent=N'" + EscapeSqlText(parentId.ToString()) + "' and Name=N'" + FilterSpecialValue (typeName) + "'");
            _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
            _UFTable.Clear();
            if (_ReportTypeDTOList.Count > 0)
            {
                return _ReportTypeDTOList[0];
            }
            return new ReportTypeDTO();
        }
        /// <summary>
        /// 根据分类名称获取报表分类信息
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        private ReportTypeDTO GetReportTypeByName(string typeName)
        {
            // Top-level lookup by name, always from the database; unlike the two-argument overload
            // it leaves subSysID untouched.
            UFTable _UFTable = GetData(GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + " And IDParent is null  and Name=N'" + FilterSpecialValue(typeName) + "'");
            List<ReportTypeDTO> _ReportTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
            _UFTable.Clear();
            if (_ReportTypeDTOList.Count > 0)
            {
                return _ReportTypeDTOList[0];
            }
            return new ReportTypeDTO();
        }
        #endregion

        #region 私有函数CreateUpdateSQL(创建执行语句)
        /// <summary>
        /// 创建执行语句
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="hasChild"></param>
        /// <returns></returns>
        private string CreateUpdateSQL(string typeID, int hasChild)
        {
            // Sets HasChild to the given value and always clears isEndNode, so it marks a node as
            // a parent; the callers here pass 1.
            return "Update TUFO_ReportType Set HasChild=" + hasChild.ToString() + ",isEndNode=0 Where ID=N'" + EscapeSqlText(typeID) + "'";
        }
        #endregion

        #region 公开函数Exists(判断是否已经有同名的节点)
        /// <summary>
        /// 判断是否已经有同名的节点
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <param name="_ReportSubSysDTO"></param>
        /// <returns></returns>
        public bool Exists(ReportTypeDTO _ReportTypeDTO, ReportSubSysDTO _ReportSubSysDTO)
        {
            string _SqlSelect = string.Empty;
            // Name uniqueness is checked within one subsystem and one parent; a top-level node is
            // compared only with other top-level nodes (IDParent is null). The subsystem value is
            // the text of _ReportSubSysDTO.ToString().
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                _SqlSelect = " Select ID From TUFO_ReportType Where Name=N'" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "' And SubSysId= N'" + EscapeSqlText(_ReportSubSysDTO.ToString()) + "' And IDParent=N'" + EscapeSqlText(_ReportTypeDTO.ParentID) + "'";
            }
            else
            {
                _SqlSelect = " Select ID From TUFO_ReportType Where Name=N'" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "' And SubSysId = N'" + EscapeSqlText(_ReportSubSysDTO.ToString()) + "' And IDParent is null ";
            }
            return HasRow(_SqlSelect);
        }

        /// <summary>
        /// 判断是否已经有同编码的
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <param name="_ReportSubSysDTO"></param>
        /// <returns></returns>
        public bool ExistsCode(ReportTypeDTO _ReportTypeDTO, ReportSubSysDTO _ReportSubSysDTO)
        {
            string _SqlSelect = string.Empty;
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                // Code is matched within the subsystem only, with no parent condition.
                _SqlSelect = " Select ID From TUFO_ReportType Where Code=N'" + FilterSpecialValue(_ReportTypeDTO.TypeCode) + "' And SubSysId=N'" + EscapeSqlText(_ReportSubSysDTO.ToString()) + "'";
            }
            else
            {
                _SqlSelect = " Select ID From TUFO_ReportType Where Code=N'" + FilterSpecialValue(_ReportTypeDTO.TypeCode) + "' And SubSysId = N'" + EscapeSqlText(_ReportSubSysDTO.ToString()) + "'";
            }
            return HasRow(_SqlSelect);
        }
        #endregion

        #region 公开函数CheckLevel(检查是否超过了层次的设置)
        /// <summary>
        /// 检查是否不同了分类在分类树中的层次设置
        /// </summary>
        /// <param name="_ReportTypeDTO"></param>
        /// <returns></returns>
        public bool CheckLevel(ReportTypeDTO _ReportTypeDTO)
        {
            // Looks up the parent; an unknown parent, seen as an empty TypeName, fails the check.
            ReportTypeDTO _ReportType = this.GetReportTypeByID(_ReportTypeDTO.ParentID);
            if (_ReportType.TypeName.Length > 0)
            {
                // A parent at level 5 or deeper rejects the child: parent level 4 passes, level 5
                // fails.
                if (_ReportType.TypeLevel >= 5)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion

        #region 公开函数IsFirst(是否首个)
        /// <summary>
        /// 是否首个
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool IsFirst(string typeId)
        {
            // Top-level nodes, and nodes whose parent lists no children, count as first; otherwise
            // the node must be the first entry of the sibling list, which the database path orders
            // by NumbID.
            ReportTypeDTO _ReportTypeDTO = this.GetReportTypeByID(typeId);
            if (_ReportTypeDTO != null && _ReportTypeDTO.ParentID.Length > 0)
            {
                List<ReportTypeDTO> _ReportTypeDTOList = GetReportTypeByParentID(_ReportTypeDTO.ParentID);
                if (_ReportTypeDTOList.Count > 0)
                {
                    if (_ReportTypeDTOList[0].TypeID == typeId)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
        #endregion

        #region 公开函数IsLast(是否最后一个)
        /// <summary>
        /// 是否最后一个
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool IsLast(string typeId)
        {
            // Mirrors IsFirst: top-level nodes and nodes whose parent lists no children count as
            // last; otherwise the node must be the final entry of the sibling list.
            ReportTypeDTO _ReportTypeDTO = this.GetReportTypeByID(typeId);
            if (_ReportTypeDTO != null && _ReportTypeDTO.ParentID.Length > 0)
            {
                List<ReportTypeDTO> _ReportTypeDTOList = GetReportTypeByParentID(_ReportTypeDTO.ParentID);
                if (_ReportTypeDTOList.Count > 0)
                {
                    int _Count = _ReportTypeDTOList.Count;
                    if (_ReportTypeDTOList[_Count - 1].TypeID == typeId)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
            return true;
        }
        #endregion

        #region 公开函数FindPrevious(获取当前分类的上一个分类节点的信息)
        /// <summary>
        /// 获取当前分类的上一个分类节点的信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ReportTypeDTO FindPrevious(string typeId)
        {
            string tempWhere = string.Empty;
            ReportTypeDTO _ReportTypeDTO = this.GetReportTypeByID(typeId);
            if (_ReportTypeDTO != null && _ReportTypeDTO.TypeName.Length > 0)
            {
                // Siblings with the same parent and a smaller ID, non-system only, come back in
                // NumbID order; the last of them is taken as the previous node.
                tempWhere = "IsSystem=0 and IDParent='" + EscapeSqlText(_ReportTypeDTO.ParentID) + "' and ID<N'" + EscapeSqlText(_ReportTypeDTO.TypeID) + "'";
                List<ReportTypeDTO> _ReportTypeDTOList = GetReportTypeByWhere(tempWhere);
                if (_ReportTypeDTOList.Count > 0)
                {
                    int _Count = _ReportTypeDTOList.Count;
                    return _ReportTypeDTOList[_Count - 1];
                }
                // An empty DTO means no previous sibling, just as it does for an unknown ID.
                return new ReportTypeDTO();
            }
            return new ReportTypeDTO();
        }
        #endregion

        #region 公开函数FindNext(获取当前分类的下一分类节点的信息)
        /// <summary>
        /// 获取当前分类的下一分类的信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ReportTypeDTO FindNext(string typeId)
        {
            string tempWhere = string.Empty;
            ReportTypeDTO _ReportTypeDTO = this.GetReportTypeByID(typeId);
            if (_ReportTypeDTO != null && _ReportTypeDTO.TypeName.Length > 0)
            {
                // Siblings with the same parent and a larger ID, non-system only, in NumbID order;
                // the first of them is the next node.
                tempWhere = "IsSystem=0 and IDParent ='" + EscapeSqlText(_ReportTypeDTO.ParentID) + "' and ID>N'" + EscapeSqlText(_ReportTypeDTO.TypeID) + "'";
                List<ReportTypeDTO> _ReportTypeDTOList = GetReportTypeByWhere(tempWhere);
                if (_ReportTypeDTOList.Count > 0)
                {
                    return _ReportTypeDTOList[0];
                }
                return new ReportTypeDTO();
            }
            return new ReportTypeDTO();
        }
        #endregion

        #region 私有函数GetReportTypeByWhere(根据条件获取报表分类信息)
        /// <summary>
        /// 根据条件获取报表分类信息
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        private List<ReportTypeDTO> GetReportTypeByWhere(string where)
        {
            string _SqlSelect = string.Empty;
            // The caller's where text is inserted unchanged ahead of the state filter, so it must
            // already be escaped; an empty string selects every Create-state row.
            if (where.Length > 0)
            {
                _SqlSelect = GetSelectSqlMain() + " Where " + where + " And TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + "  Order By NumbID ASC ";
            }
            else
            {
                _SqlSelect = GetSelectSqlMain() + " Where TypeState=" + Convert.ToInt32(ReportTypeDTO.ReportTypeState.Create) + "  Order By NumbID ASC ";
            }
            UFTable _UFTable = GetData(_SqlSelect);
            List<ReportTypeDTO> _ReotrtTypeDTOList = new List<ReportTypeDTO>();
            _ReotrtTypeDTOList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
            _UFTable.Clear();
            return _ReotrtTypeDTOList;
        } 
        #endregion

        #region 公开函数CheckLevel(检查当前节点占用层次是否超过了分类树限制的最大层次)
        /// <summary>
        /// 检查当前节点占用层次是否超过了分类树限制的最大层次
        /// </summary>
        /// <returns></returns>
        public bool CheckLevel(ReportTypeDTO selfDTO, ReportTypeDTO parentDTO)
        {
            //获取所有的报表类型信息
            List<ReportTypeDTO> _TypeDTOList = this.GetAllReportType();
            // Same chain walk as StructChildSql: at most one descendant per level, each match's ID
            // becoming the next parent to look for.
            Dictionary<int, ReportTypeDTO> _TypeDTODict = new Dictionary<int, ReportTypeDTO>();
            string tempId = selfDTO.TypeID;
            foreach (ReportTypeDTO _ReportTypeDTO in _TypeDTOList)
            {
                //如果父ID相同，且没有相同的层数的时候
                if (string.Compare(_ReportTypeDTO.ParentID, tempId, StringComparison.OrdinalIgnoreCase) == 0 && !_TypeDTODict.ContainsKey(_ReportTypeDTO.TypeLevel))
                {
                    _TypeDTODict.Add(_ReportTypeDTO.TypeLevel, _ReportTypeDTO);
                    tempId = _ReportTypeDTO.TypeID;
                }
            }
            // Depth is the target parent's level plus the number of levels under the node.
            // Example: parent level 2 with a chain of two levels gives 4, which passes; a third
            // level gives 5, which fails.
            int depth = parentDTO.TypeLevel + _TypeDTODict.Count;
            if ( depth >= 5)
            {
                return false;
            }
            return true;
        }
      
        #endregion
    }
}
