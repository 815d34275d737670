/*
 * Tests the function-rights and row-rights services against seeded rights tables. The constructor
 * signs in user 2 on acc1. It inserts one function definition, held function rights for users 2
 * and 3, a row right for each, and departments 5 and 6. The first test runs as a plain user. The
 * second sets IsAdmin on the signed-in user and checks that other users are still judged by their
 * own rows.
 */
using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>The rights services over an account's rights tables: user 2 holds GL0101 Read and departments 5, user 3 GL0101 Add and person 7.</summary>
    public class RightsTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so both services are fetched before
        /// the data folder and user are set.
        /// </summary>
        private readonly IHoldFunctionAuthService functions = ServiceFactory.getService<IHoldFunctionAuthService>();
        private readonly IHoldRowAuthService rows = ServiceFactory.getService<IHoldRowAuthService>();

        public RightsTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-rights-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "2", DataSource = "acc1", IsLogin = true });
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_FunctionAuth(menucode,name) values ('GL0101','Edit');" + // Read and Add: the account's from its start
                "insert into EAP_HoldFunctionAuth(menucode,name,idactor) values ('GL0101','Read','2'),('GL0101','Add','3');" +
                "insert into EAP_HoldRowAuth(idactor,ArchivesID,DTOName,RowObjectId) values ('2','240','DepartmentDTO','5'),('3','96','PersonDTO','7');" +
                "insert into AA_Department(id,code) values (5,'05'),(6,'06')");
        }

        public void Dispose() { TPContext.Current.SetUser(null); }

        /// <summary>
        /// Uses the filter returned by GetRowAuth as the body of an IN list and returns the
        /// matching department ids.
        /// </summary>
        private object[] Departments(string filter)
        {
            return DBSessionFactory.getDBSession().findDataTable("select id from AA_Department where id in (" + filter + ")").Rows.Cast<System.Data.DataRow>().Select(r => r[0]).ToArray();
        }

        [Fact]
        public void A_user_holds_the_rights_stored_for_him_and_no_others()
        {
            // The lower-case "read" still matches the stored Read.
            Assert.True(functions.IsHasHoldFunctionAuth("2", "GL0101", "read"));
            Assert.True(functions.IsHasAuth("", "GL0101", "Read")); // "": the signed-in user
            Assert.False(functions.IsHasAuth("2", "GL0101", "Add"));
            Assert.False(ServiceFactory.getService<IOperationAuthService>().IsHasAuth("2", "SA0101", "Read"));
            // Only Read comes back for the signed-in user on GL0101, as a single row.
            Assert.Equal("Read", ServiceFactory.getService<IOperationAuthService>().GetFunctionPrivilegeByMenuCode("GL0101").DataTable.Rows.Cast<System.Data.DataRow>().Single()[0]);

            // The filter for archive 240 selects department 5 only, not 6.
            Assert.Equal(new object[] { 5L }, Departments(rows.GetRowAuth("2", "240")));
            Assert.False(rows.IsHasRowObjectAuth("2", "DepartmentDTO", "6"));
            Assert.Equal(" 1=1", rows.GetRowAuthSqlByName("2", "PersonDTO")); // no persons stored for him: no filter
            // User 2 holds no row rights under archive 96, so person 8 is allowed.
            Assert.True(rows.IsHasDetailRowAuth("2", "96", "8"));
            // Only 96 is reported, as "96:1"; 240 is left out, since user 2 has a row right under
            // it.
            Assert.Equal(new[] { "96:1" }, rows.GetArchivesIsAllAuth(new[] { "240", "96" }));
        }

        [Fact]
        public void An_administrator_holds_every_right_and_another_user_his_own()
        {
            // IsAdmin is set on the current user object, not on a user id.
            TPContext.Current.User.IsAdmin = true;
            Assert.True(functions.IsHasAuth("2", "GL0101", "Add"));
            Assert.True(functions.IsHasHoldFunctionAuth("", "SA0101", "Delete"));
            // Three rows are returned for GL0101 here, against one for the plain user.
            Assert.Equal(3, ServiceFactory.getService<IOperationAuthService>().GetFunctionPrivilegeByMenuCode("GL0101").DataTable.Rows.Count);
            // For the administrator, the filter is " 1=1", with no restriction.
            Assert.Equal(" 1=1", rows.GetRowAuth("2", "240"));
            // User 3 is checked by his own rows even while an administrator is signed in: he holds
            // Add, not Read.
            Assert.False(functions.IsHasHoldFunctionAuth("3", "GL0101", "Read"));
            // User 3 holds person 7 only, so person 8 is refused.
            Assert.False(rows.IsHasRowObjectAuth("3", "PersonDTO", "8"));
        }
    }
}
