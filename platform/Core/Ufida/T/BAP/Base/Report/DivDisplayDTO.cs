// Stand-in (037): platform types of Ufida.T.BAP.Base.Report that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base.Report
{
    public class DivDisplayDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic DislayType { get; set; }
        public dynamic ImagePath { get; set; }
        public dynamic OptenMode { get; set; }
        public dynamic LinkAddress { get; set; }
        public dynamic Text { get; set; }
        public dynamic LinkWindowWidth { get; set; }
        public dynamic LinkWindowHeight { get; set; }
    }

    public class FilterInfo : Dictionary<string, System.Data.DataTable>
    {
    }

    public class TReportViewBase
    {
    }
}
