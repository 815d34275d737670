/*
 * Tests that call the privilege, ISV-authorisation and enumeration page classes directly
 * in-process, with no web host. The constructor points the data factory at a new temp folder and
 * puts an administrator of account 001 into the current context, which the page methods read.
 * Users runs the user-list page's LoadDataAction with paging parameters, the way its grid asks.
 * Each test seeds tables with SQL, calls page methods, and checks both their answers and the rows
 * they leave.
 */
using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.UIP.EnumControl;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J119-J121: users within the seats, ISV authorisation, custom enumerations, called as the web app calls them.</summary>
    public class PrivilegeTests
    {
        public PrivilegeTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "smpriv-" + Guid.NewGuid().ToString("N")));
            // The context user must be set before a page is built, because page methods read the
            // account, data source and admin flag from it.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, CDKey = "K1" });
        }

        private static Ufida.T.EAP.Data.UFTable Users(int page, int size)
        {
            // Here PageIndex counts from 0: page 0 of size 2 holds codes 01 and 02, and page 1
            // holds the third user.
            var ctx = new Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext { RequestData = new System.Collections.Generic.Dictionary<string, object> { { "PageIndex", page }, { "PageSize", size } } };
            // The action is run by name, as the grid posts it; the data is a UFTable carrying both
            // the rows and the total count.
            return (Ufida.T.EAP.Data.UFTable)new Ufida.T.SM.UIP.Privilege.UserList().RunAjaxAction("LoadDataAction", ctx).ResponseData.Data;
        }

        [Fact]
        public void J119_a_user_is_stopped_listed_and_not_enabled_over_the_bought_seats()
        {
            // Three users in the default session; with one seat over the limit, a stopped user
            // cannot be started again.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_user(id,code,name) values('1','01','demo'),('2','02','li'),('3','03','wang')");
            var page = new Ufida.T.SM.UIP.Privilege.PreviligeControl();
            // The key is data source, user id, account and contact joined by '|', the shape
            // GetDecAllUsers returns; an empty answer means the user was stopped.
            Assert.Equal("", page.StopOrStartAccountUser("acc001|2|001|13800000000", true));
            // Starting the same user again is refused with the seat-limit message.
            Assert.Equal("达到最大用户数，不能再启用用户！", page.StopOrStartAccountUser("acc001|2|001|13800000000", false));
            // The refused start left the user stopped.
            Assert.Equal(1L, DBSessionFactory.getDBSession().findValue("select isStoped from eap_user where id='2'"));
            // A stopped user is still listed: page 0 shows 01 and 02.
            Assert.Equal("01,02", string.Join(",", Users(0, 2).DataTable.Rows.Cast<System.Data.DataRow>().Select(r => r["code"])));
            // Page 1 holds only 03, while the total stays 3 on every page.
            Assert.Equal("03|3", Users(1, 2).DataTable.Rows[0]["code"] + "|" + Users(1, 2).PagePara.TotalCount);
        }

        [Fact]
        public void J119_the_seat_page_lists_the_users_of_every_account_or_of_the_account_asked_for()
        {
            // Two accounts in use, plus account 901 with cState 100, which the lists leave out.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState) values(1,'演示账套','acc001',0),(2,'第二账套','acc002',0),(901,'备用1','res901',100)");
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into eap_user(id,code,name,mobile,isStoped,IsWeb,CloudUserId) values('1','01','demo','13800000001',0,1,'c1'),('2','02','li','',1,1,'c2')");
            DBSessionFactory.getDBSession("acc002").executeNonQuery("insert into eap_user(id,code,name,email,isStoped) values('7','07','wang','w@mail.example',0)");
            var page = new Ufida.T.SM.UIP.Privilege.PreviligeControl();
            // The list items are read by reflection through their userName property, since only
            // object is known here.
            Func<object, string> names = users => string.Join(";", ((System.Collections.IEnumerable)users).Cast<object>().Select(u => (string)u.GetType().GetProperty("userName").GetValue(u)));
            // The last field is the user's mobile, or the name when the mobile is empty (li), or
            // the e-mail (wang), and the third field is the account number without padding.
            Assert.Equal("acc001|1|1|13800000001;acc001|2|1|li;acc002|7|2|w@mail.example", names(page.GetDecAllUsers("", "", false))); // not the reserve account's
            // The second argument limits the list to account 2.
            Assert.Equal("acc002|7|2|w@mail.example", names(page.GetDecAllUsers("", "2", false)));
            // With true, only demo is left: li is stopped. The entry begins with the cloud user id
            // and ends with the name.
            Assert.Equal("c1|acc001|1|1|demo", names(page.GetAllUsers("", "", true))); // bought: a cloud user in use on the web
            // Reserve account 901 is not offered.
            Assert.Equal("[{\"accNum\":\"1\",\"accName\":\"演示账套\"},{\"accNum\":\"2\",\"accName\":\"第二账套\"}]", Newtonsoft.Json.JsonConvert.SerializeObject(page.GetAccountList()));
        }

        [Fact]
        public void The_last_two_managers_of_an_account_are_not_stopped()
        {
            // All three users are in group 5, so each counts toward the same set.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_user(id,code,name,isStoped) values('1','01','demo',0),('2','02','li',0),('3','03','wang',0);" +
                "insert into EAP_UserGroupRelation(userid,groupid) values('1','5'),('2','5'),('3','5')");
            var page = new Ufida.T.SM.UIP.Privilege.PreviligeControl();
            // With three active, stopping wang succeeds, which leaves two.
            Assert.Equal("", page.StopOrStartAccountUser("acc001|3|001|wang", true)); // three managers: one may go
            Assert.Equal("最后一个主管不能停用", page.StopOrStartAccountUser("acc001|2|001|li", true));
            // Only wang (id 3) ended stopped: the refused stop of li changed nothing.
            Assert.Equal("0,0,1", Convert.ToString(DBSessionFactory.getDBSession().findValue("select group_concat(isStoped) from (select isStoped from eap_user order by id)")));
        }

        [Fact]
        public void J120_isv_authorisation_needs_the_users_cloud_organisation()
        {
            // Account 1 has cloud organisation org1, while account 2 has none.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('1','li','pw');" +
                "insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,CloudOrganizationID) values(1,'演示账套','acc001','org1'),(2,'未上云','acc002',null)");
            var isv = new Ufida.T.SM.UIP.ISV.ISVAuthController();
            ILogin login = ServiceFactory.getService<ILogin>();
            // Session s120 is unregistered before each simulated login, so the second login on
            // account 1 replaces the first, on account 2.
            login.UnRegister("s120", "browser");
            login.SimulationLoginByAccNum("li", "pw", "2", "browser", "s120", new DateTime(2026, 12, 13));
            // Signed in to the account with no organisation, saving is refused.
            Assert.Contains("success = 0", isv.SaveAuth(new Lanmeria.TP.EAP.Cloud.Interface.ISVAuthedInfo()).ToString());
            login.UnRegister("s120", "browser");
            login.SimulationLoginByAccNum("li", "pw", "1", "browser", "s120", new DateTime(2026, 12, 13));
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into eap_user(id,name,mobile) values('2','wang','13800000002')");
            // The account's user is found here through the mobile given as User.
            var info = new Lanmeria.TP.EAP.Cloud.Interface.ISVAuthedInfo { User = "13800000002" };
            Assert.Contains("success = 1", isv.SaveAuth(info).ToString());
            // SaveAuth fills OrgId from the account's CloudOrganizationID and UserName from the
            // matched user.
            Assert.Equal("org1|wang", info.OrgId + "|" + info.UserName); // the account's user found by name, mobile or e-mail
        }

        [Fact]
        public void J121_a_custom_enumeration_is_added_then_deleted()
        {
            var page = new EnumListController();
            // An empty id creates a new enumeration titled 颜色.
            Assert.Equal("CommonSaveSuccess", page.SaveEnum("", "", "颜色", 1));
            Assert.NotEqual("CommonSaveSuccess", page.SaveEnum("", "", "颜色", 1)); // the title is taken
            string id = Convert.ToString(DBSessionFactory.getDBSession().findValue("select id from eap_enumdef where title=N'颜色'"));
            // Rows with RowState added and no Id are inserted as new items, with positions 1 and
            // 2.
            Assert.True(page.SubmitData("[{\"Id\":null,\"Code\":\"01\",\"Name\":\"红\",\"Position\":1,\"RowState\":\"added\"},{\"Id\":null,\"Code\":\"02\",\"Name\":\"蓝\",\"Position\":2,\"RowState\":\"added\"}]", id, 20, 1, 0, 0));
            // Items come back in position order, as code and name.
            Assert.Equal("01 红,02 蓝", string.Join(",", page.GetEnumItemList(id, 20, 1, 0, 0, "").Rows.Cast<System.Data.DataRow>().Select(r => r["EnumCode"] + " " + r["Name"])));
            Assert.Equal(2, page.GetEnumItemCount(id));
            Assert.NotEqual("CommonDelSuccess", page.DelEnum(id, "颜色", "")); // an enumeration with items is kept
            // Removing the items directly makes the enumeration deletable.
            DBSessionFactory.getDBSession().executeNonQuery("delete from eap_enum where enumType=@id", new System.Data.SqlClient.SqlParameter("@id", id));
            Assert.Equal("CommonDelSuccess", page.DelEnum(id, "颜色", ""));
            // Item p1 of enumeration 47 is a workflow performer (type 2) on a node whose solution
            // has BizCode SA01, which SM_VoucherType names 销货单; item c1 is referenced by nothing.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_enum(id,enumType,code,name) values('p1','47','01','经理'),('c1','9','01','红');insert into eap_WFPerformer(id,NodeID,PerformerType,PerformerValue) values(1,'n1',2,'p1');" +
                "insert into eap_WFNode(id,SolutionID) values('n1','s1');insert into eap_WFSolution(id,BizCode) values('s1','SA01');insert into SM_VoucherType(id,code,name) values(1,'SA01','销货单')");
            Assert.Contains("【销货单】", page.IsExistedWF("p1")); // a position an approver list uses: 021's WFAuditService.DeletePosition names its voucher type
            // An item that no workflow uses answers null, not an empty string.
            Assert.Null(page.IsExistedWF("c1"));
        }

        // J121: an item's code is checked against the others', an item a stored partner uses is refused deletion and cannot be stopped,
        // a free one is deleted, a row moved between two others takes the place after the first
        [Fact]
        public void J121_an_items_code_is_checked_an_item_in_use_is_kept_a_free_one_deleted_and_a_row_moved()
        {
            var page = new EnumListController();
            // Four items: three extended and one preset (IsExtend 0); partner 1 uses item r as
            // both its partner type and its invoice type.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_enumdef(id,name,title,custom,customUser) values('e1','','颜色',1,1);" +
                "insert into eap_enum(id,enumType,code,name,Position,IsExtend) values('r','e1','01','红',1,1),('b','e1','02','蓝',2,1),('k','e1','03','黑',3,1),('s','e1','04','标准',4,0);" +
                "insert into AA_Partner(id,code,name,idpartnerType,idinvoiceType) values(1,'C01','客户一','r','r')");
            // A new item (empty id) taking b's code 02 is refused.
            Assert.False(page.ValidateEnumItemCode("e1", "", "02"));
            // b may keep its own code.
            Assert.True(page.ValidateEnumItemCode("e1", "b", "02"));
            // The next free code after the highest, 04, is 05.
            Assert.Equal("05", page.GetRepeatItemCodeByEnumId("e1"));
            Assert.Equal(0, page.GetDeleteFlag("标准", "e1")); // preset
            Assert.Equal(1, page.GetDeleteFlag("蓝", "e1"));
            Assert.Equal("该枚举项已被使用，不能删除！", page.CheckEnumItemDelete("r", "颜色"));
            Assert.Equal("", page.CheckEnumItemDelete("b", "颜色"));
            Assert.False(page.IsCanStopEnumItem("r")); // a partner's invoice type
            Assert.True(page.DeleteEnumValue("b", false, "颜色"));
            // After b's deletion the positions left are 1, 3 and 4; page 1 of size 2 answers the
            // first two.
            Assert.Equal(new[] { "1", "3" }, page.GetYinZiEnumIds(1, 2, "e1"));
            // The last two numbers are the positions the moved row lands between; s, at 4, goes
            // after 1, so the order becomes r, s, k.
            Assert.True(page.SubmitData("[{\"Id\":\"s\",\"Code\":\"04\",\"Name\":\"标准\",\"Position\":4,\"RowState\":\"modified\"}]", "e1", 20, 1, 1, 3));
            Assert.Equal("01,04,03", string.Join(",", page.GetAllEnumItemCodeByEnumId("e1")));
        }
    }
}
