/*
 * Manages report categories kept as a tree in the EAP_ReportType table. It creates, edits or
 * moves, deletes and queries them, and keeps each row's HasChild, IsEndNode, TypeLevel and InId
 * path columns in step with its parent and children. Every write builds one semicolon-joined SQL
 * batch by string concatenation and runs it. When that batch reports a positive count, the XML
 * copy of enabled categories is regenerated through ConfigManager. Reads go through GetReportType,
 * which filters by the subSysID field, so each public query sets that field first and falls back
 * to querying the table when the list is empty.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Config;
using Ufida.T.EAP.FormReport.Config.ConfigItem;

namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// Report category entity. Its private queries share the subSysID field, so calls on one
    /// instance are not independent: each lookup resets or sets that field before it reads the
    /// category list.
    /// </summary>
    [System.Serializable]
    public class ReportType: ReportBusinessEntity 
    {
        /// <summary>
        /// Filter used by GetReportType. An empty string means all subsystems; any other value
        /// keeps only categories whose SubSysId equals it exactly.
        /// </summary>
        private string subSysID = string.Empty;
        private ReportXmlCreateFactory _ReportXmlFactory = new ReportXmlCreateFactory("EAP_ReportType");

        /// <summary>
        /// Parses the XML written by UpdateFile back into ReportTypeDTO objects. It is built in the
        /// constructor with the same table name that CreateXml uses to produce the XML.
        /// </summary>
        ReportXmlAnalyseFactory<ReportTypeDTO> _ReportXmlAnalyseFactory = null;

        /*<summary>
        * 构造函数
        * </summary>
        */
        public ReportType()
        {
            _ReportXmlAnalyseFactory = new ReportXmlAnalyseFactory<ReportTypeDTO>("EAP_ReportType");
        }

        /*<summary>
        * 更新配置文件
        * </summary>
        */
        private bool UpdateFile()
        {
            // Rewrites the ReportType configuration item with XML freshly built from the database
            // and returns whatever ConfigManager.Write reports. Create, Delete and Update call it
            // after a write, and GetReportType calls it before it reads.
            return ConfigManager.GetInstance().Write(ReportConfigItem.ReportType, CreateXml()); ;
        }

        /*<summary>
        * 生成XML
        * </summary>
        */
        private string CreateXml()
        {
            // Only enabled categories are cached, as the lookups' query fallbacks read them.
            string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled;
            // Sorting by NumbID gives the cached list the same sibling order that IsFirst, IsLast
            // and the fallback queries rely on.
            sql = sql + " Order By NumbID ASC ";
            UFTable _UFTable = GetData(sql);
            return new ReportXmlCreateFactory("EAP_ReportType").CreateXml(_UFTable.DataTable);
        }

        #region 核心方法
        /*<summary>
        * 报表分类存储方法
        * <param name="_ReportTypeDTO">报表分类实体</param>
        * <returns>
        * 成功则返回true 失败则返回false
        * </param>
        * </summary>
        */
        public bool Create(ReportTypeDTO _ReportTypeDTO)
        {
            // A null DTO fails at once, before any database access. Any other failure also ends
            // with count still at -1 and therefore a false return.
            if (_ReportTypeDTO == null)
                return false;

            int count = -1;
            //操作前置条件判断-->决定是否继续
            if (onCreate(_ReportTypeDTO))
            {
                string sql = SqlStringHelper(BEOperateType.Create, _ReportTypeDTO);
                // A parent is given, so the parent row is marked as having children and as no
                // longer a leaf, in the same batch as the insert.
                if (_ReportTypeDTO.ParentID.Length > 0)//更新父栏目的子节点数量
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(sql);
                    sb.Append(";");
                    sb.Append(CreateUpdateSQL(_ReportTypeDTO.ParentID, 1));
                    sql = sb.ToString();
                }
                //子集递归ID加上该分类
                string InID = "";
                // For a top-level category ParentID is empty, so this query matches no row and
                // InID stays empty.
                string strSqlIn = "Select Inid from EAP_ReportType where ID='" + EscapeSqlLiteral(_ReportTypeDTO.ParentID) + "'";
                UFTable _UFTableIn = Command.findTable(strSqlIn);
                if (_UFTableIn != null && _UFTableIn.DataTable != null && _UFTableIn.DataTable.Rows.Count > 0)
                {
                    InID = _UFTableIn.DataTable.Rows[0][0].ToString();
                }
                // InId is the chain of IDs from the root, joined by underscores. For example, a
                // parent whose InId is "A_B" and a new ID "C" give "A_B_C", while a root
                // category's InId is just its own ID. GetEndReportTypeByParentID searches this
                // column with LIKE.
                if (InID.Length > 0)
                {
                    InID = InID + "_" + _ReportTypeDTO.TypeID;
                }
                else
                {
                    InID = _ReportTypeDTO.TypeID;
                }
                // This runs after the insert in the same batch, because it updates the row that
                // the insert has just added. It also marks the new category as a leaf.
                string sqlIn = "update EAP_ReportType set isEndNode=1,InId='" + EscapeSqlLiteral(InID) + "' Where ID='" + EscapeSqlLiteral(_ReportTypeDTO.TypeID) + "'";
                sql = sql + ";" + sqlIn;

                // Only a positive affected count refreshes the XML cache. A zero count leaves the
                // cache alone and makes the method return false.
                count = Create(sql);
                if (count > 0)
                {
                    UpdateFile();
                }
            }
           
            // This is also reached when onCreate rejects the DTO, because count is then still -1.
            if (count <= 0)
                return false;

            return true;
        }

        /*<summary>
        * 报表分类存储前置条件判断方法
        * <param name="_ReportTypeDTO">报表分类实体</param>
        * <returns>
        * 成功则返回true 失败则返回false
        * </param>
        * </summary>
        */
        public bool onCreate(ReportTypeDTO _ReportTypeDTO)
        {
            //自身没有元素或ID不正确则退出
            if (_ReportTypeDTO.TypeID.Length < 1 || _ReportTypeDTO.TypeName.Length < 1)
                return false;

            //表中已经存在指定分类ID则退出
            if (GetReportTypeByID(new System.Guid(_ReportTypeDTO.TypeID)).TypeName.Length > 0)
                return false;

            //同一父分类下有相同的名称则退出
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                // new System.Guid throws FormatException if TypeID or ParentID is not a GUID
                // string, so malformed IDs raise an exception here rather than returning false. A
                // name is rejected only when an enabled category with that name already exists
                // under the same parent; a duplicate code is not checked.
                if (GetReportTypeByName(new System.Guid(_ReportTypeDTO.ParentID), _ReportTypeDTO.TypeName).TypeName.Length > 0)
                    return false;
            }
            else
            {
                // Top-level names are checked against the table directly, without the cached list,
                // because this overload queries only rows whose IDParent is null.
                if (GetReportTypeByName(_ReportTypeDTO.TypeName).TypeName.Length > 0)
                    return false;
            }



            // Reached only when the ID is unused and the name is free among its siblings. The
            // caller then builds and runs the insert batch.
            return true;
        }

        /*<summary>
        * 报表分类修改方法
        * <param name="_ReportTypeDTO">报表分类实体</param>
        * <returns>
        * 成功则返回true 失败则返回false
        * </param>
        * </summary>
        */
        public bool Update(ReportTypeDTO _ReportTypeDTO)
        {
            // The batch built below writes, in order: the field update, the new parent's HasChild
            // flag, the InId path, the old parent's leaf flags and the descendants' levels.
            if (_ReportTypeDTO == null)
                return false;

            bool _T = false;
            int count = -1;

            //操作前置条件判断-->决定是否继续
            if (!OnUpdate(_ReportTypeDTO))
                return false;

            // selfDTO holds the stored row before the change. Its ParentID is the old parent,
            // which may differ from the new ParentID in the DTO when the category is being moved.
            ReportTypeDTO selfDTO = GetReportTypeByID(new System.Guid(_ReportTypeDTO.TypeID));
            // 同 046：按改名前的名称找到分类的菜单树节点，UpdateMenuTree 改它的标题
            if (!string.IsNullOrEmpty(selfDTO.TypeName))
                _ReportTypeDTO.SetDynamicFieldValue("MenuTree_ID", Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IMenuService>().GetAuthMenuTreeID(selfDTO.TypeName));

            // Update sets IDParent only when ParentID is longer than one character, so an empty
            // ParentID keeps the stored parent.
            string sql = SqlStringHelper(BEOperateType.Update, _ReportTypeDTO);
            if (_ReportTypeDTO.ParentID.Length > 0)//更新父栏目的子节点数量
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(sql);
                sb.Append(";");
                sb.Append(CreateUpdateSQL(_ReportTypeDTO.ParentID, 1));
                sql = sb.ToString();
            }

            //子集递归ID加上该分类
            string InID = "";
            // The InId path is rebuilt from the new parent's InId, so a move re-prefixes this
            // row's path. The paths of its descendants are not changed by this batch.
            string strSqlIn = "Select Inid from EAP_ReportType where ID='" + EscapeSqlLiteral(_ReportTypeDTO.ParentID) + "'";
            UFTable _UFTableIn = Command.findTable(strSqlIn);
            if (_UFTableIn != null && _UFTableIn.DataTable != null && _UFTableIn.DataTable.Rows.Count > 0)
            {
                InID = _UFTableIn.DataTable.Rows[0][0].ToString();
            }
            if (InID.Length > 0)
            {
                InID = InID + "_" + _ReportTypeDTO.TypeID;
            }
            else
            {
                InID = _ReportTypeDTO.TypeID;
            }
            string sqlIn = "update EAP_ReportType set InId='" + EscapeSqlLiteral(InID) + "' Where ID='" + EscapeSqlLiteral(_ReportTypeDTO.TypeID) + "'";
            sql = sql + ";" + sqlIn;

            // This is placed after the main UPDATE in the batch, so the IF EXISTS sees the new
            // IDParent. If the category left its old parent and no other child remains, the old
            // parent goes back to HasChild=0 and IsEndNode=1. Otherwise it stays a branch.
            string upHasChild = "If Exists(select Id from EAP_ReportType where IDParent='"+EscapeSqlLiteral(selfDTO.ParentID)+"') begin ";
            upHasChild += " update EAP_ReportType Set HasChild=1,IsEndNode=0 Where ID='" + EscapeSqlLiteral(selfDTO.ParentID) + "'  End  Else Begin ";
            upHasChild += " update EAP_ReportType Set HasChild=0,IsEndNode=1 Where ID='" + EscapeSqlLiteral(selfDTO.ParentID) + "'  End ";

            // StructChildSql receives the edited category's own TypeLevel as the base, so its
            // first generated statement sets that level plus one on its direct children.
            sql = sql + ";" + sqlIn + ";" + upHasChild + ";" + StructChildSql(_ReportTypeDTO.TypeLevel, _ReportTypeDTO);

            try
            {
                // The database update and the menu tree rename are handled as one unit. A false
                // result from UpdateMenuTree rolls back and returns false, and any exception rolls
                // back and is rethrown wrapped in a PlatformException.
                Command.beginTransaction();

                count = Update(sql);
                if (count > 0)
                {
                    UpdateFile();
                }

                // UpdateMenuTree receives the DTO that carries the MenuTree_ID set above, and its
                // result decides between commit and rollback.
                _T = new FormReportAuth().UpdateMenuTree(_ReportTypeDTO);
                if (!_T)
                {
                    Command.rollback();
                    return _T;
                }

                Command.commit();
            }
            catch (System.Exception e)
            {
                Command.rollback();
                throw new PlatformException("修改分类错误", e);
            }

            // A batch that affected no rows returns false, even when the menu tree update
            // succeeded and was committed.
            if (count <= 0)
                return false;

            return true;
        }

        /*<summary>
         * 报表分类的子集分类级别更新
         * </summary>
         */

        private string StructChildSql(int parentLevel, ReportTypeDTO selfDTO)
        {
            // Walks one chain of descendants below selfDTO. It scans the list in its stored order
            // and, each time a row's parent equals the current id and its TypeLevel has not been
            // seen, records the row and moves down to it. A child that appears before its own
            // parent in the list is therefore not followed.
            List<ReportTypeDTO> _ResultDTO = GetAllReportType();
            List<ReportTypeDTO> _List = new List<ReportTypeDTO>();
            Dictionary<int, ReportTypeDTO> _dicResult = new Dictionary<int, ReportTypeDTO>();
            string id = selfDTO.TypeID;
            // Case-insensitive comparison, so IDs differing only in letter case still match.
            foreach (ReportTypeDTO newDTO in _ResultDTO)
            {
                if (string.Compare(newDTO.ParentID, id, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (!_dicResult.ContainsKey(newDTO.TypeLevel))
                    {
                        _dicResult.Add(newDTO.TypeLevel, newDTO);
                        id = newDTO.TypeID;
                    }
                }
            }

            StringBuilder sbSql = new StringBuilder();
            if (_dicResult.Count > 0)
            {
                // Each recorded level adds one to parentLevel and relevels every row sharing that
                // node's parent, not just the node itself. For example, with a base of 2, a chain
                // A under self and B under A gives level 3 for rows whose parent is self and level
                // 4 for rows whose parent is A.
                foreach (int key in _dicResult.Keys)
                {
                    parentLevel++;
                    sbSql.Append(" Update EAP_ReportType Set TypeLevel=" + parentLevel + " Where IDParent='" + EscapeSqlLiteral(_dicResult[key].ParentID) + "';");
                }
            }

            return sbSql.ToString();
        }

        #region 其它之前操作方法

        /*<summary>
        * 报表分类修改前置条件判断方法 
        * <param name="_ReportTypeDTO">报表分类实体</param>
        * <returns>
        * 成功则返回true 失败则返回false
        * </param>
        * </summary>
        */
        private bool OnUpdate(ReportTypeDTO _ReportTypeDTO)
        {
            //当前实体中没有重要元素
            if (_ReportTypeDTO.TypeID.Length < 1 || _ReportTypeDTO.TypeName.Length < 1)
                return false;

            //指定分类为父栏目时,同级栏目中不存在相同的分类名称且不存在相同的分类代码
            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                // When there is a parent, a sibling other than this row with the same name or the
                // same code blocks the update. FilterSpecialValue is applied to name and code, and
                // EscapeSqlLiteral to the IDs.
                string sql = "Select Name From EAP_ReportType Where (ID<>'" + EscapeSqlLiteral(_ReportTypeDTO.TypeID) + "' and (Name='"
                + FilterSpecialValue(_ReportTypeDTO.TypeName) + "' or Code='" + FilterSpecialValue(_ReportTypeDTO.TypeCode) + "')) and IDParent='" + EscapeSqlLiteral(_ReportTypeDTO.ParentID) + "'";
                if (HasRow(sql))
                    return false;
            }
            else
            {
                // For a top-level category, only a duplicate name among other root rows blocks the
                // update; the code is not compared.
                string sql = "Select Name From EAP_ReportType Where (ID<>'" + EscapeSqlLiteral(_ReportTypeDTO.TypeID) + "' and Name='" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "') and IDParent is null ";
                if (HasRow(sql))
                    return false;
            }

            return true;
        }

        #endregion

        /*<summary>
        * 报表分类删除方法
        * <param name="typeId">报表分类ID</param>
        * <returns>
        * 成功则返回true 失败则返回false
        * </param>
        * </summary>
        */
        public bool Delete(System.Guid typeId)
        {
            int count = -1;

            //操作前置条件判断-->决定是否继续
            if (onDelete(typeId))
            {
                // typeId is a Guid, so its standard string form is inserted directly into the
                // literal.
                string sql =
                "Delete From EAP_ReportType Where ID='" + typeId + "'";
                // Counts the rows that share the deleted category's parent. A count of 1 or less
                // means the category is the parent's only child.
                string sqIsEnd = " if Exists " +
                          "  (" +
                          "       select counter from" +
                          "       ( select count(*) as counter from EAP_ReportType where " +
                          "          IDParent=(select IDParent from EAP_ReportType where ID='" + typeId + "' )" +
                          "       )" +
                          "   as T1 where counter<=1 " +
                          "  )  \r\n" +
                          " Begin \r\n";
                // In that case the parent becomes a leaf again. The subquery reads the deleted
                // row's IDParent, which is why this block must run before the DELETE.
                sqIsEnd = sqIsEnd + "Update EAP_ReportType Set HasChild=0,IsEndNode=1 Where ID=(select IDParent from EAP_ReportType where ID='" + typeId + "' ) \r\n";
                sqIsEnd = sqIsEnd + " End \r\n";
                // Prepending the block puts the leaf-flag update ahead of the delete in the same
                // batch.
                sql = sqIsEnd + sql;


                // Del's count decides the result. The XML cache is rebuilt only after rows were
                // affected.
                count = Del(sql);

                if (count > 0)
                {
                    UpdateFile();
                }
            }
           
            if (count <= 0)
                return false;

            return true;
        }

        /*<summary>
        * 报表分类删除前置条件判断方法
        * <param name="typeId">报表分类ID</param>
        * <returns>
        * 成功则返回true 失败则返回false
        * </param>
        * </summary>
        */
        public bool onDelete(System.Guid typeId)
        {
            // Deletion is allowed only for a category that has no child categories and that no
            // report template in EAP_ReportTemplateBasic refers to by TypeID.
            string sql = "";

            //删除的类别下有子类则不能再删除
            sql = "Select ID From EAP_ReportType where IDParent='" + typeId + "'";
            if (HasRow(sql))
                return false;

            //删除的类别下有报表则不能再删除
            sql = "Select TemplateID From EAP_ReportTemplateBasic where TypeID='" + typeId + "'";
            if (HasRow(sql))
                return false;

            return true;
        }
        #endregion

        #region 查询报表分类主数据方法

        /*<summary>
        * 查询所有分类数据方法
        * <returns>
        * 查询得到的报表分类主数据 List<ReportTypeDTO>
        * </returns>
        * </summary>
        */
        public List<ReportTypeDTO> GetAllReportType()
        {
            // Clearing the filter makes GetReportType return categories of every subsystem.
            subSysID = "";
              List<ReportTypeDTO> dt = null;

              dt = GetReportType();

              // An empty or null list from the cache falls back to a direct query of enabled
              // categories in NumbID order.
              if (dt == null || dt.Count < 1)
              {
                  string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled +"  Order By NumbID ASC "; ;
                  UFTable _UFTable = GetData(sql);

                  dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                  _UFTable.Clear();
              }
               return dt;
        }


        public List<ReportTypeDTO> GetReportTypeBySubSysId(string sysId)
        {
             // The filter stays set on the instance after this call until another lookup resets
             // it. A null sysId throws when ToString is called in the fallback query.
             subSysID = sysId;
             List<ReportTypeDTO> dt = null;
            
             dt = GetReportType();
             if (dt == null || dt.Count < 1)
             {
                 // The fallback applies the same subsystem restriction in SQL that GetReportType
                 // applies in memory.
                 string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + " And SubSysId='" + EscapeSqlLiteral(sysId.ToString()) + "' Order By NumbID ASC ";
                 UFTable _UFTable = GetData(sql);

                 dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                 _UFTable.Clear();
             }
             return dt;
            
        }

        /*<summary>
        * 按分类ID查询报表分类表方法
        * <param name="typeID">报表分类ID</param>
        * <returns>
        * 查询得到的报表分类DTO ReportTypeDTO
        * </returns>
        * </summary>
        */
        public ReportTypeDTO GetReportTypeByID(System.Guid typeID)
        {
            // The loop compares against typeID.ToString(), which gives the lowercase hyphenated
            // form, so a stored TypeID in another case or format only matches through the SQL
            // fallback.
            subSysID = "";
            
               List<ReportTypeDTO> dt = new List<ReportTypeDTO>();
              dt = GetAllReportType();
              if (dt != null)
              {
                foreach (ReportTypeDTO reDTO in dt)
                {
                    if (reDTO.TypeID == typeID.ToString())
                        return reDTO;
                }
              }
              // The fallback query finds only enabled rows. A disabled or missing ID yields a new
              // ReportTypeDTO, which callers such as onCreate and CheckLevel tell apart by the
              // length of its TypeName.
              string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + " And ID='" + typeID.ToString() + "'";
              UFTable _UFTable = GetData(sql);

              dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
              _UFTable.Clear();
              if (dt.Count <= 0)
              {
                  return new ReportTypeDTO();
              }

              return dt[0];
           
        }

        /*<summary>
        * 按指定父ID查询报表分类表方法除系统分类
        * <param name="typeID">报表分类ID</param>
        * <returns>
        * 查询得到的报表分类DTO ReportTypeDTO
        * </returns>
        * </summary>
        */
        public List<ReportTypeDTO> GetReportTypeByParentID(System.Guid typeID)
        {
            // The cached path returns enabled children with any IsSystem value, in list order.
            // Only when no child is found in the list does the query below add the IsSystem=0
            // condition.
            subSysID = "";

                List<ReportTypeDTO> dt = new List<ReportTypeDTO>();
                dt = GetAllReportType();
                List<ReportTypeDTO> _List = new List<ReportTypeDTO>();
                if (dt != null)
                {
                    foreach (ReportTypeDTO reDTO in dt)
                    {
                        if (reDTO.ParentID == typeID.ToString())
                        {
                            _List.Add(reDTO);
                        }
                    }


                }

                if (_List.Count > 0)
                    return _List;

                // This runs only when the list gave no children, so a parent without enabled
                // children costs one extra query and returns an empty list.
                string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + " And IDParent='" + typeID.ToString() + "' And IsSystem=0  Order By NumbID ASC ";
                UFTable _UFTable = GetData(sql);
                dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();


                return dt;
           
        }

        /// <summary>
        /// Returns the leaf categories at or under parentId. The node itself is included when it
        /// has no children; otherwise each direct child is either added as a leaf or descended
        /// through GetEndNode.
        /// </summary>
        public List<ReportTypeDTO> GetEndReportTypeByParentID(System.Guid parentId)
        {
            subSysID = "";

            List<ReportTypeDTO> dt = new List<ReportTypeDTO>();
            dt = GetAllReportType();
            List<ReportTypeDTO> _List = new List<ReportTypeDTO>();

            List<ReportTypeDTO> result = new List<ReportTypeDTO>(); 


            if (dt != null)
            {
                foreach (ReportTypeDTO reDTO in dt)
                {
                    // Only the TypeID is lowercased here, while the ParentID branch lowercases
                    // both sides. A node matching itself goes into result and is never treated as
                    // its own child.
                    if (reDTO.HasChild == 0 && reDTO.TypeID.ToLower() == parentId.ToString())
                    {
                       result.Add(reDTO);
                    }
                    else
                    {
                        if (reDTO.ParentID.ToLower() == parentId.ToString().ToLower())
                        {
                            _List.Add(reDTO);
                        }
                    }
                   
                
                    
                }

            }

            // For example, for a parent P with a leaf child L and a branch child B that has leaves
            // X and Y, the result is L, X, Y, in list order with each subtree expanded depth
            // first.
            if (_List.Count > 0)
            {
                foreach(ReportTypeDTO newDTO in _List)
                {
                    if (newDTO.HasChild == 0)
                    {
                       result.Add(newDTO);
                    }
                    else
                    {
                        GetEndNode(dt, newDTO,ref result);
                    }
                
                }
            }

            if (result.Count > 0)
                return result;

            // The fallback finds leaves at any depth by checking whether the parent's ID occurs
            // anywhere in the InId path built by Create and Update.
            string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + " And HasChild=0  And  InId  like '%" + parentId.ToString() + "%' And IsSystem=0  Order By NumbID ASC ";
            UFTable _UFTable = GetData(sql);
            dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
            _UFTable.Clear();


            return dt;
        }


        /*<summary>
        * 按父ID和名称查询报表分类表方法
        * <param name="parentId">指定的报表分类的父分类ID</param>
        * <returns>
        * 查询得到的报表分类DTO ReportTypeDTO
        * </returns>
        * </summary>
        */
        private ReportTypeDTO GetReportTypeByName(System.Guid parentId, string typeName)
        {
            // The cached match compares ParentID with the GUID's lowercase form and compares names
            // case-sensitively. The SQL fallback follows the database collation instead.
            subSysID = "";
           
                List<ReportTypeDTO> dt = new List<ReportTypeDTO>();
                dt = GetAllReportType();

                foreach (ReportTypeDTO reDTO in dt)
                {
                    if (reDTO.ParentID == parentId.ToString() && reDTO.TypeName == typeName)
                    {
                        return reDTO;
                    }
                }

                // The name goes through FilterSpecialValue, while the parent GUID string is
                // inserted directly.
                string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + " And IDParent='" + parentId.ToString() + "' and Name='" + FilterSpecialValue(typeName) + "'";
                UFTable _UFTable = GetData(sql);

                dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();
                if (dt.Count <= 0)
                {
                    return new ReportTypeDTO();
                }
                return dt[0];
          
        }

        /*<summary>
        * 按名称查询顶级报表分类表方法
        * <param name="typeName">报表分类名称</param>
        * <returns>
        * 查询得到的报表分类DTO ReportTypeDTO
        * </returns>
        * </summary>
        */
        private ReportTypeDTO GetReportTypeByName(string typeName)
        {
           

           
                // Root-level lookup used by onCreate. It always queries the database and never
                // reads the cache.
                string sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + " And IDParent is null  and Name='" + FilterSpecialValue(typeName) + "'";

                UFTable _UFTable = GetData(sql);

                List<ReportTypeDTO> dt = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
                _UFTable.Clear();
                if (dt.Count <= 0)
                {
                    return new ReportTypeDTO();
                }
                return dt[0];
           
        }

        #endregion

        #region 与报表分类主数据相关的公用方法

        /// <summary>
        /// Recursive depth-first walk over the complete list. Each child of curDTO with HasChild 0
        /// is appended to the shared result, and every other child is descended into. Each call
        /// scans the whole list, so the cost grows with list size times tree depth.
        /// </summary>
        private void GetEndNode(List<ReportTypeDTO> allList, ReportTypeDTO curDTO, ref List<ReportTypeDTO> result)
        {
            foreach (ReportTypeDTO s in allList)
            {
                if (string.Compare(curDTO.TypeID, s.ParentID, System.StringComparison.OrdinalIgnoreCase)== 0)
                {
                    if (s.HasChild == 0)
                    {
                        result.Add(s);
                    }
                    else
                    {
                        GetEndNode(allList, s, ref result);
                    }
                }
            }
        }

        /*<summary>
        * 将主节点更新sql语句创建方法
        * <param name="typeID">报表分类ID</param>
        * <returns>
        * 更新主节点SQL语句 String
        * </returns>
        * </summary>
        */
        private string CreateUpdateSQL(string typeID, int hasChild)
        {
            // isEndNode is always set to 0 whatever hasChild is, since the only callers pass 1 for
            // a parent that is gaining a child.
            string sql = "Update EAP_ReportType Set HasChild=" + hasChild + ",isEndNode=0 Where ID='" + EscapeSqlLiteral(typeID) + "'";
            return sql;
        }

        /// <summary>
        /// Doubles every single quote so the value stays inside a quoted SQL literal; for example
        /// a'b becomes a''b. Null is passed through unchanged.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
           
        /*<summary>
        * SQL语句构成方法
        * <param name="_BEOperateType">操作方式</param>
        * <param name="_ReportTypeDTO">待存储的报表分类实体</param>
        * <returns>
        * 构建好的SQL语句 String
        * </returns>
        * </summary>
        */

        private string SqlStringHelper(BEOperateType _BEOperateType, ReportTypeDTO _ReportTypeDTO)
        {
            // Builds the INSERT or UPDATE text for a single row. The Delete case and any other
            // operation type return an empty string.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            string sql = string.Empty;

            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    sb.Append("Insert Into ");
                    sb.Append("EAP_ReportType");
                    sb.Append(" ( ");
                    sb.Append("ID");
                    sb.Append(",");
                    sb.Append("Name");
                    sb.Append(",");
                    sb.Append("Code");
                    sb.Append(",");
                    sb.Append("CreateDate");
                    sb.Append(",");
                    sb.Append("IsSystem");
                    sb.Append(",");
                    sb.Append("IDParent");
                    sb.Append(",");
                    sb.Append("TypeLevel");
                    sb.Append(",");
                    sb.Append("SubSysId");
                    sb.Append(",");
                    sb.Append("TypeState");
                    sb.Append(",");
                    sb.Append("HasChild");
                    sb.Append(" ) ");

                    sb.Append(" Values( '");
                    sb.Append(EscapeSqlLiteral(_ReportTypeDTO.TypeID));
                    sb.Append("','");
                    sb.Append(FilterSpecialValue(_ReportTypeDTO.TypeName));
                    sb.Append("','");
                    sb.Append(FilterSpecialValue(_ReportTypeDTO.TypeCode));
                    sb.Append("','");
                    sb.Append(_ReportTypeDTO.CreateDate);
                    sb.Append("','");
                    sb.Append(_ReportTypeDTO.IsSystem);
                    sb.Append("',");

                    // An empty ParentID is written as SQL null rather than an empty string, which
                    // is what the "IDParent is null" root queries expect.
                    if (_ReportTypeDTO.ParentID.Length < 1)
                    {
                        sb.Append("null");
                    }
                    else
                    {
                        sb.Append("'");
                        sb.Append(EscapeSqlLiteral(_ReportTypeDTO.ParentID));
                        sb.Append("'");
                    }
                    sb.Append(",'");
                    sb.Append(_ReportTypeDTO.TypeLevel);
                    sb.Append("','");
                    sb.Append(EscapeSqlLiteral(_ReportTypeDTO.SubSysId));
                    sb.Append("','");
                    sb.Append((int)_ReportTypeDTO.State);
                    sb.Append("',");
                    sb.Append(_ReportTypeDTO.HasChild);
                    sb.Append(") ");

                    sql = sb.ToString();

                    break;
                case BEOperateType.Update:
                    sb.Append("Update ");
                    sb.Append("EAP_ReportType");
                    sb.Append(" Set ");
                    sb.Append("Name");
                    sb.Append("='");
                    sb.Append(FilterSpecialValue(_ReportTypeDTO.TypeName));
                    sb.Append("',");
                    sb.Append("Code");
                    sb.Append("='");
                    sb.Append(FilterSpecialValue(_ReportTypeDTO.TypeCode));
                    sb.Append("',");
                    // The UPDATE does not touch CreateDate, IsSystem or HasChild. Those keep their
                    // stored values and are maintained by the surrounding batches.
                    if (_ReportTypeDTO.ParentID.Length > 1)
                    {
                        sb.Append("IDParent");
                        sb.Append("='");
                        sb.Append(EscapeSqlLiteral(_ReportTypeDTO.ParentID));
                        sb.Append("',");
                    }

                    sb.Append("TypeLevel");
                    sb.Append("='");
                    sb.Append(_ReportTypeDTO.TypeLevel);
                    sb.Append("',");
                    sb.Append("SubSysId");
                    sb.Append("='");
                    sb.Append(EscapeSqlLiteral(_ReportTypeDTO.SubSysId));
                    sb.Append("',");
                    sb.Append("TypeState");
                    sb.Append("='");
                    sb.Append((int)_ReportTypeDTO.State);
                    sb.Append("'");

                    sb.Append(" Where ");
                    sb.Append("ID");
                    sb.Append("='");
                    sb.Append(EscapeSqlLiteral(_ReportTypeDTO.TypeID));
                    sb.Append("'");
                    sql = sb.ToString();

                    break;
                // Delete builds its own SQL in the Delete method, so this branch adds nothing.
                case BEOperateType.Delete:
                    break;
            }

            return sql;
        }

        /// <summary>
        /// Because _List is created empty, the branch below runs on every call. Each read therefore
        /// regenerates the XML from the database with UpdateFile and parses it again before
        /// filtering by subSysID.
        /// </summary>
        private List<ReportTypeDTO> GetReportType()
        {
            ConfigManager _manager = ConfigManager.GetInstance();
            string xml = _manager.Read(ReportConfigItem.ReportType);
             
            var _List = new List<ReportTypeDTO>();

            if (_List == null || _List.Count < 1)
            {
                UpdateFile();
                xml = ConfigManager.GetInstance().Read(ReportConfigItem.ReportType);
                _List = _ReportXmlAnalyseFactory.AnalyseXml(xml);
            }


            // An empty filter returns the parsed list as it is. A non-empty filter copies only the
            // rows whose SubSysId matches it exactly and case-sensitively.
            if (subSysID == "")
            {
                return _List;
            }

            List<ReportTypeDTO> result = new List<ReportTypeDTO>();
            foreach (ReportTypeDTO reDTO in _List)
            {
                if (reDTO.SubSysId == subSysID)
                {
                    result.Add(reDTO);
                }
            }

            return result;
        }

        //生成SQL语句的核心方法
        private static string GetSelectSqlMain()
        {
            // Column list shared by every read in this class, so FormReportAdapter and the XML
            // factory always see the same set of columns.
            System.Text.StringBuilder sb = new StringBuilder();
            string sql = string.Empty;

            sb.Append(" Select ");
            sb.Append("ID");
            sb.Append(",");
            sb.Append("Name");
            sb.Append(",");
            sb.Append("Code");
            sb.Append(",");
            sb.Append("CreateDate");
            sb.Append(",");
            sb.Append("IsSystem");
            sb.Append(",");
            sb.Append("IDParent");
            sb.Append(",");
            sb.Append("TypeLevel");
            sb.Append(",");
            sb.Append("SubSysId");
            sb.Append(",");

            sb.Append("HasChild");
            sb.Append(",");
            sb.Append("NumbID");
            sb.Append(",");
            sb.Append("TypeState");
            sb.Append(",");
            sb.Append("InId");

            sb.Append(" From ");

            sb.Append("EAP_ReportType");
            sql = sb.ToString();

            return sql;
        }

        /*<summary>
        * 存储报表分类主数据检查方法
        * <param name="_ReportTypeDTO">报表分类实体</param>
        * <param name="_ReportSubSysDTO">报表子系统实体</param>
        * <returns>
        * 如果分类主数据中存在指定的名称则返回true 否则返回false
        * </returns>
        * </summary>
        */
        public bool Exists(ReportTypeDTO _ReportTypeDTO, ReportSubSysDTO _ReportSubSysDTO)
        {
            string sql = "";

            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                // Name uniqueness is scoped to one subsystem and one parent. SubSysId is compared
                // with the string form of the subsystem DTO.
                sql = " Select ID From EAP_ReportType Where Name='" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "' And SubSysId= '" + EscapeSqlLiteral(_ReportSubSysDTO.ToString()) + "' And IDParent='" + EscapeSqlLiteral(_ReportTypeDTO.ParentID) + "'";
            }
            else
            {
                sql = " Select ID From EAP_ReportType Where Name='" + FilterSpecialValue(_ReportTypeDTO.TypeName) + "' And SubSysId = '" + EscapeSqlLiteral(_ReportSubSysDTO.ToString()) + "' And IDParent is null ";
            }

            return HasRow(sql);
        }

        /*<summary>
        * 存储报表分类主数据编码检查方法
        * <param name="_ReportTypeDTO">报表分类实体</param>
        * <param name="_ReportSubSysDTO">报表子系统实体</param>
        * <returns>
        * 如果分类主数据中存在指定的代码则返回true 否则返回false
        * </returns>
        * </summary>
        */
        public bool ExistsCode(ReportTypeDTO _ReportTypeDTO, ReportSubSysDTO _ReportSubSysDTO)
        {
            string sql = "";

            if (_ReportTypeDTO.ParentID.Length > 0)
            {
                // Both branches build the same query, so code uniqueness is checked across the
                // whole subsystem whatever the parent.
                sql = " Select ID From EAP_ReportType Where Code='" + FilterSpecialValue(_ReportTypeDTO.TypeCode) + "' And SubSysId= '" + EscapeSqlLiteral(_ReportSubSysDTO.ToString()) + "'";
            }
            else
            {
                sql = " Select ID From EAP_ReportType Where Code='" + FilterSpecialValue(_ReportTypeDTO.TypeCode) + "' And SubSysId = '" + EscapeSqlLiteral(_ReportSubSysDTO.ToString()) + "'";
            }

            return HasRow(sql);
        }

        /*<summary>
        * 存储报表主数据分类级别检查方法
        * <param name="_ReportTypeDTO">待检查的报表分类实体</param>
        * <returns>
        * 如果不大于5级则返回true 否则返回false
        * </returns>
        * </summary>
        */
        public bool CheckLevel(ReportTypeDTO _ReportTypeDTO)
        {
            // The parent must exist and be enabled, so an unknown ParentID returns false. An empty
            // ParentID throws from the Guid constructor.
            ReportTypeDTO reportParent = GetReportTypeByID(new System.Guid(_ReportTypeDTO.ParentID));

            if (reportParent.TypeName.Length > 0)
            {
                // The parent's level is the limit: a parent at level 4 accepts a child, while a
                // parent at level 5 or above does not.
                if (reportParent.TypeLevel >= 5)
                    return false;

                return true;
            }
            else
            {
                return false;
            }
        }

        public bool IsFirst(string typeId)
        {
            ReportTypeDTO reportSelf = GetReportTypeByID(new System.Guid(typeId));
            if (reportSelf != null && reportSelf.ParentID.Length>0)
            {
              // The sibling list comes from GetReportTypeByParentID in NumbID order, so first
              // means lowest NumbID. A root category, or one whose siblings cannot be found,
              // counts as first.
              List<ReportTypeDTO> reList =  GetReportTypeByParentID(new System.Guid(reportSelf.ParentID));
              if (reList.Count > 0)
              {
                  if (reList[0].TypeID == typeId)
                  {
                      return true;
                  }
                  else
                  {
                      return false;
                  }
              }

              return true;
            }
            else
                return true;
        }

        public bool IsLast(string typeId)
        {
            ReportTypeDTO reportSelf = GetReportTypeByID(new System.Guid(typeId));
            if (reportSelf != null && reportSelf.ParentID.Length > 0)
            {
                List<ReportTypeDTO> reList = GetReportTypeByParentID(new System.Guid(reportSelf.ParentID));
                if (reList.Count > 0)
                {
                    int siblingCount = reList.Count;
                    // The last entry of the NumbID-ordered sibling list has the highest NumbID. A
                    // root category, or one whose siblings cannot be found, counts as last.
                    if (reList[siblingCount-1].TypeID == typeId)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            else
                return true;
        }


        public ReportTypeDTO FindPrevious(string typeId)
        {
            
            string where = "";
            ReportTypeDTO reportSelf = GetReportTypeByID(new System.Guid(typeId));
            // The query selects non-system siblings with a smaller NumbID, sorted in ascending
            // order, and the last of them is the nearest. For example, with NumbID 7 and siblings
            // 3, 5 and 9 it returns the one with NumbID 5.
            if (reportSelf != null && reportSelf.TypeName.Length > 0)
            {
                where = "IsSystem=0 and IDParent='" + EscapeSqlLiteral(reportSelf.ParentID) + "' and NumbID<" + reportSelf.NumbID;
                var reList = GetReportTypeByWhere(where);
                if (reList.Count > 0)
                {
                    int siblingCount = reList.Count;
                    return reList[siblingCount-1];
                }
                else
                    return new ReportTypeDTO();
               
                
            }
            return new ReportTypeDTO();
        }

        public ReportTypeDTO FindNext(string typeId)
        {

            string where = "";
            ReportTypeDTO reportSelf = GetReportTypeByID(new System.Guid(typeId));
            // Uses the same sibling query with a larger NumbID and takes the first result. With
            // NumbID 7 and siblings 3, 5 and 9 it returns the one with NumbID 9. With no such
            // sibling it returns a new ReportTypeDTO.
            if (reportSelf != null && reportSelf.TypeName.Length > 0)
            {
                where = "IsSystem=0 and IDParent ='" + EscapeSqlLiteral(reportSelf.ParentID) + "' and NumbID>" + reportSelf.NumbID;
                var reList = GetReportTypeByWhere(where);
                if (reList.Count > 0)
                {
                    int siblingCount = reList.Count;
                    return reList[0];
                }
                else
                    return new ReportTypeDTO();

            }
            return new ReportTypeDTO();
        }

        private List<ReportTypeDTO> GetReportTypeByWhere(string where)
        {
            string sql = "";
            // The where text is inserted into the SQL as given, so callers escape their own
            // values. An empty string selects every enabled category.
            if (where.Length>0)
            {
                sql = GetSelectSqlMain() + " Where " + where + " And TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + "  Order By NumbID ASC ";
            }
            else
                sql = GetSelectSqlMain() + " Where TypeState=" + (int)ReportTypeDTO.ReportTypeState.Enabled + "  Order By NumbID ASC ";
              
            UFTable _UFTable = GetData(sql);

            var oList = new List<ReportTypeDTO>();
            oList = FormReportAdapter<ReportTypeDTO>.AdaptToList(_UFTable);
            _UFTable.Clear();

            return oList;
        }


        /// <summary>
        /// Uses the same chain walk as StructChildSql to count how many levels hang below selfDTO.
        /// For example, a parent at level 2 and two levels of descendants give 4, which passes,
        /// while three levels give 5 and fail.
        /// </summary>
        public bool CheckLevel(ReportTypeDTO selfDTO, ReportTypeDTO parentDTO)
        {
            List<ReportTypeDTO> _ResultDTO = GetAllReportType();
            List<ReportTypeDTO> _List = new List<ReportTypeDTO>();
            Dictionary<int, ReportTypeDTO> _dicResult = new Dictionary<int, ReportTypeDTO>();
            string id = selfDTO.TypeID;
            foreach (ReportTypeDTO newDTO in _ResultDTO)
            {
                if (string.Compare(newDTO.ParentID, id, System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (!_dicResult.ContainsKey(newDTO.TypeLevel))
                    {
                        _dicResult.Add(newDTO.TypeLevel, newDTO);
                        id = newDTO.TypeID;
                    }
                }
            }

            // Each distinct TypeLevel found along the chain counts as one level, so the count is
            // the depth of the subtree that moves with selfDTO.
            int _countlevel = _dicResult.Count;
            int _parentLevel = parentDTO.TypeLevel;
            //目录的最大层次为5
            if (_parentLevel + _countlevel >= 5)
                return false;

            return true;
        }
        #endregion
    }
}
