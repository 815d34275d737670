/*
 * Reads a voucher's metadata from the database by its name. getVoucherInfo first looks up the
 * voucher row, then its header controls, then its body tables, and runs one more query per table
 * for that table's columns. A voucher with n tables therefore costs n plus three queries on one
 * session. Caculate does nothing, and GetSelectFields always hands back the default it is given.
 */
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Interface;

namespace Ufida.T.EAP.SystemObject
{
    /// <summary>单据元数据：eap_Voucher 的单据、eap_VoucherControls 的表头控件、eap_VoucherTable / eap_VoucherTableColumn 的表体及其列。</summary>
    public class VoucherService : IVoucherService
    {
        /// <summary>没有用户自定义的查询字段：用默认字段。</summary>
        /// <summary>The voucher's formulas: no formula is kept with the voucher metadata here (as the service stand-in answered).</summary>
        public void Caculate(string voucherName, Ufida.T.EAP.Domains.DTO dto) { }

        /// <summary>
        /// The voucher and property names are not read; the result is always selectFieldsDefault,
        /// including when that is null.
        /// </summary>
        public string GetSelectFields(string voucherName, string propertyName, string selectFieldsDefault)
        {
            return selectFieldsDefault;
        }

        public VoucherInfo getVoucherInfo(string voucherName)
        {
            DBSession db = DBSessionFactory.getDBSession();
            DataTable voucher = db.findDataTable("select id, Name, DtoName, Title from eap_Voucher where name = @name", new SqlParameter("@name", voucherName));
            // An unknown name gives null, not an empty VoucherInfo, so callers must check for
            // null.
            if (voucher.Rows.Count == 0) return null;
            // If several vouchers share the name, only the first row is used. Its id keys the
            // control and table queries below.
            object id = voucher.Rows[0]["id"];
            // ToString on a database NULL gives an empty string, so Name, DtoName and Title are
            // never null here. The same holds for every string read in the loops below.
            VoucherInfo info = new VoucherInfo { ID = id, Name = voucher.Rows[0]["Name"].ToString(), DtoName = voucher.Rows[0]["DtoName"].ToString(), Title = voucher.Rows[0]["Title"].ToString() };
            foreach (DataRow r in db.findDataTable("select * from eap_VoucherControls where VoucherID = @id", new SqlParameter("@id", id)).Rows)
                info.LabelControls.Add(new LabelControlInfo { Name = r["Name"].ToString(), Title = r["Title"].ToString(), FieldName = r["FieldName"].ToString(), FieldType = r["FieldType"].ToString(), DefaultValue = r["DefaultValue"].ToString(), EnumName = r["EnumName"].ToString(), RefDTOName = r["RefDTOName"].ToString() });
            foreach (DataRow t in db.findDataTable("select * from eap_VoucherTable where VoucherID = @id", new SqlParameter("@id", id)).Rows)
            {
                TableInfo table = new TableInfo { Name = t["Name"].ToString(), DtoName = t["DtoName"].ToString(), ParentFieldName = t["ParentFieldName"].ToString() };
                // Columns are matched by the table row's own ID, not by the voucher id.
                foreach (DataRow c in db.findDataTable("select * from eap_VoucherTableColumn where TableID = @id", new SqlParameter("@id", t["ID"])).Rows)
                    table.Columns.Add(new TableColumnInfo { Name = c["Name"].ToString(), Title = c["Title"].ToString(), FieldName = c["FieldName"].ToString(), FieldType = c["FieldType"].ToString(), DefaultValue = c["DefaultValue"].ToString(), EnumName = c["EnumName"].ToString(), RefDtoName = c["RefDtoName"].ToString() });
                info.Tables.Add(table);
            }
            return info;
        }
    }
}
