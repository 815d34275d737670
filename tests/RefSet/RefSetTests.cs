/*
 * Tests the lookup business entity RefSetBE against a partner table in account acc1 and its
 * definition row in Eap_RefSet. The table holds four rows: a parent and three children, one of
 * them disabled. Three local DTO types give the entity the property names it reads for the partner
 * and multi-company class tables, and a shared DTOInfo describes the partner table. The tests
 * cover paged grids, custom SQL with qualified search fields, filters with and without a leading
 * where, the tree queries, padded class codes and reading the definition back.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Ufida.T.EAP.BE;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Xunit;

namespace Ufida.T.Tests.RefSet
{
    /// <summary>J027-J028: lookup data of a partner archive (table RefPartner) of account acc1, set up in Eap_RefSet.</summary>
    public class RefSetTests
    {
        /// <summary>
        /// Properties the lookup reads besides code and name: a disabled flag and the tree columns
        /// for end node, parent and inId.
        /// </summary>
        public class RefPartnerDTO : DTO
        {
            public bool Disabled { get; set; }
            public int IsEndNode { get; set; }
            public string IdParent { get; set; }
            public string inId { get; set; }
        }

        /// <summary>
        /// The same tree columns for the multi-company class map, whose stop flag is IsStoped
        /// rather than Disabled.
        /// </summary>
        public class RefMultiCompanyClassMapDTO : DTO
        {
            public int IsStoped { get; set; }
            public int IsEndNode { get; set; }
            public string IdParent { get; set; }
            public string inId { get; set; }
        }

        /// <summary>
        /// Class archive columns; this type carries neither a stop nor a disabled flag.
        /// </summary>
        public class EapMultiCompanyClassArchDTO : DTO
        {
            public int IsEndNode { get; set; }
            public string IdParent { get; set; }
            public string inId { get; set; }
        }

        private readonly RefSetBE be = new RefSetBE();
        /// <summary>
        /// Describes the partner table to RefSetBE: the DTO name (matching CategoryTree in
        /// Eap_RefSet), the table, the code and name fields, and each property with its name plus
        /// '!' as the title.
        /// </summary>
        private readonly DTOInfo info = new DTOInfo { Name = "RefPartnerDTO", Title = "往来单位", TableName = "RefPartner", CodeField = "Code", NameField = "Name",
            Properties = new[] { "Code", "Name", "Disabled", "IsEndNode", "IdParent", "inId" }.Select(n => new DTOPropertyInfo { Name = n, Title = n + "!" }).ToList() };

        public RefSetTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "ref-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1" });
            DBSession db = DBSessionFactory.getDBSession("acc1");
            db.executeNonQuery("create table RefPartner (id int, code nvarchar, name nvarchar, disabled bit, IsEndNode int, IdParent nvarchar, inId nvarchar)");
            // Row 1 is the parent and the only non-end node; rows 2 to 4 are its end-node
            // children, whose IdParent is '1', and row 4 is disabled.
            db.executeNonQuery("insert into RefPartner values (1,'01','华东',0,0,null,null),(2,'0101','上海甲',0,1,'1',null),(3,'0102','杭州乙',0,1,'1',null),(4,'0103','停用丙',1,1,'1',null)");
            // Display type 2 and CategoryTree RefPartnerDTO are what the definition test reads
            // back; the tree-level fields map Value to Code, Text to Name and the parent to
            // IdParent.
            db.executeNonQuery("insert into Eap_RefSet (DataSourceKey,DataSourceName,DisplayType,CategoryTree,RelationCodeField,TreeLevelIdField,TreeLevelNameField,TreeLevelGradeField) values (@k,'往来单位',2,'RefPartnerDTO','Code','Code','Name','IdParent')", new SqlParameter("@k", "RefPartner"));
        }

        private DataParas Paras()
        {
            // First page with page size 2; each test takes a new copy and changes only what it
            // checks.
            return new DataParas { DataSourceKey = "RefPartner", DBAccount = "acc1", UserId = "1", Mode = "1", PageSize = 2, IsFirst = true };
        }

        [Fact]
        public void J027_GetRefGridTable_pages_the_enabled_rows_and_GetRefSelectTreeTable_gives_the_tree()
        {
            UFTable page = be.GetRefGridTable(info, Paras());
            // The first page holds two rows in code order: the parent, then the first child.
            Assert.Equal(new[] { "01:华东", "0101:上海甲" }, page.Rows.Cast<System.Data.DataRow>().Select(r => r["Code"] + ":" + r["Name"]));
            DataParas all = Paras();
            all.IsLoadAll = true;
            // The filter names a DTO property after a leading colon; with IsLoadAll set, the page
            // size no longer cuts the result.
            all.Where = ":RefPartnerDTO.IsEndNode=1";
            // Row 4 is also an end node but is disabled and left out, so only 2 and 3 come back.
            Assert.Equal(new[] { "2", "3" }, be.GetSpecificRefGridTable(info, all).Rows.Cast<System.Data.DataRow>().Select(r => r["ID"].ToString()));
            UFTable tree = be.GetRefSelectTreeTable("RefPartner", info, null, null, true);
            // The parent's IdParent comes back empty and its child's comes back as '1'.
            Assert.Equal(new[] { "01:华东:", "0101:上海甲:1" }, tree.Rows.Cast<System.Data.DataRow>().Take(2).Select(r => r["Value"] + ":" + r["Text"] + ":" + r["IdParent"]));
        }

        [Fact]
        public void J027_custom_search_over_two_qualified_fields_and_the_whole_tree()
        {
            DataParas custom = Paras();
            custom.CustomDefined = "select id, code, name from RefPartner where disabled=0 and ('search' in ('search'))";
            // Two qualified fields joined by '#' are searched for the text after the comma; only
            // row 3's name contains it.
            custom.Search = "RefPartnerDTO.Code#RefPartnerDTO.Name,杭州";
            Assert.Equal(new[] { "3" }, be.GetRefGridTable(info, custom).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString()));
            // With the last argument false, the tree keeps all four rows, including the disabled
            // one.
            Assert.Equal(4, be.GetRefSelectTreeTable("RefPartner", info, null, null, false).Rows.Count);
        }

        [Fact]
        public void J027_multi_company_class_tree_pads_the_codes()
        {
            // A single class row with code '7'; the list tree returns it padded to six digits,
            // '000007'.
            DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("create table RefMultiCompanyClassMap (id int, code nvarchar, name nvarchar, IsStoped int, IsEndNode int, IdParent nvarchar, inId nvarchar); insert into RefMultiCompanyClassMap values (1,'7','总部',0,1,null,null)");
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into Eap_RefSet (DataSourceKey,TreeLevelIdField,TreeLevelNameField,TreeLevelGradeField) values ('RefMultiCompanyClassMapDTO','Code','Name','IdParent')");
            DTOInfo classInfo = new DTOInfo { Name = "RefMultiCompanyClassMapDTO", TableName = "RefMultiCompanyClassMap", CodeField = "Code", NameField = "Name",
                Properties = new[] { "Code", "Name", "IsStoped", "IsEndNode", "IdParent", "inId" }.Select(n => new DTOPropertyInfo { Name = n }).ToList() };
            string title = null;
            Assert.Equal("000007", be.GetRefSelectListTreeTable("RefMultiCompanyClassMapDTO", classInfo, ref title, null, null).Rows[0]["TCode"]);
        }

        [Fact]
        public void J027_custom_search_reads_the_requested_account()
        {
            // The signed-in user's data source becomes acc2, which was never set up here; the
            // custom query still finds row 1 because it runs on the account named in the paras.
            TPContext.Current.User.DataSource = "acc2";
            DataParas custom = Paras();
            custom.CustomDefined = "select id, code, name from RefPartner where IsEndNode=0";
            Assert.Equal(new[] { "1" }, be.GetRefGridTable(info, custom).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString()));
            Assert.Equal(new[] { "1" }, be.GetSpecificRefGridTable(info, custom).Rows.Cast<System.Data.DataRow>().Select(r => r["id"].ToString()));
        }

        [Fact]
        public void J027_a_filter_that_begins_with_where()
        {
            DataParas paras = Paras();
            // Mode 3 with a filter that already begins with 'where': the grid still applies it and
            // returns end nodes 2 and 3.
            paras.Mode = "3";
            paras.IsLoadAll = true;
            paras.Where = " where RefPartnerDTO.IsEndNode=1";
            Assert.Equal(new[] { "2", "3" }, be.GetRefGridTable(info, paras).Rows.Cast<System.Data.DataRow>().Select(r => r["ID"].ToString()));
            // The tree call given the same filter still returns all four codes.
            Assert.Equal(new[] { "01", "0101", "0102", "0103" }, be.GetRefSelectTreeTable("RefPartner", info, null, "where RefPartnerDTO.IsEndNode=1", false).Rows.Cast<System.Data.DataRow>().Select(r => r["Value"].ToString()));
        }

        [Fact]
        public void J027_multi_company_class_trees_without_a_filter_list_the_card_s_classes()
        {
            // The deployment type is read from the environment, so the finally block clears it to
            // keep other tests from running as multi-company.
            Environment.SetEnvironmentVariable("TPLUS_DeploymentType", "MultiCompany");
            try
            {
                // Both class tables hold one class of card c1 and one of card c2; with the user's
                // card set to c1, only code 7 is listed from each.
                TPContext.Current.User.CardNo = "c1";
                DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("create table RefMultiCompanyClassMap (id int, code nvarchar, name nvarchar, cardno nvarchar, IsStoped int, IsEndNode int, IdParent nvarchar, inId nvarchar); insert into RefMultiCompanyClassMap values (1,'7','总部','c1',0,1,null,null),(2,'8','他户','c2',0,1,null,null)");
                DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("create table EapMultiCompanyClassArch (id int, code nvarchar, name nvarchar, cardno nvarchar, IsEndNode int, IdParent nvarchar, inId nvarchar, Depth int); insert into EapMultiCompanyClassArch values (1,'7','总部','c1',1,null,null,1),(2,'8','他户','c2',1,null,null,1)");
                DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into Eap_RefSet (DataSourceKey,CategoryTree,RelationCodeField,TreeLevelIdField,TreeLevelNameField,TreeLevelGradeField) values ('RefMultiCompanyClassMapDTO','RefMultiCompanyClassMapDTO','Code','Code','Name','IdParent'),('EapMultiCompanyClassArchDTO','EapMultiCompanyClassArchDTO','Code','Code','Name','IdParent')");
                DTOInfo mapInfo = new DTOInfo { Name = "RefMultiCompanyClassMapDTO", TableName = "RefMultiCompanyClassMap", CodeField = "Code", NameField = "Name",
                    Properties = new[] { "Code", "Name", "IsStoped", "IsEndNode", "IdParent", "inId" }.Select(n => new DTOPropertyInfo { Name = n }).ToList() };
                DTOInfo archInfo = new DTOInfo { Name = "EapMultiCompanyClassArchDTO", TableName = "EapMultiCompanyClassArch", CodeField = "Code", NameField = "Name",
                    Properties = new[] { "Code", "Name", "IsEndNode", "IdParent", "inId" }.Select(n => new DTOPropertyInfo { Name = n }).ToList() };
                string title = null;
                Assert.Equal(new object[] { "7" }, be.GetRefSelectListTreeDataSet("RefMultiCompanyClassMapDTO", "x", "x", mapInfo, archInfo, ref title, "acc1", null).Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r["Value"]));
                Assert.Equal(new object[] { "7" }, be.GetRefSelectTreeTable("EapMultiCompanyClassArchDTO", archInfo, null, null, false).Rows.Cast<System.Data.DataRow>().Select(r => r["Value"]));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TPLUS_DeploymentType", null);
            }
        }

        [Fact]
        public void J028_reads_the_lookup_definition()
        {
            // The definition is looked up by data source key and account; the display type and
            // category tree come from the same row.
            Assert.Equal("往来单位", be.GetRefSetTableByDataSourceKey("RefPartner", "acc1").Rows[0]["DataSourceName"]);
            Assert.Equal(2, be.GetRefUIDisplayType("RefPartner", "acc1"));
            Assert.Equal("RefPartnerDTO", be.GetRefCategoryTreeValue("RefPartner"));
            // An unknown key has no Eap_RefSet row, so the grid throws a plain Exception with this
            // message.
            Exception e = Assert.Throws<Exception>(() => be.GetRefGridTable(info, new DataParas { DataSourceKey = "None", Mode = "1" }));
            Assert.Equal("预设表Eap_RefSet中没有设置参照数据!", e.Message);
        }
    }
}
