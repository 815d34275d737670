// Stand-in (037): the members of EnumService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public partial class EnumService
    {
        /// <summary>删除枚举项前的检查：被保存的档案（实体的枚举属性）使用的项不能删除，答拒绝的原因；可删除：""</summary>
        public string CheckEnumItemDelete(string itemId, string enumName) { return FindItemUse(itemId) == null ? string.Empty : "该枚举项已被使用，不能删除！"; }
        /// <summary>
        /// Only itemId decides the answer; the second argument goes on to CheckEnumItemDelete,
        /// which does not read it.
        /// </summary>
        public string CheckEnumItemDeleteByID(string itemId, string enumId) { return CheckEnumItemDelete(itemId, enumId); }

        /// <summary>
        /// 使用了该枚举项的表：账套中存放实体（DTO）的表，其枚举属性的列（id+属性名，否则属性名）存有该项的 id；没有：null
        /// </summary>
        private static string FindItemUse(string itemId)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Collects the names of the account's user tables (sys.objects of type U) without
            // regard to case. A DTO whose table attribute differs only in case still matches, and
            // DTOs that have no table in this account are skipped.
            HashSet<string> tables = new HashSet<string>(db.findDataTable("select name from sys.objects where type='U'").Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])), StringComparer.OrdinalIgnoreCase);
            // Scans each program type that is a DTO with a table in this account. The first
            // matching column ends the whole search, so only one table is named even when several
            // use the item.
            foreach (Type type in ServiceFactory.ProgramTypes().Where(t => typeof(DTO).IsAssignableFrom(t) && tables.Contains(TableAttribute.Of(t))))
            {
                string table = TableAttribute.Of(type);
                // The condition where 1=0 returns no rows but the full column list, which is all
                // this step needs.
                DataColumnCollection columns = db.findDataTable("select * from " + table + " where 1=0").Columns;
                // Only properties declared as EnumItem are checked; properties of any other type
                // are passed over.
                foreach (PropertyInfo p in type.GetProperties().Where(p => p.PropertyType == typeof(EnumItem)))
                {
                    // Prefers the column "id" plus the property name, so property Unit looks for
                    // idUnit. Otherwise it takes the bare name, and a property with neither column
                    // is skipped.
                    string column = columns.Contains("id" + p.Name) ? "id" + p.Name : columns.Contains(p.Name) ? p.Name : null;
                    // Counts the rows holding the item id in that column; any match returns the
                    // table name at once.
                    if (column != null && db.getCount(table, column + "=@p0", new SqlParameter("@p0", itemId)) > 0) return table;
                }
            }
            // No table holds the item, so CheckEnumItemDelete answers with an empty string.
            return null;
        }

        /// <summary>处理空行：删去这些项所属枚举中没有名称的项</summary>
        public void DelSpaceItem(EnumItem[] items, string pageId)
        {
            // Null items are skipped and each enum is cleaned once, so three items of enum A and
            // one of B give two deletes; pageId is not read. Each delete removes every unnamed row
            // of that enum, not only the items passed in.
            foreach (string enumId in items.Where(i => i != null).Select(i => i.EnumId).Distinct())
                DBSessionFactory.getDBSession().executeNonQuery("delete from eap_enum where enumType=@p0 and (name is null or name='')", new SqlParameter("@p0", enumId));
        }
        public dynamic EnumOperators(params object[] args) { return null; }
        /// <summary>枚举的各项（未删除的）的编码</summary>
        public List<string> GetAllEnumItemCodeByEnumId(string enumId)
        {
            // Items marked deleted are left out. The order is Position, then code, the same order
            // that GetEnumItems and GetYinZiEnumIds use.
            return DBSessionFactory.getDBSession().findDataTable("select code from eap_enum where enumType=@p0 and IsDeleted=0 order by Position, code", new SqlParameter("@p0", enumId)).Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }
        /// <summary>The number of items of the enumeration with that delete mark (0: the items kept) whose code or name holds filterValue.</summary>
        public int GetEnumValueCount(string enumId, int isDeleted) { return GetEnumValueCount(enumId, isDeleted, null); }

        public int GetEnumValueCount(string enumId, int isDeleted, string filterValue)
        {
            // A null filterValue makes the pattern "%%", which matches any row whose code or name
            // is not null, so the two-argument overload counts all items with that mark.
            return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from eap_enum where enumType=@p0 and IsDeleted=@p1 and (code like @p2 or name like @p2)",
                new SqlParameter("@p0", enumId), new SqlParameter("@p1", isDeleted), new SqlParameter("@p2", "%" + filterValue + "%")));
        }

        /// <summary>Page pageNumber (from 1) of pageSize items, by position, as GetEnumValueCount counts them.</summary>
        public EnumItem[] GetEnumItems(string enumId, int isDeleted, int pageSize, int pageNumber, int beginId, int flag, string filterValue)
        {
            // The offset is (pageNumber - 1) * pageSize, with pages below 1 treated as 1; page 3
            // of size 20 skips 40 rows. The filter matches GetEnumValueCount so the count and the
            // pages agree. beginId and flag are not read.
            DataTable t = DBSessionFactory.getDBSession().findDataTable("select * from eap_enum where enumType=@p0 and IsDeleted=@p1 and (code like @p2 or name like @p2) order by Position, code limit @p3 offset @p4",
                new SqlParameter("@p0", enumId), new SqlParameter("@p1", isDeleted), new SqlParameter("@p2", "%" + filterValue + "%"), new SqlParameter("@p3", pageSize), new SqlParameter("@p4", (Math.Max(pageNumber, 1) - 1) * pageSize));
            List<EnumItem> items = new List<EnumItem>();
            // A null Position becomes 0. CustomUse, IsExtend and IsDeleted are true only when the
            // column's text is exactly "1".
            foreach (DataRow r in t.Rows)
                items.Add(new EnumItem { Id = Convert.ToString(r["id"]), EnumId = enumId, Code = Convert.ToString(r["code"]), Name = Convert.ToString(r["name"]), Position = r["Position"] is DBNull ? 0 : Convert.ToInt32(r["Position"]),
                    CustomUse = "1".Equals(Convert.ToString(r["CustomUse"])), IsExtend = "1".Equals(Convert.ToString(r["IsExtend"])), IsDelete = "1".Equals(Convert.ToString(r["IsDeleted"])), DefaultValue = Convert.ToString(r["DefaultValue"]), remark = Convert.ToString(r["Remark"]) });
            return items.ToArray();
        }
        /// <summary>可用的编码：数字编码中最大的加1，补零到其中最长的位数（没有数字编码：0001，即不给编码时的样子）</summary>
        public string GetRepeatItemCodeByEnumId(string enumId)
        {
            // Only non-empty, all-digit codes count, so a code such as A01 is ignored.
            List<string> codes = GetAllEnumItemCodeByEnumId(enumId).Where(c => c.Length > 0 && c.All(char.IsDigit)).ToList();
            // For example, codes 0007 and 12 give 12 + 1 = 13, padded to the longest length of 4
            // as 0013. A maximum of 9999 gives 10000, which is longer than the pad width.
            return codes.Count == 0 ? "0001" : (codes.Max(c => long.Parse(c)) + 1).ToString().PadLeft(codes.Max(c => c.Length), '0');
        }

        /// <summary>枚举（未删除的项，按顺序号、编码排）第 firstIndex 与 lastIndex 行（从1起）的顺序号，各一行；没有那一行：DBNull</summary>
        public DataTable GetYinZiEnumIds(int firstIndex, int lastIndex, string enumId)
        {
            // The {0} is replaced by a parameter name, so each subquery picks the one row at that
            // zero-based offset, and yields NULL when there is no such row.
            string row = "(select Position from eap_enum where enumType=@p0 and IsDeleted=0 order by Position, code limit 1 offset {0})";
            // union all keeps both rows even when they are equal, so the table has two rows with
            // firstIndex first. The 1-based indexes become 0-based offsets here: rows 1 and 5 use
            // offsets 0 and 4.
            return DBSessionFactory.getDBSession().findDataTable("select " + string.Format(row, "@p1") + " as Position union all select " + string.Format(row, "@p2"),
                new SqlParameter("@p0", enumId), new SqlParameter("@p1", firstIndex - 1), new SqlParameter("@p2", lastIndex - 1));
        }

        /// <summary>除预置的项外，枚举值都能删除</summary>
        public bool IsCanDeleteEnumValue(string itemName, string enumId) { return !IsPresetEnumValue(itemName, enumId); }
        /// <summary>Whether there are free-item enumerations (named enumfreeitem...)</summary>
        public bool IsExistedFreeEnum() { return DBSessionFactory.getDBSession().getCount("eap_enumdef", "name like @p0", new SqlParameter("@p0", "enumfreeitem%")) > 0; }
        /// <summary>
        /// Counts the definitions flagged customUser=1, the same flag that updatUserCreateEnum sets
        /// and getShowEnums maps to type 2.
        /// </summary>
        public bool IsExistedUserCreateEnum() { return DBSessionFactory.getDBSession().getCount("eap_enumdef", "customUser=1") > 0; }
        /// <summary>Whether another enumeration than enumId has the title</summary>
        public bool IsExitedRecord(string title, string enumId) { return DBSessionFactory.getDBSession().getCount("eap_enumdef", "title=@p0 and id<>@p1", new SqlParameter("@p0", title), new SqlParameter("@p1", enumId ?? "")) > 0; }
        /// <summary>是否自由项的枚举档案（名为 enumfreeitem...）</summary>
        public bool IsFreeValuebyEnumId(string enumId) { return DBSessionFactory.getDBSession().getCount("eap_enumdef", "id=@p0 and name like @p1", new SqlParameter("@p0", enumId), new SqlParameter("@p1", "enumfreeitem%")) > 0; }

        /// <summary>预置的枚举值：该名称的未删除项不是用户加的（IsExtend 不为1）</summary>
        public bool IsPresetEnumValue(string itemName, string enumId) { return DBSessionFactory.getDBSession().getCount("eap_enum", "enumType=@p0 and name=@p1 and IsDeleted=0 and isnull(IsExtend,0)=0", new SqlParameter("@p0", enumId), new SqlParameter("@p1", itemName)) > 0; }
        /// <summary>Keeps the items in eap_enum: a new one (no id) is added, one marked deleted is marked so, the others are changed.</summary>
        public void UpdateEnumItem(EnumItem[] items)
        {
            DBSession db = DBSessionFactory.getDBSession();
            foreach (EnumItem item in items)
            {
                // An item without an Id gets a new Guid of 32 hex digits for the insert. A null
                // IsExtend or IsDelete becomes 0, and a null DefaultValue or remark is stored as
                // NULL.
                SqlParameter[] ps = { new SqlParameter("@id", item.Id ?? Guid.NewGuid().ToString("N")), new SqlParameter("@type", item.EnumId), new SqlParameter("@code", item.Code), new SqlParameter("@name", item.Name),
                    new SqlParameter("@pos", item.Position), new SqlParameter("@use", item.CustomUse ? 1 : 0), new SqlParameter("@ext", Convert.ToInt32(item.IsExtend ?? 0)), new SqlParameter("@del", Convert.ToInt32(item.IsDelete ?? 0)),
                    new SqlParameter("@def", (object)item.DefaultValue ?? DBNull.Value), new SqlParameter("@remark", (object)item.remark ?? DBNull.Value) };
                // Only Id decides between the two: an item whose Id matches no row updates nothing
                // and is not inserted either.
                if (item.Id == null)
                    db.executeNonQuery("insert into eap_enum(id,enumType,code,name,Position,CustomUse,IsExtend,IsDeleted,DefaultValue,Remark) values(@id,@type,@code,@name,@pos,@use,@ext,@del,@def,@remark)", ps);
                else
                    db.executeNonQuery("update eap_enum set code=@code,name=@name,Position=@pos,CustomUse=@use,IsExtend=@ext,IsDeleted=@del,DefaultValue=@def,Remark=@remark where id=@id", ps);
            }
        }
        /// <summary>为插入的项让位：枚举中顺序号不小于 from 的项都往后移 count</summary>
        public void UpdateEnumItemPosition(int count, int from, string enumId)
        {
            // Moves every item at or after from, deleted ones included. With count 2 and from 5,
            // positions 5 and 6 become 7 and 8, which frees 5 and 6.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_enum set Position=Position+@p0 where enumType=@p1 and Position>=@p2", new SqlParameter("@p0", count), new SqlParameter("@p1", enumId), new SqlParameter("@p2", from));
        }

        /// <summary>编码可用：枚举中没有别的（未删除的）项用这个编码</summary>
        public bool ValidateEnumItemCode(string enumId, string enumItemId, string enumItemCode)
        {
            // A null enumItemId is compared as "", so every existing item counts against a new
            // one. Deleted items do not block a code.
            return DBSessionFactory.getDBSession().getCount("eap_enum", "enumType=@p0 and code=@p1 and IsDeleted=0 and id<>@p2", new SqlParameter("@p0", enumId), new SqlParameter("@p1", enumItemCode), new SqlParameter("@p2", enumItemId ?? "")) == 0;
        }

        /// <summary>
        /// Removes the row outright, unlike UpdateEnumItem, which only sets the delete mark.
        /// </summary>
        public void delEnumValue(string itemId) { DBSessionFactory.getDBSession().executeNonQuery("delete from eap_enum where id=@p0", new SqlParameter("@p0", itemId)); }

        /// <summary>id 为 enumId 的枚举档案（eap_enumdef；没有：null）</summary>
        public EnumObj getEnum(string enumId)
        {
            DataTable t = DBSessionFactory.getDBSession().findDataTable("select id,name,title,custom from eap_enumdef where id=@p0", new SqlParameter("@p0", enumId));
            // Custom is true only for the text "1"; if several rows share the id, the first one
            // returned is used.
            return t.Rows.Count == 0 ? null : new EnumObj { Id = Convert.ToString(t.Rows[0]["id"]), Name = Convert.ToString(t.Rows[0]["name"]), Title = Convert.ToString(t.Rows[0]["title"]), Custom = "1".Equals(Convert.ToString(t.Rows[0]["custom"])) };
        }
        /// <summary>The enumerations (eap_enumdef): those users made (customUser) are of type 2, the others 1</summary>
        public EnumObj[] getShowEnums()
        {
            List<EnumObj> enums = new List<EnumObj>();
            // EnumType is the string "2" when customUser is 1, and "1" for any other value, NULL
            // included.
            foreach (DataRow r in DBSessionFactory.getDBSession().findDataTable("select id,name,title,custom,customUser from eap_enumdef").Rows)
                enums.Add(new EnumObj { Id = Convert.ToString(r["id"]), Name = Convert.ToString(r["name"]), Title = Convert.ToString(r["title"]), Custom = "1".Equals(Convert.ToString(r["custom"])), EnumType = "1".Equals(Convert.ToString(r["customUser"])) ? "2" : "1" });
            return enums.ToArray();
        }
        /// <summary>改一项的编码、名称、停用与删除标记</summary>
        public void updateEnumValue(string itemId, EnumItem item)
        {
            // Only code, name, CustomUse and IsDeleted change, and a null IsDelete stores 0.
            // Position, IsExtend, DefaultValue and Remark keep their stored values.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_enum set code=@p1,name=@p2,CustomUse=@p3,IsDeleted=@p4 where id=@p0", new SqlParameter("@p0", itemId), new SqlParameter("@p1", item.Code),
                new SqlParameter("@p2", item.Name), new SqlParameter("@p3", item.CustomUse ? 1 : 0), new SqlParameter("@p4", Convert.ToInt32(item.IsDelete ?? 0)));
        }
        /// <summary>The account's tax rate (the rate of its taxpayer category) becomes the default item of the tax-rate enumeration (TaxRate in eap_enum); a rate it lacks is added.</summary>
        public void updateTaxRateEnum(int taxCate, object taxRate) { UpdateTaxRateEnum(DBSessionFactory.getDBSession(), taxRate); }

        /// <summary>The same in the account of the session given (a new account's, the wizard's rate).</summary>
        internal static void UpdateTaxRateEnum(DBSession db, object taxRate)
        {
            // The rate is matched by its exact string form, in both the lookup and the update.
            SqlParameter rate = new SqlParameter("@p0", Convert.ToString(taxRate));
            // A rate not yet listed is added, with that same text as both its code and its name.
            if (db.getCount("eap_enum", "enumType='TaxRate' and code=@p0", rate) == 0)
                db.executeNonQuery("insert into eap_enum(id,enumType,code,name) values(@p1,'TaxRate',@p0,@p0)", new SqlParameter("@p0", rate.Value), new SqlParameter("@p1", Guid.NewGuid().ToString("N")));
            // This runs after the insert so a new row is marked as well. Items with that code get
            // '1' and every other TaxRate item gets '0'.
            db.executeNonQuery("update eap_enum set DefaultValue=case when code=@p0 then '1' else '0' end where enumType='TaxRate'", new SqlParameter("@p0", rate.Value));
        }
        /// <summary>标题为 title 的枚举档案（eap_enumdef；没有：null）</summary>
        public EnumObj GetEnumByTitle(string title)
        {
            DataTable t = DBSessionFactory.getDBSession().findDataTable("select id,name,title,custom from eap_enumdef where title=@p0", new SqlParameter("@p0", title));
            // If several definitions share the title, the first row returned is used.
            return t.Rows.Count == 0 ? null : new EnumObj { Id = Convert.ToString(t.Rows[0]["id"]), Name = Convert.ToString(t.Rows[0]["name"]), Title = Convert.ToString(t.Rows[0]["title"]), Custom = "1".Equals(Convert.ToString(t.Rows[0]["custom"])) };
        }

        /// <summary>
        /// Adds a definition row with a fresh id. A given Name is kept, and only a null Name is
        /// stored as "".
        /// </summary>
        public void addEnumWithEmptyName(EnumObj eObj)
        {
            // The object passed in receives the new id, so the caller can read it after the
            // insert.
            eObj.Id = Guid.NewGuid().ToString("N");
            // A null CustomUser is stored as 0. Custom is stored as 1 only when it is true.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_enumdef (id,name,title,custom,customUser) values (@p0,@p1,@p2,@p3,@p4)", new SqlParameter("@p0", eObj.Id),
                new SqlParameter("@p1", (string)eObj.Name ?? ""), new SqlParameter("@p2", (string)eObj.Title), new SqlParameter("@p3", eObj.Custom == true ? 1 : 0), new SqlParameter("@p4", (int)(eObj.CustomUser ?? 0)));
        }

        /// <summary>改档案的标题与名称</summary>
        public void updateEnum(EnumObj eObj)
        {
            // Only the title and name change; a null Name becomes "" here as it does on insert.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_enumdef set title=@p1,name=@p2 where id=@p0", new SqlParameter("@p0", eObj.Id), new SqlParameter("@p1", (string)eObj.Title), new SqlParameter("@p2", (string)eObj.Name ?? ""));
        }

        /// <summary>标为用户新建的档案</summary>
        public void updatUserCreateEnum(string enumId)
        {
            // From now on getShowEnums reports this enum as type 2 and IsExistedUserCreateEnum
            // counts it.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_enumdef set customUser=1 where id=@p0", new SqlParameter("@p0", enumId));
        }

        /// <summary>自定义档案且没有枚举项时才能删除</summary>
        public bool IsCanDeleteEnum(string title, string enumId, string enumType)
        {
            DBSession db = DBSessionFactory.getDBSession();
            // Items count whether they are marked deleted or not, so a custom enum that has only
            // deleted items still cannot be removed. title and enumType are not read.
            return db.getCount("eap_enumdef", "id=@p0 and custom=1", new SqlParameter("@p0", enumId)) > 0 && db.getCount("eap_enum", "enumType=@p0", new SqlParameter("@p0", enumId)) == 0;
        }

        public void delEnum(string enumId, string title)
        {
            // Deletes only the definition row and leaves its items in eap_enum. IsCanDeleteEnum
            // answers true only when the enum has no items left.
            DBSessionFactory.getDBSession().executeNonQuery("delete from eap_enumdef where id=@p0", new SqlParameter("@p0", enumId));
        }
        public EnumItem[] GetEnumItems(string enumId) { return GetEnumItems(enumId, 0); }
    }
}
