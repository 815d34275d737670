// Stand-in (037): the members of AjaxResponseData that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using System;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    public partial class AjaxResponseData
    {
        public Dictionary<string, object> Infomation { get; set; } = new Dictionary<string, object>();
    }
}
