// Stand-in (037): platform types of Ufida.T.BAP.Web.Base.ClientContext that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Base.ClientContext
{
    public class DateColumn : Ufida.T.EAP.WebControls.Grid.TongColumn
    {
        public dynamic ReadOnly { get; set; }
        public dynamic ColumnType { get; set; }
        public dynamic DataType { get; set; }
        public DateColumn() { }
        public DateColumn(string fieldName, string headerText) : base(fieldName, headerText) { }
    }

    public class NonClientContext : Ufida.T.BAP.Base.ClientContext
    {
    }
}
