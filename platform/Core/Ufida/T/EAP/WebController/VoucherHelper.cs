using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.EAP.WebController
{
    /// <summary>Loads a card's voucher control and sets the DTO it shows.</summary>
    public class VoucherHelper
    {
        public VoucherHelper(WebVoucher voucher, Type modelType)
        {
            WebVoucher = voucher;
            ModelType = modelType;
        }

        public WebVoucher WebVoucher { get; private set; }
        public Type ModelType { get; private set; }
        public DTO OldDTO { get; set; }
    }
}
