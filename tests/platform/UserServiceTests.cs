/*
 * Seeds the system database with the user usersvc and account 1 mapped to acc1. It seeds acc1 with
 * two users, a person and two marketing organs. The audit-log test sets the user directly on acc1.
 * The top-up test instead signs in through the login service, checks the defaults and the current
 * user, and unregisters the session in finally.
 */
using System;
using System.Data;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.Login.Interface;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>
    /// The platform's user service as the other folders call it: account acc1 holds users 1 (person 11 张) and 2 (stopped), the system
    /// database the signed-in user usersvc (code demo); the account's first marketing organ is 3.
    /// </summary>
    public class UserServiceTests : IDisposable
    {
        public UserServiceTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-users-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,code,name,password) values('7','demo','usersvc','pw');" +
                "insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc1')");
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into eap_user(id,code,name,IdPerson,isStoped) values('1','u1','制单人',11,0),('2','u2','审批人',12,1);" +
                "insert into AA_Person(id,code,name) values(11,'p1','张');insert into AA_MarketingOrgan(id,code,name) values(3,'01','总部'),(4,'02','分部')");
        }

        public void Dispose() { TPContext.Current.SetUser(null); }

        [Fact]
        public void J051_the_audit_log_names_each_auditor_by_user_and_person()
        {
            // The audit log row is written and read on acc1, where user 1 is bound to person 11.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1" });
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_WFAuditLog(id,BizCode,EntityID,AuditAction,AuditorID,AuditorName,AuditTime,IsCurrent) values(1,'ST01','7',1,'1','u1','2026-12-13 10:00:00',1)");
            DataTable log = new Ufida.T.EAP.WF.Services.WFDataService().GetAuditLogData("ST01", "7");
            // The display joins the user's name with the person's name in full-width parentheses.
            Assert.Equal("制单人 （张）", log.Rows[0]["User"]);
            // User 2 is stopped, so the isstoped=0 filter leaves nothing.
            Assert.Empty(ServiceFactory.getService<IUserService>().FindListWithPersonInfo(" id in (N'2') and isstoped=0"));
        }

        [Fact]
        public void J063_a_new_top_up_takes_the_signed_in_user_and_the_accounts_marketing_organ()
        {
            // Signs in usersvc on account number 1, which the system database maps to acc1, under
            // session s-users.
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum("usersvc", "pw", "1", "browser", "s-users", new DateTime(2026, 12, 13));
            try
            {
                var storage = new Ufida.T.ME.BP.MemberStorageBP().GetInstance(null);
                // Of organs 3 and 4, the new top-up takes 3.
                Assert.Equal(3L, storage.IdmarketingOrgan);
                Ufida.T.EAP.Privilege.UserDTO user = ServiceFactory.getService<IUserService>().GetCurrentUser();
                // ID 7 and code demo come from the system database's user row.
                Assert.Equal("7|demo", user.ID + "|" + user.Code);
            }
            finally
            {
                // Unregistering in finally frees the session even when an assertion fails.
                ServiceFactory.getService<ILogin>().UnRegister("s-users", "browser");
            }
        }
    }
}
