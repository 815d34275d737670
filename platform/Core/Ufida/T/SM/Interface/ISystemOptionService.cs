namespace Ufida.T.SM.Interface
{
    /// <summary>系统选项</summary>
    public interface ISystemOptionService
    {
        string GetValue(string name);
    }
}
