/*
 * Stores and caches report template records in the TUFO_ReportTemplateBasic table. Reads go
 * through a cache entry per data source: FormReportCacheManager returns a Hashtable whose cacheKey
 * entry holds a Dictionary of DTOs keyed by TemplateID. The constructor reloads that dictionary
 * when it is missing or its count differs from the table's row count, and ReadAllData rebuilds it.
 * Create, Update and Delete build SQL text with quote-doubled values, run it through the base
 * entity, and change the cache only when rows were affected. The other queries filter by type,
 * subsystem, code or flag, page results in memory, hand out four-digit menu code numbers, and
 * rewrite menu entries for a fixed set of portal templates.
 */
#region namespace
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Collections;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using System.IO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Interface;

using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.FormulaEngine;
using System.Linq;
#endregion

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// ReportTemplateBasic
    /// </summary>
    [Serializable]
    public class ReportTemplateBasic : ReportBusinessEntity
    {
        #region 字段
        /// <summary>
        /// Selection state for each instance. GetTemplateBasicByTemplateID sets templateId before
        /// the parameterless LoadTemplateById reads it, and LoadTemplateByTypeId reads typeId. The
        /// public getters reset both to empty before loading.
        /// </summary>
        string typeId = string.Empty;
        string templateId = string.Empty;
        /// <summary>
        /// Width to which CreateReportTemplateMenuCode pads the menu code number with leading
        /// zeros; for example, 7 becomes 0007 and 123 becomes 0123.
        /// </summary>
        private static int DefineTableDigits = 4;
        /// <summary>
        /// Upper bound for menu code numbers. GetMenuCodeNumber throws once the table holds this
        /// many rows, and it only tries candidates from 1 to this value.
        /// </summary>
        private static int MaxCount = 9999;
        #endregion

        #region 属性
        /// <summary>
        /// The key is scoped to the session user's data source, so each data source keeps its own
        /// template dictionary; a DataSource of X gives X_TUFO_ReportTemplateBasic. It is
        /// recomputed on every access, so it needs a current session user each time it is read.
        /// </summary>
        public static string cacheKey
        {
            get 
            { 
                string usertable = getUserTable();
                return usertable + "_TUFO_ReportTemplateBasic";
            }
        }
        private static string getUserTable()
        {
            string usertable = string.Empty;
            // The result depends on which session is calling: two users on different data sources
            // get different cache entries for the same table name.
            UserInfo userinfo = SessionManager.GetUserInfo();
            usertable = userinfo.DataSource;
            return usertable;
        }
        #endregion

        #region 构造方法
        /// <summary>
        /// Each construction checks the cache. It calls ReadAllData when the cached Hashtable is
        /// absent, lacks cacheKey, or is empty. It also reloads when the cached dictionary is
        /// missing or its count differs from the table's row count; for example, 12 cached entries
        /// against 13 rows triggers a reload.
        /// </summary>
        public ReportTemplateBasic()
        {
            templateId = string.Empty;
            typeId = string.Empty;
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            if (table == null || !table.ContainsKey(cacheKey) || table.Count == 0)
            {
                ReadAllData();
            }
            else
            {
                // The row count query runs on every construction once a cache exists. Changes that
                // leave the number of rows the same do not trigger a reload here; RefreshCache
                // covers that case.
                string cnt_sql = "select count(1) from TUFO_ReportTemplateBasic";
                Dictionary<string, ReportTemplateBasicDTO> _dic = table[cacheKey] as Dictionary<string, ReportTemplateBasicDTO>;
                UFTable cnt = GetData(cnt_sql);
                // Reads the single scalar returned by count(1) from the first cell.
                int i = int.Parse(cnt.DataTable.Rows[0][0].ToString());
               if (_dic == null || (cnt != null && cnt.DataTable != null && i != _dic.Count))
               {
                    ReadAllData();
                }
            }
            if (table != null)
                table.Clear();
        }
        #endregion

        #region 静态字段，属性
        /// <summary>
        /// 定义菜单排重拼凑返回表达字符串
        /// </summary>
        static string selectMainStringNoID = String.Empty;
        /// <summary>
        /// 缓存数据时需要返回键值对
        /// 去掉没有必要的字段
        /// </summary>
        static string selectMainStringHasID = String.Empty;
        /// <summary>
        /// Builds the two SELECT prefixes once per type. Both share the column list and FROM clause
        /// from GetSelectFieldsNoID, which already returns ID under the alias BaseID; the HasID
        /// prefix also selects ID under its own name.
        /// </summary>
        static ReportTemplateBasic()
        {
            string selectFields = GetSelectFieldsNoID();
            selectMainStringNoID = string.Format(" Select {0}", selectFields);
            selectMainStringHasID = string.Format(" Select ID ,{0}", selectFields); ;
        }
        /// <summary>
        /// Returns the column list followed by the FROM clause with no WHERE, so callers append a
        /// Where, Order By or table alias directly after it. GetTemplateBasicByTable, for example,
        /// appends " a inner join ..." to alias the table.
        /// </summary>
        private static string GetSelectFieldsNoID()
        {
            StringBuilder _StringBuilder = new StringBuilder();
            _StringBuilder.Append("ID as BaseID,");
            _StringBuilder.Append("TemplateID");
            _StringBuilder.Append(",");
            _StringBuilder.Append("TypeID");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Name");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Code");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Memo");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Creator");
            _StringBuilder.Append(",");
            _StringBuilder.Append("CreateTime");
            _StringBuilder.Append(",");
            _StringBuilder.Append("Updater");
            _StringBuilder.Append(",");
            _StringBuilder.Append("UpdateDate");
            _StringBuilder.Append(",");
            _StringBuilder.Append("TemplateFlag");
            _StringBuilder.Append(",");
            _StringBuilder.Append("InSubSys");
            _StringBuilder.Append(",");
            _StringBuilder.Append("CopyFrom");
            _StringBuilder.Append(",");
            _StringBuilder.Append("IsVisible");
            _StringBuilder.Append(",");
            _StringBuilder.Append("isSysTemplate");
            _StringBuilder.Append(",");
            _StringBuilder.Append("SubSysId");
            _StringBuilder.Append(",");
            _StringBuilder.Append("MenuCode");
            _StringBuilder.Append(",");
            _StringBuilder.Append("ParentMenuCode");
            _StringBuilder.Append(",");
            _StringBuilder.Append("TS");
            _StringBuilder.Append(" From ");
            _StringBuilder.Append("TUFO_ReportTemplateBasic");
            return _StringBuilder.ToString();
        }
        /// <summary>
        /// 获取SQL语句头部
        /// </summary>
        /// <returns></returns>
        private static string GetSelectSqlMain()
        {
            // Callers that go through this method get results whose row ID comes back as BaseID,
            // not ID.
            return selectMainStringNoID;
        }
        #endregion
       
        #region 数据加载
        /// <summary>
        /// 装载数据
        /// </summary>
        private ReportTemplateBasicDTO LoadTemplateById()
        {
            // Looks up by TemplateID with an equality test, using the templateId field that
            // GetTemplateBasicByTemplateID sets just before.
            return LoadTemplateById("TemplateID", templateId, string.Empty);
        }
        /// <summary>
        /// 装载数据
        /// </summary>
        public ReportTemplateBasicDTO LoadTemplateById(string idFieldName, string idFieldValue, string compareSign)
        {
            #region 判断缓存数据是否存在，存在直接读取模板，否则加载数据库
            // The cached dictionary is loaded only so that a freshly read row can be added to it.
            // The lookup itself always queries the database, whatever the cache holds.
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            Dictionary<string, ReportTemplateBasicDTO> dic = new Dictionary<string, ReportTemplateBasicDTO>();
            if (table.ContainsKey(cacheKey))
            {
                dic = (Dictionary<string, ReportTemplateBasicDTO>)table[cacheKey];
            }
            #endregion
            // Wraps the column name in brackets and doubles any closing bracket, so the name is
            // read as one identifier; for example, Code becomes [Code].
            string fieldName = "[" + idFieldName.Replace("]", "]]") + "]";
            // The default is an equality match, with the value quote-doubled inside an N'' Unicode
            // literal; for example, TemplateID 12 gives [TemplateID]= N'12'.
            string sql = selectMainStringNoID + " Where " + fieldName + "= N'" + EscapeSqlValue(idFieldValue) + "'";
            // When compareSign is exactly "in", the value is read as a comma-separated list and
            // QuoteSqlValueList re-quotes each item. Any other compareSign, including empty, keeps
            // the equality form.
            if (compareSign == "in")
            {
                sql = selectMainStringNoID + " Where " + fieldName + " in (" + QuoteSqlValueList(idFieldValue) + ")";
            }
            UFTable info = GetData(sql);

            // Only the first row is used, even when an in-list matches several. When nothing
            // matches, the method returns null and leaves the cache untouched.
            if (info.DataTable.Rows.Count > 0)
            {
                ReportTemplateBasicDTO _ReportTemplateBasicDTO = new ReportTemplateBasicDTO();
                _ReportTemplateBasicDTO.SetDataRow(info.DataTable.Rows[0]);
                // BaseID is not a named DTO field, so it is copied into the dynamic field store,
                // and only when the query returned it and it is not NULL.
                if (info.DataTable.Columns.Contains("BaseID") && info.DataTable.Rows[0]["BaseID"] != DBNull.Value)
                    _ReportTemplateBasicDTO.SetDynamicFieldValue("BaseID", Convert.ToString(info.DataTable.Rows[0]["BaseID"]));
                // The row is added to the cache only when its TemplateID is not cached yet. An
                // existing cached entry is left as it was, even though a newer row was just read.
                if (!dic.ContainsKey(_ReportTemplateBasicDTO.TemplateID))
                {
                    dic.Add(_ReportTemplateBasicDTO.TemplateID, _ReportTemplateBasicDTO);
                    table[cacheKey] = dic;
                    FormReportCacheManager.Update(cacheKey, table);
                }
                return _ReportTemplateBasicDTO;
            }
            return null;
        }
        /// <summary>
        /// Collects templates whose TypeID matches, ignoring case, any end type that
        /// GetEndReportTypeByParentID returns for typeId.
        /// </summary>
        private List<ReportTemplateBasicDTO> LoadTemplateByTypeId()
        {
            #region 判断缓存数据是否存在，存在直接读取模板，否则加载数据库
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            List<ReportTemplateBasicDTO> list = new List<ReportTemplateBasicDTO>();
            Dictionary<string, ReportTemplateBasicDTO> dic = new Dictionary<string, ReportTemplateBasicDTO>();
            if (table.ContainsKey(cacheKey))
            {
                dic = (Dictionary<string, ReportTemplateBasicDTO>)table[cacheKey];
            }
            else
            {
                // When the cache has no entry, the whole table is read, which also refills the
                // cache, and the returned list is filtered directly below.
                list = ReadAllData();
            }
            #endregion
            List<ReportTypeDTO> typeList = new ReportType().GetEndReportTypeByParentID(typeId);
            // The fresh list is filtered only when the dictionary is empty. Otherwise the cached
            // dictionary is used, and the result follows dictionary order rather than the Code
            // order of ReadAllData.
            if (dic.Count < 1 && list.Count > 0)
            {
                List<ReportTemplateBasicDTO> _List = new List<ReportTemplateBasicDTO>();
                foreach (ReportTemplateBasicDTO item in list)
                {
                    foreach (ReportTypeDTO itemType in typeList)
                    {
                        if (item.TypeID.ToLower() == itemType.TypeID.ToLower())
                            _List.Add(item);
                    }
                }
                return _List;
            }
            foreach (KeyValuePair<string, ReportTemplateBasicDTO> item in dic)
            {
                ReportTemplateBasicDTO val = item.Value;
                foreach (ReportTypeDTO itemType in typeList)
                {
                    if (val.TypeID.ToLower() == itemType.TypeID.ToLower())
                        list.Add(val);
                }
            }
            table.Clear();
            return list;
        }
        /// <summary>
        /// Returns all templates. They come from the cache when its dictionary has entries;
        /// otherwise the whole table is read in Code order, which also refills the cache.
        /// </summary>
        private List<ReportTemplateBasicDTO> LoadAllTemplateBasic()
        {
            #region 判断缓存数据是否存在，存在直接读取模板，否则加载数据库
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            Dictionary<string, ReportTemplateBasicDTO> dic = new Dictionary<string, ReportTemplateBasicDTO>();
            if (table.ContainsKey(cacheKey))
            {
                dic = (Dictionary<string, ReportTemplateBasicDTO>)table[cacheKey];
            }
            #endregion

            List<ReportTemplateBasicDTO> list = new List<ReportTemplateBasicDTO>();
            if (dic.Count > 0)
            {
                foreach (KeyValuePair<string, ReportTemplateBasicDTO> item in dic)
                {
                    // Skips a DTO that List.Contains already finds in the result.
                    if(!list.Contains(item.Value))
                        list.Add(item.Value);
                }
            }
            else
            {
                list = ReadAllData();
            }
            table.Clear();
            return list;

        }
        /// <summary>
        /// Reads every row ordered by Code and keys the rows by TemplateID; for a duplicate
        /// TemplateID, the first row in Code order wins. The dictionary is stored under cacheKey
        /// and written back. The returned list still holds every row, including duplicates left out
        /// of the dictionary.
        /// </summary>
        private List<ReportTemplateBasicDTO> ReadAllData()
        {
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            string sql = GetSelectSqlMain() + " Order By " + " Code ASC ";
            UFTable info = GetData(sql);
            List<ReportTemplateBasicDTO> _List = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(info);
            Dictionary<string, ReportTemplateBasicDTO> _dic = new Dictionary<string, ReportTemplateBasicDTO>();
            foreach (ReportTemplateBasicDTO item in _List)
            {
                if (!_dic.ContainsKey(item.TemplateID))
                {
                    _dic.Add(item.TemplateID, item);
                }
            }
            // Hashtable.Add throws on an existing key, so an existing entry is replaced through
            // the indexer instead.
            if (!table.ContainsKey(cacheKey))
            {
                table.Add(cacheKey, _dic);
            }
            else 
            {
                table[cacheKey] = _dic;
            }
            info.Clear();
            // The Hashtable is written back so the cache manager stores the rebuilt dictionary
            // under cacheKey.
            FormReportCacheManager.Update(cacheKey, table);
            return _List;
        }
        /// <summary>
        /// 更新缓存数据
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        public void UpdateCache(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Upserts one DTO into the cached dictionary and writes the Hashtable back. If no
            // dictionary is cached yet, Updater changes nothing and the Hashtable is written back
            // as it was.
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            this.Updater(table, _ReportTemplateBasicDTO);
            FormReportCacheManager.Update(cacheKey, table);
        }

        /// <summary>
        /// Applies every DTO in the list to the same Hashtable and writes it back once at the end,
        /// not once per item.
        /// </summary>
        private void UpdateCache(List<ReportTemplateBasicDTO> _List)
        {
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            foreach (var item in _List)
            {
                this.Updater(table, item);
            }
            FormReportCacheManager.Update(cacheKey, table);
        }
        /// <summary>
        /// Replaces or adds the DTO under the string form of its TemplateID. When there is no
        /// dictionary under cacheKey, the Hashtable is left unchanged; the next construction then
        /// sees the missing key and reloads from the database.
        /// </summary>
        private void Updater(Hashtable _HashTable, ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            if (_HashTable.ContainsKey(cacheKey))
            {
                Dictionary<string, ReportTemplateBasicDTO> dic = (Dictionary<string, ReportTemplateBasicDTO>)_HashTable[cacheKey];
                if (dic.ContainsKey(_ReportTemplateBasicDTO.TemplateID.ToString()))
                {
                    dic[_ReportTemplateBasicDTO.TemplateID.ToString()] = _ReportTemplateBasicDTO;
                }
                else
                {
                    dic.Add(_ReportTemplateBasicDTO.TemplateID.ToString(), _ReportTemplateBasicDTO);
                }
                // Reassigning the same dictionary keeps the Hashtable entry pointing at the
                // instance that was just changed.
                _HashTable[cacheKey] = dic;
            }
        }
        #endregion

        #region 增加,修改,删除
        /// <summary>
        /// 创建
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        /// <returns></returns>
        internal bool Create(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Null input returns false before any check or database call.
            if (_ReportTemplateBasicDTO == null)
            {
                return false;
            }
            else
            {
                int result = -1;
                // onCreate returns false when a template with the same Name already exists under
                // the same TypeID. The insert and the cache upsert run only when the check passes.
                if (this.onCreate(_ReportTemplateBasicDTO))
                {
                    string _SqlString = string.Empty;
                    _SqlString = SqlStringHelper(BEOperateType.Create, _ReportTemplateBasicDTO);
                    // base.Create returns the number of affected rows. Only a positive count
                    // updates the cache and makes the method return true.
                    result = base.Create(_SqlString);

                    if (result > 0)
                    {
                        UpdateCache(_ReportTemplateBasicDTO);
                    }
                }

                if (result <= 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// 创建前检验
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        /// <returns></returns>
        internal bool onCreate(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // BeChanged returns false for every input, so this check never blocks creation.
            if (this.BeChanged(_ReportTemplateBasicDTO))
            {
                return false;
            }
            // Name goes through FilterSpecialValue, the same filter the insert applies to it, so
            // the comparison matches the form that would be stored. TypeID is quote-doubled.
            string sql = "Select TemplateID From TUFO_ReportTemplateBasic Where Name=N'" + FilterSpecialValue(_ReportTemplateBasicDTO.Name) + "' And TypeID=N'" + EscapeSqlValue(_ReportTemplateBasicDTO.TypeID) + "'";
            // Any existing row with this Name and TypeID makes onCreate return false rather than
            // throw.
            if (HasRow(sql))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 修改前检验
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        /// <returns></returns>
        internal bool onUpdate(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // A plus sign anywhere in Name raises a BusinessException instead of returning false.
            if (_ReportTemplateBasicDTO.Name.IndexOf("+") > -1)
            {
                throw new BusinessException("FP0244");
            }
            ReportType _ReportType = new ReportType();
            // Looks up the template's type. A type whose HasChild is 1 raises a BusinessException;
            // every other type lets the check return true.
            ReportTypeDTO _ReportTypeDTO = _ReportType.GetReportTypeByID(_ReportTemplateBasicDTO.TypeID);
            if (_ReportTypeDTO.HasChild == 1)
            {
                //不允许操作子目录
                throw new BusinessException("FPTool0059");
            }
            return true;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        internal bool Delete(object templateID)
        {
            // Starting at -1 means a failed onDelete check makes the method return false without
            // running the delete.
            int result = -1;
            // onDelete throws when reports still use the template or when it is a system template.
            // It returns false when no template with this id exists.
            if (this.onDelete(templateID))
            {
                string _SqlString = " Delete From TUFO_ReportTemplateBasic Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
                result = Del(_SqlString);
                if (result > 0)
                {
                    // The cache entry is removed only after at least one row was deleted, keyed by
                    // the string form of templateID.
                    RemoveCache(cacheKey, templateID.ToString());
                }
            }
            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 删除前检验
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        internal bool onDelete(object templateID)
        {
            string sql = string.Empty;
            // Any row in TUFO_ReportBasic that references the template blocks deletion with an
            // exception. This is checked before the template's own existence.
            sql = " Select ID From TUFO_ReportBasic Where TemplateId=N'" + EscapeSqlValue(templateID) + "'";
            if (HasRow(sql))
            {
                throw new BusinessException("FP0019");
            }
            // Fetching the template goes through LoadTemplateById, which also adds it to the cache
            // if it was not cached yet.
            ReportTemplateBasicDTO _ReportTemplateBasicDTO_Temp = GetTemplateBasicByTemplateID(templateID);
            if (_ReportTemplateBasicDTO_Temp == null)
                return false;
            if (_ReportTemplateBasicDTO_Temp.IsSysTemplate)
                throw new BusinessException("FPTool0050", _ReportTemplateBasicDTO_Temp.Name);
            return true;
            
        }
        /// <summary>
        /// Drops this data source's whole cache entry and rebuilds it from the table. This picks up
        /// in-place edits that the constructor's row-count comparison cannot see.
        /// </summary>
        public void RefreshCache()
        {
            FormReportCacheManager.RemoveAt(cacheKey);
            ReadAllData();
        }
        #endregion

        #region 检查过期
        /// <summary>
        /// 检查时间是否过期
        /// </summary>
        /// <param name="_ReportTemplateBasicDTO"></param>
        /// <returns></returns>
        public bool BeChanged(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Returns false for every input, so no timestamp comparison takes place.
            return false;
        }
        #endregion

        #region SQL语句处理
        /// <summary>
        /// Returns false for null input, for zero affected rows, or for any exception. On success
        /// the cache is upserted with the DTO exactly as passed in, not with a re-read row.
        /// </summary>
        public bool Update(ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            if (_ReportTemplateBasicDTO == null)
            {
                return false;
            }
            int result = -1;
            try
            {
                // The row update, menu code update and report SubSysId update share one
                // transaction. Any exception rolls all of them back and makes the method return
                // false; the cache is updated only after the commit.
                Command.beginTransaction();
                string _SqlString = string.Empty;
                // The UPDATE rewrites the listed columns but leaves TemplateID, MenuCode and
                // ParentMenuCode as stored, and it finds the row by TemplateID.
                _SqlString = SqlStringHelper(BEOperateType.Update, _ReportTemplateBasicDTO);
                result = base.Update(_SqlString);
                //执行修改后代码
                if (result > 0)
                {
                    // Menu code maintenance and copying SubSysId onto every report built from this
                    // template run only when the template row was actually updated.
                    new FormReportAuth().UpdateMenuCode(_ReportTemplateBasicDTO);
                    Command.executeNonQuery("update TUFO_ReportBasic set SubSysId='" + EscapeSqlValue(_ReportTemplateBasicDTO.SubSysId) + "' where TemplateId=N'" + EscapeSqlValue(_ReportTemplateBasicDTO.TemplateID) + "'");
                }
                Command.commit();
                if (result > 0)
                {
                    UpdateCache(_ReportTemplateBasicDTO);
                }
            }
            catch (Exception ex)
            {
                Command.rollback();
                WiteLog("BE:" + GetType().Name.ToString() + " at Update(ReportTemplateBasicDTO _ReportTemplateBasicDTO)" + ex.ToString());
                // Setting result to 0 makes the method return false after the failure is logged;
                // the exception is not rethrown.
                result = 0;
            }

            if (result <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// SQL语句的动态组织
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportTemplateBasicDTO"></param>
        /// <returns></returns>
        public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateBasicDTO _ReportTemplateBasicDTO)
        {
            // Builds an INSERT for Create and an UPDATE for Update; Delete and any other type
            // return an empty string. Text values are quote-doubled by EscapeSqlValue, except
            // Name, Code and Memo, which go through FilterSpecialValue. Dates are formatted by
            // TPDateTime.ToSQL in year-month-day hour-minute-second style.
            string _SqlString = string.Empty;
            StringBuilder _StringBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    // The column order here must match the order of the values appended below,
                    // ending with isSysTemplate. ID and TS are not given in the insert.
                    _StringBuilder.Append("Insert Into ");
                    _StringBuilder.Append("TUFO_ReportTemplateBasic");
                    _StringBuilder.Append(" (");
                    _StringBuilder.Append("TemplateID");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("TypeID");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("Name");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("Code");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("Memo");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("Creator");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("CreateTime");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("Updater");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("UpdateDate");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("TemplateFlag");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("InSubSys");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("CopyFrom");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("IsVisible");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("SubSysId");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("MenuCode");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("ParentMenuCode");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("isSysTemplate");
                    _StringBuilder.Append(" ) ");
                    // TemplateID, TypeID, Name, Code, Memo and InSubSys use N'' Unicode literals.
                    // Creator, Updater, SubSysId, MenuCode, ParentMenuCode and CopyFrom use plain
                    // quotes.
                    _StringBuilder.Append(" Values( N'");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.TemplateID));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.TypeID));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Name));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Code));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Memo));
                    _StringBuilder.Append("','");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.Creator));
                    _StringBuilder.Append("',");
                    // No quotes are added around the dates; the text that ToSQL returns is
                    // inserted as it is.
                    _StringBuilder.Append(TPDateTime.ToSQL(_ReportTemplateBasicDTO.CreateTime, TPDateTime.ToSQLStyle.TypeYMD_HMS));
                    _StringBuilder.Append(",'");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.Updater));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append(TPDateTime.ToSQL(_ReportTemplateBasicDTO.UpdateDate, TPDateTime.ToSQLStyle.TypeYMD_HMS));
                    _StringBuilder.Append(",'");
                    // TemplateFlag is written as its integer value inside quotes; for example, an
                    // enum value of 1 is written '1'.
                    _StringBuilder.Append(Convert.ToInt32(_ReportTemplateBasicDTO.TemplateFlag));
                    _StringBuilder.Append("',N'");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.InSubSys));
                    _StringBuilder.Append("',");
                    // For Create, an empty CopyFrom is stored as NULL; a null CopyFrom throws.
                    // Update instead stores NULL for null or empty values.
                    if (_ReportTemplateBasicDTO.CopyFrom.Length > 0)
                    {
                        _StringBuilder.Append("'");
                        _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.CopyFrom));
                        _StringBuilder.Append("'");
                    }
                    else
                    {
                        _StringBuilder.Append("null");
                    }
                    _StringBuilder.Append(",");
                    // IsVisible is appended as it is, without quotes.
                    _StringBuilder.Append(_ReportTemplateBasicDTO.IsVisible);
                    _StringBuilder.Append(",'");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.SubSysId));
                    _StringBuilder.Append("','");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.MenuCode));
                    _StringBuilder.Append("','");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.ParentMenuCode));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append(_ReportTemplateBasicDTO.IsSysTemplate ? "1" : "0");
                    _StringBuilder.Append("); ");
                    _SqlString = _StringBuilder.ToString();
                    break;
                case BEOperateType.Update:
                    // Unlike the insert, every text value in the SET list uses plain quotes
                    // without the N prefix; only the TemplateID in the WHERE clause uses N''.
                    _StringBuilder.Append("Update ");
                    _StringBuilder.Append("TUFO_ReportTemplateBasic");
                    _StringBuilder.Append(" Set ");
                    _StringBuilder.Append("TypeID");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.TypeID));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("Name");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Name));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("Code");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Code));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("Memo");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(FilterSpecialValue(_ReportTemplateBasicDTO.Memo));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("Creator");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.Creator));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("CreateTime");
                    _StringBuilder.Append("=");
                    _StringBuilder.Append(TPDateTime.ToSQL(_ReportTemplateBasicDTO.CreateTime, TPDateTime.ToSQLStyle.TypeYMD_HMS));
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("Updater");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.Updater));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("UpdateDate");
                    _StringBuilder.Append("=");
                    _StringBuilder.Append(TPDateTime.ToSQL(_ReportTemplateBasicDTO.UpdateDate, TPDateTime.ToSQLStyle.TypeYMD_HMS));
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("TemplateFlag");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(Convert.ToInt32(_ReportTemplateBasicDTO.TemplateFlag));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("InSubSys");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.InSubSys));
                    _StringBuilder.Append("',");
                    _StringBuilder.Append("CopyFrom");
                    _StringBuilder.Append("=");
                    if (_ReportTemplateBasicDTO.CopyFrom != null && _ReportTemplateBasicDTO.CopyFrom.Length > 0)
                    {
                        _StringBuilder.Append("'");
                        _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.CopyFrom));
                        _StringBuilder.Append("'");
                    }
                    else
                    {
                        _StringBuilder.Append("null");
                    }
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("IsVisible");
                    _StringBuilder.Append("=");
                    _StringBuilder.Append(_ReportTemplateBasicDTO.IsVisible);
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("SubSysId");
                    _StringBuilder.Append("='");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.SubSysId));
                    _StringBuilder.Append("'");
                    _StringBuilder.Append(",");
                    _StringBuilder.Append("isSysTemplate");
                    _StringBuilder.Append("=");
                    _StringBuilder.Append(_ReportTemplateBasicDTO.IsSysTemplate ? "1" : "0");
                    _StringBuilder.Append(" Where ");
                    _StringBuilder.Append("TemplateID");
                    _StringBuilder.Append("=N'");
                    _StringBuilder.Append(EscapeSqlValue(_ReportTemplateBasicDTO.TemplateID));
                    _StringBuilder.Append("'");
                    _SqlString = _StringBuilder.ToString();
                    break;
                // Delete statements come from the other overload, so this one returns an empty
                // string for Delete.
                case BEOperateType.Delete:
                default:
                    break;
            }
            return _SqlString;
        }
        /// <summary>
        /// sql语句
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="_BEOperateType"></param>
        /// <returns></returns>
        public static string SqlStringHelper(object templateID, BEOperateType _BEOperateType)
        {
            // Delete gives the same statement that Delete(object) builds inline. Select gives the
            // shared prefix filtered by TemplateID. Any other type returns an empty string.
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    return " Delete From TUFO_ReportTemplateBasic Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Converts the value with ToString and doubles each single quote so the value stays inside
        /// a quoted literal; for example, O'Hara becomes O''Hara. Null stays null, which string
        /// concatenation and StringBuilder.Append treat as empty.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas and trims each item. It then strips one surrounding N'...' or '...'
        /// wrapper, re-escapes the item, and wraps it again as N'...'. For example, "N'12',
        /// '13',14" gives N'12',N'13',N'14'. Null input becomes one empty item and gives N''.
        /// </summary>
        private static string QuoteSqlValueList(string values)
        {
            List<string> items = new List<string>();
            foreach (string part in (values ?? string.Empty).Split(','))
            {
                string item = part.Trim();
                // The N prefix test ignores case and needs at least three characters, so a bare
                // N'' becomes an empty item and a lone ' is left as it is before escaping.
                if (item.Length >= 3 && item.StartsWith("N'", StringComparison.OrdinalIgnoreCase) && item.EndsWith("'"))
                    item = item.Substring(2, item.Length - 3);
                else if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2);
                items.Add("N'" + EscapeSqlValue(item) + "'");
            }
            return string.Join(",", items);
        }
        #endregion

        #region 静态方法
        /// <summary>
        /// 得到所有模板
        /// </summary>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetAllTemplateBasic()
        {
            // Resets the selection state for this instance. The result comes from the cache or
            // from a full table read.
            typeId = string.Empty;
            templateId = string.Empty;
            return LoadAllTemplateBasic();
        }

        /// <summary>
        /// 根据模板分类ID得到所有模板信息
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTypeID(object typeID)
        {
            // Builds the quoted list of end type ids under typeID for the IN clause; for example,
            // types 3 and 5 give '3','5'.
            string _TypeID = string.Empty;
            List<ReportTypeDTO> reportTypeList = new ReportType().GetEndReportTypeByParentID(typeID);
            foreach (ReportTypeDTO _ReportTypeDTO in reportTypeList)
            {
                _TypeID += _TypeID.Length > 0 ? ",'" + _ReportTypeDTO.TypeID + "'" : "'" + _ReportTypeDTO.TypeID + "'";

            }
            if (reportTypeList.Count > 1)
            {
                _TypeID = _TypeID.TrimStart(',');
            }
            // Keeps visible templates of those types whose SubSysId is among the modules that
            // ModulesOfTufoHelper lists. The outer query orders them by showindex from the view,
            // joined on TemplateID.
            string sql = GetSelectSqlMain() + " Where IsVisible=1 And TypeID In (" + _TypeID + ") and SubSysId  in (" + new ModulesOfTufoHelper().GetModulesStringByFunctionEnabled() + ")   ";
            // The left join keeps templates that have no row in the view.
            sql = string.Format("select a.* from ({0})" + " a left join [v_TUFO_ReportTemplateBasic] b on a.TemplateID=b.TemplateID order by {1}", sql, "b.showindex");
            UFTable _UFTable = GetData(sql);
            List<ReportTemplateBasicDTO> _List = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(_UFTable);
            return _List;
        }
        /// <summary>
        /// 根据模板ID得到模板
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public ReportTemplateBasicDTO GetTemplateBasicByTemplateID(object templateID)
        {
            // Stores the id on the instance for the parameterless LoadTemplateById. A null
            // templateID throws on ToString.
            templateId = templateID.ToString();
            typeId = string.Empty;
            return LoadTemplateById();
        }
        public UFTable GetTemplateAuthTable(ReportTemplateBasicDTO dto)
        {
            // Asks the function authorization service for the current user's rights on this
            // template's MenuCode only.
            IHoldFunctionAuthService fauthServer = ServiceFactory.getService<IHoldFunctionAuthService>();
            UserInfo login = SessionManager.GetUserInfo();
            return fauthServer.GetFunctionAuthInfo(login.UserID, new List<string>() { dto.MenuCode });
        }

        /// <summary>
        /// 根据模板名称得到模板
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public ReportTemplateBasicDTO GetTemplateBasicByName(string templateName, object typeId)
        {
            // Searches the visible, module-filtered templates under typeId for a name that matches
            // ignoring case. The first match in showindex order wins; with no match the result is
            // null.
            List<ReportTemplateBasicDTO> _List = GetTemplateBasicByTypeID(typeId);
            foreach (ReportTemplateBasicDTO item in _List)
            {
                if (string.Compare(item.Name, templateName, StringComparison.OrdinalIgnoreCase) == 0)
                    return item;
            }
            return null;
        }
        /// <summary>
        /// 根据模板ID得到模板
        /// </summary>
        /// <param name="idList"></param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTemplateID(List<string> idList)
        {
            // Ids that the Hashtable cannot supply are gathered into a quoted list for a single
            // database query.
            Hashtable table = FormReportCacheManager.GetData(cacheKey);
            List<ReportTemplateBasicDTO> _List = new List<ReportTemplateBasicDTO>();
            string _IDList = string.Empty;
            if (table.Count > 0)
            {
                foreach (string item in idList)
                {
                    if (table.ContainsKey(item))
                    {
                        ReportTemplateBasicDTO _ReportTemplateBasicDTO = (ReportTemplateBasicDTO)table[item];
                        _List.Add(_ReportTemplateBasicDTO);
                    }
                    else
                    {
                        // Length > 1 tests whether an item was already added: every quoted item is
                        // at least two characters, so the comma goes before every item but the
                        // first.
                        _IDList += _IDList.Length > 1 ? ",'" + EscapeSqlValue(item) + "'" : "'" + EscapeSqlValue(item) + "'";
                    }
                }
            }
            else {
                foreach (string item in idList)
                {
                    _IDList += _IDList.Length > 1 ? ",'" + EscapeSqlValue(item) + "'" : "'" + EscapeSqlValue(item) + "'";
                }
            }
            // The database is queried only when at least one id was collected, so an empty idList
            // returns an empty list.
            if (_IDList.Length > 1)
            {
                // Database results exclude templates whose IsVisible is not 1, and come back
                // ordered by Code.
                string sql = GetSelectSqlMain() + " Where IsVisible= 1 And TemplateID in (" + _IDList + ")" + " Order By Code ASC ";
                UFTable _UFTable = GetData(sql);
                List<ReportTemplateBasicDTO> _addList = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(_UFTable);
                // Rows from the database are appended after any entries taken from the Hashtable.
                if (_List.Count == 0)
                {
                    return _addList;
                }
                else
                {
                    foreach (ReportTemplateBasicDTO item in _addList)
                    {
                        _List.Add(item);
                    }
                }
            }
            return _List;
        }

        /// <summary>
        /// 按照模板标识得到模板列表信息
        /// </summary>
        /// <param name="templateFlag"></param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetTemplateByTemplateFlag(TemplateFlagDTO templateFlag)
        {
            // Filters the full list, from the cache or a fresh read, by exact TemplateFlag. No
            // IsVisible test is applied, so hidden templates are included.
            List<ReportTemplateBasicDTO> oldList = this.LoadAllTemplateBasic();
            if (oldList.Count > 0)
            {
                List<ReportTemplateBasicDTO> newList = new List<ReportTemplateBasicDTO>();
                foreach (ReportTemplateBasicDTO item in oldList)
                {
                    if (item.TemplateFlag == templateFlag)
                        newList.Add(item);
                }
                return newList;
            }
            return new List<ReportTemplateBasicDTO>();
        }

        /// <summary>
        /// 模板是否存在
        /// </summary>
        /// <param name="templateName"></param>
        /// <returns></returns>
        public bool ExistsTemplate(string templateName, string typeId)
        {
            // Compares trimmed names, ignoring case, among visible, module-filtered templates of
            // the end types under typeId. onCreate instead checks every row with the same Name and
            // TypeID.
            List<ReportTemplateBasicDTO> _List = GetTemplateBasicByTypeID(typeId);
            foreach (ReportTemplateBasicDTO item in _List)
            {
                if (string.Compare(item.Name.Trim(), templateName.Trim(), StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 按照产品所属子系统取得报表模板
        /// </summary>
        public List<ReportTemplateBasicDTO> GetTemplateBasicBySubSys(ReportSubSysDTO CurrentSubSys)
        {
            // The subsystem is matched through TUFO_ReportType, so a template counts by the
            // SubSysId of its type, not by its own SubSysId. CurrentSubSys is inserted through
            // ToString.
            string sql = GetSelectSqlMain() + " Where IsVisible=1 And TypeID In ( Select ID  From TUFO_ReportType Where SubSysId=N'" + CurrentSubSys.ToString() + "') Order By Code ASC ";
            UFTable _UFTable = GetData(sql);
            List<ReportTemplateBasicDTO> _List = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(_UFTable);
            return _List;
        }
        /// <summary>
        /// 取财务系统和管理会计自定义的模板
        /// </summary>
        public List<ReportTemplateBasicDTO> GetTemplateBasicGLAndMC()
        {
            // Takes visible templates of the GL and MC subsystems whose Updater is NULL or empty,
            // ordered by Code.
            string sql = GetSelectSqlMain() + " Where IsVisible=1 And SubSysId In ('GL','MC') and isnull(Updater,'')='' Order By Code ASC ";
            UFTable _UFTable = GetData(sql);
            List<ReportTemplateBasicDTO> _List = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(_UFTable);
            return _List;
        }
        /// <summary>
        /// 按照产品所属子系统取得表样式的报表模板
        /// </summary>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTable(ReportSubSysDTO CurrentSubSys)
        {
            // The inner joins keep visible templates whose type belongs to the subsystem and that
            // at least one report in TUFO_ReportBasic uses. The distinct subquery keeps one row
            // per template, not one per report.
            string sql = GetSelectSqlMain() + " a   inner join"
                +"(select ID as b_TypeId from TUFO_ReportType where SubSysId=N'" + CurrentSubSys.ToString() + "') b on a.TypeID=b.b_TypeId"
                +" inner join (Select distinct TemplateId as c_TemplateId From TUFO_ReportBasic) c on a.TemplateID=c.c_TemplateId"
                + " Where a.IsVisible=1 Order By a.Code ASC ";
            UFTable _UFTable = GetData(sql);
            List<ReportTemplateBasicDTO> _List = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(_UFTable);
            return _List;
        }
        
        /// <summary>
        /// 得到老版报表模板
        /// </summary>
        /// <param name="CurrentSubSys"></param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetOldTemplateBasicBySubSys(ReportSubSysDTO CurrentSubSys)
        {
            // Returns hidden templates flagged Old whose type belongs to the subsystem, with no
            // ORDER BY.
            string sql = GetSelectSqlMain() + " Where IsVisible=0 And TemplateFlag=" + Convert.ToInt32(TemplateFlagDTO.Old) + " And TypeID In ( Select ID  From TUFO_ReportType Where SubSysId=N'" + CurrentSubSys.ToString() + "')";
            UFTable _UFTable = GetData(sql);
            List<ReportTemplateBasicDTO> _List = FormReportAdapter<ReportTemplateBasicDTO>.AdaptToList(_UFTable);
            return _List;
        }

        /// <summary>
        /// Pages the type query in memory with a 1-based pageNub. pageCount is the count divided by
        /// pageSize, rounded up; for example, 23 rows with pageSize 10 give pageCount 3, and page 3
        /// returns rows 20 to 22. A page past the end returns an empty list.
        /// </summary>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTypeID(ReportSubSysDTO currentSubSys, object typeId, int pageNub, int pageSize, ref int pageCount)
        {
            List<ReportTemplateBasicDTO> _List = GetTemplateBasicByTypeID(typeId);
            List<ReportTemplateBasicDTO> _List_Temp = new List<ReportTemplateBasicDTO>();
            int cnt = _List.Count;
            if (cnt == 0)
            {
                pageCount = 0;
                return new List<ReportTemplateBasicDTO>();
            }
            ReportTemplateBasicDTO _ReportTemplateBasicDTO_temp = new ReportTemplateBasicDTO();
            pageCount = (cnt + pageSize - 1) / pageSize;
            // Checks that the page's first index, (pageNub - 1) * pageSize, lies inside the list
            // before copying.
            if (cnt > (pageNub - 1) * pageSize)
            {
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    // Stops early on the last page when fewer than pageSize rows remain.
                    if (cnt > i)
                    {
                        try
                        {
                            _ReportTemplateBasicDTO_temp = new ReportTemplateBasicDTO();
                            _ReportTemplateBasicDTO_temp = _List[i];
                            _List_Temp.Add(_ReportTemplateBasicDTO_temp);
                        }
                        catch (Exception ex)
                        {
                            WiteLog("BE:" + GetType().Name.ToString() + " at GetTemplateBasicByTypeID(ReportSubSysDTO currentSubSys,object typeId, int pageNub,int pageSize,ref int pageCount)" + ex.ToString());
                        }
                    }
                }
                return _List_Temp;
            }
            return new List<ReportTemplateBasicDTO>();
        }
        /// <summary>
        /// Reads straight from the database, not the cache, and filters Code through the same
        /// FilterSpecialValue used when storing it. It returns the first match with BaseID copied
        /// into the dynamic field, or null.
        /// </summary>
        public ReportTemplateBasicDTO GetTemplateBasicByCode(string code)
        {
            UFTable _UFTable = GetData(GetSelectSqlMain() + " Where Code=N'" + FilterSpecialValue(code) + "'");
            if (_UFTable.DataTable.Rows.Count > 0)
            {
                ReportTemplateBasicDTO _ReportTemplateBasicDTO = new ReportTemplateBasicDTO();
                _ReportTemplateBasicDTO.SetDataRow(_UFTable.DataTable.Rows[0]);
                if (_UFTable.DataTable.Columns.Contains("BaseID") && _UFTable.DataTable.Rows[0]["BaseID"] != DBNull.Value)
                    _ReportTemplateBasicDTO.SetDynamicFieldValue("BaseID", Convert.ToString(_UFTable.DataTable.Rows[0]["BaseID"]));

                return _ReportTemplateBasicDTO;
            }
            return null;
        }

        /// <summary>
        /// 按照产品所属子系统分页取得报表模板
        /// </summary>
        /// <param name="CurrentSubSys"></param>
        /// <returns></returns>
        public List<ReportTemplateBasicDTO> GetTemplateBasicBySubSys(ReportSubSysDTO CurrentSubSys, int pageNub, int pageSize, ref int pageCount)
        {
            // Uses the same in-memory paging as the type overload, applied to the subsystem query,
            // which is ordered by Code.
            List<ReportTemplateBasicDTO> _List = GetTemplateBasicBySubSys(CurrentSubSys);
            List<ReportTemplateBasicDTO> _List_Temp = new List<ReportTemplateBasicDTO>();
            int cnt = _List.Count;
            if (cnt == 0)
            {
                pageCount = 0;
                return new List<ReportTemplateBasicDTO>();
            }
            ReportTemplateBasicDTO _ReportTemplateBasicDTO_temp = new ReportTemplateBasicDTO();
            pageCount = (cnt + pageSize - 1) / pageSize;
            if (cnt > (pageNub - 1) * pageSize)
            {
                for (int i = (pageNub - 1) * pageSize; i < pageNub * pageSize; i++)
                {
                    if (cnt > i)
                    {
                        _ReportTemplateBasicDTO_temp = new ReportTemplateBasicDTO();
                        _ReportTemplateBasicDTO_temp = _List[i];
                        _List_Temp.Add(_ReportTemplateBasicDTO_temp);
                    }
                }
                return _List_Temp;
            }
            return new List<ReportTemplateBasicDTO>();
        }
        #endregion



        /// <summary>
        /// 创建报表模板时拼接菜单编码的函数
        /// </summary>
        /// <returns></returns>
        public string CreateReportTemplateMenuCode()
        {
            // Pads the next free number with leading zeros to DefineTableDigits characters; for
            // example, 42 gives 0042, and a number with four or more digits is used unchanged.
            StringBuilder menuCodeString = new StringBuilder();
            int number = GetMenuCodeNumber();
            int numberDigists = number.ToString().Length;
            if (numberDigists < DefineTableDigits)
            {
                for (int i = 0; i < DefineTableDigits - numberDigists; i++)
                {
                    menuCodeString.Append("0");
                }
            }
            menuCodeString.Append(number);

            return menuCodeString.ToString();
        }

        /// <summary>
        /// 得到新的菜单编码数字
        /// </summary>
        /// <returns></returns>
        public static int GetMenuCodeNumber()
        {
            // Finds the smallest number from 1 to MaxCount that the last four characters of no
            // MenuCode already take. An empty table gives 1, and MaxCount rows or more raise a
            // PlatformException.
            string sql = "select MenuCode from TUFO_ReportTemplateBasic";
            IList<int> haveUsedNumberList = new List<int>();

            try
            {
                UFTable table = GetData(sql);
                if (table == null)
                {
                    return 1;
                }
                DataTable oldTable = table.DataTable;
                if (oldTable.Rows.Count == 0)
                {
                    return 1;
                }
                if (oldTable.Rows.Count >= MaxCount)
                {
                    throw new PlatformException("UserDefineArticle_02030");
                }

                string menucode = string.Empty;

                string curCompareStr = string.Empty;
                int strToInt = 0;
                foreach (DataRow item in oldTable.Rows)
                {
                    strToInt = 0;
                    menucode = item[0].ToString();
                    // Only codes longer than four characters contribute their last four
                    // characters; for example, ABC0012 marks 12 as used. A tail that does not
                    // parse marks 0, which is never a candidate. A code of four characters or
                    // fewer marks 1 as used.
                    if (menucode.Length > 4)
                    {
                        curCompareStr = menucode.Substring(menucode.Length - 4);
                        if (int.TryParse(curCompareStr, out strToInt))
                        {
                            haveUsedNumberList.Add(Convert.ToInt32(curCompareStr));
                        }
                        else
                        {
                            haveUsedNumberList.Add(0);
                        }
                    }
                    else
                    {
                        haveUsedNumberList.Add(1);
                    }
                }

                int possibleNumber = 1;

                // Scans candidates in order and returns the first one missing from the used list;
                // for example, used numbers 1, 2 and 4 give 3.
                for (int i = 0; i < MaxCount; i++)
                {
                    possibleNumber = i + 1;
                    if (!haveUsedNumberList.Contains(possibleNumber))
                    {
                        return possibleNumber;
                    }
                    else
                    {
                        continue;
                    }
                }
                // With fewer than MaxCount rows, at most MaxCount - 1 numbers can be marked, so
                // the scan above always finds a free candidate first.
                return 1;
            }
            catch
            {
                throw;
            }
        }

        public bool HasNonSysTemplate()
        {
            // True when any row has isSysTemplate other than 1. A NULL value fails the <>
            // comparison in SQL, so such rows do not count.
            UFTable table = GetData("select 1 from TUFO_ReportTemplateBasic Where isSysTemplate<>1");
            if (table.DataTable.Rows.Count > 0)
                return true;
            return false;
        }

        public int GetTemplateId()
        {
            // The next template id is one more than the largest absolute TemplateID, or 1 for an
            // empty table; for example, ids 3 and -7 give 8.
            return int.Parse(GetData("select isnull(MAX(abs(TemplateID)),0)+1 from TUFO_ReportTemplateBasic")[0][0].ToString());   
        }

        public string GetTemplateId(string id)
        {
            // Maps a row ID to its TemplateID, returning an empty string when no row matches.
            UFTable u = GetData("select TemplateID from TUFO_ReportTemplateBasic where id='" + EscapeSqlValue(id) + "'");
            if (u.Count > 0)
                return u[0][0].ToString();
            return "";
        }

        public int GetShowIndexInMenu()
        {
            return int.Parse(GetData("if exists(select 1 from TUFO_ReportTemplateBasic where typeid>=3)\r\n                          select isnull(MAX(showindex),0)+1 from eap_menu where supmenuid  in ({0})   \r\n                          else select 1000 ")[0][0].ToString());
        }

        public int GetShowIndexInMenu(int templateid)
        {
            FormReportAuth.GetParentModuleMenuCodeString();
            // Returns the template's existing showindex from the view, or one more than the view's
            // largest showindex when the template has none; for example, a template with no
            // showindex and a view maximum of 9 gets 10.
            return int.Parse(GetData(string.Format("if exists(select id from v_TUFO_ReportTemplateBasic (nolock) where Templateid={0} and showindex is not null)\r\n                select showindex from v_TUFO_ReportTemplateBasic  (nolock) where Templateid={0}\r\n                else\r\n                select isnull(MAX(showindex),0)+1 from [v_TUFO_ReportTemplateBasic] (nolock)", templateid))[0][0].ToString());
        }

        public ReportTemplateBasicDTO GetInstance(object args)
        {
            // Builds a default DTO for a new template. SubSysId is the name of the GL item of
            // TufoReportInModule, Creator is the current user's person name, and IsInSubSys is
            // item 01 of FormReportTemplateType.
            IEnumService enumService = ServiceFactory.getService<IEnumService>();
            EnumItem subsysname = enumService.getEnumValue("TufoReportInModule", "GL");
            return new ReportTemplateBasicDTO()
            {
                SubSysId = subsysname.Name,
                Creator = BusinessContext.Current.UserInfo.PersonName,
                IsInSubSys = enumService.getEnumValue("FormReportTemplateType", "01")
            };
        }

        /// <summary>
        /// ncc模板的菜单，只有ncc通过id跳转到报表门户。所以需要特殊处理。portal标记的模板，之间hack改地址，省掉子门户的。 
        /// </summary>
        /// <param name="menus"></param>
        public void DealWithPortalTufoMenus(IList<Ufida.T.EAP.Privilege.MenuDTO> menus)
        {
            // Loads the visible menus of the system templates whose names appear in the listed
            // set, limited to the industry type stored under TradeKind. The CASE expression gives
            // each template a portal menu code, and portalMenuCode is passed as the key column.
            Dictionary<string, DataRow> portalMenuCode = GetDataToDictionary(@"select a.ParentMenuCode,c.SupMenuID,a.SubSysId, b.TemplateName,b.TemplateId  ,MenuCode,cast(case b.TemplateName when '资产负债表' then 'GLFIR0011' 
                            when '利润表' then 'GLFIR0009' when '现金流量表' then 'GLFIR0001'   
							when '资产负债表（多公司）' then 'GLFIR0013'  when '利润表（多公司）' then 'GLFIR0014'  when '现金流量表（多公司）' then 'GLFIR0015' 
							else '' end as varchar(256)) as portalMenuCode
                             ,c.RequestUrl                            
                            from TUFO_ReportTemplateBasic a, TUFO_SYSReportTemplateBasic b,eap_menu c 
                            where a.TemplateID=b.TemplateId and a.MenuCode=c.code  
							and c.Visibility =1                            
                            and b.IDIndustryType in (select cast(value as int) from EAP_AccInformation where Name='TradeKind')
                            and b.templatename in ('资产负债表','利润表','现金流量表','资产负债表（多公司）','现金流量表（多公司）','利润表（多公司）') ", "portalMenuCode");

            foreach (Ufida.T.EAP.Privilege.MenuDTO dto in menus)
            {
                // A null or empty code becomes empty, so StartsWith and Split below work on a
                // string.
                if (string.IsNullOrEmpty(dto.Code))
                    dto.Code = string.Empty;
                // For codes that start with FIR01-, the last dash-separated segment is the portal
                // code; for example, FIR01-GLFIR0009 gives GLFIR0009. Other codes are used whole.
                bool isfirstmenu = dto.Code.StartsWith("FIR01-");
                string[] codeSplits = dto.Code.Split('-');
                string portalTemplateMenuCode = isfirstmenu ? codeSplits[codeSplits.Length - 1] : dto.Code;
                string originalRequestUrl = dto.RequestUrl;
                // Code and RequestUrl are cleared first, and only the default branch restores
                // them. The three fixed portal codes therefore stay empty unless the dictionary
                // lookup below fills them.
                dto.Code = string.Empty;
                dto.RequestUrl = string.Empty;
                switch (portalTemplateMenuCode)
                {
                    // The three portal codes are pinned to positions 1 to 3, and every other
                    // menu's ShowIndex is raised by 4 so it sorts after them.
                    case "GLFIR0011":
                        dto.ShowIndex = 1;
                        break;
                    case "GLFIR0009":
                        dto.ShowIndex = 2;
                        break;
                    case "GLFIR0001":
                        dto.ShowIndex = 3;
                        break;
                    default:
                        dto.ShowIndex += 4;
                        dto.Code = portalTemplateMenuCode;
                        dto.RequestUrl = originalRequestUrl;
                        break;
                }
                // When the portal code is found in the loaded dictionary, the menu takes the
                // template's MenuCode and name. FIR01- menus get a ReportPage URL built from the
                // template id, name and subsystem; other menus get the RequestUrl of the matching
                // eap_menu row.
                if (!string.IsNullOrEmpty(portalTemplateMenuCode) && portalMenuCode.ContainsKey(portalTemplateMenuCode))
                {
                    string _RequestUrl = portalMenuCode[portalTemplateMenuCode]["RequestUrl"] as string;
                    string _templateId = portalMenuCode[portalTemplateMenuCode]["TemplateId"].ToString();
                    string _templateName = portalMenuCode[portalTemplateMenuCode]["TemplateName"] as string;
                    string _subSysId = portalMenuCode[portalTemplateMenuCode]["SubSysId"] as string;
                    if (isfirstmenu)
                    {
                       _RequestUrl = String.Format("TUFO/FormReport/ReportPage.aspx?infoId={0}&OperatorType=ReportTemplate&reportName={1}&SubSysId={2}", _templateId, _templateName, _subSysId);
                    }
                    dto.RequestUrl = _RequestUrl;
                    dto.Code = portalMenuCode[portalTemplateMenuCode]["MenuCode"] as string;                    
                    dto.Name = _templateName;
                }
            }
        }
    }
}
