using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;

namespace Ufida.T.SM.Service
{
    /// <summary>
    /// 开放平台（TOP）应用（plainest form）: the apps added to the current account (EAP_TopAppAuth: app id, the add's query id, hidden).
    /// Stand-in for the open platform's look-up: its apps are the rows of EAP_TopApp in the system data source (id, key, name, description).
    /// </summary>
    public class TopAppService : ITopAppService
    {
        private static DataTable FindApps(string where, params SqlParameter[] paras)
        {
            return DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).findDataTable("select appID,appKey,appName,appDesc from EAP_TopApp" + where + " order by appID", paras);
        }

        /// <summary>Adds an app of the open platform to the account (again shown if it was hidden).</summary>
        public Dictionary<string, string> AddTopAppByID(string appID)
        {
            if (FindApps(" where appID=@id", new SqlParameter("@id", appID)).Rows.Count == 0)
            {
                return new Dictionary<string, string> { { "result", "fail" }, { "error", "开放平台没有应用" + appID } };
            }
            DBSession session = DBSessionFactory.getDBSession();
            string queryId = Guid.NewGuid().ToString();
            session.executeNonQuery("delete from EAP_TopAppAuth where appID=@id", new SqlParameter("@id", appID));
            session.executeNonQuery("insert into EAP_TopAppAuth(appID,queryId,isHidden) values(@id,@query,0)", new SqlParameter("@id", appID), new SqlParameter("@query", queryId));
            return new Dictionary<string, string> { { "result", "ok" }, { "queryid", queryId } };
        }

        /// <summary>An add is done when it is made (status ok); an unknown query id: null.</summary>
        public Dictionary<string, string> GetAddTopAppResult(string queryId)
        {
            object appID = DBSessionFactory.getDBSession().executeScalar("select appID from EAP_TopAppAuth where queryId=@query", new SqlParameter("@query", queryId));
            return appID == null ? null : new Dictionary<string, string> { { "status", "ok" } };
        }

        /// <summary>The account's apps that are not hidden.</summary>
        public List<Dictionary<string, object>> GetTopAppAuthList()
        {
            List<string> ids = DBSessionFactory.getDBSession().findDataTable("select appID from EAP_TopAppAuth where isHidden=0").Rows.Cast<DataRow>().Select(dr => Convert.ToString(dr[0])).ToList();
            return FindApps(string.Empty).Rows.Cast<DataRow>().Where(dr => ids.Contains(Convert.ToString(dr["appID"])))
                .Select(dr => dr.Table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => dr[c])).ToList();
        }

        public void HideTopApp(string appID)
        {
            DBSessionFactory.getDBSession().executeNonQuery("update EAP_TopAppAuth set isHidden=1 where appID=@id", new SqlParameter("@id", appID));
        }

        /// <summary>The open platform's app of the key: its name and description; none: no entries.</summary>
        public Dictionary<string, string> GetTopApp(string appKey)
        {
            DataTable dt = FindApps(" where appKey=@key", new SqlParameter("@key", appKey));
            return dt.Rows.Count == 0 ? new Dictionary<string, string>()
                : new Dictionary<string, string> { { "appname", Convert.ToString(dt.Rows[0]["appName"]) }, { "appdesc", Convert.ToString(dt.Rows[0]["appDesc"]) } };
        }
    }
}
