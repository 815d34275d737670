using System;
using System.Data;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.UIP.TaskManage;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>Issue 178 (J014) on wizard-made accounts 79 and 80: the task page's 下一页 lists the next accounts' tasks as 上一页 does.</summary>
    public class WizardTaskNextPageTests
    {
        public WizardTaskNextPageTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "issue178-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void J014_the_task_pages_next_page_lists_the_tasks_of_the_following_account()
        {
            Wizard.MakeAccount(79, "a79", "pw79", "GL");
            Wizard.MakeAccount(80, "a80", "pw80", "GL");
            IMutex mutex = ServiceFactory.getService<IMutex>();
            Wizard.SignIn(80, "a80", "pw80");
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            Wizard.SignIn(79, "a79", "pw79");
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t2", "GL0101");
            Wizard.SignIn(80, "a80", "pw80");
            mutex.RegisterFunction("GL/Report.aspx?taskid=t3", "GL0201");
            int id79 = Convert.ToInt32(DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select id from eap_mutex where Acaa_Num=79"));
            // 下一页 after account 79's task (its id the page's lastId) goes on with account 80's tasks, newest first
            var ctx = new TaskManageController().RunAjaxAction("NextPageAction", new AjaxActionContext { RequestData = { { "Account", "79" }, { "Action", "nextpage" }, { "lastId", id79 }, { "pageSize", 10 } } });
            Assert.Equal("000080 GL/Report.aspx?taskid=t3;000080 GL/Voucher.aspx?taskid=t1",
                string.Join(";", ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).DataTable.Rows.Cast<DataRow>().Select(r => r["cacc_Num"] + " " + r["Url"])));
        }
    }
}
