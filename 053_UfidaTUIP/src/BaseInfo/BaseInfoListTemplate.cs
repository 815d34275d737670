using System.Web;
using System.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.Domains;
using AjaxPro;
using Ufida.T.EAP.UIP;
using Ufida.T.UIP.Util;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.UIP.Privilege;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// Derives from the page class directly, not from the card template, so none of the card life
    /// cycle applies to list pages.
    /// </summary>
    public abstract class BaseInfoListTemplate<I, M> : Lanmeria.EAP.TSystem.Web.UI.Page
            where M : DTO, new()           //DTO，获取模型类型
            where I : class             //基础资料服务，获取基础资料的Service对象
    {
        protected BaseInfoListTemplate()
        {
        }
    }

    /// <summary>
    /// 列表树公共方法定义
    /// </summary>
    [AjaxNamespace("BaseInfoGridColumn")]
    public class BaseInfoGridColumn
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public BaseInfoGridColumn()
        {
            
        }
    }

    /// <summary>
    /// 列表树基础类
    /// </summary>
    /// <typeparam name="M">DTO映射</typeparam>
    /// <typeparam name="I">BLL映射</typeparam>
    public abstract class BaseInfoTreeListTemplate<I, M> : BaseInfoListTemplate<I, M>
                where M : DTO, new()           //DTO，获取模型类型
            where I : class             //基础资料服务，获取基础资料的Service对象
    {
        protected BaseInfoTreeListTemplate() : base()
        {
        }
    }
}
