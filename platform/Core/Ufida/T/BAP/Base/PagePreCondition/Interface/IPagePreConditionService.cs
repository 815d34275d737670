/*
 * Contract checked before a page opens, given the page's url and a code.
 */
namespace Ufida.T.BAP.Base.PagePreCondition.Interface
{
    /// <summary>页面打开前的前置条件检查：不满足时抛出异常</summary>
    public interface IPagePreConditionService
    {
        void Validate(string url, string code);
    }
}
