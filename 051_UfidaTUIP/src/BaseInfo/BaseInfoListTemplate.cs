using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// Generic base for base-data list pages.
    /// </summary>
    public abstract class BaseInfoListTemplate<I, M> : System.Web.UI.Page 
        where I : class
        where M : DTO, new()
    {
        protected BaseInfoListTemplate()
        {
        }
    }
}
