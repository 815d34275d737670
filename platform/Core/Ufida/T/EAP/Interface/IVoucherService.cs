using System;
using System.Collections.Generic;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherService
    {
        string GetSelectFields(string voucherName, string propertyName, string selectFieldsDefault);

        VoucherInfo getVoucherInfo(string voucherName);
    }
}
