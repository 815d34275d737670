// Stand-in (037): platform types of Ufida.T.EAP.PrintSetting.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.PrintSetting.DTO
{
    public class PrintSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic Id { get; set; }
        public dynamic Title { get; set; }
        public dynamic IsControl { get; set; }
        public dynamic Password { get; set; }
        public dynamic MaxPrintNum { get; set; }
        public dynamic VoucherInfoID { get; set; }
        public dynamic VoucherInfoName { get; set; }
        public dynamic PrintOccasion { get; set; }
    }
}
