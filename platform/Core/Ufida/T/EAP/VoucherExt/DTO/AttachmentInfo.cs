// Stand-in (037): platform types of Ufida.T.EAP.VoucherExt.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.VoucherExt.DTO
{
    public class AttachmentInfo
    {
        public string UploadPath { get; set; }
        public string FileName { get; set; }
    }

    public class SMSTemplateDTO
    {
        public dynamic ID { get; set; }
    }

    public class Voucher_Service
    {
    }
}
