using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.GL.DTO.GLDoc;
using Ufida.T.Tests.Rest;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Xunit;

namespace Ufida.T.Tests.ToolSync
{
    /// <summary>
    /// 042 through the tool's own path: 015's REST handler served on 127.0.0.1 (ISimulateLogin, ISyncServiceHelper.ExcuteMethodOfGLSyncService);
    /// two accounts (src, dst) of one server, departments in their AA_Department.
    /// </summary>
    public class SyncServiceTests : IDisposable
    {
        /// <summary>
        /// Full type name of the class the server runs each named method on; every call made by
        /// `Call` goes through it.
        /// </summary>
        private const string Helper = "Ufida.T.Tool.Sync.Service.SyncServiceHelper";
        /// <summary>
        /// Static and kept across tests, so the server started by the first `Open` is reused; zero
        /// means nothing is served yet.
        /// </summary>
        private static int port;
        private readonly AccInfo src, dst;

        public SyncServiceTests()
        {
            // Each test instance runs `Open`, so every test starts on empty databases of its own.
            AccInfo[] accs = Open();
            src = accs[0];
            dst = accs[1];
        }

        /// <summary>A new data folder: the user demo/pw, accounts [1]src (SrcDs) and [2]dst (DstDs); the REST server; the tool's side on.</summary>
        internal static AccInfo[] Open()
        {
            // The GUID in the folder name keeps the rows of one call apart from every other call.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N")));
            DBSession sys = DBSessionFactory.getDBSession("CALVERIXSystem");
            sys.executeNonQuery("insert into eap_user(id,name,password) values('1','demo','pw')");
            // Account numbers 1 and 2 map to the data sources SrcDs and DstDs that the tests name
            // directly; `Acc` writes the same numbers in brackets.
            sys.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'src','SrcDs'),(2,'dst','DstDs')");
            // The assignment inside the call takes a free port and stores it, so `Serve` runs only
            // while port is still zero.
            if (port == 0) RestCallerTests.Serve(port = RestCallerTests.FreePort());
            LocalPubFun.OnTool = true;
            SimulateLoginHelper.SyncTaskID = null; // a new token: nothing logged in
            SyncRunningTask.StartServiceListen(0, null); // the messages of an earlier test's import (the offline form takes none) are not this test's
            ServiceFactory.Register(typeof(IDepartmentService), null); // the program's department service, not a stand-in another test left
            return new[] { Acc("[1]src"), Acc("[2]dst") };
        }

        public void Dispose()
        {
            LocalPubFun.OnTool = false;
            // Aborts any sync task still running on the helper when the test ends.
            new Ufida.T.Tool.Sync.Service.SyncServiceHelper().AbortTask();
        }

        internal static void Sql(string ds, string sql)
        {
            DBSessionFactory.getDBSession(ds).executeNonQuery(sql);
        }

