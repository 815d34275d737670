/*
 * Checks a page before it opens by running every page precondition with the page's url and menu
 * code, passing no function codes.
 */
using Ufida.T.BAP.Base.PagePreCondition.Interface;

namespace Ufida.T.BAP.BusinessApplication.PagePreCondition
{
    /// <summary>打开页面前的检查：页面前置检查（插件）逐个 Validate，不满足的抛出异常</summary>
    public class PagePreConditionService : IPagePreConditionService
    {
        public void Validate(string url, string code)
        {
            PreConditionDispatcher.Validate(url, code, new string[0]);
        }
    }
}
