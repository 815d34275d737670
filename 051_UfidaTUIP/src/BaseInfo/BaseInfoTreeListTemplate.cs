/*
 * Tree-list page base that inherits the list template's constraints and adds nothing.
 */
using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP.BaseInfo
{
    public abstract class BaseInfoTreeListTemplate<I, M> : BaseInfoListTemplate<I, M>
        where I : class
        where M : DTO, new()
    {
        protected BaseInfoTreeListTemplate() { }
    }
}
