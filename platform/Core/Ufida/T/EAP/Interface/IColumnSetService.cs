namespace Ufida.T.EAP.Interface
{
    /// <summary>Users' column sets of lists; no class of the repo implements it.</summary>
    public interface IColumnSetService
    {
        void DeleteColSetSolBySearchPlanId(string searchPlanId);

        string GetSearchFields(string columnSetKey);

        string GetDisplayFields(string columnSetKey);

        System.Collections.Generic.Dictionary<string, string> GetDropDownGridAllColumns();

        System.Collections.Generic.Dictionary<string, string> GetAllDropDownGridColumnSort();
    }
}
