using System;
using System.Collections.Generic;

namespace Ufida.T.PR.Interface
{
    public interface ISalesPromotion
    {
        Ufida.T.EAP.Domains.DTO FindByIdNoAuth(object id);
    }
}
