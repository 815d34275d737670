// Stand-in (037): the members of IPartnerService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Collections;
using System;

namespace Ufida.T.AA.Interface
{
    public partial interface IPartnerService
    {
        bool IsEnumItemUsedByPartnerInvoiceType(string itemId);
    }
}
