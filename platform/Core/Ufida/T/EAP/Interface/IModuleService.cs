namespace Ufida.T.EAP.Interface
{
    /// <summary>模块（账套启用的模块）</summary>
    public interface IModuleService
    {
    }
}
