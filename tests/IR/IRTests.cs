/*
 * Drives inter-reconciliation end to end on a fresh account. Schemes are saved, stopped and
 * started through the tree-card ajax page; settlement defaults are kept per user and scheme;
 * receipt audits are written back onto callback rows; expense apportionment runs on schedule; and
 * the double list ticks, unticks, generates and searches. Web pages run in-process: SiteRequest
 * fakes a worker request, PlanPage and DoubleListPage set HttpContext.Current around one handler
 * call, and the response text is asserted. Reconciliation loads the fixture and, through Pick,
 * stores scheme S05 in the search plans, so it must come before page or controller calls. The page
 * lock sits in eap_mutex until logOutFunction frees it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.IR.BP;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.IR.Service;
using Ufida.T.IR.UIP;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Xunit;

namespace Ufida.T.Tests.IR
{
    /// <summary>022-024: the reconciliation double list (lists, ticks, generation, searches; data tests/data/022), schemes, settlement defaults, write-back, scheduled expense apportionment, on account data source acc1.</summary>
    public class IRTests
    {
        /// <summary>
        /// The account session opened in the constructor. Fixtures and assertions go through it,
        /// while eap_user, EAP_Account and eap_mutex live in the CALVERIXSystem session.
        /// </summary>
        private readonly DBSession db;

        public IRTests()
        {
            // xUnit builds a new instance for each test, so each test gets its own GUID-named data
            // folder and an empty account.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "ir-" + Guid.NewGuid().ToString("N")));
            // The UserId=7 filters, the lock owner 7 and the u7 maker and confirmer asserted below
            // all come from this user.
            TPContext.Current.SetUser(new UserInfo { UserID = "7", UserName = "u7", PersonName = "P7", AccountNum = "1", DataSource = "acc1", IsLogin = true });
            // Taken after SetUser, with no data source named.
            db = DBSessionFactory.getDBSession();
        }

        internal static DataTable Card(string code)
        {
            DataTable dt = new DataTable();
            // Each column is added untyped, so all values are strings; the row's sixteen values
            // line up with these sixteen names.
            foreach (string c in "id,ts,Code,Name,Memo,SuccessCreateFlag,FromVoucher,TCVoucher,ToVoucher,ReconciliationDimension,ExpenseItem,BillType,TaxRate,SettleStyle,BankAccount,BusiType".Split(',')) dt.Columns.Add(c);
            // The card maps bank statements onto receivable receipts with SettleStyle 3, which the
            // scheme test later finds as a SettleStyle default value.
            dt.Rows.Add("0", "", code, "银行对账生收款", "", "57674", "BankAccountStatement", "ArapReceiveVoucher", "ArapReceiveVoucher", "", "", "", "", "3", "", "15");
            return dt;
        }

        /// <summary>
        /// Both rule grids are present but empty. This is enough for PlanService.save to accept the
        /// card, whereas a context without them is refused.
        /// </summary>
        private static TreeCardRequestContext Grids()
        {
            TreeCardRequestContext ctx = new TreeCardRequestContext();
            ctx.ListTableDic["FromVoucherDetails"] = new ListTable();
            ctx.ListTableDic["ToVoucherDetails"] = new ListTable();
            return ctx;
        }

        /// <summary>A POST of the tree-card page (menu ARAP0601) through the web app's ajaxaction door.</summary>
        internal static string PlanPage(string action, string body)
        {
            StringWriter output = new StringWriter();
            // The body makes SiteRequest a POST to the ajaxaction handler path naming PlanOption,
            // and the query's action picks the operation, such as save or StopAction.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new SiteRequest(output, "action=" + action, "ajaxaction/Ufida.T.IR.UIP.PlanOption,Ufida.T.IR.UIP.ashx", body));
            // HttpContext.Current is static. The finally clears it even when the handler throws,
            // so no later code runs against this request.
            try
            {
                new Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionHandler().ProcessRequest(System.Web.HttpContext.Current);
                // Flushing pushes the buffered response into the StringWriter before its text is
                // read.
                System.Web.HttpContext.Current.Response.Flush();
            }
            finally { System.Web.HttpContext.Current = null; }
            return output.ToString();
        }

        [Fact]
        public void J059_SchemeSavedWithTranslationRuleThenStoppedAndStarted()
        {
            // Newtonsoft serialises the card as an array of row objects, posted with both rule
            // grids as empty objects.
            PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':{},'ToVoucherDetails':{}},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(Card("S01")) + "}");
            // A new scheme starts running, with IsStop "0", and takes its own code as
            // TranslateCode.
            IRReconciliationSchemeDTO saved = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode("S01");
            Assert.Equal("0", saved.IsStop);
            Assert.Equal("S01", saved.TranslateCode);
            Assert.Equal("3", saved.DefaultValueDetails.Find(d => d.TCField == "SettleStyle").TCValue);
            // Each operation names its target by model key and the saved scheme's ID.
            string models = "{'menuCode':'ARAP0601','oprateModels':[{'modelKey':'card1','id':" + saved.ID + "}]}";
            PlanPage("StopAction", models);
            // While the scheme is stopped, a manual run answers with 方案已停用.
            Assert.Contains("方案已停用", PlanPage("ManualAction", models));
            PlanPage("StartAction", models);
            Assert.Equal("0", ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode("S01").IsStop);
            // An action the page does not know is answered with TreeCard_NoAction.
            Assert.Contains("TreeCard_NoAction", PlanPage("Nothing", models));
        }

        // J059, J057: the web sign-in names the user's person (AA_Person of the account), the scheme's maker as the generated receipt's checker
        [Fact]
        public void J059_SchemeMakerIsTheSignedInUsersPerson()
        {
            // User 8 is tied to person 21, and account number 1 to data source acc1, both in the
            // system database; the person row itself goes into the account.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,IdPerson) values('8','ir-maker','pw8',21); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc1')");
            db.executeNonQuery("insert into AA_Person(id,code,name) values(21,'p21','赵')");
            // After signing in through LoginManager, the scheme saved next records the name of the
            // user's person, 赵, as Maker rather than the user name.
            new Ufida.T.SM.Login.UIP.LoginManager().CheckPassword("1", "ir-maker", "pw8", 2026, 12, 13, "", "", "", "", "", "", "", "browser");
            PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':{},'ToVoucherDetails':{}},'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(Card("S06")) + "}");
            Assert.Equal("赵", ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode("S06").Maker);
        }

        [Fact]
        public void J059_SaveWithoutRuleGridsIsRefused()
        {
            // PlanService.save is called directly, with no ListTableDic entries. ThrowsAny accepts
            // any exception type, so only the message is checked.
            Exception ex = Assert.ThrowsAny<Exception>(() => ((PlanService)ServiceFactory.getService<IPlanService>()).save("card1", new TreeCardRequestContext(), Card("S02")));
            Assert.Contains("对账规则", ex.Message);
        }

        [Fact]
        public void J058_SettlementDefaultsReplacedPerUserAndScheme()
        {
            ((PlanService)ServiceFactory.getService<IPlanService>()).save("card1", Grids(), Card("S03"));
            IIRInteReconciliationSettlementInfoSettingService svc = ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>();
            svc.Save(new IRInteReconciliationSettlementInfoSettingDTO { IdSettleStyle = "3", IdBankAccount = "9" }, "S03");
            // A second save for the same scheme and user replaces the first: one row remains for
            // user 7, and it holds settle style 4.
            svc.Save(new IRInteReconciliationSettlementInfoSettingDTO { IdSettleStyle = "4", IdBankAccount = "9" }, "S03");
            Assert.Equal(1, Convert.ToInt32(db.findValue("select count(*) from IR_SettlementInfoSetting where UserId=7")));
            // FindSettleInfo is keyed by the scheme's ID, not its code, and by the user ID as a
            // string.
            IRInteReconciliationSettlementInfoSettingDTO found = svc.FindSettleInfo(ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode("S03").ID.ToString(), "7");
            Assert.Equal("4", found.IdSettleStyle.ToString());
            // A code that matches no scheme makes Save return null instead of throwing.
            Assert.Null(svc.Save(new IRInteReconciliationSettlementInfoSettingDTO(), "NONE"));
        }

        [Fact]
        public void J060_WriteBackOnAuditUnauditDelete()
        {
            // One callback row links statement 11 to receipt 21, and each BP call below is keyed
            // only by the target voucher type and ID.
            db.executeNonQuery("insert into IR_Reconciliation_Callback(SchemeID,FromVoucher,FromVoucherID,ToVoucher,ToVoucherID,produceState) values(1,'BankAccountStatement','11','ArapReceiveVoucher','21',57346)");
            ReconciliationSchemeCallbackBP bp = new ReconciliationSchemeCallbackBP();
            bp.CallbackForAudit("ArapReceiveVoucher", "21");
            // Auditing the receipt sets a confirm status and records the signed-in user's name as
            // Confirmer.
            Assert.Equal("57079|u7", db.findValue("select confirmStatus || '|' || Confirmer from IR_Reconciliation_Callback"));
            bp.CallbackForUnAudit("ArapReceiveVoucher", "21");
            // Unauditing sets confirmStatus back to DBNull, not to an empty string or zero.
            Assert.Equal(DBNull.Value, db.findDataTable("select confirmStatus from IR_Reconciliation_Callback").Rows[0][0]);
            bp.CallbackForDelete("ArapReceiveVoucher", "21");
            // Deleting the receipt removes the callback row itself.
            Assert.Equal(0, Convert.ToInt32(db.findValue("select count(*) from IR_Reconciliation_Callback")));
        }

        [Fact]
        public void J061_ScheduledRunReachesTheStoredProcedureAndRecordsTheFailure()
        {
            // Registers acc1 as account 1 in the system database before the scheduled run.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'demo','acc1')");
            db.executeNonQuery("insert into CPM_ExpenseApportionePlan(id,code,name,disabled,voucherstate,idIsAutoRun,idCycleTypeId,CycleTime) values(1,'P1','daily',0,189,'140','56738','00:00')");
            // P2 differs from P1 only in idIsAutoRun.
            db.executeNonQuery("insert into CPM_ExpenseApportionePlan(id,code,name,disabled,voucherstate,idIsAutoRun,idCycleTypeId,CycleTime) values(2,'P2','manual only',0,189,'141','56738','00:00')");
            new SchedulingAutoCalcelService().run();
            DataTable rows = db.findDataTable("select idPlan,RunningResult,FailureReason,IsManual from CPM_ExpenseApportionePlanRunResult");
            // Only one result row is written, so only one of the two plans is run; that run fails,
            // and its reason mentions Connection.
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("失败", rows.Rows[0]["RunningResult"]);
            Assert.Contains("Connection", rows.Rows[0]["FailureReason"].ToString());
            // After the run the context still names u7, so the scheduler leaves the test's user in
            // place.
            Assert.Equal("u7", TPContext.Current.User.UserName);
        }

        [Fact]
        public void J061_CopartnerOffSkipsTheRun()
        {
            // With Copartner set to '0', RunPlan records nothing, even for a plan shaped like P1
            // above.
            db.executeNonQuery("insert into eap_accInformation(name,value) values('Copartner','0')");
            db.executeNonQuery("insert into CPM_ExpenseApportionePlan(id,code,name,disabled,voucherstate,idIsAutoRun,idCycleTypeId,CycleTime) values(1,'P1','daily',0,189,'140','56738','00:00')");
            new ExpenseApportionePlanBP().RunPlan(DateTime.Now);
            Assert.Equal(0, Convert.ToInt32(db.findValue("select count(*) from CPM_ExpenseApportionePlanRunResult")));
        }
        private IRInteReconciliationDoubleListController Reconciliation()
        {
            // The fixture script runs as one batch on the account session. The tests below expect
            // statements 11, 12 and 13 and receipts 21 and 22 from it.
            db.executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/022/reconciliation.sql")));
            Pick("S05", "", "");
            // The controller gets only the search name; the scheme comes from the plans that Pick
            // stored.
            return new IRInteReconciliationDoubleListController { SearchName = "IR_InteRecoDoubleList" };
        }

        /// <summary>The double list's panel's 确定 (IRInteReconciliationDoubleListSearch.js): the scheme and dates typed become the current plan of each style the double list reads.</summary>
        internal static void Pick(string scheme, string begin, string end)
        {
            // Each style's current plan, fetched for user "", supplies its ID. Item 91101 takes
            // the scheme as its begin value and 91102 the date range, where empty strings leave
            // the bounds open.
            foreach (string style in new[] { "QueryDefault", "Voucher" })
                AjaxSearchHelp.GetSqlWhere4ClientData(System.Xml.Linq.XElement.Parse(AjaxSearchHelp.GetCurrentSearchPlanXml("IR_InteRecoDoubleList", style, "")).Attribute("ID").Value,
                    new List<Ufida.T.EAP.SearchControl.SearchItemValue> { new Ufida.T.EAP.SearchControl.SearchItemValue { itemID = "91101", B = scheme }, new Ufida.T.EAP.SearchControl.SearchItemValue { itemID = "91102", B = begin, E = end } });
        }

        [Fact]
        public void J054_BothListsOfTheScheme()
        {
            // The "data" entry is an array of two DTO lists, statements first and receipts second,
            // each in descending ID order.
            IList<Ufida.T.EAP.Domains.DTO>[] lists = (IList<Ufida.T.EAP.Domains.DTO>[])Reconciliation().RefreshGetDtoDoubleList()["data"];
            Assert.Equal("13,12,11|22,21", string.Join(",", lists[0].Select(d => d.ID)) + "|" + string.Join(",", lists[1].Select(d => d.ID)));
            IRBankFlowOppVoucherDTO statement = (IRBankFlowOppVoucherDTO)lists[0][0];
            // Statement 13 comes first, and its counterparty, direction and currency are read
            // through its reference fields.
            Assert.Equal("30|客户一|2026-12-03|收入|RMB", statement.Amount + "|" + statement.CpAccountName + "|" + statement.DealTime.Value.ToString("yyyy-MM-dd") + "|" + statement.DealDirection.Name + "|" + statement.Currenty.Code);
            IRRecPayAccountVoucherDTO receipt = (IRRecPayAccountVoucherDTO)lists[1][0];
            // Receipt 22 still shows 未勾对, since nothing is ticked yet.
            Assert.Equal("SK-22|50|客户一|未勾对", receipt.VoucherCode + "|" + receipt.HeadTotalAmount + "|" + receipt.Partner.Name + "|" + receipt.CheckState.Name);
            List<Ufida.T.EAP.Domains.DTO> opp, tc;
            // The service fills its two out lists. The first statement, read through dynamic
            // fields, shows amount 100, and two target vouchers come back.
            ServiceFactory.getService<IIRInteReconciliationService>().FindRecoVoucherDtos(out opp, out tc);
            Assert.Equal("100|01", opp[0].GetDynamicFieldValue("Amount") + "|" + ((Ufida.T.EAP.Domains.EnumItem)opp[0].GetDynamicFieldValue("CheckState")).Code);
            Assert.Equal(2, tc.Count);
        }

        /// <summary>BAPView/DoubleList.aspx of the reconciliation on the query's IsFirst: the page as the web app renders it.</summary>
        internal static string DoubleListPage(string isFirst)
        {
            StringWriter output = new StringWriter();
            // With no body, SiteRequest answers GET. The query names the controller type, the
            // search name and IsFirst, which decides whether rows are listed.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new SiteRequest(output, "controller=Ufida.T.IR.UIP.IRInteReconciliationDoubleListController,Ufida.T.IR.UIP&SearchName=IR_InteRecoDoubleList&IsFirst=" + isFirst, "BAPView/DoubleList.aspx"));
            try
            {
                // The page object is made directly and given its app-relative path before it
                // processes the request.
                new Ufida.T.BAP.Web.Voucher.DoubleList.DoubleListView { AppRelativeVirtualPath = "~/BAPView/DoubleList.aspx" }.ProcessRequest(System.Web.HttpContext.Current);
                System.Web.HttpContext.Current.Response.Flush();
            }
            finally { System.Web.HttpContext.Current = null; }
            return output.ToString();
        }

        [Fact]
        public void J054_the_double_list_page_shows_the_toolbar_and_both_lists_of_the_scheme()
        {
            Reconciliation();
            string page = DoubleListPage("No");
            Assert.Contains("<input type=\"button\" id=\"AutoTick\" value=\"AutoTick\" />", page);
            // Grid1 lists statements 11, 12, 13 and Grid2 receipts 21, 22 in ascending order, the
            // reverse of RefreshGetDtoDoubleList. '.' in these patterns does not cross line
            // breaks, so each table's header and rows must sit on one line.
            Assert.Matches("<table id=\"[^\"]*Grid1\">\\s*<tr><th>ID</th>.*<th>Amount</th>.*</tr><tr><td>11</td><td>11</td><td>100</td>.*<tr><td>12</td>.*<tr><td>13</td>", page);
            Assert.Matches("<table id=\"[^\"]*Grid2\">\\s*<tr><th>ID</th>.*</tr><tr><td>21</td>.*<tr><td>22</td>", page);
            // the page's script ticks the rows of both grids and posts the toolbar's actions of their names
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", System.Text.RegularExpressions.Regex.Match(page, "src=\"[^\"]*/(FI/IR/[^\"]*DoubleList.js)\"").Groups[1].Value));
            // The script must make these four join calls for the toolbar's tick and untick
            // actions.
            Assert.Contains("join(\"AutoTick\", true); join(\"HandTick\", false); join(\"HandUnTick\", false, true); join(\"AutoUnTick\", true, true);", script);
            // The double list offers no Save button.
            Assert.DoesNotContain("id=\"Save\"", page);
        }

        private string Pairs()
        {
            // Joins each contrast's statement IDs to its receipt IDs as statement-receipt pairs,
            // sorted and comma-joined, such as 11-21,12-22.
            return db.findValue("select group_concat(p) from (select o.OppVoucherID || '-' || t.TCVoucherID as p from IR_OppTcVoucherContrast_OppVoucherID o join IR_OppTcVoucherContrast_TCVoucherID t on o.idOppTcVoucherContrast = t.idOppTcVoucherContrast order by p)").ToString();
        }

        [Fact]
        public void J055_AutoTickPairsEqualAmountsHandTickKeepsTheRuleUnderThePageLock()
        {
            IRInteReconciliationDoubleListController page = Reconciliation();
            // opening BAPView/DoubleList.aspx builds the controller, which takes the page's lock; leaving the page releases it
            // opened first (IsFirst=Yes) its grids have no rows
            Assert.DoesNotContain("<td>", DoubleListPage("Yes"));
            DBSession system = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            // Rendering with IsFirst=Yes left one lock row: function ARAP06020201, held by user 7.
            Assert.Equal("ARAP06020201|7", system.findValue("select group_concat(FunctionTag || '|' || UserID) from eap_mutex"));
            // Auto tick answers "0" and pairs 11 with 21 and 12 with 22.
            Assert.Equal("0", page.AutoTick("", "")[0]);
            Assert.Equal("11-21,12-22", Pairs());
            // Hand-ticking 13 with 22, a receipt already paired, also answers "0" yet adds no
            // pair.
            Assert.Equal("0", page.HandTick("13_NoDetail", "22_NoDetail")[0]);
            Assert.Equal("11-21,12-22", Pairs());
            page.logOutFunction();
            // logOutFunction deletes the lock, and the count comes back as a long.
            Assert.Equal(0L, system.findValue("select count(*) from eap_mutex"));
        }

        [Fact]
        public void J055_the_page_frees_its_function_before_it_opens_again_and_when_left_so_its_holder_opens_it_again_under_a_rule_that_it_excludes_itself()
        {
            Reconciliation();
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc1')");
            // Resetting the cached rules of acc1 here and in the finally keeps this test's
            // self-excluding rule away from other tests.
            Ufida.T.EAP.Mutex.BE.MutexContentCacheManager.ResetCache("acc1");
            bool added;
            // A rule whose FunctionTag and MutexFunction are the same makes the double list
            // exclude itself.
            ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>().AddMutex(new Ufida.T.EAP.Mutex.DTO.EAP_MutexContentDTO { FunctionTag = "ARAP06020201", MutexFunction = "ARAP06020201", MutexType = 1 }, out added);
            try
            {
                DoubleListPage("Yes");
                Assert.IsType<Ufida.T.EAP.ErrorInfo.MutexException>(Assert.Throws<System.Web.HttpUnhandledException>(() => DoubleListPage("Yes")).InnerException);   // his own opening counts: not freed, the page is refused to him
                // the page's script frees the function (the AjaxPro method it posts) before it opens the page again, and when the page is left
                string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "FI", "IR", "IRInteReconciliation", "JS", "IRInteReconciliationDoubleList.js"));
                Assert.Contains("free(true); location.reload();", script);
                Assert.Contains("window.addEventListener(\"pagehide\", function () { free(false); });", script);
                // The AjaxPro URL in the script yields the controller's type name, and its
                // X-AjaxPro-Method header the method name.
                System.Text.RegularExpressions.Match free = System.Text.RegularExpressions.Regex.Match(script, "\"/ajaxpro/([^\"]*)\\.ashx\", headers = \\{ \"X-AjaxPro-Method\": \"(\\w+)\" \\}");
                Type controller = Type.GetType(free.Groups[1].Value, true);
                // Type.GetType with true throws if the name does not resolve; the method is then
                // invoked with no arguments on a fresh controller.
                controller.GetMethod(free.Groups[2].Value).Invoke(Activator.CreateInstance(controller), null);
                Assert.Contains("id=\"AutoTick\"", DoubleListPage("Yes"));
            }
            finally { Ufida.T.EAP.Mutex.BE.MutexContentCacheManager.ResetCache("acc1"); }
        }

        [Fact]
        public void J056_UnTickRemovesTheSelectedMatch()
        {
            IRInteReconciliationDoubleListController page = Reconciliation();
            page.AutoTick("", "");
            // UnTick on S05 for statement 11 removes only its pair, leaving 12-22.
            Assert.Equal("0", page.UnTick("S05", "11_NoDetail", "")[0]);
            Assert.Equal("12-22", Pairs());
            // With a pair undone, the page still offers the HandUnTick button.
            Assert.Contains("<input type=\"button\" id=\"HandUnTick\" value=\"HandUnTick\" />", DoubleListPage("No"));
            // Hand-ticking 11 with 21 again restores both pairs.
            Assert.Equal("0", page.HandTick("11_NoDetail", "21_NoDetail")[0]);
            Assert.Equal("11-21,12-22", Pairs());
        }

        // J057, J058: the double list's default settle style is the one of the bank setting BEI06 (none without it); the card's setting holds its settle style and bank account
        [Fact]
        public void J057_J058_DefaultSettleStyleAndTheCardsBankAccountFromTheArchives()
        {
            IRInteReconciliationDoubleListController page = Reconciliation();
            // With no settlement setting, the dictionary is empty.
            Assert.Empty(page.GetDefaultSettleStyle());
            db.executeNonQuery("insert into IR_SettlementInfoSetting(id,code,SchemeID,UserId,idSettleStyle,idBankAccount) values(9,'BEI06',5,7,'3','1')");
            // The dictionary is keyed "100", and its entry carries settle style 3's id, code and
            // name from the archives.
            IRInteReconciliationDoubleListController.AAStruct style = page.GetDefaultSettleStyle()["100"];
            Assert.Equal("3|03|电汇", style.id + "|" + style.code + "|" + style.name);
            // The same setting, read back by scheme 5 and user 7, names bank account 1 as 基本户.
            Assert.Equal("基本户", ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>().FindSettleInfo("5", "7").BankAccount.Name);
        }

        [Fact]
        public void J057_GenerationMakesAReceiptPerStatementOfAKnownPartnerAccount()
        {
            IRInteReconciliationDoubleListController page = Reconciliation();
            page.AutoTick("", "");
            // Statement 13 gets an account number that no partner holds.
            db.executeNonQuery("update BEI_BankAccountStatement set cpAccountNo='6333' where id=13");
            // A temp folder holding a copy of the BP assembly, named Ufida.T.IR.BP.dll, is given
            // as TPLUS_ServerPath for the generation below; the variable is cleared after it.
            string server = Path.Combine(Path.GetTempPath(), "ir-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(server);
            File.Copy(typeof(CreateVoucherBase).Assembly.Location, server + "\\Ufida.T.IR.BP.dll");
            Environment.SetEnvironmentVariable("TPLUS_ServerPath", server);
            // the scheme's translation as the tree-card page saves it: the statement's amount onto the receipt's settle line
            string rule = "{'columns':[{'fieldName':'FromField'},{'fieldName':'FromName'},{'fieldName':'FromNewName'},{'fieldName':'IsFormula'},{'fieldName':'Formula'},{'fieldName':'FormulaEditing'},{'fieldName':'TCField'},{'fieldName':'TCName'},{'fieldName':'TCNewName'},{'fieldName':'TCIsFormula'},{'fieldName':'TCFormula'},{'fieldName':'TCFormulaEditing'},{'fieldName':'IsAmount'},{'fieldName':'IsChecked'},{'fieldName':'Direction'}]," +
                "'dataArry':[['Amount','金额','金额','False','','','{0}','原币金额','原币金额','False','','','True','True','True']]}";
            // The placeholder becomes OrigAmount in the statement grid and
            // ArapMultiSettleDetails.OrigAmount in the receipt grid, so one rule row serves both
            // sides.
            Assert.DoesNotContain("error", PlanPage("save", "{'menuCode':'ARAP0601','mdlCode':'card1','ListTableDic':{'FromVoucherDetails':" + rule.Replace("{0}", "OrigAmount") + ",'ToVoucherDetails':" + rule.Replace("{0}", "ArapMultiSettleDetails.OrigAmount") + "}," +
                "'data':" + Newtonsoft.Json.JsonConvert.SerializeObject(Card("S06")) + "}"));
            Pick("S06", "", "");   // the double list on scheme S06
            ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>().Save(new IRInteReconciliationSettlementInfoSettingDTO { IdSettleStyle = "3", IdBankAccount = "1" }, "S06");
            // Statements 11 and 13 are sent, each entry a statement ID and 3 after a comma; one
            // succeeds and one fails.
            Dictionary<string, int> result = page.BatchGenVoucher("S06", new[] { "11,3", "13,3" });
            Environment.SetEnvironmentVariable("TPLUS_ServerPath", null);
            Assert.Equal("1|1", result["Success"] + "|" + result["Fail"]);
            // 11's account 6222 is partner 1's (AA_PartnerBankInfo): a receipt of hers of 100 (its settle line's), numbered by ARAP01, made by u7, not audited (181), and the statement's link to it; no partner holds 6333
            Assert.Equal("1|1|1.0|100.0|100.0|ARAP01-0001|11|u7|181", db.findValue("select idpartner || '|' || idcurrency || '|' || exchangeRate || '|' || origAmount || '|' || amount || '|' || code || '|' || beiVoucherID || '|' || maker || '|' || voucherstate from ARAP_ReceivePayment where id=23"));
            // The callback table links statement 11 to the generated receipt 23, with producer 7.
            Assert.Equal("11|23|7", db.findValue("select FromVoucherID || '|' || ToVoucherID || '|' || producerId from IR_Reconciliation_Callback"));
            // The batch log named for u7 records BEI_CreateVoucher_00003 from this run.
            Assert.Contains("BEI_CreateVoucher_00003", File.ReadAllText(Path.Combine(Ufida.T.Platform.Settings.LogFolder, "BatchVoucher_u7_4.log")));
            db.executeNonQuery("update IR_Reconciliation_Scheme set TranslateCode = null");
            // With TranslateCode cleared, generation refuses the whole batch by throwing a
            // BusinessException instead of counting failures.
            Assert.Equal("IR_CreateVoucher_00009", Assert.Throws<Ufida.T.EAP.ErrorInfo.BusinessException>(() => page.BatchGenVoucher("S06", new[] { "11,3" })).ErrorCode);
        }

        [Fact]
        public void J062_UnTickSearchPageTakesTheStatementDatesForTradeAndTickDates()
        {
            Reconciliation();
            // the double list's quick query (its statement dates) as the user keeps it
            AjaxSearchHelp.GetSqlWhere4ClientData("91204", new List<Ufida.T.EAP.SearchControl.SearchItemValue> { new Ufida.T.EAP.SearchControl.SearchItemValue { itemID = "91103", B = "2026-12-01", E = "2026-12-31" } });
            StringWriter html = new StringWriter();
            // The GET uses SiteRequest's default page, the voucher search page, for IR_UnTick.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new SiteRequest(html, "controller=Ufida.T.IR.UIP.IRUnTickSearchController,Ufida.T.IR.UIP&SearchName=IR_UnTick"));
            new Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchView { AppRelativeVirtualPath = "~/BAPView/VoucherSearch.aspx" }.ProcessRequest(System.Web.HttpContext.Current);
            System.Web.HttpContext.Current.Response.Flush();
            System.Web.HttpContext.Current = null;
            // Both the begin and the end date appear twice, for trade dates and for tick dates,
            // giving four matching value attributes.
            Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(html.ToString(), "value=\"2026-12-(01|31)\"").Count);
        }

        [Fact]
        public void J062_the_double_list_from_its_menu_leads_to_its_panel_whose_OK_keeps_the_plan_typed_frees_the_lock_and_lists_its_rows()
        {
            Reconciliation();
            string js = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "FI", "IR", "IRInteReconciliation", "JS");
            // opened from its menu (IsFirst=Yes) the double list takes its lock and its script leads to the search panel: the panel spc with its controller's script
            Assert.DoesNotContain("<td>", DoubleListPage("Yes"));
            // The regex takes the page path and query from the script's location.replace after
            // IsFirst=Yes, so the panel rendered here is the one the script leads to.
            System.Text.RegularExpressions.Match to = System.Text.RegularExpressions.Regex.Match(File.ReadAllText(Path.Combine(js, "IRInteReconciliationDoubleList.js")), "IsFirst=Yes.*location.replace\\(base \\+ \"/([^\"?]*)\\?([^\"]*)\"");
            StringWriter panel = new StringWriter();
            System.Web.HttpContext.Current = new System.Web.HttpContext(new SiteRequest(panel, to.Groups[2].Value, to.Groups[1].Value));
            new Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchView { AppRelativeVirtualPath = "~/" + to.Groups[1].Value }.ProcessRequest(System.Web.HttpContext.Current);
            System.Web.HttpContext.Current.Response.Flush();
            System.Web.HttpContext.Current = null;
            // The panel shows plan 91201 of IR_InteRecoDoubleList.
            Assert.Contains("<div id=\"spc\" class=\"SearchPlanControl\" SearchName=\"IR_InteRecoDoubleList\" PlanId=\"91201\"", panel.ToString());
            Assert.Contains("src=\"/tplus/FI/IR/IRInteReconciliation/JS/IRInteReconciliationDoubleListSearch.js\"", panel.ToString());
            // its 确定 keeps what is typed as the plan of each style the double list reads (AjaxSearchHelp.GetSqlWhere4ClientData), frees the lock (the controller's logOutFunction)
            // and opens the double list again (IsFirst=No): the scheme emptied lists nothing, S05 its rows
            string script = File.ReadAllText(Path.Combine(js, "IRInteReconciliationDoubleListSearch.js"));
            // The two style names come from the array before .some in the script, so the loop
            // writes the same styles the panel does.
            string[] styles = System.Text.RegularExpressions.Regex.Match(script, "\\[\"(\\w+)\", \"(\\w+)\"\\]\\.some").Groups.Cast<System.Text.RegularExpressions.Group>().Skip(1).Select(g => g.Value).ToArray();
            Assert.Contains("\"logOutFunction\"", script);
            Assert.Contains("DoubleList.aspx?controller=Ufida.T.IR.UIP.IRInteReconciliationDoubleListController,Ufida.T.IR.UIP&SearchName=IR_InteRecoDoubleList&IsFirst=No", script);
            // the scheme emptied lists nothing, S05 its rows, S05 with the dates 12-02..03 typed statements 12, 13 and receipt 22
            foreach (string typed in new[] { ",,", "S05,,", "S05,2026-12-02,2026-12-03" })
            {
                // Each input is scheme, begin and end; ",," splits into three empty strings.
                string[] v = typed.Split(',');
                string scheme = v[0];
                foreach (string style in styles)
                    AjaxSearchHelp.GetSqlWhere4ClientData(System.Xml.Linq.XElement.Parse(AjaxSearchHelp.GetCurrentSearchPlanXml("IR_InteRecoDoubleList", style, "")).Attribute("ID").Value,
                        new List<Ufida.T.EAP.SearchControl.SearchItemValue> { new Ufida.T.EAP.SearchControl.SearchItemValue { itemID = "91101", B = scheme }, new Ufida.T.EAP.SearchControl.SearchItemValue { itemID = "91102", B = v[1], E = v[2] } });
                // the double list's script reads the scheme of its untickings from that plan (GetCurrentSearchPlanXml with UserID "")
                Assert.Contains("FieldName=\"IRReconciliationSchemeDTO.Code\" BeginValue=\"" + scheme + "\"", AjaxSearchHelp.GetCurrentSearchPlanXml("IR_InteRecoDoubleList", "Voucher", ""));
                // Freeing through the search panel's controller empties eap_mutex, so the next
                // render does not meet the lock taken at IsFirst=Yes.
                new IRInteReconciliationDoubleListSearchController().logOutFunction();
                Assert.Equal(0L, DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").findValue("select count(*) from eap_mutex"));
                // IDs come from each row's first cell, Grid1 then Grid2. No scheme lists nothing,
                // S05 alone lists all five, and S05 with both dates narrows to statements 12 and
                // 13 and receipt 22.
                Assert.Equal(scheme == "" ? "" : v[1] == "" ? "11,12,13,21,22" : "12,13,22", string.Join(",", System.Text.RegularExpressions.Regex.Matches(DoubleListPage("No"), "<tr><td>(\\d+)</td>").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value)));
            }
        }

        /// <summary>
        /// An in-process ASP.NET request on the app path /tplus, with the temp folder as its
        /// physical root; a body turns it into a POST to the given page.
        /// </summary>
        internal class SiteRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            private readonly string page;
            private readonly byte[] body;

            public SiteRequest(TextWriter output, string query, string page = "BAPView/VoucherSearch.aspx", string body = null) : base("/tplus", Path.GetTempPath(), page, query, output)
            {
                this.page = page;
                this.body = body == null ? null : System.Text.Encoding.UTF8.GetBytes(body);
            }

            /// <summary>
            /// Every virtual path maps to the temp folder.
            /// </summary>
            public override string MapPath(string path) { return Path.GetTempPath(); }

            /// <summary>
            /// For a POST the file path is the page itself under /tplus and the path info is empty;
            /// a GET keeps the base values.
            /// </summary>
            public override string GetFilePath() { return body == null ? base.GetFilePath() : "/tplus/" + page; }

            public override string GetPathInfo() { return body == null ? base.GetPathInfo() : ""; }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }

            public override byte[] GetPreloadedEntityBody() { return body; }

            /// <summary>
            /// The whole body is preloaded, so the runtime reads nothing more from the request.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            /// <summary>
            /// Content-Length is the body's byte count: "类别" is two characters but six UTF-8 bytes.
            /// </summary>
            public override string GetKnownRequestHeader(int index) { return body != null && index == HeaderContentLength ? body.Length.ToString() : base.GetKnownRequestHeader(index); }
        }
    }
}
