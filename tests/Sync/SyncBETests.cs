/*
 * Tests the sync business layer against a temporary root laid out for it: sync configuration XML
 * for one client type, the test assembly copied in as a query plug-in, and an acc1 data source
 * with an AA_Item table whose ts column holds 8-byte blobs. MarkQuery is the plug-in tables.xml
 * names for AA_Mark, so its fixed output turns up in generated data. The constructor writes the
 * files, sets the site path, data folder and user, and then moves the current directory to the
 * root; Dispose puts the directory back and clears the site path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Sync.BE;
using Ufida.T.EAP.Sync.DTO;
using Xunit;

namespace Ufida.T.Tests.Sync
{
    /// <summary>同步表查询的插件：表 AA_Mark 交出一个固定的时间戳与文件</summary>
    [QueryAttribute("AA_Mark")]
    public class MarkQuery : TableQueryBase
    {
        /// <summary>
        /// Ignores its inputs and answers the same two strings, which the first test finds in
        /// GenerateData's result.
        /// </summary>
        public override List<string> Invoke(string mints, SyncTableInfo tbinfo, System.Data.SQLite.SQLiteConnection SQLiteCon, DataType type = DataType.SQLite)
        {
            return new List<string> { "0000000000000009", "mark-file" };
        }
    }

    /// <summary>
    /// 网站目录 R/web（设置 SitePath），同步配置在 R/Appserver/config，插件程序集在 R/web/server；账套数据源 acc1 有表 AA_Item。
    /// 同步的路径按 Windows 拼写（反斜杠，MONO_IOMAP 下即目录；否则是当前目录里的文件名）：测试期间当前目录为 R，数据包目录 R/DBServer/Data/POSData 已在。
    /// </summary>
    public class SyncBETests : IDisposable
    {
        /// <summary>
        /// A fresh root per instance; xUnit builds one for each test.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "tplus-017-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The directory before the test, restored in Dispose.
        /// </summary>
        private readonly string cwd = Directory.GetCurrentDirectory();
        /// <summary>
        /// AA_Item with its three columns, passed directly to the generators as their table list.
        /// </summary>
        private static readonly SyncTableInfo Item = new SyncTableInfo { Name = "AA_Item", Fields = "id,name,ts", Synctype = SyncConst.SYNCTYPE_PERIOD };

        public SyncBETests()
        {
            string config = Path.Combine(root, "Appserver", "config");
            Directory.CreateDirectory(Path.Combine(config, "SyncConfig"));
            Directory.CreateDirectory(Path.Combine(root, "web", "server"));
            Directory.CreateDirectory(Path.Combine(root, "DBServer", "Data", "POSData", "POS", "1"));
            // The test assembly itself becomes the plug-in that tables.xml names.
            File.Copy(typeof(MarkQuery).Assembly.Location, Path.Combine(root, "web", "server", "ufida.t.tests.dll"));
            // One business type with clientType 0, the user's ClientType below, pointing at
            // pos.xml.
            File.WriteAllText(Path.Combine(config, "SyncConfig.xml"), "<c><BusiTyp><t clientType='0' name='POS' filePath='config/SyncConfig/pos.xml'/></BusiTyp></c>");
            File.WriteAllText(Path.Combine(config, "SyncConfig", "pos.xml"), "<s><checkReceivedDB>1</checkReceivedDB><DBFileCreateTime>2</DBFileCreateTime><SyncPeriodBaseInfo>3</SyncPeriodBaseInfo>" +
                "<SyncPeriodBusiInfo>4</SyncPeriodBusiInfo><MaxDBSize>10</MaxDBSize><Config><f filePath='tables.xml'/></Config></s>");
            // AA_Mark has synctype 02 and a query class, AA_Item 07 and none; the first test finds
            // only AA_Mark among the period tables and both among the init tables.
            File.WriteAllText(Path.Combine(config, "SyncConfig", "tables.xml"), "<t><tables><table QueryClassName='Ufida.T.Tests.Sync.MarkQuery' LoadFrom='Ufida.T.Tests.dll'>" +
                "<name>AA_Mark</name><fields>id</fields><synctype>02</synctype></table><table><name>AA_Item</name><fields>id,name,ts</fields><synctype>07</synctype></table></tables></t>");
            Environment.SetEnvironmentVariable("TPLUS_SitePath", Path.Combine(root, "web"));
            DBSessionFactory.UseDataFolder(Path.Combine(root, "data"));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", Name = "u1", DataSource = "acc1", AccountNum = "1", ClientType = "0" });
            // Row 1's ts ends in 03 and row 2's in 05; row 2's name holds a quote (b'c).
            DBSessionFactory.getDBSession().executeNonQuery("create table AA_Item (id INTEGER, name TEXT, ts BLOB); insert into AA_Item values (1, 'a', x'0000000000000003'), (2, 'b''c', x'0000000000000005')");
            Directory.SetCurrentDirectory(root);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(cwd);
            Environment.SetEnvironmentVariable("TPLUS_SitePath", null);
        }

        // J038: 按客户端类型读同步配置，登记配置里的查询插件
        [Fact]
        public void LoadsTheClientTypesConfigAndItsPlugIns()
        {
            SyncConfig config = SyncConfigFactory.GetInstance().Config;
            // 10 is the MaxDBSize in pos.xml.
            Assert.Equal(10, config.MaxDBSize);
            Assert.Equal(new[] { "AA_Mark" }, config.GetSyncForPeriodTables().Select(t => t.Name));
            Assert.Equal(new[] { "AA_Mark", "AA_Item" }, config.GetSyncForInitTables().Select(t => t.Name));
            List<string> data = new JsonDataHelper().GenerateData("0000000000000000", "", config.GetSyncForPeriodTables(), new List<SyncTableInfo>(), 1, "dev1", root + "/json/x");
            // The expected list is MarkQuery's first string, then the first argument passed, then
            // MarkQuery's second string.
            Assert.Equal(new[] { "0000000000000009", "0000000000000000", "mark-file" }, data);
        }

        // J038: 没有这种客户端类型的配置文件时报 Sync_0010
        [Fact]
        public void AMissingConfigIsAPlatformError()
        {
            File.Delete(Path.Combine(root, "Appserver", "config", "SyncConfig", "pos.xml"));
            // SyncConfig.xml still points at the deleted pos.xml; GetInstance throws
            // PlatformException with code Sync_0010.
            Assert.Equal("Sync_0010", Assert.Throws<PlatformException>(() => SyncConfigFactory.GetInstance()).ErrorCode);
        }

        // J039: 设备的增量数据：JSON 数据文件，登记在 Eap_syncfileinfo 的数据库文件
        [Fact]
        public void BuildsIncrementalDataFilesForADevice()
        {
            // With the bound 0000000000000004 only row 2 (ts 0000000000000005) is newer, so
            // data[1] is its ts and the file begins with that row, the quote plain in JSON.
            List<string> data = new JsonDataHelper().GenerateData("0000000000000000", "0000000000000004", new List<SyncTableInfo>(), new List<SyncTableInfo> { Item }, 1, "dev1", root + "/json/x");
            Assert.Equal("0000000000000005", data[1]);
            Assert.StartsWith("{\"AA_Item\":[{\"id\":\"2\",\"name\":\"b'c\"", File.ReadAllText(data[2], Encoding.Default));
            string db;
            // Returns the highest ts of the rows past 0000000000000004, puts the database path in
            // db, and records that bound as posmaxts for dev1.
            Assert.Equal("0000000000000005", new SqlListBE().CreatSQLiteDB("0000000000000004", new List<SyncTableInfo> { Item }, 1, "dev1", "02", Path.Combine(root, "pos") + "/", out db));
            Assert.True(File.Exists(db));
            Assert.Equal("0000000000000004", DBSessionFactory.getUserCtrlTranSession().findValue("select posmaxts from Eap_syncfileinfo where reqpos='dev1'"));
        }

        // J039: 值里的引号与换行照 JSON 转义，数据文件读得回来
        [Fact]
        public void DataFileValuesWithQuotesAndLineBreaksStayJson()
        {
            // ts 0000000000000006 and a name with double quotes and a line feed (char(10)); past
            // the bound 0000000000000005 it is the only row written.
            DBSessionFactory.getDBSession().executeNonQuery("insert into AA_Item values (3, 'say \"hi\"' || char(10) || 'ok', x'0000000000000006')");
            List<string> data = new JsonDataHelper().GenerateData("0000000000000000", "0000000000000005", new List<SyncTableInfo>(), new List<SyncTableInfo> { Item }, 1, "dev1", root + "/json/x");
            // Parsing the file as JSON and reading the value back proves the quotes and line break
            // were escaped.
            Assert.Equal("say \"hi\"\nok", (string)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(data[2], Encoding.Default))["AA_Item"][0]["name"]);
        }

        // J039: 上传的压缩 SQLite 库拆回各表
        [Fact]
        public void UnpacksAnUploadedZippedDatabase()
        {
            DataTable table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Rows.Add(1, "a");
            table.Rows.Add(2, "b'c");
            // Packs the table into a zipped SQLite database and returns its bytes; GenerateTable
            // unpacks them into tables keyed by lower-case name, aa_item.
            byte[] zip = new SqlListBE().CreateSqLiteDB(1, "dev1", "up", new Dictionary<string, UFTable> { { "AA_Item", new UFTable(table) } }, Path.Combine(root, "pos") + "/");
            Dictionary<string, DataTable> tables = new SqlListBE().GenerateTable(zip);
            Assert.Equal(new[] { "a", "b'c" }, tables["aa_item"].Rows.Cast<DataRow>().Select(r => r["name"]));
        }

        // J039: 表的时间戳列（字节数组 ts）照十六进制文本打进库里与数据文件，拆回来仍是那串文本
        [Fact]
        public void ATimestampColumnIsSentAsHexText()
        {
            DataTable table = new DataTable();
            table.Columns.Add("id", typeof(int));
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("ts", typeof(byte[]));
            // The bytes 00 00 00 00 00 00 1e 10 become the lower-case hex text 0000000000001e10,
            // two digits per byte in order.
            table.Rows.Add(1, "a", new byte[] { 0, 0, 0, 0, 0, 0, 0x1e, 0x10 });
            byte[] zip = new SqlListBE().CreateSqLiteDB(1, "dev1", "up", new Dictionary<string, UFTable> { { "AA_Item", new UFTable(table) } }, Path.Combine(root, "pos") + "/");
            Assert.Equal("0000000000001e10", new SqlListBE().GenerateTable(zip)["aa_item"].Rows[0]["ts"]);
            // GenerateJosn writes a data file for the table and returns its path; the ts text ends
            // its last row.
            Assert.EndsWith("\"ts\":\"0000000000001e10\"}]}", File.ReadAllText(DataTools.GenerateJosn(Item, 1, table), Encoding.Default));
        }

        // J040: 以账套管理员的身份：另开会话，结束后回到原来的会话
        [Fact]
        public void ActsForAnAccountInItsOwnSession()
        {
            // Registers account 901 on data source acc1 through the CALVERIXSystem session.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into Eap_account (cAcc_num, cAcc_Name, DsName, cState) values (901, 'acc', 'acc1', 1)");
            string before = SessionManager.CurrentSessionId;
            // Opens a session of its own for the account; leaving the block must restore the
            // earlier session and user.
            using (ContextManager cm = new ContextManager(901, false, false))
            {
                Assert.NotEqual(before, SessionManager.CurrentSessionId);
                Assert.Equal(true, SessionManager.getSession()["MockContext"]);
                Assert.Equal("acc1", ContextManager.DicDsInfo[901]);
                cm.commitTrans();
            }
            Assert.Equal(before, SessionManager.CurrentSessionId);
            Assert.Equal("u1", TPContext.Current.User.Name);
            // With the third argument true the constructor throws DatabaseException for this
            // account.
            Assert.Throws<DatabaseException>(() => new ContextManager(901, false, true));
        }

        // J040: 两个服务线程同时进同一账套，各自拿到账套的上下文
        [Fact]
        public void TwoThreadsEnterTheSameAccountAtOnce()
        {
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into Eap_account (cAcc_num, cAcc_Name, DsName, cState) values (902, 'acc', 'acc1', 1)");
            Exception error = null;
            // A barrier of 8 holds every thread until all have arrived, so the constructors start
            // together.
            System.Threading.Barrier start = new System.Threading.Barrier(8);
            System.Threading.Thread[] threads = Enumerable.Range(0, 8).Select(i => new System.Threading.Thread(() =>
            {
                start.SignalAndWait();
                try
                {
                    new ContextManager(902, false, false).Dispose();
                }
                catch (Exception ex)
                {
                    // Any thread's exception is stored here; the test expects none.
                    error = ex;
                }
            })).ToArray();
            Array.ForEach(threads, t => t.Start());
            Array.ForEach(threads, t => t.Join());
            Assert.Null(error);
            // After all threads finish, account 902 maps to acc1.
            Assert.Equal("acc1", ContextManager.DicDsInfo[902]);
        }

        // J040: 只给数据源名时，会话的数据源就是给的那个
        [Fact]
        public void ADataSourceNameAloneIsTheSessionsDataSource()
        {
            using (new ContextManager("acc1"))
            {
                Assert.Equal("acc1", SessionManager.getSession()["dsName"]);
            }
        }

        // J041: 分批执行语句，失败的一批整批回滚并报告；按标记分隔时语句里的分号不拆开
        [Fact]
        public void RunsStatementsInBatchesAndReportsTheFailures()
        {
            DBSessionFactory.getDBSession().executeNonQuery("create table T (v TEXT)");
            // The insert into the missing table Nope fails, its error text is the one returned,
            // and a count of 0 shows the good insert was rolled back with it.
            List<string> errors = ExecuteBatchSql.ExecuteSql(new StringBuilder(), new Dictionary<string, int> { { "insert into T values ('a')", 0 }, { "insert into Nope values ('b')", 1 } });
            Assert.Contains("Nope", errors.Single());
            Assert.Equal(0L, DBSessionFactory.getDBSession().findValue("select count(*) from T"));
            // The quoted a;b is not split at its semicolon and is stored whole.
            Assert.Empty(ExecuteBatchSql.ExecuteSqlForOperator(new StringBuilder(), new Dictionary<string, int> { { "insert into T values ('a;b')", 0 } }));
            Assert.Equal("a;b", DBSessionFactory.getDBSession().findValue("select v from T"));
        }

        // J041: 失败的一批不随下一批再执行，下一批只执行它自己的语句
        [Fact]
        public void AFailedBatchIsNotRunAgainWithTheNextBatch()
        {
            DBSessionFactory.getDBSession().executeNonQuery("create table T (v TEXT)");
            Dictionary<string, int> sqls = new Dictionary<string, int> { { "insert into Nope values ('x')", 0 } };
            // The failing insert comes first, at 0, then 50 good inserts.
            for (int i = 1; i <= 50; i++)
            {
                sqls.Add("insert into T values ('" + i + "')", i);
            }
            Assert.Single(ExecuteBatchSql.ExecuteSql(new StringBuilder(), sqls));
            // Reading only 50 means the inserts in the failing statement's batch were rolled back
            // together and the next batch ran just its own insert.
            Assert.Equal("50", DBSessionFactory.getDBSession().findValue("select group_concat(v) from T"));
        }
    }
}
