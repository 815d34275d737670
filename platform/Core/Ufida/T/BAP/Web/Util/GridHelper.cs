// Stand-in (037): platform types of Ufida.T.BAP.Web.Util that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.BAP.Web.Util
{
    /// <summary>
    /// A card page's grid (plainest form): its table and columns (no grid layout files are here: a column is made
    /// when the page first names it) and its rows, set by the page or posted back by the browser as a JSON array
    /// in the form field "&lt;grid name&gt;Data"; the rows the page sets go to the browser in that field, in the grid's container.
    /// </summary>
    public class GridHelper
    {
        private readonly string name;
        private readonly object container;
        private System.Collections.IEnumerable rows;

        public GridHelper() { }
        public GridHelper(object container, string name) { this.container = container; this.name = name; TableInfo = new GridTable { ID = name }; }

        public GridTable TableInfo { get; set; }

        public void LoadTableInfo() { }

        public void SetDtoList(System.Collections.IEnumerable list)
        {
            rows = list;
            System.Web.UI.Control parent = container as System.Web.UI.Control;
            if (parent == null || list == null) return;
            System.Web.UI.WebControls.HiddenField field = parent.FindControl(name + "Data") as System.Web.UI.WebControls.HiddenField;
            if (field == null) parent.Controls.Add(field = new System.Web.UI.WebControls.HiddenField { ID = name + "Data" });
            field.Value = Newtonsoft.Json.JsonConvert.SerializeObject(list);
        }

        public List<T> GetDtoList<T>()
        {
            if (rows != null) return rows.Cast<T>().ToList();
            string posted = System.Web.HttpContext.Current == null ? null : System.Web.HttpContext.Current.Request.Form[name + "Data"];
            return string.IsNullOrEmpty(posted) ? new List<T>() : Newtonsoft.Json.JsonConvert.DeserializeObject<List<T>>(posted);
        }

        public Ufida.T.EAP.Data.UFTable GetUFTable()
        {
            System.Data.DataTable dt = new System.Data.DataTable(name);
            dt.Columns.Add("Row", typeof(object));
            foreach (object row in GetDtoList<object>()) dt.Rows.Add(row);
            return new Ufida.T.EAP.Data.UFTable(dt);
        }

        public class GridTable : Ufida.T.EAP.Domains.DTO
        {
            private readonly Dictionary<string, GridColumn> columns = new Dictionary<string, GridColumn>();
            public new string ID { get; set; }
            public bool ReadOnly { get; set; }
            public int EmptyRowCount { get; set; }
            public bool AllowCopyNew { get; set; }
            public GridColumn FindColumn(string fieldName)
            {
                GridColumn c;
                if (!columns.TryGetValue(fieldName, out c)) columns[fieldName] = c = new GridColumn { FieldName = fieldName, Visible = true };
                return c;
            }
        }

        public class GridColumn : Ufida.T.EAP.Domains.DTO
        {
            public string FieldName { get; set; }
            public bool Visible { get; set; }
        }
    }

    /// <summary>消息规则的接收人（SM_MessageReceivers）：按给的条件（where）找</summary>
    public interface IMessageReceivers
    {
        IList<Ufida.T.SM.MessageCenter.DTO.MessageReceiversDTO> FindList(string where);
    }

    public static class JsonHelper
    {
        public static object AjaxProDeSerialize(string json, Type type) { return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type); }
    }

    public class RefLoader
    {
        public dynamic LoadGridRef(params object[] args) { return null; }
    }
}
