using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    public class VoucherQueryContext
    {
        public string VoucherTypeCode { get; set; }
        public string SearchEntity { get; set; }
    }
}
