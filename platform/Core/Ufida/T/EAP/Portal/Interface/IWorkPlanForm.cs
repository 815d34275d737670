namespace Ufida.T.EAP.Portal.Interface
{
    /// <summary>工作台（工作计划）的功能项</summary>
    public interface IWorkPlanForm
    {
        void SetIsSystem(string code, bool isSystem);
    }
}
