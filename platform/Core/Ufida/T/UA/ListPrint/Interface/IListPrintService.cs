/*
 * Contract for loading and saving one user's print style for a list.
 */
namespace Ufida.T.UA.ListPrint.Interface
{
    /// <summary>列表打印样式（按用户、列表保存）</summary>
    public interface IListPrintService
    {
        string GetPrintStyle(string userId, string listName);
        void SaveStyle(string userId, string listName, string printSettings);
    }
}