        /// <summary>The statements of a file of tests/data/041 run on the data source.</summary>
        internal static void Load(string ds, string file)
        {
            // Only the pieces of the split that contain "insert" run, so other statements in the
            // file and the empty piece after the last ';' are skipped.
            foreach (string sql in File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "041", file)).Split(';').Where(s => s.Contains("insert")))
                Sql(ds, sql);
        }

        /// <summary>Vouchers of 2026.12 to sync: the account's year (account.sql) in both, src's ledger (vouchers.sql) and departments 01, 0101;
        /// dst has its own voucher 0001 of 2026.12, the two accounts, the currency and department 0101 under other ids.</summary>
        private SyncConfigInfo Vouchers(params string[] functions)
        {
            foreach (string ds in new[] { "SrcDs", "DstDs" }) Load(ds, "account.sql");
            Load("SrcDs", "vouchers.sql");
            Sql("SrcDs", "insert into AA_Department(id,code,name,idparent,isEndNode) values(1,'01','总部',null,0),(2,'0101','财务部',1,1)");
            // dst holds department 0101 under id 7 rather than src's id 2, so the import has to
            // match it by code, as the J150 voucher test's auxiliary id 7 shows.
            Sql("DstDs", "insert into AA_Department(id,code,name,isEndNode) values(7,'0101','财务部',1)");
            Sql("DstDs", "insert into AA_Currency(id,code,name,IsNative) values(5,'RMB','人民币',1)");
            Sql("DstDs", "insert into AA_Account(id,code,name,accountingyear,depth,IsEndNode) values(7,'6001','主营业务收入',2026,1,1),(8,'1001','库存现金',2026,1,1)");
            // This dst voucher 0001 of the same period is why the synced vouchers come out as 0002
            // and 0003 in the J150 voucher test.
            Sql("DstDs", "insert into GL_Doc(id,code,iddoctype,idperiod,accountingyear,accountingperiod,voucherdate) values(1,'0001',1,12,2026,12,'2026-12-01')");
            var cfg = new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = functions.ToList() };
            // SDPeriod picks the month to extract; AimAccountCodeRegular gives the synced vouchers
            // the target's next numbers, as the J150 codes show.
            cfg.Doc = new DocRegular { IsSyncDoc = true, SDPeriod = "2026.12", DocNewCode = DocNewCodeRegular.AimAccountCodeRegular };
            return cfg;
        }

        /// <summary>The source server extracts the selected archives (J149) and names the blocks to download.</summary>
        internal static List<SendObjectFileInfomation> Extract(SyncConfigInfo cfg)
        {
            // The source must accept the login before extraction starts; a refusal fails the test
            // here rather than during polling.
            Assert.True(LocalPubFun.SimulationLogin(cfg.SourceAcc));
            Assert.True((bool)Call(cfg.SourceAcc, "StartAdvanceGetSourceDataThread", CommonHelper.SerializeObjectToByte(cfg)));
            // The DwonLoadTask parameter carries the serialized list of blocks, and each block's
            // Caption names the kind it holds.
            return (List<SendObjectFileInfomation>)CommonHelper.UnSerializeByteArrytoObject(Wait(cfg.SourceAcc, TaskParameterType.DwonLoadTask).Parameters);
        }

        private static AccInfo Acc(string acc)
        {
            // SyncTaskID t1 is the same id the tests put in SyncConfigInfo, and `Wait` passes it
            // on to ProxyGetSyncTask.
            return new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = acc, UserName = "demo", UserPwd = "pw", LoginTime = "2026-05-01", SyncTaskID = "t1" };
        }

        internal static object Call(AccInfo acc, string method, params object[] args)
        {
            // The server address, the helper type name and the method name pick the call, and the
            // arguments go by position; the result comes back as object and each caller casts it.
            return CommonHelper.ClientExcuteMethodOfGLSyncService(acc.ServerIP, Helper, method, args);
        }

        /// <summary>Long-polls the account's server until a task of that type comes.</summary>
        internal static TaskParameter Wait(AccInfo acc, TaskParameterType type, string text = "")
        {
            // At most 60 long-poll calls are made, and then a TimeoutException names the awaited
            // type and text.
            for (int i = 0; i < 60; i++)
            {
                // The account number is the text between the brackets of acc.Acc, e.g. "[2]dst"
                // gives 2; the 1 and "2026" are passed as fixed arguments.
                var got = (List<TaskParameter>)CommonHelper.UnSerializeByteArrytoObject((byte[])Call(acc, "ProxyGetSyncTask", CommonHelper.GetMidString(acc.Acc, '[', ']'), acc.UserName, acc.UserPwd, 1, acc.SyncTaskID, "2026"));
                // A null reply or a list without a matching task simply moves on to the next poll;
                // the default text matches any task name.
                TaskParameter tp = got == null ? null : got.FirstOrDefault(t => t.TaskType == type && t.Name.Contains(text));
                if (tp != null) return tp;
            }
            throw new TimeoutException(type + " " + text);
        }

        [Fact]
        public void J149_source_departments_extracted_into_a_block_the_tool_downloads()
        {
            Sql("SrcDs", "insert into AA_Department(id,code,name,isEndNode) values(1,'01','财务部',1),(2,'02','销售部',1)");
            var files = Extract(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "基础档案-部门" } });
            Assert.Equal("基础档案-部门", files.Single().Caption);
            byte[] block = (byte[])Call(src, "DownLoadBlockFile", files[0].objectName);
            using (var zip = new System.IO.Compression.GZipStream(new MemoryStream(block), System.IO.Compression.CompressionMode.Decompress))
                Assert.Equal(new[] { "01", "02" }, ((IList)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(zip)).Cast<DepartmentDTO>().Select(d => d.Code));
        }

        [Fact]
        public void J149_source_vouchers_of_the_period_extracted_with_their_entries()
        {
            var files = Extract(Vouchers("凭证"));
            // Downloads and unpacks the one block with the given caption; `Single` fails the test
            // if that caption is missing or appears twice.
            Func<string, IList> block = caption =>
            {
                using (var zip = new System.IO.Compression.GZipStream(new MemoryStream((byte[])Call(src, "DownLoadBlockFile", files.Single(f => f.Caption == caption).objectName)), System.IO.Compression.CompressionMode.Decompress))
                    return (IList)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(zip);
            };
            var docs = block("总账-凭证-凭证头").Cast<DocDTO>().ToList();
            Assert.Equal(new[] { "0001|2026.12|记", "0002|2026.12|记" }, docs.Select(d => d.Code + "|" + d.Period.CurrentYear + "." + d.Period.CurrentPeriod + "|" + d.DocType.DocWord));
            var entries = block("总账-凭证-分录").Cast<EntryDTO>();
            // The entries are compared as sorted strings, so block order does not matter; an empty
            // field is the side of the entry that has no amount.
            Assert.Equal(new[] { "1|1001|100|", "1|6001||100", "2|1001|250.5|", "2|6001||250.5" },
                entries.Select(e => e.IddocDTO + "|" + e.Account.Code + "|" + e.AmountDr + "|" + e.AmountCr).OrderBy(x => x));
        }

        [Fact]
        public void J149_vouchers_chosen_by_numbers_typed_without_leading_zeros()
        {
            var cfg = Vouchers("凭证");
            // The range 2-9 selects code 0002, so numbers typed without leading zeros are compared
            // as numbers.
            cfg.Doc.SDDocCode = "2-9";
            var files = Extract(cfg);
            using (var zip = new System.IO.Compression.GZipStream(new MemoryStream((byte[])Call(src, "DownLoadBlockFile", files.Single(f => f.Caption == "总账-凭证-凭证头").objectName)), System.IO.Compression.CompressionMode.Decompress))
                Assert.Equal(new[] { "0002" }, ((IList)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(zip)).Cast<DocDTO>().Select(d => d.Code));
        }

        [Fact]
        public void J150_uploaded_vouchers_are_created_after_the_targets_own_renumbered_on_its_accounts()
        {
            var cfg = Vouchers("凭证", "基础档案-科目", "收付结算设置-币种", "凭证类别", "基础档案-部门");
            var files = Extract(cfg);
            while ((ThreadState)Call(src, "GetThreadState") != ThreadState.Stopped) Thread.Sleep(100);
            Assert.True(LocalPubFun.SimulationLogin(dst));
            foreach (var f in files)
                Assert.True((bool)Call(dst, "UploadBlockFile", Call(src, "DownLoadBlockFile", f.objectName), f.objectName, "2", "demo", "pw"));
            Call(dst, "StartSyncAccData", CommonHelper.SerializeObjectToByte(cfg), CommonHelper.SerializeObjectToByte(files));
            Wait(dst, TaskParameterType.Caption, "同步完成");
            var rows = DBSessionFactory.getDBSession("DstDs").findDataTable("select d.code, d.voucherdate, a.code, e.amountdr, e.amountcr, e.idcurrency from GL_Doc d left join GL_Entry e on e.idDocDTO=d.id"
                + " left join AA_Account a on a.id=e.idaccount where d.idperiod=12 order by d.code, a.code").Rows.Cast<System.Data.DataRow>();
            // dst's own 0001 stays first with no entries, and src's two vouchers follow as 0002
            // and 0003 on their dates, on accounts 1001 and 6001 and on dst's currency id 5.
            Assert.Equal(new[] { "0001|2026-12-01||||", "0002|2026-12-05|1001|100||5", "0002|2026-12-05|6001||100|5", "0003|2026-12-20|1001|250.5||5", "0003|2026-12-20|6001||250.5|5" },
                rows.Select(r => string.Join("|", r[0], Convert.ToDateTime(r[1]).ToString("yyyy-MM-dd"), r[2], r[3], r[4], r[5])));
            // Three vouchers in all, so none was created twice.
            Assert.Equal(3, Convert.ToInt32(DBSessionFactory.getDBSession("DstDs").findValue("select count(*) from GL_Doc")));
            // The one auxiliary row points at dst's department id 7, found by the code 0101.
            Assert.Equal("0002|1001|7", DBSessionFactory.getDBSession("DstDs").findDataTable("select d.code, a.code, x.idauxAccDepartment from GL_AuxiliaryInfo x join GL_Entry e on e.id=x.idEntryDTO"
                + " join GL_Doc d on d.id=e.idDocDTO join AA_Account a on a.id=e.idaccount").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2]).Single());
        }

        [Fact]
        public void J150_uploaded_departments_are_created_in_the_target_under_their_parents_and_existing_codes_kept()
        {
            Sql("SrcDs", "insert into AA_Department(id,code,name,idparent,isEndNode) values(1,'01','总部',null,0),(2,'0101','财务部',1,1),(3,'02','销售部',null,1)");
            // Code 02 already exists in dst, so the sync has to keep that row instead of adding a
            // second 02.
            Sql("DstDs", "insert into AA_Department(id,code,name,isEndNode) values(7,'02','销售部',1)");
            var cfg = new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "基础档案-部门" } };
            var files = Extract(cfg);
            while ((ThreadState)Call(src, "GetThreadState") != ThreadState.Stopped) Thread.Sleep(100); // one server: its one sync thread ends first
            Assert.True(LocalPubFun.SimulationLogin(dst));
            Assert.True((bool)Call(dst, "UploadBlockFile", Call(src, "DownLoadBlockFile", files[0].objectName), files[0].objectName, "2", "demo", "pw"));
            Call(dst, "StartSyncAccData", CommonHelper.SerializeObjectToByte(cfg), CommonHelper.SerializeObjectToByte(files));
            Wait(dst, TaskParameterType.Caption, "同步完成");
            var rows = DBSessionFactory.getDBSession("DstDs").findDataTable("select d.code, p.code from AA_Department d left join AA_Department p on p.id=d.idparent order by d.id").Rows.Cast<System.Data.DataRow>();
            // Rows come in id order: the kept 02 first, then the created 01, and then 0101 under
            // 01.
            Assert.Equal(new[] { "02|", "01|", "0101|01" }, rows.Select(r => r[0] + "|" + r[1]));
        }

        [Fact]
        public void J150_department_not_created_under_a_parent_whose_create_failed_in_the_target()
        {
            Sql("SrcDs", "insert into AA_Department(id,code,name,idparent,isEndNode) values(1,'01','总部',null,0),(2,'0101','财务部',1,1)");
            Sql("DstDs", "insert into AA_Department(id,code,name,isEndNode) values(9,'09','总部',1)");
            Sql("DstDs", "create unique index AA_Department_name on AA_Department(name)"); // the parent's name is taken: its create fails
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "基础档案-部门" } });
            // Only dst's own 09 remains: 0101 is not created, because its parent 01 failed on the
            // taken name.
            Assert.Equal(new[] { "09|" }, Rows("DstDs", "select code, idparent from AA_Department"));
        }

        /// <summary>The source extracts the kinds (J149), the target's server imports them (J150): the tool's download and upload between.</summary>
        internal static void Move(SyncConfigInfo cfg)
        {
            var files = Extract(cfg);
            while ((ThreadState)Call(cfg.SourceAcc, "GetThreadState") != ThreadState.Stopped) Thread.Sleep(100);
            // The target needs its own login before it accepts uploads.
            Assert.True(LocalPubFun.SimulationLogin(cfg.AimAcc));
            foreach (var f in files)
                Assert.True((bool)Call(cfg.AimAcc, "UploadBlockFile", Call(cfg.SourceAcc, "DownLoadBlockFile", f.objectName), f.objectName, CommonHelper.GetMidString(cfg.AimAcc.Acc, '[', ']'), cfg.AimAcc.UserName, cfg.AimAcc.UserPwd));
            Call(cfg.AimAcc, "StartSyncAccData", CommonHelper.SerializeObjectToByte(cfg), CommonHelper.SerializeObjectToByte(files));
            Wait(cfg.AimAcc, TaskParameterType.Caption, "同步完成");
            while ((ThreadState)Call(cfg.AimAcc, "GetThreadState") != ThreadState.Stopped) Thread.Sleep(100);
        }

        private static string[] Rows(string ds, string sql)
        {
            // Each row's values are joined with '|', and DBNull gives an empty field, e.g.
            // "3|P02|".
            return DBSessionFactory.getDBSession(ds).findDataTable(sql).Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
        }

        private static void ApplyAux(string ds, params string[] dtoNames)
        {
            // Sets isapply to 1 for the auxiliary item of each DTO name; the name is put into the
            // SQL text as given.
            foreach (string n in dtoNames) Sql(ds, "update SM_AuxiliaryAccounting set isapply=1 where dtoName='" + n + "'");
        }

        [Fact]
        public void J150_persons_of_organ_1_or_none_created_in_the_target_in_its_departments()
        {
            ApplyAux("SrcDs", "PersonDTO");
            ApplyAux("DstDs", "PersonDTO");
            Sql("SrcDs", "insert into AA_Department(id,code,name,isEndNode) values(1,'01','财务部',1)");
            Sql("SrcDs", "insert into AA_Person(id,code,name,iddepartment,idMarketingOrgan) values(1,'P01','张三',1,1),(2,'P02','李四',null,null),(3,'P03','王五',null,2)");
            Sql("DstDs", "insert into AA_Department(id,code,name,isEndNode) values(7,'01','财务部',1)");
            Sql("DstDs", "insert into AA_Person(id,code,name) values(1,'P09','赵六')");
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "基础档案-部门", "基础档案-人员" } });
            // P01 (organ 1) and P02 (no organ) become ids 2 and 3 after dst's own id 1, and P01 is
            // placed in dst's department 7; P03 of organ 2 is not created.
            Assert.Equal(new[] { "1|P09|", "2|P01|7", "3|P02|" }, Rows("DstDs", "select id, code, iddepartment from AA_Person order by id"));
        }

        [Fact]
        public void J150_bank_accounts_settle_styles_units_and_cash_flow_items_created_in_the_target_on_its_ids()
        {
            Sql("SrcDs", "insert into AA_BankAccount(id,code,name,BankNo,idmarketingOrgan) values(1,'B01','基本户','6222',null),(2,'B02','分部户','6223',2)");
            Sql("SrcDs", "insert into AA_SettleStyle(id,code,name,idbankAccount) values(1,'S01','现金',null),(2,'S02','转账',1)");
            Sql("SrcDs", "insert into AA_UnitGroup(id,code,name) values(1,'G01','重量组')");
            Sql("SrcDs", "insert into AA_Unit(id,code,name,idunitGroup) values(1,'U01','个',null),(2,'U02','千克',1)");
            Sql("SrcDs", "insert into AA_CashFlowItemClass(id,code,name,IsEndNode) values(1,'01','经营活动',1)");
            Sql("SrcDs", "insert into AA_CashFlowItem(id,code,name,idcashFlowItemClass) values(1,'0101','销售收到的现金',1)");
            Sql("DstDs", "insert into AA_BankAccount(id,code,name) values(5,'B09','自有户')");
            Sql("DstDs", "insert into AA_UnitGroup(id,code,name) values(4,'G09','长度组')");
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1",
                FunctionSelection = new List<string> { "账号", "结算方式", "计量单位组", "计量单位", "现金流量项目大类", "现金流量项目" } });
            // B02 of organ 2 is not created, and B01 takes dst's next id, 6, after its own 5.
            Assert.Equal(new[] { "5|B09", "6|B01" }, Rows("DstDs", "select id, code from AA_BankAccount order by id"));
            // Codes 94 through 999 are settle styles in dst besides S01 and S02, all without a
            // bank account; S02 points at the created B01.
            Assert.Equal(new[] { "94|", "99|", "995|", "998|", "999|", "S01|", "S02|B01" }, Rows("DstDs", "select s.code, b.code from AA_SettleStyle s left join AA_BankAccount b on b.id=s.idbankAccount order by s.code"));
            Assert.Equal(new[] { "U01|", "U02|G01" }, Rows("DstDs", "select u.code, g.code from AA_Unit u left join AA_UnitGroup g on g.id=u.idunitGroup order by u.code"));
            Assert.Equal(new[] { "0101|01" }, Rows("DstDs", "select i.code, c.code from AA_CashFlowItem i join AA_CashFlowItemClass c on c.id=i.idcashFlowItemClass"));
        }

        [Fact]
        public void J150_settle_styles_synced_without_the_bank_accounts_they_name()
        {
            Sql("SrcDs", "insert into AA_BankAccount(id,code,name,BankNo) values(1,'B01','基本户','6222')");
            Sql("SrcDs", "insert into AA_SettleStyle(id,code,name,idbankAccount) values(1,'S01','现金',null),(2,'S02','转账',1)");
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "结算方式" } });
            // S02 is created even though its bank account is not among the kinds synced, and no
            // bank account appears in dst.
            Assert.Equal(new[] { "S01", "S02" }, Rows("DstDs", "select code from AA_SettleStyle where code like 'S%' order by code"));
            Assert.Empty(Rows("DstDs", "select code from AA_BankAccount"));
        }

        [Fact]
        public void J150_user_defined_archive_entries_created_in_the_targets_archive_of_that_code()
        {
            foreach (string ds in new[] { "SrcDs", "DstDs" })
            {
                Sql(ds, "insert into eap_userdefinearticledict(id,code,name,idStructType) values(1,'01','brand','1')");
                Sql(ds, "create table eap_brand (id INTEGER, code TEXT, name TEXT, memo TEXT)");
            }
            Sql("SrcDs", "insert into eap_brand(id,code,name,memo) values(1,'B1','Acme','first'),(2,'B2','Bolt',null)");
            Sql("DstDs", "insert into eap_brand(id,code,name) values(1,'B2','Bolt')");
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "自定义档案结构", "自定义档案" } });
            // dst's B2 keeps its id 1, and B1 is added as id 2 with its memo.
            Assert.Equal(new[] { "1|B2|Bolt|", "2|B1|Acme|first" }, Rows("DstDs", "select id, code, name, memo from eap_brand order by id"));
        }

        [Fact]
        public void J150_each_sync_takes_warehouses_by_its_own_targets_auxiliary_items()
        {
            // A third account, 3 on DstEDs, whose warehouse auxiliary item stays unapplied.
            Sql("CALVERIXSystem", "insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(3,'dstE','DstEDs')");
            ApplyAux("SrcDs", "WarehouseDTO");
            ApplyAux("DstDs", "WarehouseDTO");
            Sql("SrcDs", "insert into AA_Warehouse(id,code,name) values(1,'W01','总仓')");
            var kinds = new List<string> { "仓库" };
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = kinds });
            Move(new SyncConfigInfo { SourceAcc = src, AimAcc = Acc("[3]dstE"), SyncTaskID = "t1", FunctionSelection = kinds });
            Assert.Equal(new[] { "W01" }, Rows("DstDs", "select code from AA_Warehouse"));
            // The same source warehouse goes nowhere in dstE, so each sync follows the auxiliary
            // items of its own target.
            Assert.Empty(Rows("DstEDs", "select code from AA_Warehouse"));
        }

        [Fact]
        public void J152_screen_queries_answer_without_login_only_where_allowed()
        {
            // The account list answers before any login, given the user name and the MD5 of the
            // password.
            var accounts = (System.Data.DataTable)CommonHelper.ClientExcuteMethodOfGLSyncService(src.ServerIP, "Ufida.T.Tool.Sync.Service.SyncUI", "GetAccountDataTable", new object[] { "demo", CommonHelper.EncodeMD5("pw"), "" });
            Assert.Equal(new[] { "[1]src", "[2]dst" }, accounts.Rows.Cast<System.Data.DataRow>().Select(r => r["AccountName"]));
            // Without a login this query is refused, and the message contains 请先登录.
            var e = Assert.ThrowsAny<Exception>(() => CommonHelper.ClientExcuteMethodOfGLSyncService(src.ServerIP, "Ufida.T.Tool.Sync.Service.SyncUI", "CheckUserCanReadDoc", new object[] { "demo" }));
            Assert.Contains("请先登录", e.Message);
            Assert.True(LocalPubFun.SimulationLogin(src));
            Assert.True(LocalPubFun.CheckLogined(src));
            // A login is held per account: logging in to src leaves dst logged out.
            Assert.False(LocalPubFun.CheckLogined(dst));
            Assert.False((bool)CommonHelper.ClientExcuteMethodOfGLSyncService(src.ServerIP, "Ufida.T.Tool.Sync.Service.SyncUI", "CheckUserCanReadDoc", new object[] { "demo" }));
        }

        [Fact]
        public void J152_a_query_without_login_leaves_no_transaction_behind()
        {
            Assert.Single(Ufida.T.Tool.Sync.Service.DBNewOperate.FindNewDtNoLogin("select name from eap_user").Rows);
            Sql("CALVERIXSystem", "insert into eap_user(id,name,password) values('2','demo2','pw')");
            object seen = null;
            // Another thread, reading after the insert, counts 2; the test name takes this as the
            // no-login query leaving no transaction open.
            Thread other = new Thread(() => seen = DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select count(*) from eap_user"));
            other.Start();
            other.Join();
            Assert.Equal(2, Convert.ToInt32(seen));
        }

        [Fact]
        public void J151_wrong_password_is_refused()
        {
            // src is this test instance's own object built in the constructor, so changing its
            // password affects no other test.
            src.UserPwd = "bad";
            Assert.False(LocalPubFun.SimulationLogin(src));
        }
    }
}
