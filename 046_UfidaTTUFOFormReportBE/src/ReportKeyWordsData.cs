/*
 * Stores and reads keyword rows (report ID, key name, key value, key data type, sort order) in the
 * TUFO_ReportKeyWordsData table. It does this by building SQL text and passing it to the inherited
 * Create, Update, Del and GetData calls. Values placed in quoted literals go through
 * EscapeSqlValue, and the SqlStringHelper overloads produce the insert, update, delete and select
 * statements that the instance methods run. Keyword lists are also written to and read from search
 * plans through ISearchService and SearchHelper: a report's keywords shape its search plan, and
 * plan items are turned back into keyword DTOs. Further methods compose nested queries that find
 * report IDs matching every given key/value pair, and check which reports or templates carry a
 * KeyAccount item.
 */
using Ufida.T.TUFO.FormReport.DTO;
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using System.Data;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 表头关键字数据存储业务实体层
    /// </summary>
    [Serializable]
    public class ReportKeyWordsData : ReportBusinessEntity
    {
        public const string cacheKey = "TUFO_ReportKeyWordsData";
        #region 私有方法
        /// <summary>
        /// 构建SQL
        /// </summary>
        /// <returns></returns>
        private static string GetSelectSqlMain()
        {
            // Shared column list for the selects here. The text starts with a space and ends at
            // the table name, so callers append their own " Where ..." clause directly.
            StringBuilder sqlStr = new StringBuilder();

            sqlStr.Append(" Select ");
            sqlStr.Append("ReportID");
            sqlStr.Append(",");
            sqlStr.Append("KeyName");
            sqlStr.Append(",");
            sqlStr.Append("KeyValue");
            sqlStr.Append(",");
            sqlStr.Append("KeyDataType");
            sqlStr.Append(",");
            sqlStr.Append("SortId");

            sqlStr.Append(" From ");
            sqlStr.Append("TUFO_ReportKeyWordsData");
            return sqlStr.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Doubles each single quote so the value can sit inside a '...' literal, e.g. O'Neil
            // becomes O''Neil. Null stays null, which StringBuilder.Append and string
            // concatenation add as nothing, giving an empty literal.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

         /// <summary>
        /// 通过ID获取DTO
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        private List<ReportKeyWordsDataDTO> GetKeyWrodsDataByID(string sql)
        {
            // Runs the query through the inherited GetData and maps the resulting table to DTOs;
            // callers choose the filter through the SQL they pass in.
            UFTable data = GetData(sql);

            return FormReportAdapter<ReportKeyWordsDataDTO>.AdaptToList(data);
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReportKeyWordsData()
        {
        }
        #endregion

        #region 公共方法

        /// <summary>
        ///  创建方法重载函数
        /// </summary>
        /// <param name="_ReportKeyWordsDataDTO"></param>
        public bool Create(ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            // Null input returns false; otherwise the result is true only when the inherited
            // Create reports at least one affected row.
            if (_ReportKeyWordsDataDTO == null)
                return false;
            string strCreateSql = SqlStringHelper(BEOperateType.Create, _ReportKeyWordsDataDTO);
            if (base.Create(strCreateSql) <= 0)
                return false;
            return true;
        }

        /// <summary>
        /// 创建方法重载函数，成批创建含有相同ID实体
        /// </summary>
        /// <param name="listKeyWords">实体列表</param>
        public bool Create(List<ReportKeyWordsDataDTO> listKeyWords)
        {
            // Stays -1 when the list is empty, so an empty list returns false without any database
            // call. The list itself must not be null, since Count is read first.
            int iCreateNum=-1;
            if (listKeyWords.Count > 0)
            {
                StringBuilder strCreateSql = new StringBuilder();
                // Only the first item's ID and KeyDataType pick the rows to clear, so every item
                // in the list is expected to share them. Rows of other types for the same report
                // are kept.
                string sqldelete = "Delete From TUFO_ReportKeyWordsData Where ReportID=N'"+EscapeSqlValue(listKeyWords[0].ID)+"' and  KeyDataType="+Convert.ToInt32(listKeyWords[0].KeyDataType).ToString();
                strCreateSql.Append(sqldelete);
                // The delete and all inserts are sent as one batch separated by ";\r\n", so the
                // old rows are replaced by the new list in a single Create call.
                strCreateSql.Append(";\r\n");
                for (int i = 0; i < listKeyWords.Count; i++)
                {
                    strCreateSql.Append(SqlStringHelper(BEOperateType.Create, listKeyWords[i])).Append(";\r\n");
                }
                sqldelete = strCreateSql.ToString();
                // Rebuilds the search plans from the list before the batch runs, so the plan
                // changes take place even if the later Create affects no rows.
                SetKeyWordsToSearchPlan(listKeyWords);
                iCreateNum = base.Create(sqldelete);
            }
            if (iCreateNum <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 修改方法重载函数
        /// </summary>
        /// <param name="_ReportKeyWordsDataDTO"></param>
        public bool Update(ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            if (_ReportKeyWordsDataDTO == null)
                return false;
            string strUpdateSql = SqlStringHelper(BEOperateType.Update, _ReportKeyWordsDataDTO);
            if (base.Update(strUpdateSql) <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 删除方法重载函数
        /// </summary>
        /// <param name="reportID"></param>
        public bool DeleteReportKeyWordsData(Object reportID)
        {
            // Deletes only report-type rows for this report, and returns false when no row was
            // removed.
            string strDeleteSql = SqlStringHelper(reportID, ReportKeyWordsDataTypeDTO.ReportKeyWordsData, BEOperateType.Delete);
            if (Del(strDeleteSql) <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// 删除方法重载函数
        /// </summary>
        /// <param name="templateID"></param>
        public bool DeleteTemplateKeyWords(Object templateID)
        {
            // Unlike DeleteReportKeyWordsData, zero deleted rows still count as success; false is
            // returned only when Del throws.
            string strDeleteSql = SqlStringHelper(templateID, ReportKeyWordsDataTypeDTO.TemplateKeyWordsData, BEOperateType.Delete);
            try
            {
                Del(strDeleteSql);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region 静态方法
        /// <summary>
        /// 语句帮助方法，根据不同业务类型来产生相应的SQL语句。
        /// </summary>
        /// <param name="_BEOperateType"></param>
        /// <param name="_ReportKeyWordsDataDTO"></param>
        /// <returns></returns>
        public static string SqlStringHelper(BEOperateType _BEOperateType, ReportKeyWordsDataDTO _ReportKeyWordsDataDTO)
        {
            // Operation types other than Create and Update fall through with this empty string.
            string strSQL = string.Empty;
            StringBuilder strSqlBuilder = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:

                    strSqlBuilder.Append("Insert Into ");
                    strSqlBuilder.Append("TUFO_ReportKeyWordsData");
                    strSqlBuilder.Append(" ( ");
                    strSqlBuilder.Append("ReportID");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("KeyName");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("KeyValue");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("KeyDataType");
                    strSqlBuilder.Append(",");
                    strSqlBuilder.Append("SortId");
                    strSqlBuilder.Append(" ) ");

                    // Text columns are written as N'...' Unicode literals, KeyDataType as the
                    // enum's integer value inside plain quotes, and SortId as a bare number. For
                    // example, ID 15, KeyName KeyProof, KeyValue Y, type value n and SortId 3 give
                    // Values( N'15',N'KeyProof',N'Y','n',3).
                    strSqlBuilder.Append(" Values( N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.ID));
                    strSqlBuilder.Append("',N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.KeyName));
                    strSqlBuilder.Append("',N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.KeyValue));
                    strSqlBuilder.Append("','");
                    strSqlBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.KeyDataType));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.SortId));
                    strSqlBuilder.Append(") ");
                    strSQL = strSqlBuilder.ToString();
                    break;

                case BEOperateType.Update:

                    strSqlBuilder.Append("Update ");
                    strSqlBuilder.Append("TUFO_ReportKeyWordsData");
                    strSqlBuilder.Append(" Set ");
                    strSqlBuilder.Append("ReportID");
                    strSqlBuilder.Append("='");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.ID));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("KeyName");
                    strSqlBuilder.Append("=N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.KeyName));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("KeyValue");
                    strSqlBuilder.Append("=N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.KeyValue));
                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("KeyDataType");
                    strSqlBuilder.Append("='");
                    strSqlBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.KeyDataType));

                    strSqlBuilder.Append("',");
                    strSqlBuilder.Append("SortId");
                    strSqlBuilder.Append("=");
                    strSqlBuilder.Append(Convert.ToInt32(_ReportKeyWordsDataDTO.SortId));
                    strSqlBuilder.Append(" Where ");
                    strSqlBuilder.Append("ReportID");
                    strSqlBuilder.Append("=N'");
                    strSqlBuilder.Append(EscapeSqlValue(_ReportKeyWordsDataDTO.ID));
                    strSqlBuilder.Append("'");
                    strSQL = strSqlBuilder.ToString();
                    break;

                case BEOperateType.Delete:

                    break;
            }
            return strSQL;
        }
        /// <summary>
        /// 语句帮助方法，根据不同业务类型来产生相应的SQL语句。
        /// </summary>
        /// <param name="ID">批次ID标识</param>
        /// <param name="_BEOperateType">业务类型</param>
        /// <returns></returns>
        public static string SqlStringHelper(Object ID, BEOperateType _BEOperateType)
        {
            // Without a type filter, Delete and Select cover every row of the report ID; any other
            // operation returns an empty string.
            string strSQL = string.Empty;
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    strSQL = "Delete From TUFO_ReportKeyWordsData Where ReportID='" + EscapeSqlValue(ID) + "'";
                    break;
                case BEOperateType.Select:
                    strSQL = GetSelectSqlMain() + " Where ReportID='" + EscapeSqlValue(ID) + "'";
                    break;
            }

            return strSQL;
        }
        /// <summary>
        /// 语句帮助方法，根据不同业务类型来产生相应的SQL语句。
        /// </summary>
        /// <param name="ID">批次ID标识</param>
        /// <param name="typedto">关键字数据类型</param>
        /// <param name="_BEOperateType">业务类型</param>
        /// <returns></returns>
        public static string SqlStringHelper(Object ID, ReportKeyWordsDataTypeDTO typedto, BEOperateType _BEOperateType)
        {
            // Same as the two-argument overload but narrowed to one KeyDataType by the enum's
            // integer value, so report keywords and template keywords stored under the same ID are
            // handled apart.
            string strSQL = string.Empty;
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    strSQL = "Delete From TUFO_ReportKeyWordsData Where ReportID=N'" + EscapeSqlValue(ID) + "' and KeyDataType=" + Convert.ToInt32(typedto);
                    break;
                case BEOperateType.Select:
                    strSQL = GetSelectSqlMain() + " Where ReportID='" + EscapeSqlValue(ID) + "' and KeyDataType = " + Convert.ToInt32(typedto);
                    break;
            }

            return strSQL;
        }
        #endregion



        #region 报表关键字

        /// <summary>
        /// 查询报表常用过滤条件
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public List<ReportKeyWordsDataDTO> GetReportKeyWrodsDataByReportID(Object reportID)
        {
            // Reads only report-type rows and returns an empty list when none match.
            string strSqlGetSQL = GetSelectSqlMain() + " Where ReportID=N'" + EscapeSqlValue(reportID) + "' And KeyDataType=" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.ReportKeyWordsData);
            return GetKeyWrodsDataByID(strSqlGetSQL);
        }

        public List<ReportKeyWordsDataDTO> GetReportKeyWrodsShowDataByReportID(Object reportID) 
        {
            // Builds keyword DTOs from the current user's search plan for the report's template.
            // The values are filled from the report's own basic-data row, not from
            // TUFO_ReportKeyWordsData.
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            List<ReportKeyWordsDataDTO> list_dto = new List<ReportKeyWordsDataDTO>();
            UserInfo userinfo = SessionManager.GetUserInfo();
            ReportBasic reportbasic = new ReportBasic();
            // reportID must convert to an int, because it is formatted into the filter as a bare
            // number.
            UFTable reportTable = reportbasic.GetReportBasicListWhere(0, "", string.Format("and a.id={0}", Convert.ToInt32(reportID)),false,0,0);
            Dictionary<string, Tuple<string, string, string, string, string>> dict_KeyToCNName = SearchHelper.KeyWordsSettings;
            if (reportTable != null && reportTable.DataTable != null && reportTable.DataTable.Rows.Count > 0)
            {
                DataRow row = reportTable.DataTable.Rows[0];
                // The template ID read from the first row names the plan as tufo_{TemplateId},
                // e.g. TemplateId 8 gives tufo_8.
                SearchPlanInfo planInfo = searchService.GetCurrentSearchPlan(string.Format("tufo_{0}", row["TemplateId"]), SearchStyle.Normal, userinfo.UserID);
                if (planInfo != null)
                {
                    foreach (SearchPlanItem item in planInfo.SearchPlanItems)
                    {
                        if (item.SearchItem.FieldName == "KeyMonthEnd")//基准期间
                        {
                            // KeyMonthEnd is skipped, so it never appears among the returned
                            // keywords.
                            continue;
                        }
                        // KeyWordsSettings maps a field name to a tuple whose fourth item, when
                        // non-empty, names the report column holding the value; otherwise the
                        // field name itself is used as the column. For example, field A with Item4
                        // colA reads row["colA"], while a field with no entry reads row["A"].
                        string sqlcolumn =( dict_KeyToCNName.ContainsKey(item.SearchItem.FieldName) && !string.IsNullOrEmpty(dict_KeyToCNName[item.SearchItem.FieldName].Item4)) ? dict_KeyToCNName[item.SearchItem.FieldName].Item4 : item.SearchItem.FieldName;
                        ReportKeyWordsDataDTO dto = new ReportKeyWordsDataDTO();
                        dto.ID = item.ID != null ? item.ID.ToString() : string.Empty;
                        dto.KeyName = item.SearchItem.FieldName;
                        // A column absent from the report table yields an empty value instead of
                        // an exception.
                        dto.KeyValue = reportTable.DataTable.Columns.Contains(sqlcolumn) ? row[sqlcolumn].ToString() : string.Empty;
                        dto.KeyDataType = ReportKeyWordsDataTypeDTO.ReportKeyWordsData;
                        dto.SortId = item.OrderNum;
                        dto.Ts = item.Ts;
                        list_dto.Add(dto);
                    }
                }
            }
            // The list is empty when the report row or the plan is missing.
            return list_dto;
        }

        /// <summary>
        /// 查询模板常用过滤条件
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public List<ReportKeyWordsDataDTO> GetTemplateKeyWordsDataByTemplateID(object templateID)
        {
            // Reads the current user's plan; the two-argument overload can read the system default
            // plan instead.
            return SearchInfoToKeyWords(string.Format("TUFO_{0}",templateID.ToString()), ReportKeyWordsDataTypeDTO.TemplateKeyWordsData);
        }

        public List<ReportKeyWordsDataDTO> GetTemplateKeyWordsDataByTemplateID(Object templateID, bool isSystemPlan)
        {
            return SearchInfoToKeyWords(string.Format("TUFO_{0}", templateID.ToString()), ReportKeyWordsDataTypeDTO.TemplateKeyWordsData, isSystemPlan);
        }


        private List<ReportKeyWordsDataDTO> SearchInfoToKeyWords(string searchCode, ReportKeyWordsDataTypeDTO keyDataType, bool isSystemPlan)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            UserInfo userinfo = SessionManager.GetUserInfo();
            // isSystemPlan selects the system default plan for the code; otherwise the current
            // session user's plan is used.
            SearchPlanInfo planInfo = isSystemPlan ? searchService.GetSystemDefaultSearchPlan(searchCode, SearchStyle.Normal) : searchService.GetCurrentSearchPlan(searchCode, SearchStyle.Normal, userinfo.UserID);
            return getKeyWordsBySearchPlan(planInfo, keyDataType);
        }

        private List<ReportKeyWordsDataDTO> SearchInfoToKeyWords(string searchCode, ReportKeyWordsDataTypeDTO keyDataType)
        {
            return SearchInfoToKeyWords(searchCode, keyDataType,false);
        }

        /// <summary>
        /// A null plan gives an empty list. Each plan item except KeyMonthEnd becomes one DTO in
        /// plan order, with ID, sort order and Ts copied from the item.
        /// </summary>
        private List<ReportKeyWordsDataDTO> getKeyWordsBySearchPlan(SearchPlanInfo planInfo, ReportKeyWordsDataTypeDTO keyDataType)
        {
            List<ReportKeyWordsDataDTO> list_dto = new List<ReportKeyWordsDataDTO>();
            if (planInfo != null)
            {
                foreach (SearchPlanItem item in planInfo.SearchPlanItems)
                {
                    if (item.SearchItem.FieldName == "KeyMonthEnd")
                    {
                        continue;
                    }
                    ReportKeyWordsDataDTO dto = new ReportKeyWordsDataDTO();
                    dto.ID = item.ID != null ? item.ID.ToString() : string.Empty;
                    dto.KeyName = item.SearchItem.FieldName;
                    // Only template keywords take a value: the item's BeginValue with every single
                    // quote removed, e.g. 'abc' becomes abc. For other types KeyValue is left
                    // unset.
                    if (keyDataType == ReportKeyWordsDataTypeDTO.TemplateKeyWordsData)
                    {
                        dto.KeyValue = item.BeginValue.Replace("'", string.Empty);
                    }
                    dto.KeyDataType = keyDataType;
                    dto.SortId = item.OrderNum;
                    dto.Ts = item.Ts;
                    list_dto.Add(dto);
                }
            }
            return list_dto;
        }

        /// <summary>
        /// Replaces each report's search plan with a fresh copy of TUFO_pubplan, then removes the
        /// plan items for the listed optional fields that the report's keywords do not name.
        /// </summary>
        private void SetKeyWordsToSearchPlan(List<ReportKeyWordsDataDTO> dtoList)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            // Null or empty input changes nothing.
            if (dtoList == null || dtoList.Count < 1)
            {
                return;
            }
            string currentReportID = string.Empty;
            SearchHelper hp = new SearchHelper();
            Dictionary<string, string> dict_searchCode_delKeyStr = new Dictionary<string, string>();
            DBSession session = DBSessionFactory.getDBSession();
            foreach (ReportKeyWordsDataDTO item in dtoList)
            {
                string searchCode = string.Format("TUFO_{0}", item.ID.ToString());
                // The plan is reset only when the ID differs from the previous item's, so items of
                // one ID must be adjacent. An ID that reappears later reaches Dictionary.Add with
                // an existing key and throws ArgumentException.
                if (currentReportID != item.ID.ToString())
                {
                    currentReportID = item.ID.ToString();
                    SearchInfo searchInfo = searchService.GetSearchInfoByCode(searchCode);
                    if (searchInfo != null)
                    {
                        // Existing search info for the code is deleted before copying, so the new
                        // plan starts from the public plan alone.
                        hp.DeleteAllSearchInfo(searchInfo.ID.ToString());
                    }
                    new SearchHelper().CopySearchInfo("TUFO_pubplan", searchCode);
                    // Starts with all twelve candidate field names, each written as ,'name' so
                    // that one Replace can drop an entry.
                    dict_searchCode_delKeyStr.Add(searchCode, ",'KeyDeptName','auxAccDepartment','auxAccPerson','auxAccCustomer','partnerClass','auxAccInventory','inventoryClass','auxAccProject','projectClass','KeyProof','KeyAccount','KeyAccountType'");
                }
                // Removes this item's key name from the candidates. Replace is case-sensitive, so
                // a name must match exactly; for example, KeyAccount and KeyProof in the list
                // leave ten names to delete.
                dict_searchCode_delKeyStr[searchCode] = dict_searchCode_delKeyStr[searchCode].Replace(string.Format(",'{0}'", item.KeyName),string.Empty);
               
            }
            foreach (var key in dict_searchCode_delKeyStr.Keys)
            {
                string keyString = dict_searchCode_delKeyStr[key];
                // When every candidate has been removed the string is empty, and nothing is
                // deleted for that code.
                if(!string.IsNullOrEmpty(keyString) && keyString.Length>1)
                {
                    // Drops the leading comma so the names form a valid IN list such as
                    // 'KeyDeptName','auxAccPerson'.
                    keyString = keyString.Substring(0, 1) == "," ? keyString.Substring(1) : keyString;
                    // Deletes the plan items whose search item has one of the remaining field
                    // names, limited to the search info named by the code.
                    string deleteByKeyAndSearchCodeSql = @"delete from EAP_SearchPlanItem_Ext where SearchItemId in (
                                    select id from EAP_SearchItem_Ext where FieldName in ({0})
                                    and SearchId in (select id from EAP_SearchInfo_Ext where name='{1}' )
                                   )
                    ";
                    deleteByKeyAndSearchCodeSql = string.Format(deleteByKeyAndSearchCodeSql, keyString, EscapeSqlValue(key));
                    session.executeNonQuery(deleteByKeyAndSearchCodeSql);
                }

            }

        }

        #endregion


        #region 分析表续打


        /// <param name="keyList">关键字信息</param>
        public bool CreateReportKeyValue( List<ReportKeyWordsDataDTO> keyList)
        {
            // An empty list returns false, and the list must not be null. Unlike Create(List),
            // existing rows are not deleted first, so the new rows are added alongside any already
            // stored.
            if (keyList.Count <1)
            {
                return false;
            }
            string sqldelete = string.Empty;
            foreach (ReportKeyWordsDataDTO item in keyList)
            {
                // Normalizes values on the caller's DTOs in place: KeyProof values 1 and 0 become
                // Y and N, and other values stay as they are.
                if (item.KeyName == "KeyProof")
                {
                    if (item.KeyValue == "1")
                    {
                        item.KeyValue = "Y";
                    }
                    if (item.KeyValue == "0")
                    {
                        item.KeyValue = "N";
                    }
                }
                if (item.KeyName == "KeyAccount")
                {
                    // KeyAccount values are rewritten by SearchHelper.sortAccountString before
                    // saving.
                    item.KeyValue = SearchHelper.sortAccountString(item.KeyValue);
                }
              
                // All inserts are joined with ';' and run as one batch.
                sqldelete += SqlStringHelper(BEOperateType.Create, item)+";";
            }
            if (base.Create(sqldelete)> 0)
            {
                return true;
            }
            return false;
        }
        public List <ReportKeyWordsDataDTO> GetAllReportKeyValue()
        {
            // Returns report-type rows of every report, with no report filter.
            string strSqlGetSQL = GetSelectSqlMain() + " Where KeyDataType='" + Convert.ToInt32(ReportKeyWordsDataTypeDTO.ReportKeyWordsData) + "'";
            return GetKeyWrodsDataByID(strSqlGetSQL);
        }
        /// <summary>
        /// 创建分析表查打装订过滤条件 
        /// </summary>
        /// <param name="keyList">关键字篮子</param>
        /// <returns></returns>
        public string CreateKeyQuery( Dictionary<string, ReportKeyWordsDataDTO> keyList)
        {
            // Counts the pairs already added: the first pair builds the base select, and each
            // later pair wraps it.
            int i = 0;
            string ReportKeyName = string.Empty;
            string selectSqlWhere = string.Empty;
            string retureSql = string.Empty;
            string reportKayValue = string.Empty;
            foreach (var item in keyList)
            {
                // Both key and value are lowercased before comparison, after which KeyProof 1 or 0
                // is mapped to Y or N.
                reportKayValue = item.Value.KeyValue.ToLower();
                ReportKeyName = item.Key.ToLower();
                if (ReportKeyName.ToLower() == "keyproof")
                {
                    if (reportKayValue == "1")
                    {
                        reportKayValue = "Y";
                    }
                    if (reportKayValue=="0")
                    {
                        reportKayValue = "N";
                    }
                }
                // Pairs with an empty value are skipped, so they do not restrict the result.
                if (reportKayValue.Length > 0)
                {

                    if (i == 0)
                    {
                        selectSqlWhere = " select ReportID from TUFO_ReportKeyWordsData Where  (KeyName=N'" + EscapeSqlValue(ReportKeyName) + "' And KeyValue = N'" + EscapeSqlValue(reportKayValue) + "') ";
                        retureSql = selectSqlWhere;
                    }
                    else
                    {
                        selectSqlWhere = "  KeyName=N'" + EscapeSqlValue(ReportKeyName) + "' And KeyValue = N'" + EscapeSqlValue(reportKayValue) +"'";
                        // Each pair wraps the previous query as a ReportID IN (...) filter, so
                        // only reports having every pair remain. For example, pairs (a,x) and
                        // (b,y) give select distinct ReportID ... where ReportID in( select
                        // ReportID ... Where (KeyName=N'a' And KeyValue = N'x') ) And KeyName=N'b'
                        // And KeyValue = N'y'.
                        retureSql = " select distinct ReportID  from TUFO_ReportKeyWordsData where ReportID in( " + retureSql + ")  And " + selectSqlWhere;
                    }
                    i++;
                }
            }
            // The result is empty when the dictionary is empty or every value is empty.
            return retureSql;
        }
        /// <summary>
        /// 创建分析表查打装订过滤条件 
        /// </summary>
        /// <param name="keyList">关键字篮子</param>
        /// <returns></returns>
        public string CreateKeyQueryContainEmpty(Dictionary<string, ReportKeyWordsDataDTO> keyList)
        {
            int i = 0;
            string ReportKeyName = string.Empty;
            string selectSqlWhere = string.Empty;
            string retureSql = string.Empty;
            string reportKayValue = string.Empty;
            foreach (var item in keyList)
            {
                reportKayValue = item.Value.KeyValue.ToLower();
                ReportKeyName = item.Key.ToLower();
                // Unlike CreateKeyQuery, empty values are kept here and must match an empty stored
                // value; only an empty keyaccount is left out.
                if (ReportKeyName == "keyaccount" && string.IsNullOrEmpty(reportKayValue))
                {
                    continue;//凭证科目类型
                }
                if (ReportKeyName.ToLower() == "keyproof")
                {
                    if (reportKayValue == "1")
                    {
                        reportKayValue = "Y";
                    }
                    if (reportKayValue == "0")
                    {
                        reportKayValue = "N";
                    }
                }
                if (i == 0)
                {
                    selectSqlWhere = " select ReportID from TUFO_ReportKeyWordsData Where  (KeyName=N'" + EscapeSqlValue(ReportKeyName) + "' And KeyValue = N'" + EscapeSqlValue(reportKayValue) + "') ";
                    retureSql = selectSqlWhere;
                }
                else
                {
                    selectSqlWhere = "  KeyName=N'" + EscapeSqlValue(ReportKeyName) + "' And KeyValue = N'" + EscapeSqlValue(reportKayValue) + "'";
                    retureSql = " select distinct ReportID  from TUFO_ReportKeyWordsData where ReportID in( " + retureSql + ")  And " + selectSqlWhere;
                }
                i++;

            }
            return retureSql;
        }
        #endregion

        #region 友账表续打

        public bool HasReportSearchItem(int reportOrTemplateId, string keyname, ReportKeyWordsDataTypeDTO type)
        {
            // For report type, the table is searched by KeyDataType, key name and reportid, with
            // reportOrTemplateId formatted as a bare number.
            string sql = string.Format("select keyname from TUFO_ReportKeyWordsData where KeyDataType='{0}' and keyname='{1}' and reportid={2}", Convert.ToInt32(type), EscapeSqlValue(keyname), reportOrTemplateId);
            if (type == ReportKeyWordsDataTypeDTO.TemplateKeyWordsData)
            {
                // For template type the query is replaced: it looks for a non-system search item
                // whose column is keyname in the system plan tufo_{id}.
                sql = @"select  a.id from EAP_SearchPlanItem_Ext a , EAP_SearchItem_Ext b , EAP_SearchPlanInfo_Ext c 
                where a.SearchItemId=b.id and a.planid =c.id and b.SearchId =c.SearchId
                and c.PlanName='tufo_{0}'   
                and b.ColumnName='{1}' and c.IsSystem=1 and b.IsSystem=0";
                sql = string.Format(sql, reportOrTemplateId, EscapeSqlValue(keyname));
            }
            UFTable table = GetData(sql);
            // True when the chosen query returns at least one row.
            if (table != null && table.DataTable != null && table.DataTable.Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        public Dictionary<int, string> ReportHasAccountSearchItem(List<int> reportids)
        {
            // Joining with ',' between quotes turns [3, 7] into 3','7, which the format then wraps
            // as ('3','7').
            string ids =string.Join("','",reportids.ToArray());
            // Maps id to ReportCode for the given reports that have a report-type KeyAccount row.
            return GetDataToDictionary<int, string>(string.Format(@"select id,ReportCode from TUFO_ReportBasic where id in (
                            select reportid from TUFO_ReportKeyWordsData where KeyDataType='{0}' and keyname='KeyAccount' and reportid in ('{1}')
                           )", Convert.ToInt32(ReportKeyWordsDataTypeDTO.ReportKeyWordsData), ids), "id", "ReportCode");
        }
        public Dictionary<string, string> TemplateHasAccountSearchItem(List<string> reportids)
        {
            // Escaped IDs are joined with ','tufo_ so that, once the format adds the outer tufo_
            // and quotes, [a, b] becomes ('tufo_a','tufo_b').
            string ids = string.Join("','tufo_", reportids.ConvertAll<string>(EscapeSqlValue).ToArray());
            // Maps TemplateID to Name for templates whose system plan holds a non-system
            // KeyAccount item. The plan name with tufo_ removed is compared to TemplateID cast to
            // text.
            return GetDataToDictionary<string, string>(string.Format(@"select TemplateID,Name from TUFO_ReportTemplateBasic
		                where cast(TemplateID as varchar(256)) in (
                            select  replace(c.PlanName,'tufo_','') as TemplateID from EAP_SearchPlanItem_Ext a , EAP_SearchItem_Ext b , EAP_SearchPlanInfo_Ext c 
                            where a.SearchItemId=b.id and a.planid =c.id and b.SearchId =c.SearchId
                            and c.PlanName in ('tufo_{0}') 
                            and b.ColumnName='KeyAccount' and c.IsSystem=1 and b.IsSystem=0
                       )", ids), "TemplateID", "Name");
        }
        #endregion
    }
}
