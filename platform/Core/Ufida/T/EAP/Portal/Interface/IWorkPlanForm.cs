/*
 * Contract for the workbench service: saving or deleting a module's table of entries for a given
 * list type, and setting an entry's system flag.
 */
using System.Data;
using Ufida.T.EAP.Portal.DTO.WorkPlanForm;

namespace Ufida.T.EAP.Portal.Interface
{
    /// <summary>工作台服务。</summary>
    public interface IWorkPlanForm
    {
        void SaveDefaultWorkPlatFormTable(string moduleName, DataTable table, ListType listType);
        void DeleteWorkPlatFormTable(string moduleName, DataTable table, ListType listType);
        void SetIsSystem(string code, bool isSystem);
    }
}
