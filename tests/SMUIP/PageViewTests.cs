/*
 * Integration tests that serve system-management pages from an in-process web host and check both
 * the HTML each page renders and the AjaxPro calls its scripts make. The constructor builds a
 * fresh data folder, seeds the system database with an administrator and one account, starts the
 * host over a site folder and signs in, so every request in a test carries that session. Open
 * copies a page from the source web folder into the site and requests it. Proxy fetches the
 * generated client proxy of a type, and Ajax posts one of its methods. Some tests also read the
 * account database afterwards to prove that a call changed rows.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J106, J107, J111, J116, J117, J121, J126, J127: 037's pages of web/SM, opened by the web app's host in this process, the administrator of account 7956 signed in;
    /// the page classes' screens call their methods through the AjaxPro proxy the page includes (posted here as the proxy posts them).</summary>
    public class PageViewTests
    {
        /// <summary>
        /// Folder the host serves; a page exists there only after Open has copied it, so a page
        /// requested without Open is not found.
        /// </summary>
        private readonly string site;
        /// <summary>
        /// Running host; every request goes through its Send and carries the session the
        /// constructor's login left behind.
        /// </summary>
        private readonly WebSessionTests.Site web;
        /// <summary>
        /// Session on data source acc7956, the DsName the system row gives account 7956; tests seed
        /// page data through it.
        /// </summary>
        private readonly DBSession acc;

        public PageViewTests()
        {
            // A new GUID per instance gives each test its own databases and site, because xUnit
            // constructs the class once per test.
            string dir = Path.Combine(Path.GetTempPath(), "smpages-" + Guid.NewGuid().ToString("N"));
            site = Path.Combine(dir, "site");
            // Called before any session is taken so the system and account sessions below are
            // opened under dir.
            DBSessionFactory.UseDataFolder(dir);
            // The user row supplies the login below (admin with password pwA), and the account row
            // maps number 7956 to the data source the next line opens.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956')");
            acc = DBSessionFactory.getDBSession("acc7956");
            // The host is given both the site folder, for pages, and dir, for data, so page code
            // sees the same databases as the test.
            web = WebSessionTests.Site.Start(site, dir);
            // The answer is discarded; what matters is the signed-in session it leaves in the host
            // for all later requests.
            web.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=7956&date=2026-12-13");
        }

        private string Open(string page)
        {
            // File.Copy does not create directories, so the page's subfolder is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
            // File.Copy without an overwrite argument throws if the page is already in the site,
            // so each page can go through Open only once per test; later requests for it use
            // web.Send directly.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", page), Path.Combine(site, page));
            return web.Send(page);
        }

        /// <summary>The client proxy of a type of 037, as the handler serves it.</summary>
        private string Proxy(string type)
        {
            // A GET of the type's ajaxpro URL returns the JavaScript proxy text, which tests
            // search for namespace objects and method signatures.
            return web.Send("ajaxpro/" + type + ",Ufida.T.SM.UIP.ashx");
        }

        private string Ajax(string type, string method, string args)
        {
            // Same URL as Proxy, but args go as the JSON body and the method is named separately;
            // the answer is the raw JSON, so a string result keeps its quotes.
            return web.Send("ajaxpro/" + type + ",Ufida.T.SM.UIP.ashx", args, ajaxMethod: method);
        }

        [Fact]
        public void J121_the_enumeration_page_shows_its_grid_columns_its_toolbars_the_page_size_last_chosen_and_its_tree_whose_node_fills_the_grid()
        {
            // One custom enumeration e1 with a single extended item i1, enough for both the tree
            // and the grid.
            acc.executeNonQuery("insert into eap_enumdef(id,name,title,custom,customUser) values('e1','','品牌',1,1);insert into eap_enum(id,enumType,code,name,Position,CustomUse,IsExtend,IsDeleted) values('i1','e1','01','甲',1,1,1,0)");
            Directory.CreateDirectory(Path.Combine(site, "SM", "PublicFile"));
            File.WriteAllText(Path.Combine(site, "SM", "PublicFile", "Pager.html"), "<select><option>100</option></select>"); // the page's own pager (not in the repo)
            // This call runs before the page is opened and sets a page size of 30; the page then
            // shows 30 in its pager rather than the 100 written into Pager.html, which proves it
            // remembers the last size chosen.
            web.Send("ajaxpro/Ufida.T.SM.UIP.EnumControl.EnumListController,Ufida.T.SM.UIP.ashx", "{\"enumId\":\"e1\",\"pageSize\":30,\"pageNumb\":1,\"beginId\":0,\"flag\":0,\"filterValue\":\"\"}", ajaxMethod: "GetEnumItemList");
            string page = Open("SM/EnumControl/V_EnumList.aspx");
            // Checked first so that a page which failed to build is not mistaken for a markup
            // difference in the assertions that follow.
            Assert.DoesNotContain("系统未知异常", page);
            Assert.Contains("<tr><th>Voucher8078</th><th>Voucher8021</th><th>Voucher8206</th><th>Voucher8079</th><th>Voucher8205</th></tr>", page); // code, value, default, used, remark
            Assert.Contains("$T.Bap.UI.Toolbar.Create('toolbarContainer','Radtoolbar_Click_Handler',[{\"Id\":\"AddRow\",\"Text\":\"增行\",\"ShortKey\":\"N\",\"Enable\":true", page);
            Assert.Contains("'imageToolbarContainer','Radtoolbar_Click_Handler','../../BAPView/style/Ufida/images/toolbar.png',[{\"Text\":\"CommonNewAdd\",\"CommandName\":\"rpNewAdd\"", page);
            Assert.Contains("<span id=\"divPager\"><select><option>30</option></select></span>", page);
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.EnumControl.EnumListController,Ufida.T.SM.UIP.ashx\"", page);
            // The inline script fills the tree on load and, as the next assertions show, calls
            // EnumPage's LoadTreeNodes and GetEnumItemList through the proxy included above.
            Assert.Contains("window.onload = function () { el(\"tree\").innerHTML = tree(\"root\");", page); // the tree of LoadTreeNodes, a node's click: items(its id)
            Assert.Contains("var r = EnumPage.LoadTreeNodes(value)", page);
            Assert.Contains("r = EnumPage.GetEnumItemList(enumId, size(), 1, 0, 0, \"\")", page);
            Assert.Contains("<script type=\"text/javascript\" src=\"/tplus/v/s/CommonJS.js?t=", page); // the toolbars' creators; their commands run the page's methods:
            Assert.Contains("function Radtoolbar_Click_Handler(command) {", page);
            // For the value UserEnum, the custom enumeration comes back as a node whose value is
            // its id followed by '#'.
            Assert.Contains("\"Value\":\"e1#\",\"Text\":\"品牌\"", Ajax("Ufida.T.SM.UIP.EnumControl.EnumListController", "LoadTreeNodes", "{\"value\":\"UserEnum\"}"));
            // Posted with the same arguments the page's script uses (page 1, size 30, no filter),
            // it returns item i1.
            Assert.Contains("{\"ID\":\"i1\",\"EnumCode\":\"01\",\"Name\":\"甲\"", Ajax("Ufida.T.SM.UIP.EnumControl.EnumListController", "GetEnumItemList", "{\"enumId\":\"e1\",\"pageSize\":30,\"pageNumb\":1,\"beginId\":0,\"flag\":0,\"filterValue\":\"\"}"));
        }

        [Fact]
        public void J111_the_option_page_shows_each_option_as_kept_the_hidden_ones_and_those_that_cannot_be_changed_now()
        {
            // Sets several options on, makes Retail and Member module options, adds
            // PriceOpportunity with value 2, shows IsEInvoice while hiding DetaileMerge, and adds
            // a run-shop record.
            acc.executeNonQuery("update eap_accInformation set value='1' where name in ('Stock','PS','StdIERP','UseRunShop');update eap_accInformation set OptionType=1 where name in ('Retail','Member');insert into eap_accInformation(name,value,SysID,OptionType) values('PriceOpportunity','2','SM',0);" +
                "update eap_accInformation set value='1' where name='IsMultiMarketing';insert into eap_accInformation(name,value,SysID,OptionType,isvisible) values('IsEInvoice','0','SM',0,1),('DetaileMerge','1','SM',0,0);insert into DI_RunShopRecord default values");
            string page = Open("SM/AccountOption/MainOption.aspx");
            // An option whose value is 1 is rendered checked.
            Assert.Contains("name=\"chkIsMultiMarketing\" checked=\"checked\"", page);
            // IsEInvoice, at 0, has id= directly after its name, meaning no checked attribute.
            Assert.Contains("name=\"chkIsEInvoice\" id=", page);
            // _VisibleHidden lists each hidden option followed by ';'; DetaileMerge, inserted with
            // isvisible 0, is in it and the visible IsMultiMarketing is not.
            Assert.Contains("DetaileMerge;", Regex.Match(page, "id=\"_VisibleHidden\" name=\"_VisibleHidden\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.DoesNotContain("IsMultiMarketing;", Regex.Match(page, "id=\"_VisibleHidden\" name=\"_VisibleHidden\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("id=\"_EnableHidden\" name=\"_EnableHidden\" value=\"chkUseRunShop;\"", page); // 048's validator: production lines are in use
            // A non-check option is rendered as name|value.
            Assert.Contains("value=\"PriceOpportunity|2\"", page);
        }

        [Fact]
        public void J117_the_print_control_page_lists_each_voucher_types_print_settings()
        {
            // Two voucher types of the same module: one controlled with a password and three
            // copies, the other uncontrolled with no password.
            acc.executeNonQuery("insert into eap_PrintControl(id,voucherInfoid,voucherInfoName,title,iscontrol,Password,maxPrintNum,supMenuName,PrintOccasion) values" +
                "('1','v1','销货单','销货单打印',1,'pw',3,'销售管理','0'),('2','v2','销售订单','销售订单打印',0,'',0,'销售管理','1')");
            string page = Open("SM/PrintSetting/PrintSetting.aspx");
            Assert.Contains("<th>Voucher8095</th><th>Voucher8138</th><th>Voucher8139</th>", page); // title, repeated printing controlled, most copies
            // A module repeated from the row above is left blank, a password is masked as ******,
            // and the uncontrolled row shows False with its copy count and password cells empty;
            // PrintOccasion is shown as stored.
            Assert.Contains("<tr data-id=\"1\"><td>销售管理</td><td>销货单打印</td><td>True</td><td>3</td><td>******</td><td>******</td><td>0</td><td></td></tr><tr data-id=\"2\"><td></td><td>销售订单打印</td><td>False</td><td></td><td></td><td></td><td>1</td><td></td></tr>", page);
        }

        [Fact]
        public void J116_the_inbox_screen_includes_its_proxy_and_script_whose_read_and_delete_change_the_users_box()
        {
            // One message delivered twice to user 9, the signed-in administrator, as box rows b1
            // and b2, both unread and not deleted.
            acc.executeNonQuery("insert into PLT_Message(id,Subject,Category,Priority,SendTime) values('m1','盘点通知','系统消息',0,'2026-12-13 09:00:00');" +
                "insert into PLT_MessageBox(id,idMessage,UserId,isUnread,isDelete,direction) values('b1','m1','9',1,0,1),('b2','m1','9',1,0,1)");
            // Open is needed only to copy the template into the site; its own answer, without a
            // controller, is ignored.
            Open("BAPView/Template.aspx");
            string page = web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.InternalMessageListController,Ufida.T.SM.UIP&MenuCode=SYS2525");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.InternalMessageListController,Ufida.T.SM.UIP.ashx\"", page); // the template view registers a controller with [AjaxMethod]s
            Assert.Contains("src=\"/tplus/SM/MessageCenter/Js/InternalMessageList.js\"", page);
            // The script is read from the source web folder, because only the page was copied into
            // the site.
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "SM", "MessageCenter", "Js", "InternalMessageList.js"));
            Assert.Contains("<tr data-id=\"b1\"><td>b1</td><td>m1</td>", page); // the grid's row: its idInBox, then its MessageId, which the script's ticks post
            Assert.Contains("done(ctl.ReadMessages(ids.join(\";\")))", script);
            Assert.Contains("Delete: function (idInBox, messageid, direction)", Proxy("Ufida.T.SM.UIP.InternalMessageListController"));
            // Both ids are joined with ';' as the script joins them, so a single call marks both
            // rows read.
            Ajax("Ufida.T.SM.UIP.InternalMessageListController", "ReadMessages", "{\"idInBoxs\":\"b1;b2\"}");
            Ajax("Ufida.T.SM.UIP.InternalMessageListController", "Delete", "{\"idInBox\":\"b2\",\"messageid\":\"m1\",\"direction\":1}");
            // The read cleared isUnread on both rows, and the delete flagged b2 only: b1|0|0,
            // b2|0|1.
            Assert.Equal("b1|0|0,b2|0|1", acc.findValue("select group_concat(id||'|'||isUnread||'|'||isDelete) from PLT_MessageBox"));
        }

        [Fact]
        public void J117_the_print_centre_includes_its_proxy_and_previews_the_report_of_the_type_chosen()
        {
            // A non-leaf type 1 with leaf child 2, and a solution under type 2 whose ObjectName
            // the preview URL must carry.
            acc.executeNonQuery("insert into SM_PrintSolutionType(id,code,name,IsLeaf,IdParent) values('1','01','财务报表',0,''),('2','0101','总账',1,'1');" +
                "insert into SM_PrintSolution(id,code,name,ObjectName,IdQuerySolution,PrintSolutionType,idPrintSolutionType) values('11','P01','总账方案','GL_GeneralLedger','1',2,'1567')");
            string page = Open("SM/PrintCenter/PrintCenter.aspx");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.PrintCenter.PrintCenterController,Ufida.T.SM.UIP.ashx\"", page);
            Assert.Contains("<input type=\"button\" id=\"btnPreview\" value=\"预览\" disabled=\"disabled\" onclick=\"ReadySqlWhere(2)\" />", page); // enabled by the condition page in its frame
            Assert.Contains("src=\"/tplus/SM/PrintCenter/js/PrintCenter.js\"", page);
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "SM", "PrintCenter", "js", "PrintCenter.js"));
            Assert.Contains("el(\"searchFrame\").src = url.value + encodeURIComponent(id);", script);
            Assert.Contains("BtnPrintOrPrintViewEvent: function (printSolutionTypeId, reportUrl, operationType)", Proxy("Ufida.T.SM.UIP.PrintCenter.PrintCenterController"));
            string type = "Ufida.T.SM.UIP.PrintCenter.PrintCenterController";
            // Asking for node 1's children returns leaf 2.
            Assert.Contains("\"Value\":\"2\",\"Text\":\"总账\",\"IsLeaf\":true", Ajax(type, "GetPrinttypeList", "{\"nodeId\":\"1\"}"));
            // The answer is a JSON string that itself contains JSON, so it is deserialized to a
            // string and then parsed; its value field is the report URL.
            string src = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Ajax(type, "GetReportIframeSrcById", "{\"printSolutionTypeId\":\"2\"}")))["value"].ToString();
            // operationType 2 is what the preview button passes to ReadySqlWhere; the answer is a
            // window.open script and not a URL.
            string preview = Newtonsoft.Json.JsonConvert.DeserializeObject<string>(Ajax(type, "BtnPrintOrPrintViewEvent", Newtonsoft.Json.JsonConvert.SerializeObject(new { printSolutionTypeId = "2", reportUrl = src, operationType = 2 })));
            Assert.StartsWith("window.open('CommonPage/Print/ReportPrint.aspx?printType=report&status=printpreview&reportName=GL_GeneralLedger&", preview);
            // The 14 characters of "taskSessionID=" are skipped to get the id from src; Substring
            // takes the rest of src, so this matches only when the id is src's last parameter.
            Assert.Contains("&taskSessionID=" + src.Substring(src.IndexOf("taskSessionID=") + 14) + "&", preview);
            // leaving the page (its pagehide): ClearCurrentSession and LogoutMutex posted as keepalive fetches (a closing page does not cancel them), as the
            // double list's leave call; posted so, the print session is cleared and the lock GL9201 the print took freed
            Match leave = Regex.Match(script, "window.onpagehide = function \\(\\) \\{\\s*var path = [^;]*\"/(ajaxpro/[^\"]*)\";\\s*\\[\"(\\w+)\", \"(\\w+)\"\\]\\.forEach");
            Assert.Equal("ClearCurrentSession LogoutMutex", leave.Groups[2].Value + " " + leave.Groups[3].Value);
            Assert.Contains("else fetch(path, { method: \"POST\", headers: { \"X-AjaxPro-Method\": method }, body: \"{}\", keepalive: true });", script);
            // The preview took one GL9201 lock in the system database; the two leave calls must
            // remove it.
            Assert.Equal(1L, DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select count(*) from eap_mutex where FunctionTag='GL9201'"));
            // Posted in the script's order, session first and lock second, with the same empty
            // body.
            web.Send(leave.Groups[1].Value, "{}", ajaxMethod: leave.Groups[2].Value);
            web.Send(leave.Groups[1].Value, "{}", ajaxMethod: leave.Groups[3].Value);
            Assert.Equal(0L, DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select count(*) from eap_mutex where FunctionTag='GL9201'"));
        }

        [Fact]
        public void J126_the_sizing_screen_includes_its_proxy_and_its_button_advises_a_server_for_the_load()
        {
            string page = Open("SM/TConfigration.aspx");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.TConfigrationControler,Ufida.T.SM.UIP.ashx\" type=\"text/javascript\"></script>", page); // the page class registers its type
            Assert.Contains("onclick=\"TConfig.Calculate(+el('onlineUser').value, +el('onlineInternetUser').value, +el('perDayVoucherLevel').value, el('perDayVoucherStr').value, show)\"", page);
            string proxy = Proxy("Ufida.T.SM.UIP.TConfigrationControler");
            Assert.Contains("names = \"TConfig\".split(\".\")", proxy); // the object of its AjaxNamespace
            Assert.Contains("Calculate: function (onlineUser, onlineInternetUser, perDayVoucherLevel, perDayVoucherStr) { return invoke(\"Calculate\", [\"onlineUser\",\"onlineInternetUser\",\"perDayVoucherLevel\",\"perDayVoucherStr\"], arguments); }", proxy);
            // The advice quotes the CPU, memory and disk of this row, so it is inserted just
            // before the call.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into SM_HdConfig values(10,2,1,'4核','8G','500G')");
            Assert.Equal("\"同时在线用户5个，其中互联网用户1个，每日单据100张：建议服务器配置 CPU 4核，内存 8G，硬盘 500G。\"",
                Ajax("Ufida.T.SM.UIP.TConfigrationControler", "Calculate", "{\"onlineUser\":5,\"onlineInternetUser\":1,\"perDayVoucherLevel\":1,\"perDayVoucherStr\":\"100\"}"));
        }

        [Fact]
        public void J127_the_service_screen_offers_the_upgrade_only_when_the_service_period_allows_it_which_no_dongle_does()
        {
            string page = Open("SM/TService.aspx");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.TServiceControler,Ufida.T.SM.UIP.ashx\"", page);
            Assert.Contains("<input type=\"button\" id=\"btnUpgrade\" value=\"升级\" disabled=\"disabled\"", page);
            // The button is enabled only when r.value is exactly true; CanUpgrade answers false
            // below, so it stays disabled.
            Assert.Contains("onclick=\"TServiceControler.CanUpgrade(function (r) { show(r); el('btnUpgrade').disabled = r.value !== true; })\"", page);
            Assert.Contains("CanUpgrade: function () { return invoke(\"CanUpgrade\", [], arguments); }", Proxy("Ufida.T.SM.UIP.TServiceControler"));
            Assert.Equal("false", Ajax("Ufida.T.SM.UIP.TServiceControler", "CanUpgrade", "{}"));
        }

        [Fact]
        public void J107_the_clear_screen_lists_the_accounts_in_use_and_its_button_clears_one()
        {
            // Marks every account as in use so that the clear page lists account 7956.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("update EAP_Account set cState=1");
            string page = Open("SM/Tool/AccountClear.aspx");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.Tool.AccountClearControler,Ufida.T.SM.UIP.ashx\"", page);
            Assert.Contains("AccountClear.ExecClear(a.cAcc_Num, a.cAcc_Name, el(\"backPath\").value, \"\", el(\"isBackAccount\").checked, type, show);", page);
            string proxy = Proxy("Ufida.T.SM.UIP.Tool.AccountClearControler");
            Assert.Contains("ExecClear: function (accNumb, accountName, backPath, dsName, isBackAccount, type)", proxy);
            Assert.Contains("GetAccountInfo: function ()", proxy); // of its base, AccountBase
            // GetAccountInfo comes from the base type, yet it is reached through this controller's
            // URL.
            Assert.Contains("\"cAcc_Num\":\"7956\"", Ajax("Ufida.T.SM.UIP.Tool.AccountClearControler", "GetAccountInfo", "{}"));
            // Empty backup path, no backup, and a type list ending in a comma; the answer is the
            // string True, quoted because it is JSON-encoded.
            Assert.Equal("\"True\"", Ajax("Ufida.T.SM.UIP.Tool.AccountClearControler", "ExecClear", "{\"accNumb\":\"7956\",\"accountName\":\"演示账套\",\"backPath\":\"\",\"dsName\":\"\",\"isBackAccount\":false,\"type\":\"Business,\"}"));
        }

        [Fact]
        public void J106_the_upgrade_screen_has_the_upgrade_proxy_and_the_dialogs_close_hook_and_checks_the_backup_folder()
        {
            string page = Open("SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.UIP.Base.DialogPageBase,Ufida.T.UIP.ashx\"", page); // 051's DialogPageBase registers its close hook's type
            Assert.Contains("window.onbeforeunload = function() {DialogPageBase.ClearMutexAsClose(", page);
            // The dialog base type's proxy defines a DialogPageBase object, which the page's
            // onbeforeunload hook calls.
            Assert.Contains("names = \"DialogPageBase\".split(\".\")", web.Send("ajaxpro/Ufida.T.UIP.Base.DialogPageBase,Ufida.T.UIP.ashx"));
            string proxy = Proxy("Ufida.T.SM.UIP.Upgrade.UpgradeControler");
            Assert.Contains("names = \"VersionUpgrade\".split(\".\")", proxy);
            Assert.Contains("RestoreUpgradeValidate: function (path)", proxy);
            Assert.Contains("onclick=\"VersionUpgrade.CheckBackupPath(el('backupPath').value, show)\"", page);
            // A path that does not exist answers a message key and not a boolean.
            Assert.Equal("\"Account1464\"", Ajax("Ufida.T.SM.UIP.Upgrade.UpgradeControler", "CheckBackupPath", "{\"path\":\"/nonexistent/i54b\"}")); // 备份路径不存在
        }

        [Fact]
        public void J117_the_print_solution_type_screen_renames_the_type_it_opens()
        {
            // A leaf print type named 总账, which the screen loads by id and renames.
            acc.executeNonQuery("insert into SM_PrintSolutionType(id,code,name,IsLeaf,IdParent) values('2','0101','总账',1,'1')");
            string page = Open("SM/Base/PrintSolutionTypeEdit.aspx");
            Assert.Contains("<script src=\"/tplus/ajaxpro/Ufida.T.SM.UIP.Base.PrintSolutionTypeEdit,Ufida.T.SM.UIP.ashx\"", page);
            Assert.Contains("onclick=\"PrintTypeEdit.UpdatePrintSolutionTypeDTO(el('id').value, el('newName').value, show)\"", page);
            Assert.Contains("names = \"PrintTypeEdit\".split(\".\")", Proxy("Ufida.T.SM.UIP.Base.PrintSolutionTypeEdit"));
            Assert.Contains("\"Name\":\"总账\"", Ajax("Ufida.T.SM.UIP.Base.PrintSolutionTypeEdit", "GetPrintSolutionObjectById", "{\"id\":\"2\"}"));
            // An empty string is the answer of a rename that succeeded, and the next line confirms
            // the new name was stored.
            Assert.Equal("\"\"", Ajax("Ufida.T.SM.UIP.Base.PrintSolutionTypeEdit", "UpdatePrintSolutionTypeDTO", "{\"id\":\"2\",\"newName\":\"总账(改)\"}"));
            Assert.Equal("总账(改)", acc.findValue("select name from SM_PrintSolutionType where id='2'"));
        }
    }
}
