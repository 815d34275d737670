using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.EAP.Domains
{
    /// <summary>
    /// Stores DTOs in their tables (TableAttribute.Of): a scalar property in the column of its name, a
    /// property of DTO type by its ID in the column "id"+property, a list of DTOs (details) in the child
    /// table, whose parent key holds the parent's ID (ParentKey). A change writes the columns that changed.
    /// A root DTO's row (a table with a text ts, or a BLOB's bytes as PR_SalesPromotion's) gets a new ts on each write; a changed or deleted root whose Ts is no longer the stored one is refused (IntercurrentException).
    /// A DTO found brings its references, loaded by their IDs. In OQL the DTO name is the alias
    /// of its table and a reference on a path a subquery on the referenced table: "InventoryDTO.Unit.Name"
    /// → "(select Name from aa_unit where id=InventoryDTO.idUnit)", an enum item's field one on the enum
    /// items ("PartnerType.Code" → "(select Code from eap_enum where id=PartnerDTO.idPartnerType)"). Runs on the given session, else on
    /// getDBSession() of each call. A column that no property takes is brought as a dynamic field of its name.
    /// </summary>
    public class DTOPersister : IDisposable
    {
        private static readonly Regex PathRx = new Regex(@"'(?:[^']|'')*'|(?<![\w.\]@#])\[?[A-Za-z_]\w*\]?(?:\.\[?[A-Za-z_]\w*\]?)*");
        private static readonly string[] BaseColumns = { "ID", "Code", "Name", "Ts" };
        private readonly DBSession session;

        public DTOPersister() { }

        public DTOPersister(DBSession session)
        {
            this.session = session;
        }

        protected DBSession Session { get { return session ?? DBSessionFactory.getDBSession(); } }

        public static int GetCount(DTO dto, string whereOql)
        {
            return new NewDTOPersister().GetCount(dto, whereOql);
        }

        public void Dispose() { }

        #region 查询
        public string GetSearchSql(DTO dto, OqlCommand cmd)
        {
            Type type = dto.GetType();
            string select = cmd.SelectOql != null && cmd.SelectOql.Contains('{') ? OPaths(type, cmd.SelectOql) : cmd.SelectOql;
            if (string.IsNullOrWhiteSpace(select))
                select = string.IsNullOrWhiteSpace(cmd.OPathStr) ? type.Name + ".*" : OPaths(type, cmd.OPathStr);
            if (cmd.NeedParseSelectOql) select = Parse(type, select);
            string where = cmd.NeedParseWhereOql ? Parse(type, cmd.WhereOql, true) : cmd.WhereOql;
            cmd.ParsedSelectSql = "select " + (cmd.Distinct ? "distinct " : "") + select;
            cmd.ParsedFromSql = " from " + TableAttribute.Of(type) + " as " + type.Name;
            // a line DTO's OQL that names its header's alias (IntegralForGift.VoucherState): the header's table joined by the line's parent key
            foreach (string alias in PathRx.Matches(select + " " + where).Cast<Match>().Select(m => m.Value.Replace("[", "").Replace("]", "").Split('.')).Where(p => p.Length > 1 && p[0][0] != '\''
                && !p[0].Equals(type.Name, StringComparison.OrdinalIgnoreCase) && Property(type, p[0]) == null).Select(p => p[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
            {
                Type header = Header(type, alias);
                if (header != null) cmd.ParsedFromSql += " left join " + TableAttribute.Of(header) + " as " + alias + " on " + alias + ".id=" + type.Name + "." + ParentKey(type, header, true);
            }
            cmd.ParsedWhereSql = string.IsNullOrWhiteSpace(where) ? "" : (Regex.IsMatch(where, @"^\s*order\s+by\b", RegexOptions.IgnoreCase) ? " " : " where ") + where;
            return cmd.ParsedSelectSql + cmd.ParsedFromSql + cmd.ParsedWhereSql;
        }

        private static readonly Dictionary<string, Type> Headers = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The DTO named alias (or alias + "DTO") that holds a list of line's rows, else null.</summary>
        private static Type Header(Type line, string alias)
        {
            lock (Headers)
            {
                Type header;
                if (!Headers.TryGetValue(line.FullName + "|" + alias, out header))
                    Headers[line.FullName + "|" + alias] = header = Ufida.T.EAP.Aop.ServiceFactory.ProgramTypes().FirstOrDefault(t => typeof(DTO).IsAssignableFrom(t)
                        && (t.Name.Equals(alias, StringComparison.OrdinalIgnoreCase) || t.Name.Equals(alias + "DTO", StringComparison.OrdinalIgnoreCase)) && Properties(t).Any(p => DetailType(p) == line));
                return header;
            }
        }

        public UFTable SearchTable(DTO dto, OqlCommand cmd)
        {
            return new UFTable(Session.findDataTable(GetSearchSql(dto, cmd))) { DtoName = dto.GetType().Name };
        }

        /// <summary>Page currentPage (from 0) of pageSize rows; totalCount rows in totalPage pages.</summary>
        public UFTable SearchTablePage(out int totalCount, out int totalPage, int currentPage, int pageSize, DTO dto, OqlCommand cmd)
        {
            string sql = GetSearchSql(dto, cmd);
            DBSession db = Session;
            totalCount = Convert.ToInt32(db.findValue("select count(*) from (" + sql + ") as t"));
            totalPage = pageSize > 0 ? (totalCount + pageSize - 1) / pageSize : 1;
            if (pageSize > 0) sql += " limit " + pageSize + " offset " + Math.Max(currentPage, 0) * pageSize;
            return new UFTable(db.findDataTable(sql)) { DtoName = dto.GetType().Name, PagePara = new PagePara { TotalCount = totalCount, TotalPageNum = totalPage } };
        }

        public IList Search(DTO dto, OqlCommand cmd)
        {
            return ToDTOs(SearchTable(dto, cmd).DataTable, dto, cmd.StandardLevel, cmd);
        }

        public IList SearchPage(out int totalCount, out int totalPage, int currentPage, int pageSize, DTO dto, OqlCommand cmd)
        {
            return ToDTOs(SearchTablePage(out totalCount, out totalPage, currentPage, pageSize, dto, cmd).DataTable, dto, cmd.StandardLevel, cmd);
        }

        public DTO GetFirst(out int count, DTO dto, OqlCommand cmd)
        {
            IList list = Search(dto, cmd);
            count = list.Count;
            return count > 0 ? (DTO)list[0] : null;
        }

        public DTO SearchByID(DTO dto, object id)
        {
            return SearchByID(dto, id, new OqlCommand());
        }

        public DTO SearchByID(DTO dto, object id, OqlCommand cmd)
        {
            return SearchBy(dto, "ID", id, cmd);
        }

        public DTO SearchByCode(DTO dto, string code)
        {
            return SearchBy(dto, "Code", code, new OqlCommand());
        }

        private DTO SearchBy(DTO dto, string column, object value, OqlCommand cmd)
        {
            OqlCommand by = new OqlCommand(cmd.SelectOql, dto.GetType().Name + "." + column + "=@value") { OPathStr = cmd.OPathStr };
            DataTable table = Session.findDataTable(GetSearchSql(dto, by), new SqlParameter("@value", value));
            IList list = ToDTOs(table, dto, cmd.StandardLevel, cmd);
            return list.Count > 0 ? (DTO)list[0] : null;
        }

        protected int Count(DTO dto, string whereOql)
        {
            OqlCommand cmd = new OqlCommand(null, whereOql);
            GetSearchSql(dto, cmd);
            return Convert.ToInt32(Session.findValue("select count(*)" + cmd.ParsedFromSql + cmd.ParsedWhereSql));
        }

        /// <summary>Whether another stored DTO has the values of the fields OPathStr lists.</summary>
        public bool CheckUnqueForCreate(DTO dto, OqlCommand cmd)
        {
            return Unique(dto, cmd, false);
        }

        public bool CheckUnqueForUpdate(DTO dto, OqlCommand cmd)
        {
            return Unique(dto, cmd, true);
        }

        private bool Unique(DTO dto, OqlCommand cmd, bool update)
        {
            Type type = dto.GetType();
            List<SqlParameter> ps = new List<SqlParameter>();
            string where = update ? type.Name + ".id<>@id" : "1=1";
            if (update) ps.Add(new SqlParameter("@id", dto.ID));
            foreach (string field in cmd.OPathStr.Split(','))
            {
                string name = field.Trim();
                PropertyInfo p = Property(type, name);
                PropertyInfo r = p == null && name.StartsWith("id", StringComparison.OrdinalIgnoreCase) ? Property(type, name.Substring(2)) : null;
                object value = p != null ? p.GetValue(dto, null) : r != null && r.GetValue(dto, null) != null ? ((DTO)r.GetValue(dto, null)).ID : null;
                ps.Add(new SqlParameter("@p" + ps.Count, value ?? DBNull.Value));
                where += " and " + type.Name + "." + name + (value == null ? " is null" : "=@p" + (ps.Count - 1));
            }
            OqlCommand by = new OqlCommand(null, where);
            GetSearchSql(dto, by);
            return Convert.ToInt32(Session.findValue("select count(*)" + by.ParsedFromSql + by.ParsedWhereSql, ps.ToArray())) > 0;
        }

        /// <summary>Whether the stored DTO's ts differs from ts (it was changed since ts was read).</summary>
        public bool IsChangeTest(DTO dto, string ts)
        {
            object stored = Session.findValue("select ts from " + TableAttribute.Of(dto.GetType()) + " where id=@id", new SqlParameter("@id", dto.ID));
            return Convert.ToString(stored is byte[] ? ToType(stored, typeof(string)) : stored, CultureInfo.InvariantCulture) != (ts ?? "");
        }
        #endregion

        #region 保存
        public void SaveDto(DTO dto)
        {
            Save(dto, new List<DTO>(), false, false);
        }

        public void SaveMultilayer(DTO dto)
        {
            Save(dto, new List<DTO>(), true, false);
        }

        public void SaveMultilayer(DTO dto, OqlCommand cmd)
        {
            Save(dto, new List<DTO>(), true, cmd.CheckExist);
        }

        public void Create(DTO dto)
        {
            dto.DTOStatus = DTOStatus.New;
            Save(dto, new List<DTO>(), false, false);
        }

        public void Update(DTO dto)
        {
            dto.DTOStatus = DTOStatus.Modified;
            Save(dto, new List<DTO>(), false, false);
        }

        /// <summary>Deletes the DTO and the rows of its details at every level (by their parent keys, so also details the DTO has not loaded); a root (not a detail that Save deletes) changed or deleted since its copy was read is refused first.</summary>
        public void Delete(DTO dto, bool root = true)
        {
            Type type = dto.GetType();
            DBSession db = Session;
            if (root) RootTs(db, TableAttribute.Of(type), dto);
            DeleteDetails(db, type, "=@id", dto.ID);
            db.executeNonQuery("delete from " + TableAttribute.Of(type) + " where id=@id", new SqlParameter("@id", dto.ID));
        }

        /// <summary>Deletes the rows of type's details whose parent key is one of the parent rows (ids: "=@id" of the DTO's, or " in (select id ...)" of its details' rows), the rows of their own details first.</summary>
        private void DeleteDetails(DBSession db, Type type, string ids, object id)
        {
            foreach (PropertyInfo p in Properties(type))
            {
                Type item = DetailType(p);
                if (item == null || !Columns(db, TableAttribute.Of(item)).Contains(ParentKey(item, type, true))) continue;
                string rows = " where " + ParentKey(item, type, true) + ids;
                DeleteDetails(db, item, " in (select id from " + TableAttribute.Of(item) + rows + ")", id);
                db.executeNonQuery("delete from " + TableAttribute.Of(item) + rows, new SqlParameter("@id", id));
            }
        }

        /// <summary>The type a root's table keeps its ts as, text or a BLOB's bytes (PR_SalesPromotion's, which 030 reads as bytes), else null (none, or an INTEGER); if one, a copy (checked) changed or deleted since it was read (the stored ts is no longer its Ts) is refused before any write.</summary>
        private Type RootTs(DBSession db, string table, DTO checkedCopy)
        {
            Type ts = Columns(db, table).Contains("ts") ? ColumnType(db, table, "ts") : null;
            if (ts != typeof(string) && ts != typeof(byte[])) return null;
            if (checkedCopy != null && !string.IsNullOrEmpty(checkedCopy.Ts) && IsChangeTest(checkedCopy, checkedCopy.Ts))
                throw new IntercurrentException(table + " " + checkedCopy.ID + " 已被他人修改或删除");
            return ts;
        }

        /// <summary>Saves dto (a detail: its parents, the root first, in parents); a change writes the properties changed or set (unlike a new DTO's).</summary>
        private void Save(DTO dto, List<DTO> parents, bool deep, bool checkExist)
        {
            // a root's saves run one at a time for one DTO, so its ts is checked and written together (026's ProjectStorageBP.Audit saves its voucher on a pool thread while it audits it)
            if (parents.Count == 0 && !System.Threading.Monitor.IsEntered(dto)) { lock (dto) Save(dto, parents, deep, checkExist); return; }
            Type type = dto.GetType();
            string table = TableAttribute.Of(type);
            DBSession db = Session;
            DTOStatus status = dto.DTOStatus;
            if (status == DTOStatus.Deleted)
            {
                Delete(dto, parents.Count == 0);
                return;
            }
            HashSet<string> columns = Columns(db, table);
            Type ts = parents.Count == 0 ? RootTs(db, table, dto.DTOStatus == DTOStatus.Modified ? dto : null) : null;
            // checking that the row exists: a new DTO whose row is there is changed, a changed one whose row is not is new
            if (checkExist && (status == DTOStatus.New || status == DTOStatus.Modified))
                status = dto.ID != null && Convert.ToInt32(db.findValue("select count(*) from " + table + " where id=@id", new SqlParameter("@id", dto.ID))) > 0 ? DTOStatus.Modified : DTOStatus.New;
            // a new object's Guid (ObjectID.NewObjectID) in a table that numbers its rows (an INTEGER id, as an identity) is no ID: it gets the next number
            if (status == DTOStatus.New && dto.ID is Guid && ColumnType(db, table, "id") == typeof(long))
                dto.ID = null;
            // an empty ID (e.g. WFAuditService.SetAuditLogsAbandon's log) is none either
            if (status == DTOStatus.New && (dto.ID == null || "".Equals(dto.ID)))
                dto.ID = db.findValue("select isnull(max(id),0)+1 from " + table);
            // a root's row gets a new ts on each write (increasing, 16 hex digits as a rowversion reads), which the DTO saved carries
            if (ts != null && (status == DTOStatus.New || status == DTOStatus.Modified)) dto.Ts = DateTime.UtcNow.Ticks.ToString("x16");
            Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            HashSet<string> changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            DTO fresh = status == DTOStatus.Modified ? (DTO)Activator.CreateInstance(type) : null;
            foreach (PropertyInfo p in Properties(type))
            {
                string column = IsReference(p) ? "id" + p.Name : IsScalar(p.PropertyType) ? p.Name : p.PropertyType == typeof(EnumItem) ? (columns.Contains("id" + p.Name) ? "id" + p.Name : p.Name) : null;
                if (column == null || !columns.Contains(column)) continue;
                object value = ColumnValue(p.GetValue(dto, null));
                if (value != null || !values.ContainsKey(column)) values[column] = value;
                if (fresh != null && (dto.ChangedProperties.Contains(p.Name, StringComparer.OrdinalIgnoreCase) || !Equals(value, ColumnValue(p.GetValue(fresh, null))))) changed.Add(column);
            }
            for (int i = 0; i < parents.Count; i++)
            {
                string key = ParentKey(type, parents[i].GetType(), i == parents.Count - 1);
                if (key == null || !columns.Contains(key)) continue;
                values[key] = parents[i].ID;
                changed.Add(key);
            }
            // a ts kept as bytes is written as the 8 bytes of those 16 hex digits
            if (ts == typeof(byte[]) && (status == DTOStatus.New || status == DTOStatus.Modified)) values["ts"] = Enumerable.Range(0, 8).Select(i => Convert.ToByte(dto.Ts.Substring(2 * i, 2), 16)).ToArray();
            if (fresh != null) values = values.Where(v => changed.Contains(v.Key)).ToDictionary(v => v.Key, v => v.Value, StringComparer.OrdinalIgnoreCase);
            List<SqlParameter> ps = values.Select((v, i) => new SqlParameter("@p" + i, v.Value ?? DBNull.Value)).ToList();
            List<string> names = values.Keys.ToList();
            if (status == DTOStatus.New)
                db.executeNonQuery("insert into " + table + " ([" + string.Join("],[", names) + "]) values (" + string.Join(",", ps.Select(p => p.ParameterName)) + ")", ps.ToArray());
            else if (status == DTOStatus.Modified && names.Any(n => !n.Equals("id", StringComparison.OrdinalIgnoreCase)))
            {
                ps.Add(new SqlParameter("@id", dto.ID));
                db.executeNonQuery("update " + table + " set " + string.Join(",", names.Select((n, i) => "[" + n + "]=@p" + i).Where((s, i) => !names[i].Equals("id", StringComparison.OrdinalIgnoreCase))) + " where id=@id", ps.ToArray());
            }
            dto.DTOStatus = DTOStatus.Unchanged;
            dto.ChangedProperties.Clear();
            if (!deep) return;
            foreach (PropertyInfo p in Properties(type))
            {
                IList details = DetailType(p) != null && !UnderAnotherDetail(type, p) ? p.GetValue(dto, null) as IList : null;
                if (details == null) continue;
                foreach (DTO detail in details.Cast<DTO>().ToList())
                    Save(detail, parents.Concat(new[] { dto }).ToList(), true, checkExist);
            }
        }
        #endregion

        #region OQL 与 DTO
        /// <summary>"ID,Unit.{Code,Name}" → "Root.ID,Root.Unit.Code as Unit_Code,Root.Unit.Name as Unit_Name"; a field of a detail list ("Details.Code") is read with the detail rows, a base column the table lacks not at all.</summary>
        private string OPaths(Type type, string paths)
        {
            string root = type.Name;
            List<string> list = new List<string>();
            HashSet<string> columns = Columns(Session, TableAttribute.Of(type));
            foreach (Match m in Regex.Matches(paths, @"([^,{}]*)\{([^}]*)\}|[^,{}]+"))
            {
                IEnumerable<string> parts = m.Groups[2].Success ? m.Groups[2].Value.Split(',').Select(s => m.Groups[1].Value + s.Trim()) : new[] { m.Value.Trim() };
                foreach (string part in parts.Where(s => s.Length > 0))
                {
                    string path = Regex.Replace(part, @"^\[?" + root + @"\]?\.", "", RegexOptions.IgnoreCase);
                    PropertyInfo first = Property(type, path.Split('.')[0]);
                    if (path.Contains('.') && first != null && DetailType(first) != null) continue;
                    if (BaseColumns.Contains(path, StringComparer.OrdinalIgnoreCase) && !columns.Contains(path)) continue;
                    list.Add(root + "." + path + (path.Contains('.') ? " as " + path.Replace('.', '_') : ""));
                }
            }
            return list.Count == 0 ? root + ".*" : string.Join(",", list);
        }

        /// <summary>
        /// Turns the property paths of the OQL into columns of the DTO's table (a reference's column: a subquery on its table;
        /// an enum item's, in a condition also named alone: id&lt;Name&gt;, or &lt;Name&gt; where the table has no such column, as it is stored).
        /// </summary>
        private string Parse(Type root, string oql, bool where = false)
        {
            if (string.IsNullOrEmpty(oql)) return oql;
            return PathRx.Replace(oql, m =>
            {
                if (m.Value[0] == '\'') return m.Value;
                string[] segments = m.Value.Replace("[", "").Replace("]", "").Split('.');
                PropertyInfo alone = segments.Length == 1 && where ? Property(root, segments[0]) : null;
                if (segments.Length == 1) return alone != null && alone.PropertyType == typeof(EnumItem) && Columns(Session, TableAttribute.Of(root)).Contains("id" + alone.Name) ? root.Name + ".id" + alone.Name : m.Value;
                string id = null;
                Type type = root;
                for (int i = segments[0].Equals(root.Name, StringComparison.OrdinalIgnoreCase) ? 1 : 0; i < segments.Length - 1; i++)
                {
                    PropertyInfo p = Property(type, segments[i]);
                    if (p == null || !IsReference(p) && !(p.PropertyType == typeof(EnumItem) && i == segments.Length - 2)) return m.Value;
                    string key = IsReference(p) || Columns(Session, TableAttribute.Of(type)).Contains("id" + p.Name) ? "id" + p.Name : p.Name;
                    id = id == null ? root.Name + "." + key : "(select " + key + " from " + TableAttribute.Of(type) + " where id=" + id + ")";
                    type = p.PropertyType;
                }
                string column = segments[segments.Length - 1];
                if (id == null) return root.Name + "." + column;
                // a select item that is a reference's path alone is named by its path (Member.MemberState.Name: Member_MemberState_Name), as OPaths names it
                bool item = !where && Regex.IsMatch(oql.Substring(0, m.Index), @"(^|,)\s*(distinct\s+)?$", RegexOptions.IgnoreCase) && Regex.IsMatch(oql.Substring(m.Index + m.Length), @"^\s*(,|$)");
                return "(select " + column + " from " + TableAttribute.Of(type) + " where id=" + id + ")" + (item ? " as " + string.Join("_", segments.Skip(segments[0].Equals(root.Name, StringComparison.OrdinalIgnoreCase) ? 1 : 0)) : "");
            });
        }

        /// <summary>The rows as DTOs of the type of dto; down to level they bring their details (and references).</summary>
        internal IList ToDTOs(DataTable table, DTO dto, int level, OqlCommand cmd)
        {
            ArrayList list = new ArrayList();
            Dictionary<string, EnumItem> enums = new Dictionary<string, EnumItem>();
            foreach (DataRow row in table.Rows) list.Add(Fill(row, dto.GetType(), level, cmd, enums));
            return list;
        }

        private DTO Fill(DataRow row, Type type, int level, OqlCommand cmd, Dictionary<string, EnumItem> enums)
        {
            DTO dto = (DTO)Activator.CreateInstance(type);
            foreach (PropertyInfo p in Properties(type).Where(p => p.CanWrite && IsScalar(p.PropertyType)))
            {
                object value = Value(row, p.Name);
                if (value != null) p.SetValue(dto, ToType(value, p.PropertyType), null);
            }
            // 没有属性的列（自由项、自定义项 ...）：以列名为动态字段
            foreach (DataColumn c in row.Table.Columns)
            {
                string n = c.ColumnName;
                if (row[c] == DBNull.Value || Property(type, n) != null || n.StartsWith("id", StringComparison.OrdinalIgnoreCase) && Property(type, n.Substring(2)) != null
                    || n.Contains('_') && Property(type, n.Substring(0, n.IndexOf('_'))) != null) continue;
                dto.SetDynamicFieldValue(n, row[c]);
            }
            foreach (PropertyInfo p in Properties(type).Where(p => p.CanWrite && !IsScalar(p.PropertyType)))
            {
                if (p.PropertyType == typeof(EnumItem))
                {
                    // An enum item is stored as its id in column id<Name> (or, where the table has no such column, <Name>);
                    // a query may select it as <Name>_ID, <Name>_Code, <Name>_Name. Where it selects neither code nor name,
                    // they are those of the account's item of that id in eap_enum (none there: left empty), read once for the rows of a table.
                    object id = Value(row, "id" + p.Name) ?? Value(row, p.Name) ?? Value(row, p.Name + "_ID");
                    if (id == null) continue;
                    EnumItem e = new EnumItem { Id = id.ToString(), Code = Value(row, p.Name + "_Code") as string, Name = Value(row, p.Name + "_Name") as string };
                    if (!row.Table.Columns.Contains(p.Name + "_Code") && !row.Table.Columns.Contains(p.Name + "_Name")) EnumCodeName(Session, e, enums);
                    p.SetValue(dto, e, null);
                }
                else if (IsReference(p))
                {
                    object id = Value(row, "id" + p.Name) ?? Value(row, p.Name + "_ID");
                    if (id == null && !row.Table.Columns.Cast<DataColumn>().Any(c => c.ColumnName.StartsWith(p.Name + "_", StringComparison.OrdinalIgnoreCase))) continue;
                    DTO reference = level > 0 && id != null && Columns(Session, TableAttribute.Of(p.PropertyType)).Contains("id") ? SearchByID((DTO)Activator.CreateInstance(p.PropertyType), id, new OqlCommand { StandardLevel = level - 1, IncludeAssociation = true }) : null;
                    if (reference == null)
                    {
                        reference = (DTO)Activator.CreateInstance(p.PropertyType);
                        reference.ID = id;
                        foreach (DataColumn c in row.Table.Columns)
                        {
                            PropertyInfo rp = c.ColumnName.StartsWith(p.Name + "_", StringComparison.OrdinalIgnoreCase) ? Property(p.PropertyType, c.ColumnName.Substring(p.Name.Length + 1)) : null;
                            if (rp != null && rp.CanWrite && IsScalar(rp.PropertyType) && row[c] != DBNull.Value) rp.SetValue(reference, ToType(row[c], rp.PropertyType), null);
                        }
                        reference.DTOStatus = DTOStatus.Unchanged;
                        reference.ChangedProperties.Clear();
                    }
                    p.SetValue(dto, reference, null);
                }
                else if (level > 0 && cmd.IncludeDetail && cmd.WithDetailData && DetailType(p) != null && dto.ID != null && !UnderAnotherDetail(type, p))
                {
                    Type item = DetailType(p);
                    if (!Columns(Session, TableAttribute.Of(item)).Contains(ParentKey(item, type, true))) continue;
                    OqlCommand sub = new OqlCommand(null, item.Name + "." + ParentKey(item, type, true) + "=@id") { StandardLevel = level - 1, IncludeAssociation = cmd.IncludeAssociation };
                    DTO sample = (DTO)Activator.CreateInstance(item);
                    IList details = ToDTOs(Session.findDataTable(GetSearchSql(sample, sub), new SqlParameter("@id", dto.ID)), sample, level - 1, sub);
                    IList target = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                    if (!p.PropertyType.IsAssignableFrom(target.GetType())) target = p.GetValue(dto, null) as IList;
                    if (target == null) continue;
                    foreach (object d in details) target.Add(d);
                    if (target != p.GetValue(dto, null)) p.SetValue(dto, target, null);
                }
            }
            dto.DTOStatus = DTOStatus.Unchanged;
            dto.ChangedProperties.Clear();
            return dto;
        }

        /// <summary>
        /// The column of a detail's table that holds the ID of its parent (direct) or of a parent above it: "id" + the class name
        /// of that parent or of a base class of it, or of its table, as the detail DTO names its property (IdPieceWageSettleDTO,
        /// IdSM_VoucherMessageRule); else, for the direct parent, "id" + its class name.
        /// </summary>
        private static string ParentKey(Type detail, Type parent, bool direct)
        {
            for (Type t = parent; t != null && t != typeof(DTO); t = t.BaseType)
                if (Property(detail, "id" + t.Name) != null) return "id" + t.Name;
            if (Property(detail, "id" + TableAttribute.Of(parent)) != null) return "id" + TableAttribute.Of(parent);
            return direct ? "id" + parent.Name : null;
        }

        /// <summary>Whether the rows of the list p also stand under another detail list of type (the import's data rows of a voucher, under its lines): they are read and written there.</summary>
        private static bool UnderAnotherDetail(Type type, PropertyInfo p)
        {
            Type item = DetailType(p);
            return Properties(type).Any(q => q != p && DetailType(q) != null && DetailType(q) != item && Properties(DetailType(q)).Any(r => DetailType(r) == item));
        }

        /// <summary>The value a property is stored as: a reference by its ID, an enum item by its id.</summary>
        private static object ColumnValue(object value)
        {
            if (value is DTO) return ((DTO)value).ID;
            if (value is EnumItem) return ((EnumItem)value).Id;
            return value;
        }

        private static object Value(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? row[column] : null;
        }

        private static object ToType(object value, Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value)) return value;
            // a ts kept as bytes reads as 030's StringHelper.Byte2String writes it: two lowercase hex digits a byte
            if (value is byte[] && t == typeof(string)) return string.Concat(((byte[])value).Select(b => b.ToString("x2")));
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(value));
            if (t == typeof(Guid)) return new Guid(value.ToString());
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        private static HashSet<string> Columns(DBSession db, string table)
        {
            HashSet<string> set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                foreach (DataColumn c in db.findDataTable("select * from " + table + " where 1=0").Columns) set.Add(c.ColumnName);
            }
            catch (Exception)
            {
                // 没有这张表：没有列
            }
            return set;
        }

        /// <summary>Sets the code and name of the enum item from the account's item of its id in eap_enum, where there is one (read: the items read so far, none: null).</summary>
        private static void EnumCodeName(DBSession db, EnumItem item, Dictionary<string, EnumItem> read)
        {
            EnumItem stored;
            if (!read.TryGetValue(item.Id, out stored))
            {
                try
                {
                    DataTable table = db.findDataTable("select code,name from eap_enum where id=@id", new SqlParameter("@id", item.Id));
                    if (table.Rows.Count > 0) stored = new EnumItem { Code = Convert.ToString(table.Rows[0]["code"]), Name = Convert.ToString(table.Rows[0]["name"]) };
                }
                catch (Exception)
                {
                    // 没有 eap_enum：编码、名称不变
                }
                read[item.Id] = stored;
            }
            if (stored == null) return;
            item.Code = stored.Code;
            item.Name = stored.Name;
        }

        /// <summary>The type the table's column is read as (Int64 for INTEGER, String for TEXT), else null.</summary>
        private static Type ColumnType(DBSession db, string table, string column)
        {
            try
            {
                return db.findDataTable("select " + column + " from " + table + " where 1=0").Columns[0].DataType;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>The public properties (of the DTO base only the columns), the one of the most derived class where a name is declared twice.</summary>
        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (p.GetIndexParameters().Length == 0 && p.CanRead && (t != typeof(DTO) || BaseColumns.Contains(p.Name)) && seen.Add(p.Name)) yield return p;
        }

        private static PropertyInfo Property(Type type, string name)
        {
            return Properties(type).FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsReference(PropertyInfo p)
        {
            return typeof(DTO).IsAssignableFrom(p.PropertyType);
        }

        private static bool IsScalar(Type type)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid) || t == typeof(object);
        }

        /// <summary>The DTO type of a list of details (IList&lt;T&gt;, List&lt;T&gt;), else null.</summary>
        private static Type DetailType(PropertyInfo p)
        {
            Type list = p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(IList<>) ? p.PropertyType
                : p.PropertyType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
            Type item = list != null ? list.GetGenericArguments()[0] : null;
            return item != null && typeof(DTO).IsAssignableFrom(item) ? item : null;
        }
        #endregion
    }
}
