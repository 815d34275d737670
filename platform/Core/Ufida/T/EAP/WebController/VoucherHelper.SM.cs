// Stand-in (037): the members of VoucherHelper that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.EAP.WebController
{
    public partial class VoucherHelper
    {
        public static dynamic Refresh(params object[] args) { return null; }
    }
}
