// Stand-in (037): the members of TPrintCtrl that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Web.UI.WebControls;
using System;

namespace Ufida.T.EAP.Print.Controller
{
    public partial class TPrintCtrl
    {
        /// <summary>
        /// Each of these six members accepts any arguments and returns null, so callers that use
        /// the dynamic result always get null back.
        /// </summary>
        public dynamic SetDTO(params object[] args) { return null; }
        public dynamic SetVoucherName(params object[] args) { return null; }
        public dynamic setTemplateID(params object[] args) { return null; }
        public dynamic SetParamenter(params object[] args) { return null; }
        public dynamic GetPrintCallBackupScript(params object[] args) { return null; }
        public dynamic GetPrintPreviewCallBackupScript(params object[] args) { return null; }
    }
}
