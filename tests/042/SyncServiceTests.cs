using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Tests.Rest;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Xunit;

namespace Ufida.T.Tests.ToolSync
{
    /// <summary>
    /// 042 through the tool's own path: 015's REST handler served on 127.0.0.1 (ISimulateLogin, ISyncServiceHelper.ExcuteMethodOfGLSyncService);
    /// two accounts (src, dst) of one server; departments answered per data source by a test double.
    /// </summary>
    public class SyncServiceTests : IDisposable
    {
        private const string Helper = "Ufida.T.Tool.Sync.Service.SyncServiceHelper";
        private static int port;
        private readonly Departments depts = new Departments();
        private readonly AccInfo src, dst;

        public SyncServiceTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "sync-" + Guid.NewGuid().ToString("N")));
            DBSession sys = DBSessionFactory.getDBSession("CALVERIXSystem");
            sys.executeNonQuery("insert into eap_user(id,name,password) values('1','demo','pw')");
            sys.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'src','SrcDs'),(2,'dst','DstDs')");
            ServiceFactory.Register(typeof(IDepartmentService), depts);
            if (port == 0) RestCallerTests.Serve(port = RestCallerTests.FreePort());
            LocalPubFun.OnTool = true;
            src = Acc("[1]src");
            dst = Acc("[2]dst");
        }

        public void Dispose()
        {
            ServiceFactory.Register(typeof(IDepartmentService), null);
            LocalPubFun.OnTool = false;
            new Ufida.T.Tool.Sync.Service.SyncServiceHelper().AbortTask();
        }

        private AccInfo Acc(string acc)
        {
            return new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = acc, UserName = "demo", UserPwd = "pw", LoginTime = "2026-05-01", SyncTaskID = "t1" };
        }

        private static object Call(AccInfo acc, string method, params object[] args)
        {
            return CommonHelper.ClientExcuteMethodOfGLSyncService(acc.ServerIP, Helper, method, args);
        }

        /// <summary>Long-polls the account's server until a task of that type comes.</summary>
        private static TaskParameter Wait(AccInfo acc, TaskParameterType type, string text = "")
        {
            for (int i = 0; i < 60; i++)
            {
                var got = (List<TaskParameter>)CommonHelper.UnSerializeByteArrytoObject((byte[])Call(acc, "ProxyGetSyncTask", CommonHelper.GetMidString(acc.Acc, '[', ']'), acc.UserName, acc.UserPwd, 1, acc.SyncTaskID, "2026"));
                TaskParameter tp = got == null ? null : got.FirstOrDefault(t => t.TaskType == type && t.Name.Contains(text));
                if (tp != null) return tp;
            }
            throw new TimeoutException(type + " " + text);
        }

        [Fact]
        public void J149_source_departments_extracted_into_a_block_the_tool_downloads()
        {
            depts.Of["SrcDs"].AddRange(new[] { new DepartmentDTO { ID = "a", Code = "01", Name = "财务部" }, new DepartmentDTO { ID = "b", Code = "02", Name = "销售部" } });
            var cfg = new SyncConfigInfo { SourceAcc = src, AimAcc = dst, SyncTaskID = "t1", FunctionSelection = new List<string> { "基础档案-部门" } };
            Assert.True(LocalPubFun.SimulationLogin(src));
            SimulateLoginHelper.SyncTaskID = "t1";
            SimulateLoginHelper.SetCallContextCuid();
            new Ufida.T.Tool.Sync.Service.SyncManager(cfg).AdvanceGetSourceData();
            var files = (List<SendObjectFileInfomation>)CommonHelper.UnSerializeByteArrytoObject(Wait(src, TaskParameterType.DwonLoadTask).Parameters);
            Assert.Equal("基础档案-部门", files.Single().Caption);
            byte[] block = (byte[])Call(src, "DownLoadBlockFile", files[0].objectName);
            using (var zip = new System.IO.Compression.GZipStream(new MemoryStream(block), System.IO.Compression.CompressionMode.Decompress))
                Assert.Equal(new[] { "01", "02" }, ((IList)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(zip)).Cast<DepartmentDTO>().Select(d => d.Code));
        }

        [Fact]
        public void J152_screen_queries_answer_without_login_only_where_allowed()
        {
            var accounts = (System.Data.DataTable)CommonHelper.ClientExcuteMethodOfGLSyncService(src.ServerIP, "Ufida.T.Tool.Sync.Service.SyncUI", "GetAccountDataTable", new object[] { "demo", CommonHelper.EncodeMD5("pw"), "" });
            Assert.Equal(new[] { "src", "dst" }, accounts.Rows.Cast<System.Data.DataRow>().Select(r => r["AccountName"]));
            var e = Assert.ThrowsAny<Exception>(() => CommonHelper.ClientExcuteMethodOfGLSyncService(src.ServerIP, "Ufida.T.Tool.Sync.Service.SyncUI", "CheckUserCanReadDoc", new object[] { "demo" }));
            Assert.Contains("请先登录", e.Message);
            Assert.True(LocalPubFun.SimulationLogin(src));
            Assert.True(LocalPubFun.CheckLogined(src));
            Assert.False(LocalPubFun.CheckLogined(dst));
            Assert.False((bool)CommonHelper.ClientExcuteMethodOfGLSyncService(src.ServerIP, "Ufida.T.Tool.Sync.Service.SyncUI", "CheckUserCanReadDoc", new object[] { "demo" }));
        }

        [Fact]
        public void J151_wrong_password_is_refused()
        {
            src.UserPwd = "bad";
            Assert.False(LocalPubFun.SimulationLogin(src));
        }

        /// <summary>Departments of each account's data source (the current user's).</summary>
        private class Departments : IDepartmentService
        {
            public readonly Dictionary<string, List<DepartmentDTO>> Of = new Dictionary<string, List<DepartmentDTO>> { { "SrcDs", new List<DepartmentDTO>() }, { "DstDs", new List<DepartmentDTO>() } };
            private List<DepartmentDTO> Mine { get { return Of[TPContext.Current.User.DataSource]; } }
            public IList FindList(string selectFields, string where) { return Mine.Where(d => where.Contains("Code") ? where.Contains("'" + d.Code + "'") : true).ToList(); }
            public IList FindList(string where) { return FindList("*", where); }
            public DepartmentDTO FindById(object id) { return Mine.FirstOrDefault(d => Equals(d.ID, id)); }
            public DepartmentDTO FindByIdNoAuth(object id) { return FindById(id); }
            public void Create(DepartmentDTO dto) { Mine.Add(dto); }
        }
    }
}
