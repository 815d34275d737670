/*
 * Makes a wizard account with the Member and Promotion modules, runs the 048 testaccount.sql
 * script on its database, signs in and runs the test-account generator. It then checks the typed
 * store, member type and member that were created, and that setting CustomerClass to 1 marks enum
 * item 2106 as in use. Each instance works in a fresh temp data folder, and Dispose clears the
 * HTTP context and user.
 */
using System;
using System.IO;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.UA
{
    /// <summary>An account the wizard makes with the member and promotion modules, with business rows only (README's 048 testaccount data).</summary>
    public class WizardTestAccountTests : IDisposable
    {
        public WizardTestAccountTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-047w-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J170_J186_the_test_account_makes_a_typed_store_a_member_type_and_a_member_and_CustomerClass_sets_its_item()
        {
            string ds = Wizard.MakeAccount(77, "a77", "pw77", "Member", "Promotion");
            // The script path is taken from the test assembly's base directory, so
            // data/048/testaccount.sql has to sit beside the build output.
            DBSessionFactory.getDBSession(ds).executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/048/testaccount.sql")));
            Wizard.SignIn(77, "a77", "pw77");
            TestAccountDispatcher.Generate();
            Assert.Equal("门店0 专柜", DBSessionFactory.getDBSession(ds).findValue("select s.code || ' ' || e.name from AA_DR_Store s join eap_enum e on e.id=s.StoreType"));
            // The member's type is matched only among non-system member types (IsSystem=0), so a
            // type the wizard made itself cannot satisfy the check.
            Assert.Equal("会员0 会员类型0", DBSessionFactory.getDBSession(ds).findValue("select code || ' ' || (select code from AA_DR_MemberType where id=idmembertype and IsSystem=0) from AA_DR_Member"));
            ServiceFactory.getService<IAccountOptionService>().Update(new AccInformationDTO { Name = "CustomerClass", Value = "1" });
            // The comparison is against 1L because findValue yields this integer column as a long;
            // an int 1 would not be equal.
            Assert.Equal(1L, DBSessionFactory.getDBSession(ds).findValue("select CustomUse from eap_EnumItem where id='2106'"));
        }
    }
}
