/*
 * Reads one system option's value by its name, as a string.
 */
namespace Ufida.T.SM.Interface
{
    /// <summary>系统选项</summary>
    public partial interface ISystemOptionService
    {
        string GetValue(string name);
    }
}
