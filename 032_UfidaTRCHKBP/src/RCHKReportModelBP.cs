/*
 * Reads report-model and report-menu data: a model by code, the child reports of a parent as
 * key/title/visibility sets with paging, and per-user search options and theme. The list methods
 * keep their SQL as a column list plus FROM/WHERE without the SELECT keyword. The same fragment
 * can then be prefixed with SELECT for a full count or wrapped by GetPagingData for one page. The
 * page count is stored only on the first returned item.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.BE;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.RCHK.DTO.RequestDto;
using Ufida.T.EAP.Data;

namespace Ufida.T.RCHK.BP
{
    /// <summary>
    /// Business process for report models; RCHKMemberBP uses FindByCode to resolve a model code to
    /// its ID.
    /// </summary>
    public class RCHKReportModelBP : BusinessVoucherBpBase<RCHKReportModelBE, RCHKReportModelDTO>
    {




        /// <summary>
        /// 根据指标编码查询单表头对象
        /// </summary>
        /// <param name="code">编码</param>
        /// <returns></returns>
        public RCHKReportModelDTO FindByCode(string code)
        {

            // The as cast yields null if the persister returns another type.
            return new NewDTOPersister().SearchByCode(new RCHKReportModelDTO(), code) as RCHKReportModelDTO;
        }
        #region 获取二级菜单报表模型信息---PC、微信公共端口---end
        public List<Set> GetReportModelInfo(object parentReportID, string dataSource, int pageIndex, int pageSize)
        {
            List<Set> result = new List<Set>();
            string condition = string.Empty;
            if (dataSource.Equals("PC", StringComparison.OrdinalIgnoreCase))
            {
                condition = " AND 1 = 1 ";
            }
            else if (dataSource.Equals("wechat", StringComparison.OrdinalIgnoreCase))
            {
                //根据报表标识，取出各卡片的信息 
                condition = " AND a.ismain IS NULL AND a.visible = 1 ";
            }
            // Starts at the column list because GetPagingData and the count query each supply
            // their own SELECT.
            string sql = string.Format(@" a.Code,a.Name,a.Visible,a.isMain
	                                FROM dbo.RCHK_Report a
	                                INNER JOIN dbo.RCHK_Report b
	                                ON a.idparent = b.id
	                                WHERE b.id = @id
                                    {0}", condition);

            string pageSql = GetPagingData(sql, pageSize, pageIndex, "a.showIndex");//分页查询语句
            foreach (DataRow row in DBSessionFactory.getDBSession().findTable(pageSql, new SqlParameter("@id", parentReportID)).DataTable.Rows)
            {
                Set oSet = new Set();
                oSet.key = row["Code"].ToString();
                oSet.title = row["Name"].ToString();
                oSet.show = Convert.ToBoolean(row["Visible"]);
                // A NULL isMain is read as false.
                oSet.ismain = Convert.ToBoolean((row["isMain"]) == DBNull.Value ? 0 : row["isMain"]);
                result.Add(oSet);
            }


            // Runs the full unpaged query only to count rows for TotalPage.
            UFTable tempTable = DBSessionFactory.getDBSession().findTable(" SELECT " + sql, new SqlParameter("@id", parentReportID));
            int yu = tempTable.Count % pageSize;
            // TotalPage is set on the first item only and is the ceiling of rows over pageSize;
            // for example, 23 rows with pageSize 10 give yu 3, so (23-3)/10 + 1 = 3 pages.
            if (result.Count > 0)
                result[0].TotalPage = (tempTable.Count - yu) / pageSize + ((yu > 0) ? 1 : 0);
            return result;
        }
        #endregion


        /// <summary>
        /// 得到指定分页数据的SQL
        /// </summary>
        /// <param name="sql">查询语句</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="orderBy">排序</param>
        /// <returns></returns>
        private string GetPagingData(string sql, int pageSize, int pageIndex, string orderBy)
        {
            // Wraps a SELECT-less fragment in a CTE numbered by orderBy and keeps rows
            // pageSize*(pageIndex-1)+1 through pageSize*pageIndex. For example, pageSize 10 and
            // pageIndex 2 give rows 11 to 20, so pageIndex starts at 1.
            StringBuilder SQL = new StringBuilder(256);
            SQL.Append(string.Format(@"
            with t as(Select ROW_NUMBER() OVER(order by {0}) as RowNumber,", orderBy));
            SQL.Append(sql);
            SQL.Append(@") select * from t where RowNumber  BETWEEN " + pageSize + "*(" + pageIndex + "-1)+1 AND " + pageSize + "*" + pageIndex + @"");
            return SQL.ToString();
        }

        #region 获取第三级菜单报表模型信息---微信端口
        /// <summary>
        /// 获取第三级菜单报表模型信息---微信端口
        /// </summary>
        /// <param name="reportName">报表名称</param>
        /// <param name="dataSource">报表渠道</param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public List<Set> GetRepoetDetailModelInfo(string reportName, string dataSource, int pageIndex, int pageSize)
        {
            List<Set> result = new List<Set>();

            // {0} is the parent report's code and {1} the channel condition; the SELECT keyword is
            // left off so the fragment can also be paged.
            string sql = " Code,Name,Visible,isMain,reportType from RCHK_Report \r\n                                        where idparent=(select id from RCHK_Report where code ='{0}' )\r\n                                        {1} ";
            string condition = string.Empty;
            if (dataSource.Equals("PC", StringComparison.OrdinalIgnoreCase))
            {
                condition = " AND 1 = 1 ";
            }
            else if (dataSource.Equals("wechat", StringComparison.OrdinalIgnoreCase))
            {
                //根据报表标识，取出各卡片的信息 
                condition = " AND ismain = 1 ";
            }
            string tempSql = string.Format(" SELECT " + sql, (reportName ?? string.Empty).Replace("'", "''"), condition);
            // This first pass is unpaged and returns every matching child; for wechat that means
            // the main cards.
            foreach (DataRow row in DBSessionFactory.getDBSession().findTable(tempSql).DataTable.Rows)
            {
                Set oSet = new Set();
                oSet.key = row["Code"].ToString();
                oSet.title = row["Name"].ToString();
                oSet.show = Convert.ToBoolean(row["Visible"]);
                oSet.ismain = Convert.ToBoolean((row["isMain"]) == DBNull.Value ? 0 : row["isMain"]);
                result.Add(oSet);
            }

            //若渠道为微信则再去查详情
            if (dataSource.Equals("wechat", StringComparison.OrdinalIgnoreCase))
            {
                // For wechat, visible non-main children are then appended one page at a time after
                // the main cards.
                condition = " AND ismain IS NULL AND visible = 1 ";
                string dSql = string.Format(sql, (reportName ?? string.Empty).Replace("'", "''"), condition);

                UFTable tempTable = DBSessionFactory.getDBSession().findTable(" SELECT " + dSql);
                int yu = tempTable.Count % pageSize;

                string pageSql = GetPagingData(dSql, pageSize, pageIndex, "showIndex");//分页查询语句 
                foreach (DataRow row in DBSessionFactory.getDBSession().findTable(pageSql).DataTable.Rows)
                {
                    Set oSet = new Set();
                    oSet.key = row["Code"].ToString();
                    oSet.title = row["Name"].ToString();
                    oSet.show = Convert.ToBoolean(row["Visible"]);
                    oSet.ismain = Convert.ToBoolean((row["isMain"]) == DBNull.Value ? 0 : row["isMain"]);
                    result.Add(oSet);
                }
                // TotalPage counts only the detail rows but is stored on result[0], which is a
                // main card whenever any exist.
                if (result.Count > 0)
                    result[0].TotalPage = (tempTable.Count - yu) / pageSize + ((yu > 0) ? 1 : 0);
            }

            return result;
        }
        #endregion


        /// <summary>
        /// 获取查询区域选项信息
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public List<SearchItem> GetSearchItem(object reportID)
        {
            List<SearchItem> resultList = new List<SearchItem>();


            string userID = this.UserInfo.UserID;//获取用户ID
            //优先取该报表关联用户喜好设置，如果为空则取该报表关联公共配置
            string sql = string.Format(@"select Type,Range,Selector from RCHK_SearchItem where UpdatedBy= '{0}' and IdReport = @id order by IsTop desc", (userID ?? string.Empty).Replace("'", "''"));
            UFTable temptable = DBSessionFactory.getDBSession().findTable(sql, new SqlParameter("@id", reportID));
            if (temptable.Count == 0)
            {//该用户没有配置
                sql = @"select Type,Range,Selector from RCHK_SearchItem where UpdatedBy is NULL and IdReport = @id order by IsTop desc";
                temptable = DBSessionFactory.getDBSession().findTable(sql, new SqlParameter("@id", reportID));
            }
            foreach (DataRow row in temptable.DataTable.Rows)
            {
                SearchItem tempSearchItem = new SearchItem();
                // Type must convert to an integer.
                tempSearchItem.type = Convert.ToInt32(row["Type"]);
                tempSearchItem.range = row["Range"].ToString();
                tempSearchItem.selector = row["Selector"].ToString();
                resultList.Add(tempSearchItem);
            }
            return resultList;
        }
        /// <summary>
        /// 获取主题
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public int GetTheme(object reportID)
        {
            string userID = this.UserInfo.UserID;//获取用户ID
            int result = 0;//返回结果
            // Returns 0 when the user has no theme stored for this report.
            string sql = string.Format(@"select Theme from RCHK_Theme where UpdatedBy='{0}' and IdReport = @id", (userID ?? string.Empty).Replace("'", "''"));
            object resultValue = DBSessionFactory.getDBSession().findValue(sql, new SqlParameter("@id", reportID));
            if (resultValue != null)
            {
                result = Convert.ToInt32(resultValue);
            }
            return result;
        }

    }
}
