using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherService
    {
        string GetSelectFields(string voucherName, string propertyName, string selectFieldsDefault);
    }
}
