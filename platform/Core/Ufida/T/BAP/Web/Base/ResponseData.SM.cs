// Stand-in (037): the members of ResponseData that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Web.SessionState;
using System.Web;
using System;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls.Grid;

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    public partial class ResponseData
    {
        public dynamic Infomation { get; set; }
    }
}
