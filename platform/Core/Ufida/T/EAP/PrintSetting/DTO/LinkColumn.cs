// Stand-in (037): platform types of Ufida.T.EAP.PrintSetting.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.PrintSetting.DTO
{
    /// <summary>A grid column of links.</summary>
    public class LinkColumn : Ufida.T.EAP.WebControls.Grid.TongColumn
    {
        public dynamic OnClientClick { get; set; }
        public dynamic LinkText { get; set; }
        public LinkColumn() { }
        public LinkColumn(string fieldName, string headerText) : base(fieldName, headerText) { }
    }

    /// <summary>A grid column of numbers.</summary>
    public class NumTextColumn : Ufida.T.EAP.WebControls.Grid.TextBoxColumn
    {
        public dynamic MaxValue { get; set; }
        public dynamic MinValue { get; set; }
        public dynamic Precision { get; set; }
    }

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
