// Stand-in (037): the members of TreeNodeInfo that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Web.SessionState;
using System.Web;
using System;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls.Grid;

namespace Ufida.T.BAP.Web.Base
{
    public partial class TreeNodeInfo
    {
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }
}
