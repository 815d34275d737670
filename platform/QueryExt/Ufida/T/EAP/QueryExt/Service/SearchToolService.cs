using System.Data.SqlClient;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.EAP.QueryExt.Service
{
    /// <summary>
    /// The search maintenance service in its plainest form: each member deletes one kind of row of a search by its id
    /// (groupings and plan items through the search's plans, control infos through its items), so the callers delete
    /// the children before their parents.
    /// </summary>
    public class SearchToolService : ISearchToolService
    {
        public void ItemGroupInfoDeleteBySearchID(string searchId) { GroupItemInfoBE.ItemGroupInfoDeleteBySearchID(searchId); }

        public void SearchPlanitemDeleteBySearchId(string searchId)
        {
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchPlanItem_Ext] WHERE PlanId IN (SELECT Id FROM EAP_SearchPlanInfo_Ext WHERE SearchId=@SearchId)", new SqlParameter("@SearchId", searchId));
        }

        public void SearchPlanInfoDeleteBySearchID(string searchId)
        {
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchPlanInfo_Ext] WHERE SearchId=@SearchId", new SqlParameter("@SearchId", searchId));
        }

        public void SearchItemCtrlInfodeleteBySearchID(string searchId)
        {
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchItemCtrlInfo_Ext] WHERE ItemId IN (SELECT Id FROM EAP_SearchItem_Ext WHERE SearchId=@SearchId)", new SqlParameter("@SearchId", searchId));
        }

        public void SearchItemDeleteBySearchID(string searchId)
        {
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchItem_Ext] WHERE SearchId=@SearchId", new SqlParameter("@SearchId", searchId));
        }

        public void SearchDeleteByID(string searchId) { SearchInfoBE.SearchDeleteByID(searchId); }
    }
}
