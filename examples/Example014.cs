/*
 * Sets user "1" on account acc1 and creates a RefPartner table. When the table is empty, it seeds
 * four rows and an Eap_RefSet definition for the data source key. It then describes the table with
 * a DTOInfo and asks RefSetBE for the definition, the UI display type, the first grid page and the
 * selection tree. Input is the data source key and a page size.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.BE;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;

namespace Ufida.T.Examples
{
    /// <summary>014: lookup definition, grid page and tree of a partner archive it makes in account acc1 (J027, J028). Input: data source key, page size.</summary>
    public static class Example014
    {
        /// <summary>
        /// These properties extend DTO with the extra RefPartner columns, which are named again in
        /// the DTOInfo below.
        /// </summary>
        public class RefPartnerDTO : DTO
        {
            public bool Disabled { get; set; }
            public int IsEndNode { get; set; }
            public string IdParent { get; set; }
            public string inId { get; set; }
        }

        public static void Run(string[] input)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = "acc1" });
            DBSession db = DBSessionFactory.getDBSession("acc1");
            db.executeNonQuery("create table if not exists RefPartner (id int, code nvarchar, name nvarchar, disabled bit, IsEndNode int, IdParent nvarchar, inId nvarchar)");
            if (db.getCount("RefPartner", null) == 0)
            {
                // Row 1 is the only node with IsEndNode 0, and rows 2 to 4 hang under it with
                // IdParent '1'. Row 4 alone has disabled set.
                db.executeNonQuery("insert into RefPartner values (1,'01','华东',0,0,null,null),(2,'0101','上海甲',0,1,'1',null),(3,'0102','杭州乙',0,1,'1',null),(4,'0103','停用丙',1,1,'1',null)");
                db.executeNonQuery("insert into Eap_RefSet (DataSourceKey,DataSourceName,DisplayType,CategoryTree,RelationCodeField,TreeLevelIdField,TreeLevelNameField,TreeLevelGradeField) values (@k,'往来单位',2,'RefPartnerDTO','Code','Code','Name','IdParent')", new SqlParameter("@k", input[0]));
            }
            DTOInfo info = new DTOInfo { Name = "RefPartnerDTO", Title = "往来单位", TableName = "RefPartner", CodeField = "Code", NameField = "Name",
                Properties = new[] { "Code", "Name", "Disabled", "IsEndNode", "IdParent", "inId" }.Select(n => new DTOPropertyInfo { Name = n, Title = n }).ToList() };
            RefSetBE be = new RefSetBE();
            Console.WriteLine("definition: " + be.GetRefSetTableByDataSourceKey(input[0], "acc1").Rows[0]["DataSourceName"] + ", display type " + be.GetRefUIDisplayType(input[0], "acc1") + ", category tree " + be.GetRefCategoryTreeValue(input[0]));
            // int.Parse throws FormatException when the page size is not a number.
            DataParas paras = new DataParas { DataSourceKey = input[0], DBAccount = "acc1", UserId = "1", Mode = "1", PageSize = int.Parse(input[1]), IsFirst = true };
            Console.WriteLine("first page: " + string.Join(", ", be.GetRefGridTable(info, paras).Rows.Cast<DataRow>().Select(r => r["Code"] + " " + r["Name"])));
            // The root row has a null IdParent, so it prints without the "<-" part.
            Console.WriteLine("tree: " + string.Join(", ", be.GetRefSelectTreeTable(input[0], info, null, null, true).Rows.Cast<DataRow>().Select(r => r["Value"] + " " + r["Text"] + (r["IdParent"] is DBNull ? "" : " <- " + r["IdParent"]))));
        }
    }
}
