/*
 * Declares six deletions, each keyed by the same searchId, and fixes no order among them.
 */
namespace Ufida.T.EAP.QueryExt.Interface
{
    /// <summary>查询方案维护服务。</summary>
    public interface ISearchToolService
    {
        void ItemGroupInfoDeleteBySearchID(string searchId);
        void SearchPlanitemDeleteBySearchId(string searchId);
        void SearchPlanInfoDeleteBySearchID(string searchId);
        void SearchItemCtrlInfodeleteBySearchID(string searchId);
        void SearchItemDeleteBySearchID(string searchId);
        void SearchDeleteByID(string searchId);
    }
}
