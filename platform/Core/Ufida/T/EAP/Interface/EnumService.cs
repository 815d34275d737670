/*
 * Looks up enumeration items in the eap_enum table of the default session, and for one overload in
 * a named data source. Single-item lookups go through Find, which binds its values to @p0, @p1 and
 * so on in order and returns the first matching row or null. getEnumItem and the two-argument
 * getEnumValue turn that null into a bare item. Every array lookup ends in getEnumValuesByName,
 * which reads one enumType's rows and sorts them by Position. getEnumByName resolves a name
 * through eap_enumdef before listing its items, and getEnums lists the distinct types.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    /// <summary>The enumerations of the account, read from its table eap_enum (id, enumType, code, name), its items in their Position order; an item not there is an empty item with the id or code asked for.</summary>
    public partial class EnumService : IEnumService
    {
        public EnumItem getEnumItem(string id)
        {
            return Find("id=@p0", id) ?? new EnumItem { Id = id };
        }

        public EnumItem getEnumValue(string enumType, string code)
        {
            return Find("enumType=@p0 and code=@p1", enumType, code) ?? new EnumItem { Code = code };
        }

        /// <summary>数据源 dsName 的枚举项</summary>
        public EnumItem getEnumValue(string dsName, string enumType, string code)
        {
            // Opens a session on dsName rather than the default one, and returns null when no row
            // matches instead of a fallback item; CustomUse and EnumId are left unset here.
            DataTable table = DBSessionFactory.getDBSession(dsName).findDataTable("select id,code,name from eap_enum where enumType=@p0 and code=@p1", new SqlParameter("@p0", enumType), new SqlParameter("@p1", code));
            return table.Rows.Count == 0 ? null : new EnumItem { Id = Convert.ToString(table.Rows[0]["id"]), Code = Convert.ToString(table.Rows[0]["code"]), Name = Convert.ToString(table.Rows[0]["name"]) };
        }

        /// <summary>在eap_EnumItem中加一项</summary>
        public void addEnumValue(string enumId, EnumItem item)
        {
            // IsDeleted is written as 0 for each new row, and no id is generated, so item.Id must
            // already be set by the caller.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_EnumItem (id,idEnum,code,name,IsDeleted) values (@p0,@p1,@p2,@p3,0)",
                new SqlParameter("@p0", item.Id), new SqlParameter("@p1", enumId), new SqlParameter("@p2", item.Code), new SqlParameter("@p3", item.Name));
        }

        /// <summary>名为 name 的枚举项（没有：null）</summary>
        public EnumItem getEnumItembyEnumNameItemName(string enumType, string name)
        {
            return Find("enumType=@p0 and name=@p1", enumType, name);
        }

        public EnumItem GetEnumItembyCode(string enumType, string code)
        {
            // Same lookup as the two-argument getEnumValue, so a missing code gives the fallback
            // item carrying that code, not null.
            return getEnumValue(enumType, code);
        }

        /// <summary>
        /// Passes no extra filter and a top of 0.
        /// </summary>
        public EnumItem[] getEnumValuesByName(string enumType) { return getEnumValuesByName(enumType, null, 0); }

        public EnumItem[] getEnumValues(string enumId) { return getEnumValuesByName(enumId); }
        /// <summary>枚举 enumId 中 where 选出的项</summary>
        public EnumItem[] getEnumValues(string enumId, string where) { return getEnumValuesByName(enumId, where, 0); }

        public EnumItem[] GetEnumItems(string enumId, int top) { return getEnumValuesByName(enumId, null, top); }

        /// <summary>The enumeration of that name: its items by its id in eap_enumdef (one not there: the name is its id)</summary>
        public EnumObj getEnumByName(string name)
        {
            object id = DBSessionFactory.getDBSession().findValue("select id from eap_enumdef where name=@p0", new SqlParameter("@p0", name));
            string enumId = id == null || id is DBNull ? name : Convert.ToString(id);
            // The items are copied into the list in the Position order that getEnumValuesByName
            // returns.
            return new EnumObj { Id = enumId, Name = name, Items = new System.Collections.Generic.List<EnumItem>(getEnumValuesByName(enumId)) };
        }

        public EnumObj[] getEnums()
        {
            // Only the distinct enumType values are read, so each EnumObj has Id and Name equal to
            // the type and no items loaded.
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select distinct enumType from eap_enum");
            EnumObj[] enums = new EnumObj[table.Rows.Count];
            for (int i = 0; i < enums.Length; i++) enums[i] = new EnumObj { Id = Convert.ToString(table.Rows[i][0]), Name = Convert.ToString(table.Rows[i][0]) };
            return enums;
        }

        public EnumItem[] getEnumValuesByName(string enumType, string where, int top)
        {
            // where is appended verbatim after the enumType condition with " and ", so it must be
            // a complete SQL condition on eap_enum columns; only @p0 is bound.
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select id,code,name,Position from eap_enum where enumType=@p0" + (string.IsNullOrEmpty(where) ? "" : " and " + where), new SqlParameter("@p0", enumType));
            EnumItem[] items = new EnumItem[table.Rows.Count];
            // A DBNull Position becomes 0, so rows without a position sort ahead of positive ones;
            // for example, positions 3, null and 1 come out as null(0), 1, 3.
            for (int i = 0; i < items.Length; i++) items[i] = new EnumItem { Id = Convert.ToString(table.Rows[i]["id"]), Code = Convert.ToString(table.Rows[i]["code"]), Name = Convert.ToString(table.Rows[i]["name"]), Position = table.Rows[i]["Position"] is DBNull ? 0 : Convert.ToInt32(table.Rows[i]["Position"]) };
            // OrderBy is stable, so items with equal Position keep the order in which the query
            // returned them.
            return items.OrderBy(i => i.Position).ToArray();
        }

        private static EnumItem Find(string where, params string[] values)
        {
            SqlParameter[] ps = new SqlParameter[values.Length];
            // Parameters are named @p plus their index, so the where fragment's placeholders must
            // follow the order of values.
            for (int i = 0; i < values.Length; i++) ps[i] = new SqlParameter("@p" + i, values[i]);
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select id,code,name,CustomUse,enumType from eap_enum where " + where, ps);
            if (table.Rows.Count == 0) return null;
            DataRow row = table.Rows[0];
            // CustomUse is true only when the column's text is exactly "1"; a DBNull converts to
            // an empty string and gives false.
            return new EnumItem { Id = Convert.ToString(row["id"]), Code = Convert.ToString(row["code"]), Name = Convert.ToString(row["name"]), CustomUse = "1".Equals(Convert.ToString(row["CustomUse"])), EnumId = Convert.ToString(row["enumType"]) };
        }
    }
}
