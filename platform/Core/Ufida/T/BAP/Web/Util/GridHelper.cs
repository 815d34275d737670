// Stand-in (037): platform types of Ufida.T.BAP.Web.Util that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.BAP.Web.Util
{
    /// <summary>
    /// A card page's grid (plainest form): its table and columns (no grid layout files are here: a column is made
    /// when the page first names it) and its rows, set by the page or posted back by the browser as a JSON array
    /// in the form field "&lt;grid name&gt;Data", which the grid keeps in its container.
    /// The grid draws its rows (the rows set or posted, then EmptyRowCount empty ones) with its visible columns: a column
    /// "X_Y" is field Y of the reference X, drawn after X, which is a list of X's items (UserDTO: the account's users,
    /// MemberDTO: the members); picking one in a row writes it ({"ID","Name", its fields}) into that row of the field, then calls the
    /// handlers the page named (the column's OnRefClicked, the table's OnCellValueChanged); a list's focus calls the column's
    /// beforeDropDown, its click the column's OnRefClick.
    /// </summary>
    public class GridHelper
    {
        private readonly string name;
        private System.Collections.IEnumerable rows;
        private System.Web.UI.WebControls.HiddenField field;

        public GridHelper() { }
        public GridHelper(object container, string name)
        {
            this.name = name; TableInfo = new GridTable { ID = name };
            System.Web.UI.Control parent = container as System.Web.UI.Control;
            if (parent == null) return;
            string posted = System.Web.HttpContext.Current == null ? null : System.Web.HttpContext.Current.Request.Form[name + "Data"];
            parent.Controls.Add(new GridBox(this));
            parent.Controls.Add(field = new System.Web.UI.WebControls.HiddenField { ID = name + "Data", Value = string.IsNullOrEmpty(posted) ? "[]" : posted });
        }

        public GridTable TableInfo { get; set; }

        public void LoadTableInfo() { }

        public void SetDtoList(System.Collections.IEnumerable list)
        {
            rows = list;
            if (field != null && list != null) field.Value = Newtonsoft.Json.JsonConvert.SerializeObject(list);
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
            public IEnumerable<GridColumn> Columns { get { return columns.Values; } }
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

        /// <summary>参照 reference 的可选项（用户：账套的用户；会员）：ID、Name 与列所取的字段</summary>
        private static IList<Dictionary<string, object>> RefItems(string reference, IEnumerable<string> fields)
        {
            IEnumerable<Ufida.T.EAP.Domains.DTO> items = new Ufida.T.EAP.Domains.DTO[0];
            if (reference == "UserDTO")
                items = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>().FindListWithPersonInfo("ActorType=0 and isStoped=0 and IsSystem=0");
            else if (reference == "MemberDTO")
                items = new Ufida.T.EAP.Domains.DTOPersister().Search(new Ufida.T.AA.DR.DTO.MemberDTO(), new Ufida.T.EAP.Domains.OqlCommand(null, "")).Cast<Ufida.T.EAP.Domains.DTO>();
            return items.Select(i => new[] { "ID", "Name" }.Concat(fields).Distinct().ToDictionary(f => f, f => i.GetFieldValue(f))).ToList();
        }

        /// <summary>The grid drawn in its container: a row per row of the field and EmptyRowCount more; a list per reference (disabled when read-only).</summary>
        private class GridBox : System.Web.UI.Control
        {
            private readonly GridHelper grid;

            public GridBox(GridHelper grid) { this.grid = grid; }

            protected override void Render(System.Web.UI.HtmlTextWriter writer)
            {
                GridTable table = grid.TableInfo;
                List<string> columns = new List<string>();
                foreach (GridColumn c in table.Columns.Where(c => c.Visible))
                {
                    string reference = c.FieldName.Split('_')[0];
                    if (!columns.Contains(reference)) columns.Add(reference);
                    if (!columns.Contains(c.FieldName)) columns.Insert(columns.LastIndexOf(columns.Last(f => f.Split('_')[0] == reference)) + 1, c.FieldName);
                }
                Dictionary<string, IList<Dictionary<string, object>>> items = columns.Where(f => !f.Contains("_"))
                    .ToDictionary(f => f, f => RefItems(f, columns.Where(c => c.StartsWith(f + "_")).Select(c => c.Substring(f.Length + 1))));
                Newtonsoft.Json.Linq.JArray data = Newtonsoft.Json.Linq.JArray.Parse(grid.field.Value);
                System.Text.StringBuilder html = new System.Text.StringBuilder("<table id=\"" + grid.name + "\" class=\"grid\"><tr>");
                foreach (string f in columns) html.Append("<th>" + f + "</th>");
                html.Append("</tr>");
                for (int r = 0; r < data.Count + table.EmptyRowCount; r++)
                {
                    Newtonsoft.Json.Linq.JObject row = r < data.Count ? data[r] as Newtonsoft.Json.Linq.JObject : null;
                    html.Append("<tr data-row=\"" + r + "\">");
                    foreach (string f in columns)
                    {
                        string reference = f.Split('_')[0];
                        string id = row != null && row[reference] is Newtonsoft.Json.Linq.JObject ? (string)row[reference]["ID"] : null;
                        Dictionary<string, object> picked = items[reference].FirstOrDefault(i => Convert.ToString(i["ID"]) == id);
                        if (f == reference)
                        {
                            GridColumn column = table.FindColumn(f);
                            html.Append("<td><select id=\"" + grid.name + "_" + r + "_" + f + "\" data-ref=\"" + f + "\" onchange=\"GridHelper_Pick(this, '" + grid.field.ClientID + "')"
                                + Hook("; ", column.GetFieldValue("OnRefClicked")) + Hook("; ", table.GetFieldValue("OnCellValueChanged")) + "\""
                                + (column.GetFieldValue("beforeDropDown") != null ? " onfocus=\"" + Hook("", column.GetFieldValue("beforeDropDown")) + "\"" : "")
                                + (column.GetFieldValue("OnRefClick") != null ? " onclick=\"" + Hook("", column.GetFieldValue("OnRefClick")) + "\"" : "")
                                + (table.ReadOnly ? " disabled=\"disabled\"" : "") + "><option value=\"\"></option>");
                            foreach (Dictionary<string, object> i in items[f])
                                html.Append("<option value=\"" + Encode(i["ID"]) + "\"" + (i == picked ? " selected=\"selected\"" : "")
                                    + string.Concat(i.Where(p => p.Key != "ID").Select(p => " data-" + p.Key.ToLower() + "=\"" + Encode(p.Value) + "\"")) + ">" + Encode(i["Name"]) + "</option>");
                            html.Append("</select></td>");
                        }
                        else
                        {
                            string sub = f.Substring(reference.Length + 1);
                            object value = picked != null ? picked[sub] : id != null ? (object)(string)row[reference][sub] : null;
                            html.Append("<td data-field=\"" + f + "\">" + Encode(value) + "</td>");
                        }
                    }
                    html.Append("</tr>");
                }
                html.Append("</table><script type=\"text/javascript\">function GridHelper_Pick(s, field) {"
                    + " var f = document.getElementById(field), rows = JSON.parse(f.value || '[]'), tr = s.parentNode.parentNode, r = +tr.getAttribute('data-row'),"
                    + " ref = s.getAttribute('data-ref'), o = s.options[s.selectedIndex];"
                    + " while (rows.length <= r) rows.push({});"
                    + " if (s.value) rows[r][ref] = { ID: s.value, Name: o.text }; else delete rows[r][ref];"
                    + " [].forEach.call(tr.querySelectorAll('td[data-field^=\"' + ref + '_\"]'), function (c) {"
                    + " var k = c.getAttribute('data-field').substring(ref.length + 1); c.textContent = s.value ? o.getAttribute('data-' + k.toLowerCase()) || '' : '';"
                    + " if (s.value) rows[r][ref][k] = c.textContent; });"
                    + " f.value = JSON.stringify(rows); }</script>");
                writer.Write(html.ToString());
            }

            private static string Encode(object value) { return System.Web.HttpUtility.HtmlEncode(Convert.ToString(value)); }

            /// <summary>The call of the handler the page named for a list's event (its script's function, where the page has it; none named: nothing).</summary>
            private static string Hook(string before, object handler)
            {
                return handler == null ? string.Empty : before + "if (window." + Encode(handler) + ") " + Encode(handler) + "(this)";
            }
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
