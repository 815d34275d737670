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

    /// <summary>消息模板：所属消息对象、取数字段（SelectFields）与消息类型</summary>
    public class SMSTemplateDTO
    {
        public dynamic ID { get; set; }
        public string MessageObject { get; set; }
        public string SelectFields { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageType { get; set; }
    }

    public class Voucher_Service
    {
    }
}
