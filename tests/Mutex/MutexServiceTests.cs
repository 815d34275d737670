/*
 * Exercises the mutex service for users on account 001, whose data source is acc001. Login sets
 * both the call-context session slot and the context user, so later calls act as that user. Rows()
 * reads the shared eap_mutex table of the system data source to check what registrations stored.
 * The constructor gives each test a new data folder and clears the mutex and function caches of
 * acc001, which keeps entries from earlier tests out. It also registers the account and logs in as
 * u1. Tests switch users mid-test to check refusals and listings across users.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Mutex.BE;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.RedisTool.Interface;
using Xunit;

namespace Ufida.T.Tests.Mutex
{
    /// <summary>J013-J016: the mutex service as the program reaches it, for users logged in to account 001 (data source acc001).</summary>
    public class MutexServiceTests
    {
        private const string Ds = "acc001";
        /// <summary>
        /// Suffix that makes session ids and the data folder differ between test instances.
        /// </summary>
        private readonly string run = Guid.NewGuid().ToString("N");
        private readonly IMutex mutex = ServiceFactory.getService<IMutex>();

        public MutexServiceTests()
        {
            // A new folder per test for the system and account data.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "mutex-" + run));
            // Cached mutex rules and functions for acc001 would otherwise survive from earlier
            // tests.
            MutexContentCacheManager.ResetCache(Ds);
            FunctionCacheManager.ResetCache(Ds);
            // Account 1 maps to data source acc001, which users log in to below.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套',@ds)", new SqlParameter("@ds", Ds));
            Login("u1");
        }

        private void Login(string id, string clientType = "0")
        {
            // The session slot id combines the user id with the run suffix, so each user gets its
            // own session.
            CallContext.SetData(SessionManager.SessionSlot, id + run);
            // Sets the context user on account 001. The client type defaults to "0", and the cloud
            // test overrides it.
            TPContext.Current.SetUser(new UserInfo { UserID = id, UserName = id, PersonName = "P" + id, AccountNum = "001", DataSource = Ds, IsLogin = true, ClientType = clientType, MachineName = "pc-" + id });
        }

        private static DataRow[] Rows()
        {
            // Ordering by id keeps rows in registration order.
            return DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").findDataTable("select * from eap_mutex order by id").Select();
        }

        [Fact]
        public void J013_RegisterFunction_and_RegisterMutex_record_use_CheckUserFunction_refuses_another_user()
        {
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            mutex.RegisterMutex("GL/Report.aspx?taskid=t2", "001", "GL0201", Ds);
            // One row per registration, with the function tag and the taskid from the URL.
            Assert.Equal(new[] { "GL0101:t1", "GL0201:t2" }, Rows().Select(r => r["FunctionTag"] + ":" + r["TaskID"]));
            Login("u2");
            // u2's check against u1's registration is refused, and the exception names u1 as the
            // holder.
            MutexException ex = Assert.Throws<MutexException>(() => mutex.CheckUserFunction("1"));
            Assert.Equal("u1", ex.MutexMessage.UserID);
        }

        [Fact]
        public void J014_GetTasks_GetPagingTasks_GetOnlineUser()
        {
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            Login("u2");
            mutex.RegisterFunction("AR/List.aspx?taskid=t2", "ARAP0101");
            // Both users' tasks on account 001 are listed.
            DataTable tasks = mutex.GetTasks(true, "001", null, TaskState.All, null, false).DataTable;
            Assert.Equal(2, tasks.Rows.Count);
            // The account name comes from the EAP_Account row seeded in the constructor.
            Assert.Equal("演示账套", tasks.Rows[0]["cacc_Name"]);
            DataTable page = mutex.GetPagingTasks("", "", TaskState.All, "load", 0, 100).DataTable;
            // The paging call lists u2, who registered later, first.
            Assert.Equal(new[] { "u2", "u1" }, page.Rows.Cast<DataRow>().Select(r => r["UserName"]));
            // Both users count as online.
            Assert.Equal(2, mutex.GetOnlineUser(1).DataTable.Rows.Count);
        }

        [Fact]
        public void J015_LogoutFunction_ClearAllException_ClearMutexRedisToken()
        {
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            mutex.RegisterFunction("GL/Report.aspx?taskid=t2", "GL0201");
            // Logging out removes only the matching registration.
            Assert.True(mutex.LogoutFunction("GL/Voucher.aspx?taskid=t1", "GL0101"));
            Assert.Equal("GL0201", Rows().Single()["FunctionTag"]);
            // Every row is backdated before ClearAllException, which then leaves the table empty.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("update eap_mutex set BeginTime='2020-01-01 00:00:00'");
            Assert.True(mutex.ClearAllException());
            Assert.Empty(Rows());

            const string cloudClient = "62a8bcfa-8278-4d1a-a49f-ea3ea287ccca";
            // u1 logs in again with this client type for the cloud token path.
            Login("u1", cloudClient);
            // The last argument base64-encodes the text "sess1:u1", and sess1 is the Redis key set
            // below.
            mutex.RegisterFunction("Login.aspx", "001", "SYS11001", Convert.ToBase64String(Encoding.UTF8.GetBytes("sess1:u1")));
            IRedisAccessor redis = ServiceFactory.getService<IRedisAccessor>();
            redis.SetHash("sess1", "user", "u1");
            // The variable is set only around the call and cleared in finally, so other tests do
            // not see it.
            Environment.SetEnvironmentVariable("TPLUS_DeploymentType", "Cloud");
            try
            {
                // Passes the new row's UseLogID from the table.
                mutex.ClearMutexRedisToken(Rows().Single()["UseLogID"].ToString(), 1);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TPLUS_DeploymentType", null);
            }
            // Clearing the row's token is expected to remove the sess1 hash entry.
            Assert.Null(redis.GetHash<string>("sess1", "user"));
        }

        [Fact]
        public void J016_AddFunction_AddMutex_GetSiteCountByFunction()
        {
            // The description added here becomes the registered row's FunctionName.
            Assert.True(mutex.AddFunction(new Eap_FunctionListDTO { FunctionCode = "GL0101", MenuCode = "GL01", Description = "填制凭证" }));
            EAP_MutexContentDTO single = new EAP_MutexContentDTO { FunctionTag = "GL0101", MutexFunction = "GL0101", MutexType = 1 };
            bool added;
            // The first rule is added, and added comes back true.
            mutex.AddMutex(single, out added);
            Assert.True(added);
            // An identical rule is not added again.
            mutex.AddMutex(new EAP_MutexContentDTO { FunctionTag = "GL0101", MutexFunction = "GL0101", MutexType = 1 }, out added);
            Assert.False(added);
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            Assert.Equal("填制凭证", Rows().Single()["FunctionName"]);
            // One site uses GL0101.
            Assert.Equal(1, mutex.GetSiteCountByFunction("GL0101"));
        }

        [Fact]
        public void Function_in_use_by_another_user_excludes_its_mutex_function()
        {
            bool added;
            // A rule that makes GL0102 exclusive with GL0101.
            mutex.AddMutex(new EAP_MutexContentDTO { FunctionTag = "GL0102", MutexFunction = "GL0101", MutexType = 1 }, out added);
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            Login("u2");
            // u2 is refused GL0102 while u1 holds GL0101, and the message names u1 and GL0101.
            MutexException ex = Assert.Throws<MutexException>(() => mutex.RegisterFunction("GL/Close.aspx?taskid=t9", "GL0102"));
            Assert.Equal("u1:GL0101", ex.MutexMessage.UserID + ":" + ex.MutexMessage.FunctionTag);
            // The refused registration stored no row.
            Assert.Single(Rows());
        }

        [Fact]
        public void Seat_check_refuses_when_the_bought_seats_are_taken()
        {
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            Login("u2");
            // Session flags mark u2's GL module as bought with one seat.
            TPContext.Current.Session["u2_isBuy_GL"] = true;
            TPContext.Current.Session["u2_BuyCount_GL"] = "GL:1";
            // u1 already holds the single GL seat, so u2 is refused with the seat-count error
            // code.
            BusinessException ex = Assert.Throws<BusinessException>(() => mutex.RegisterFunction("GL/Ledger.aspx?taskid=t2", "GL0102"));
            Assert.Equal("SysManage_SiteCount", ex.ErrorCode);
            // The refusal leaves only u1's row.
            Assert.Single(Rows());
        }
    }
}
