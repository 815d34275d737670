/*
 * Renders the UIP pages (a relation View, archive cards) in-process through hand-built
 * HttpContexts and calls the UIP helpers directly. The test class registers itself as
 * IRelationService and ICardService, so every call a page makes is logged in calls and answered
 * from cards or refusal. A module initializer sets the domain's virtual and physical paths before
 * any web configuration is read. The static constructor writes THelp.xml and TUIP.xml and sets the
 * resource provider, and each instance gets its own data folder, session slot, signed-in user,
 * voucher type and rights. Several tests instead start a served site and sign in over HTTP. Fake
 * turns a delegate into any service interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Rest;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.UIP;
using Ufida.T.UIP.Base.ExceptionHandler;
using Ufida.T.UIP.BaseInfo;
using Ufida.T.UIP.Util;
using Xunit;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Declaring the attribute under this namespace and name is what lets the compiler treat
    /// SetSite as a module initializer; it is matched by full name only.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Ufida.T.Tests.UIP
{
    /// <summary>
    /// The generated TUIP.xml names this interface for the Sale module. Relation R's method
    /// FindByRelation is called on whatever ServiceFactory returns for it, here the test instance.
    /// </summary>
    public interface IRelationService
    {
        UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherType, string selectFields, string unknown, int relationPosition);
    }

    /// <summary>
    /// Carries only the base DTO's members; the tests use its ID, Code and Name.
    /// </summary>
    public class CardDTO : DTO { }

    /// <summary>
    /// The Card template resolves this service, and the test class implements it so that reads can
    /// be answered and updates logged.
    /// </summary>
    public interface ICardService
    {
        CardDTO FindById(object id);
        IList FindList(string where);
        void Update(CardDTO dto);
    }

    /// <summary>A base-archive card page of CardDTO (the module pages are not here).</summary>
    public class Card : BaseInfoCardTemplate<ICardService, CardDTO>, IGetCardControl
    {
        /// <summary>
        /// The IGetCardControl member. OnInit adds the voucher to the page's form so it renders
        /// with the page.
        /// </summary>
        public WebVoucher CurrentVoucher { get; } = new WebVoucher();
        /// <summary>
        /// Form is not null here only because Get adds an HtmlForm on PreInit, which ASP.NET raises
        /// before OnInit.
        /// </summary>
        protected override void OnInit(EventArgs e) { base.OnInit(e); Form.Controls.Add(CurrentVoucher); }
        /// <summary>
        /// The card, its controls and its toolbar need no setup for these tests, so these three
        /// overrides do nothing.
        /// </summary>
        protected override void SetCard() { }
        protected override void SetCardControl() { }
        protected override void SetToolbar() { }
        protected override string CardName { get { return "Card"; } }
        /// <summary>
        /// AA1001 is the function the tests' rights rows in EAP_HoldFunctionAuth name (Add, Edit);
        /// the card's copy and save depend on them.
        /// </summary>
        protected override string BusinessCode { get { return "AA1001"; } }
    }

    /// <summary>A card whose own toolbar setting enables Save.</summary>
    public class SaveCard : Card
    {
        /// <summary>
        /// J192_card_read_only_disables_the_save_its_toolbar_enabled uses this override to show
        /// that a Save enabled here is still rendered disabled when the user holds no edit right.
        /// </summary>
        protected override void SetToolbar() { SetCardFunction("btnSave", FunctionState.Enable); }
    }

    /// <summary>J198: a card whose archive service refuses for want of memory, for a page of the web app (the registry finds its service).</summary>
    public interface IMemoryCardService { CardDTO FindById(object id); IList FindList(string where); }
    /// <summary>
    /// FindById always throws MemoryCheckException, so any page reading a record through it fails
    /// on load; FindList returns an empty list.
    /// </summary>
    public class MemoryCardService : IMemoryCardService
    {
        public CardDTO FindById(object id) { throw new MemoryCheckException("服务器可用内存不足"); }
        public IList FindList(string where) { return new ArrayList(); }
    }
    /// <summary>
    /// Mirrors Card over IMemoryCardService; the served Card.aspx in the J198 web test inherits it
    /// by full type name.
    /// </summary>
    public class MemoryCard : BaseInfoCardTemplate<IMemoryCardService, CardDTO>, IGetCardControl
    {
        public WebVoucher CurrentVoucher { get; } = new WebVoucher();
        protected override void OnInit(EventArgs e) { base.OnInit(e); Form.Controls.Add(CurrentVoucher); }
        protected override void SetCard() { }
        protected override void SetCardControl() { }
        protected override void SetToolbar() { }
        protected override string CardName { get { return "MemoryCard"; } }
        protected override string BusinessCode { get { return "AA1001"; } }
    }

    /// <summary>web/UIP/Relation.aspx: the View page that hands its grid GridDoc1 to the related-voucher template.</summary>
    public class RelationPage : Ufida.T.UIP.ViewManager.View, Ufida.T.UIP.Associate.IGetAssociateControl
    {
        /// <summary>
        /// The ID GridDoc1 is the one the page's scripts and the J191 assertions look for.
        /// </summary>
        public System.Web.UI.WebControls.GridView CurrentGrid { get; } = new System.Web.UI.WebControls.GridView { ID = "GridDoc1" };
        protected override void OnInit(EventArgs e) { base.OnInit(e); Form.Controls.Add(CurrentGrid); }
    }

    /// <summary>J190-J198: 051/052's pages rendered in-process (a site folder with TUIP.xml, THelp.xml and web.config's resource provider) and their AjaxPro methods called as the handler calls them.</summary>
    public class UIPTests : IRelationService, ICardService, System.IDisposable
    {
        /// <summary>
        /// Unregisters the two interfaces the constructor registered and ISaleOrderService, which
        /// only J197 registers, so the next test starts without them.
        /// </summary>
        public void Dispose() { foreach (System.Type t in new[] { typeof(IRelationService), typeof(ICardService), typeof(Ufida.T.SA.Interface.ISaleOrderService) }) Ufida.T.EAP.Aop.ServiceFactory.Register(t, null); }

        /// <summary>
        /// Static, so SetSite and the static constructor use the same folder; the GUID keeps one
        /// process's site apart from another's.
        /// </summary>
        private static readonly string Site = Path.Combine(Path.GetTempPath(), "uip-site-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The service calls the pages made, one line each in call order; tests compare their exact
        /// text.
        /// </summary>
        private readonly List<string> calls = new List<string>();
        /// <summary>
        /// Two department cards with IDs 1 and 2: FindById finds them by ID text, and FindList's
        /// order is the order NextPage and PrevPage walk.
        /// </summary>
        private readonly List<CardDTO> cards = new List<CardDTO> { new CardDTO { ID = "1", Code = "01", Name = "销售部" }, new CardDTO { ID = "2", Code = "02", Name = "采购部" } };

        /// <summary>The test site's paths, set when the test assembly loads, before any test reads the web configuration.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void SetSite()
        {
            if (AppDomain.CurrentDomain.GetData(".appPath") != null) return; // an ASP.NET host's domain (tests/016)
            // /tplus matches the virtual root the Request passes to SimpleWorkerRequest and the
            // prefix its MapPath strips.
            AppDomain.CurrentDomain.SetData(".appVPath", "/tplus");
            AppDomain.CurrentDomain.SetData(".appPath", Site + "/");
        }

        static UIPTests()
        {
            Directory.CreateDirectory(Site);
            // Maps Relation.aspx to T/Relation.htm, which J190 expects in the page's help link.
            File.WriteAllText(Path.Combine(Site, "THelp.xml"), "<THelp version='1'><SubSystem name='T'><Module pageUrl='Relation.aspx' helpPath='T/Relation.htm'/></SubSystem></THelp>");
            // Configures module Sale (SA0201) with relation R on IRelationService (column set cs,
            // redirect SA/Sale.aspx, return key ID). It then appends the subsystems Shipped copies
            // from the repository's TUIP.xml, so the shipped relations resolve here too.
            File.WriteAllText(Path.Combine(Site, "TUIP.xml"), "<Tong version='1'><SubSystem name='T' interface='Ufida.T.Tests' dto='Ufida.T.Tests'>" +
                "<Module name='Sale' code='SA0201' interface='Ufida.T.Tests.UIP.IRelationService' dto='x'><Relation name='R' dtoName='SaDTO' columnSet='cs' redirectPath='SA/Sale.aspx' returnKey='ID'><Method name='FindByRelation'/></Relation></Module></SubSystem>" +
                Shipped() + "</Tong>");
            // web.config's resource provider (globalization resourceProviderFactoryType): the test process reads no site config
            typeof(HttpContext).GetField("provider_factory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new GlobalResourceProviderFactory());
        }

        public UIPTests()
        {
            // One GUID names both the data folder and the session slot's value, so each test gets
            // a new database and a session no other test shares.
            string run = Guid.NewGuid().ToString("N");
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "uip-" + run));
            // Account 1 maps to acc001, the data source the user below signs in to; it is written
            // through the user-control transaction session of the system database.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc001')");
            // A value in the session slot is what lets the platform treat the request as signed
            // in. J195_J198 and the message-page test free it to get the session error.
            CallContext.SetData(SessionManager.SessionSlot, run);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, ClientType = "0", MachineName = "pc" });
            // Registers this instance, so the pages reach the current test's calls, cards and
            // refusal rather than those of another instance.
            ServiceFactory.Register(typeof(IRelationService), this);
            ServiceFactory.Register(typeof(ICardService), this);
            // SA01 is the SourceVoucherType the relation queries pass; FindByRelation receives it
            // as a VoucherTypeDTO.
            DBSessionFactory.getDBSession().executeNonQuery("insert into SM_VoucherType(id,code,name) values(1,'SA01','销售单')");
            // demo's rights: operation SYS0405, the persons 3 and inventory 2 (rows of other archives: all); GL0101's lock is function GL0101
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,'1' from EAP_FunctionAuth where menucode='SYS0405' and name='Operation';" +
                "insert into EAP_HoldRowAuth(idactor,ArchivesID,DTOName,RowObjectId) values('1','96','PersonDTO','3'),('1','241','InventoryDTO','2');" +
                "insert into EAP_FunctionList(ID,FunctionCode,MenuCode) values('1','GL0101','GL0101')");
        }

        /// <summary>
        /// A worker request for a page under /tplus in Site: with a body it is a form POST, without
        /// one a GET.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            private readonly byte[] body;

            public Request(string page, string query, TextWriter output, string body = null) : base("/tplus", Site, page, query, output)
            {
                // The body is encoded to UTF-8 bytes once; a null body keeps the request a GET
                // with no entity.
                this.body = body == null ? null : System.Text.Encoding.UTF8.GetBytes(body);
            }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }

            /// <summary>
            /// The whole body is handed over as preloaded, so ASP.NET never tries to read more from
            /// a connection that does not exist.
            /// </summary>
            public override byte[] GetPreloadedEntityBody() { return body; }

            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                // Length and form content type are reported only when there is a body, so ASP.NET
                // parses it into Form fields; all other headers come from the base request.
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                return base.GetKnownRequestHeader(index);
            }

            /// <summary>
            /// Drops the /tplus/ root and any leading '~' or '/', so '~/UserFiles' maps to
            /// Site/UserFiles and '/tplus/Card.aspx' to Site/Card.aspx.
            /// </summary>
            public override string MapPath(string path) { return Path.Combine(Site, path.Replace("/tplus/", "").TrimStart('~', '/')); }
        }

        /// <summary>Runs the handler (a page, or the REST handler) on a GET of path?query; returns the output.</summary>
        private static string Get(IHttpHandler handler, string path, string query)
        {
            // Wraps a ready handler in a function that ignores the context.
            return Get(c => handler, path, query);
        }

        private static string Get(Func<HttpContext, IHttpHandler> handlerOf, string path, string query, string body = null)
        {
            StringWriter output = new StringWriter();
            // Each call builds a new context and gives it an in-process session (20-minute
            // timeout, marked new), so pages that read Session find one.
            HttpContext context = new HttpContext(new Request(path, query, output, body));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            // The context is made current before handlerOf runs, because a handler factory such as
            // RestHandlerFactory reads it.
            HttpContext.Current = context;
            IHttpHandler handler = handlerOf(context);
            System.Web.UI.Page page = handler as System.Web.UI.Page;
            // These pages have no markup, so a head and a form are added on PreInit; OnInit, the
            // help control and the decimal digits script need them.
            if (page != null) page.PreInit += (s, e) => { page.Controls.Add(new HtmlHead()); page.Controls.Add(new HtmlForm()); };
            handler.ProcessRequest(context);
            // Flushing moves everything written into the StringWriter before it is read; clearing
            // Current afterwards keeps the context out of later tests.
            context.Response.Flush();
            HttpContext.Current = null;
            return output.ToString();
        }

        private static string Relation(string name)
        {
            // A plain View for source voucher 7 of type SA01 at position 1; the name chooses the
            // relation in TUIP.xml.
            return Get(new Ufida.T.UIP.ViewManager.View(), "Relation.aspx", "RelationName=" + name + "&SourceVoucherType=SA01&SourceVoucherID=7&RelationPosition=1");
        }

        /// <summary>The relation page as web/UIP/Relation.aspx makes it (a View holding the grid GridDoc1), on the query.</summary>
        private static string RelationGrid(string query)
        {
            // Uses RelationPage, so the grid GridDoc1 exists for the relation template to fill,
            // unlike Relation's plain View.
            return Get(new RelationPage(), "Relation.aspx", query);
        }

        [Fact]
        public void J190_Relation_page_with_help_link_decimal_places()
        {
            // The precision of 3 feeds the digits script, and the eap_menu row gives SA0201's
            // title to the relation object.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='3' where name='QuantityPrecision';insert into eap_menu(Code,Name) values('SA0201','销售订单')");
            Ufida.T.UIP.ViewManager.View view = new Ufida.T.UIP.ViewManager.View();
            // The Load handler registers the digits and the help container before the view
            // renders, so both appear in the returned html.
            view.Load += (s, e) => { SystemManager.RegisterDecimalDigit(view); HelpControl.PutContainer(view.Form, view.Request.Url.ToString()); };
            string html = Get(view, "Relation.aspx", "RelationName=R&SourceVoucherType=SA01&SourceVoucherID=7&RelationPosition=1");
            // Title comes from eap_menu, Code from the module, and ReturnKeys and Path from the
            // Relation element's returnKey and redirectPath.
            Assert.Contains("var RelationObj = {Title:'销售订单',Code:'SA0201',ReturnKeys:'ID',Path:'SA/Sale.aspx'};", html);
            Assert.Contains("var QuantityDecimalDigits=3;", html);
            // The link is THelp's helpPath for Relation.aspx after
            // /tplus/WebHelp/T3Help.htm#navigate=.
            Assert.Contains("/tplus/WebHelp/T3Help.htm#navigate=T/Relation.htm", html);
        }

        // J190: the page context as JSON keeps numbers, empty values and quoted text
        [Fact]
        public void J190_page_context_json_keeps_numbers_empty_values_and_quotes()
        {
            // A decimal, text holding double quotes, and a null: the three cases the serializer
            // must keep.
            Dictionary<string, object> context = new Dictionary<string, object> { { "AMOUNT", 12.5m }, { "NOTE", "他说\"好\"" }, { "NONE", null } };
            // ContextBase.ToJson's serializer (internal), on the page context's items
            string json = (string)typeof(GetAAData).Assembly.GetType("Ufida.T.UIP.Util.JsonHelper").GetMethod("Serialize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { context });
            // Parsing the output, rather than comparing its text, checks that the quotes were
            // escaped and that the number was kept a number.
            Newtonsoft.Json.Linq.JObject items = Newtonsoft.Json.Linq.JObject.Parse(json);
            Assert.Equal(12.5m, (decimal)items["AMOUNT"]);
            Assert.Equal("他说\"好\"", (string)items["NOTE"]);
            // A null item must be written as JSON null, not left out or written as empty text.
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, items["NONE"].Type);
        }

        [Fact]
        public void J191_related_vouchers_come_from_the_configured_service_GridColumnResized_keeps_the_width()
        {
            // FindByRelation returns one row, so the page has data. The logged call shows the
            // arguments passed: source id 7, type SA01, select fields '*', position 1.
            Assert.DoesNotContain("NoData", Relation("R"));
            Assert.Equal("FindByRelation 7 SA01 * 1", calls.Single());
            // Resizing column Code of column set cs to 120 for user demo must store that width in
            // eap_ColumnSetWidth.
            new Ufida.T.UIP.Associate.AssociateTemplate().GridColumnResized("demo", "cs", "Code", "120");
            Assert.Equal(120L, DBSessionFactory.getDBSession().findValue("select Width from eap_ColumnSetWidth where UserId='demo' and ColumnName='Code'"));
        }

        [Fact]
        public void J192_card_page_loads_the_record_and_copies_it_as_new()
        {
            // Editing ID 2 loads the second card through FindById and renders its name.
            string html = Get(new Card(), "Card.aspx", "Action=edit&ID=2");
            Assert.Contains("<span id=\"Name\">采购部</span>", html);
            // Granting Add on AA1001 lets the copy through; J192_card_copy_needs_the_add_right
            // shows the refusal without it.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values('AA1001','Add','1')");
            html = Get(new Card(), "Card.aspx", "Action=copy&ID=1");
            // The copy shows the source card's code, and the empty isSave shows that nothing has
            // been saved yet.
            Assert.Contains("<span id=\"Code\">01</span>", html);
            Assert.Contains("var isSave='';", html);
        }

        // J192: a card that enables Save itself still gets Save disabled where the user may only read it
        [Fact]
        public void J192_card_read_only_disables_the_save_its_toolbar_enabled()
        {
            // No edit right on AA1001 has been granted, so the Save that SaveCard enabled renders
            // disabled.
            Assert.Contains("value=\"Save\" disabled=\"disabled\"", Get(new SaveCard(), "Card.aspx", "Action=edit&ID=1"));
        }

        // J192: a copy is a new record, so a user without the add right gets no copy
        [Fact]
        public void J192_card_copy_needs_the_add_right()
        {
            string html = Get(new Card(), "Card.aspx", "Action=copy&ID=1");
            // Without the Add right the source card is not shown, and the page carries the refusal
            // text instead.
            Assert.DoesNotContain("<span id=\"Code\">01</span>", html);
            Assert.Contains("无新增权限", html);
        }

        /// <summary>A post of the card's form as rendered in html, with its toolbar's function and the fields given (by the voucher's field id).</summary>
        private static string Post(string html, string query, string function, params string[] fields)
        {
            // Takes every hidden or text input's name and value from the html, HTML-decoded. A
            // field given as 'id=value' replaces the value of the input whose name ends in '$id',
            // so 'Name=x' sets the input named '…$Name' to x. Unmatched inputs keep their rendered
            // values, and all are URL-encoded.
            string body = string.Join("&", System.Text.RegularExpressions.Regex.Matches(html, "<input type=\"(?:hidden|text)\" name=\"([^\"]*)\"[^>]* value=\"([^\"]*)\"").Cast<System.Text.RegularExpressions.Match>()
                .Select(m => new { Name = HttpUtility.HtmlDecode(m.Groups[1].Value), Value = HttpUtility.HtmlDecode(m.Groups[2].Value) })
                .Select(f => HttpUtility.UrlEncode(f.Name) + "=" + HttpUtility.UrlEncode(fields.Select(g => g.Split('=')).Where(g => f.Name.EndsWith("$" + g[0])).Select(g => g[1]).FirstOrDefault() ?? f.Value)));
            // A new Card gets the post; toolbar=function stands for the submit button named
            // toolbar that was pressed.
            return Get(c => new Card(), "Card.aspx", query, body + "&toolbar=" + function);
        }

        [Fact]
        public void J192_card_saves_the_edited_archive_and_pages_to_the_next_and_previous()
        {
            // The Edit right on AA1001 makes the rendered Save enabled.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values('AA1001','Edit','1')");
            string edit = Get(new Card(), "Card.aspx", "Action=edit&ID=1");
            Assert.Contains("<button type=\"submit\" name=\"toolbar\" value=\"Save\">Save</button>", edit);
            // Posting the changed name must call Update once with card 1's id and the new name,
            // and the page answers with isSave 'Refresh'.
            string saved = Post(edit, "Action=edit&ID=1", "Save", "Name=销售一部");
            Assert.Equal("Update 1 销售一部", calls.Single());
            Assert.Contains("var isSave='Refresh';", saved);
            // NextPage from card 1 shows card 2. Because Update only logs the change, a fresh Card
            // still finds the old names.
            Assert.Contains("<span id=\"Name\">采购部</span>", Post(edit, "Action=edit&ID=1", "NextPage"));
            // PrevPage from card 2 shows card 1, following the order of FindList's cards.
            Assert.Contains("<span id=\"Name\">销售部</span>", Post(Get(new Card(), "Card.aspx", "Action=edit&ID=2"), "Action=edit&ID=2", "PrevPage"));
        }

        [Fact]
        public void J193_browser_lookups_read_the_account_options_and_archives()
        {
            // Seeds the multi-currency option, barcodes 6901 for inventory 5 and 6902 for
            // inventory 6 (whose free item has padding), inventory 6 using free item 0, and
            // salesman 7 in department D01.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='1' where name='IsMultiCurrency';" +
                "insert into AA_InvBarCode(id,barCode,idinventoryDTO,idunit,freeItem0) values(1,'6901',5,1,null),(2,'6902',6,1,' 红 ');" +
                "insert into AA_Inventory(id,code,Userfreeitem0) values(6,'I06',1);" +
                "insert into AA_Person(id,code,name,iddepartment,IsSalesman) values(7,'P07','王芳',1,1);insert into AA_Department(id,code,name) values(1,'D01','运输部')");
            Assert.True(GetSystemOption.HasMultiCurrency());
            Assert.False(GetSystemOption.HasShelfLifeManage());
            Assert.Equal("SA01", GetAAData.GetVoucherTypeByCode("SA01").Code);
            Assert.Equal(6, Convert.ToInt32(GetAAData.GetBarCodeDTO("6902").IdinventoryDTO));
            // Inventory 5 with unit 1 finds barcode 6901.
            Assert.Equal("6901", GetAAData.GetBarCodeDTOByID(5, 1).BarCode);
            // archives: the department of a person, a salesman by code or name, the free items a barcode gives of those its inventory uses
            Assert.Equal("D01", GetAAData.GetDepartmentByPerson(7).Code);
            // The person is found by name as well as by code.
            Assert.Equal(7, Convert.ToInt32(GetAAData.GetDtoByCodeName("PersonDTO", "王芳").ID));
            // The padded free item value comes back trimmed, under the lower-case key freeitem0.
            Assert.Equal("红", new GetAAData().GetFreeItemsByInvBarCode("6902")["freeitem0"]);
            // the print style of a list, kept per list for the user
            ListPrintHelper print = new ListPrintHelper();
            print.SetPrintSettings("SA_List", "{cols:[1]}");
            // A second setting for the same list replaces the first, and a list with no setting
            // returns empty text.
            print.SetPrintSettings("SA_List", "{cols:[1,2]}");
            Assert.Equal("{cols:[1,2]}", print.GetPrintSettings("SA_List"));
            Assert.Equal("", print.GetPrintSettings("PU_List"));
        }

        // J193: the unit, partner and business-type look-ups read the account's archives (unit group 7: 箱 of 12, 瓶 of 1 the main unit)
        [Fact]
        public void J193_unit_partner_and_business_type_lookups_read_the_archives()
        {
            // Unit group 7 holds box X (id 71, rate 12) and bottle P (id 72, the main unit, rate
            // 1). Inventory 5 belongs to group 7.
            DBSessionFactory.getDBSession().executeNonQuery("insert into AA_Unit(id,code,name,idunitGroup,IsMainUnit,ChangeRate) values(71,'X','箱',7,0,12),(72,'P','瓶',7,1,1);" +
                "insert into AA_Inventory(id,code,idunitGroup) values(5,'I05',7);insert into AA_Partner(id,code) values(41,'C41');insert into aa_busitype(id,code,name) values(1,'01','普通销售')");
            // 27 matches 2 boxes × 12 plus 3 bottles × 1, expressed in unit 72, the main unit.
            Assert.Equal(27d, GetAAData.GetQuantity("7", new[] { 2d, 3d }, "72"));
            Assert.Equal("瓶|箱", GetAAData.GetMainUnit("7").Name + "|" + GetAAData.GetSecondaryUnit("7").Name);
            // Unit 71 is the box, not inventory 5's main unit.
            Assert.False(new GetAAData().IsMainUnit("5", "71"));
            Assert.Equal("C41|普通销售", GetAAData.GetPartnerDTO("41").Code + "|" + GetAAData.GetBusinessType("01").Name);
        }

        [Fact]
        public void J194_reference_pickers_get_the_users_row_filter()
        {
            // Persons 2 and 3 exist, but the user's row right covers only 3, so the returned
            // filter lets the query find just 03.
            DBSessionFactory.getDBSession().executeNonQuery("insert into AA_Person(id,code) values(2,'02'),(3,'03')");
            Assert.Equal("03", DBSessionFactory.getDBSession().findValue("select code from AA_Person PersonDTO where" + RefSetHelper.GetAuthString("Person")));
            // Department has no row-right rows and gets the all-rows filter 1=1; an archive name
            // that is not known gets empty text.
            Assert.Equal("1=1", RefSetHelper.GetAuthString("Department"));
            Assert.Equal("", RefSetHelper.GetAuthString("Nothing"));
            Assert.True(RefSetHelper.IsHaveAuth("DepartmentDTO", "1"));
            // Person 2 lies outside the row right granted in the constructor.
            Assert.False(RefSetHelper.IsHaveAuth("PersonDTO", "2"));
        }

        [Fact]
        public void J195_function_and_row_privileges()
        {
            // The constructor granted only Operation on SYS0405, so Delete is refused.
            Assert.True(Ufida.T.UIP.UAUIPrivilige.UAUIPriviligeControl.HavePrevilige("SYS0405", "Operation"));
            Assert.False(Ufida.T.UIP.UAUIPrivilige.UAUIPriviligeControl.HavePrevilige("SYS0405", "Delete"));
            // Department has no row-right rows, so any id passes; for Inventory only id 2 was
            // granted.
            Assert.True(Ufida.T.UIP.Privilege.PrivilegeManager.IsHasAuth("Department", "1"));
            Assert.True(Ufida.T.UIP.Privilege.PrivilegeManager.IsHasAuth("Inventory", "2"));
            Assert.False(Ufida.T.UIP.Privilege.PrivilegeManager.IsHasAuth("Inventory", "1"));
        }

        [Fact]
        public void J196_page_holds_its_function_lock_until_closed()
        {
            // Registering GL0101's lock for the page URL adds one eap_mutex row in the system
            // database. Closing with the same function and URL must remove it.
            MutextManager.RegisterMutex("GL/Voucher.aspx?taskId=t1", "GL0101");
            Func<int> locks = () => DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").findDataTable("select * from eap_mutex").Rows.Count;
            Assert.Equal(1, locks());
            Assert.True(new Ufida.T.UIP.Base.DialogPageBase().ClearMutexAsClose("GL0101", "GL/Voucher.aspx?taskId=t1"));
            Assert.Equal(0, locks());
        }

        [Fact]
        public void J197_warning_counts_through_REST()
        {
            Ufida.T.UIP.ForcastWarning.IForcastWarning warnings = Ufida.T.UIP.ForcastWarning.WarningFactory.GetWarningService();
            // Turns the delivery warning option on. The right to it is granted only after the
            // first count, to show that the right is checked separately.
            DBSessionFactory.getDBSession().executeNonQuery("update eap_accInformation set value='1' where name='UseDeliveryWarning'");
            // the sale module (not here) is found by its interface's name (web/TUIP.xml's SaleEarlyWarning: by its assembly); the test answers its count and rows
            DataTable sales = new DataTable();
            sales.Columns.Add("Code");
            sales.Rows.Add("SO-1");
            // The delegate answers GetSaleEarlyWarningCount with 4 and any other call with the
            // one-row table of code SO-1.
            ServiceFactory.Register(typeof(Ufida.T.SA.Interface.ISaleOrderService), Fake.Of<Ufida.T.SA.Interface.ISaleOrderService>((m, a) => m == "GetSaleEarlyWarningCount" ? (object)4 : new UFTable(sales)));
            Assert.Equal(0, warnings.GetWarningRecordCount()); // no right to the delivery warning: not counted
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,'1' from EAP_FunctionAuth where menucode='PRT1030' and name='UseDeliveryWarning'");
            Assert.Equal(4, warnings.GetWarningRecordCount());
            string api = "{\"MethodName\":\"lanmeria.UIP.ForcastWarning.ForcastWarning.GetWarningConfigInfos\",\"Args\":{}}";
            // Calls GetWarningConfigInfos through the REST handler: IsFree=1, with the call's JSON
            // escaped into Api. The factory runs inside Get, so it sees the request's context.
            string result = Get(c => new RestHandlerFactory().GetHandler(c, "GET", "/tplus/api/rest", null), "api/rest", "IsFree=1&Api=" + Uri.EscapeDataString(api));
            Assert.Contains("\"WarningParameterName\":\"SaleEarlyWarning\"", result);
            // The count for the SaleEarlyWarning entry matches the delegate's 4.
            Assert.Equal(4, warnings.GetWarningRecordCount(warnings.GetWarningConfigInfos().Single(i => i.WarningParameterName == "SaleEarlyWarning")));
            Assert.Equal("SO-1", warnings.GetWarningData("SaleEarlyWarning", "Code").DataTable.Rows[0][0]);
        }

        // J198: the card's service errors are shown by 052's handler of their type: a business error one line per error it gathers,
        // the mutex error titled 提示, the memory error (UA's text, its OK 确定) closing the tab or window
        [Fact]
        public void J198_unknown_errors_are_shown_and_logged_business_mutex_memory_and_session_errors_by_their_handlers()
        {
            // Leaving out SourceVoucherID makes the page show the error and also write it to
            // UIPLog.log in the platform's log folder.
            Assert.Contains("来源单据类型ID为空", Get(new Ufida.T.UIP.ViewManager.View(), "Relation.aspx", "RelationName=R&SourceVoucherType=SA01&RelationPosition=1"));
            Assert.Contains("来源单据类型ID为空", File.ReadAllText(Path.Combine(Ufida.T.Platform.Settings.LogFolder, "UIPLog.log")));
            // Setting refusal makes the next FindById throw it, so each card page below shows how
            // that exception type's handler renders it.
            refusal = new BusinessException("档案检查未通过") { BusinessExceptions = new List<BusinessException> { new BusinessException("名称不能为空"), new BusinessException("编码已存在") } };
            // The alert joins the top message and each gathered message with an escaped newline,
            // and it is marked multi-line.
            Assert.Contains("MessageBox.Alert('档案检查未通过','档案检查未通过\\\\n名称不能为空\\\\n编码已存在',null,{Icon:'Error',MultiLine:true})", Get(new Card(), "Card.aspx", "Action=edit&ID=1"));
            refusal = new MutexException(new MutexMsgInfo { Description = "部门档案正被admin修改" });
            Assert.Contains("MessageBox.Alert('提示','部门档案正被admin修改'", Get(new Card(), "Card.aspx", "Action=edit&ID=1"));
            refusal = new MemoryCheckException("服务器可用内存不足");
            // The same page, under the memory error, also writes the OK caption its alert uses.
            string memory = Get(new Card(), "Card.aspx", "Action=edit&ID=1");
            Assert.Contains("var UA_Common_ClientTip_OK='确定';", memory);
            // The alert's callback closes the tab through the top window's closeopenedtab when
            // there is one, otherwise the window itself.
            Assert.Contains("MessageBox.Alert('d','服务器可用内存不足，请稍后再试',function(){if(top&&top.top.closeopenedtab){top.closeopenedtab();}else{self.close();}});", memory);
            Assert.Equal("会话超时，请重新登录", ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).GetMessage());
        }

        // J195, J198: a browser that has not signed in gets 051's own session error: the page shows 052's session alert, the row right refuses with SessionException
        [Fact]
        public void J195_J198_without_a_sign_in_the_session_error_shows()
        {
            // With the session slot freed, the platform sees no signed-in session.
            CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
            Assert.Contains("MessageBox.Alert('提示','会话超时，请重新登录'", Relation("R"));
            // A context with a session but no sign-in; finally clears it, so even a failed
            // assertion leaves no context for later tests.
            HttpContext.Current = new HttpContext(new Request("ajaxpro/x.ashx", "", TextWriter.Null));
            SessionStateUtility.AddHttpSessionStateToContext(HttpContext.Current, new HttpSessionStateContainer("s", new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            try { Assert.Throws<SessionException>(() => Ufida.T.UIP.Privilege.PrivilegeManager.IsHasAuth("Inventory", "2")); }
            finally { HttpContext.Current = null; }
        }

        // J198: in the web app the memory error's answer is 052's message page alone: Response.End's abort ends the card page, also where Mono
        // does not raise it again after Run's catch (the thread caught an error in a higher frame before, as the host's threads do)
        [Fact]
        public void J198_the_memory_error_answers_the_message_page_alone()
        {
            // A separate data folder with a served site under it; clerk is an administrator of
            // account 7956.
            string dir = Path.Combine(Path.GetTempPath(), "uipcard-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site");
            DBSessionFactory.UseDataFolder(dir);
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('3','clerk','pw3',1);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956')");
            Platform.WebSessionTests.Site web = Platform.WebSessionTests.Site.Start(site, dir);
            // The served site gets the repository's THelp.xml.
            File.Copy(Path.Combine(Web, "THelp.xml"), Path.Combine(site, "THelp.xml"));
            // Card.aspx inherits MemoryCard, so every load hits the memory error from its service.
            File.WriteAllText(Path.Combine(site, "Card.aspx"), "<%@ Page Language=\"C#\" Inherits=\"Ufida.T.Tests.UIP.MemoryCard\" %><html><head runat=\"server\"></head><body><form id=\"form1\" runat=\"server\"></form></body></html>");
            web.Send("SM/Login.ashx?userName=clerk&password=pw3&accNum=7956&date=2026-12-13");
            // Leaves this thread having caught an exception before the page requests run.
            try { throw new InvalidOperationException(); } catch (InvalidOperationException) { }
            // Four requests check that every answer, not only the first, is the message page
            // alone.
            for (int i = 0; i < 4; i++)
            {
                string page = web.Send("Card.aspx?Action=edit&ID=1");
                Assert.Contains("MessageBox.Alert('d','服务器可用内存不足，请稍后再试'", page);
                // form1 exists only in Card.aspx's markup, so its absence shows that the card page
                // stopped before rendering.
                Assert.DoesNotContain("form1", page);
            }
        }

        // J193: the list print footer through its AjaxPro call in the web app, signed in: the user's login date and person, the account's company
        [Fact]
        public void J193_the_list_print_footer_shows_the_signed_in_users_date_person_and_company()
        {
            string dir = Path.Combine(Path.GetTempPath(), "uipfooter-" + Guid.NewGuid().ToString("N"));
            DBSessionFactory.UseDataFolder(dir);
            // clerk's IdPerson 8 is the person added to acc7956 next, whose name the footer shows,
            // and the account's CompanyName gives the footer's company.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,IdPerson) values('3','clerk','pw3',8);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,CompanyName) values(7956,'演示账套','acc7956','演示商贸有限公司')");
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into AA_Person(id,code,name) values(8,'P08','李强')");
            Platform.WebSessionTests.Site web = Platform.WebSessionTests.Site.Start(Path.Combine(dir, "site"), dir);
            web.Send("SM/Login.ashx?userName=clerk&password=pw3&accNum=7956&date=2026-12-13");
            // The path names the AjaxPro type and assembly, and ajaxMethod the method. The pattern
            // allows any label text between the date, person and company.
            Assert.Matches(":2026-12-13 +[^ ]*:李强 +[^ ]*:演示商贸有限公司", web.Send("ajaxpro/Ufida.T.UIP.Util.ListPrintHelper,Ufida.T.UIP.ashx", "{}", ajaxMethod: "GetPageEnderInfo"));
        }

        /// <summary>The site's web folder (web/ of the repository).</summary>
        private static readonly string Web = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");

        // J198: 052's message page (no sign-in) includes the site's message box and its style sheet; the box shows the title and the message
        // 052 writes (also where it writes Talert 'title <br> message'); a page with no portal above it signs out through itself
        [Fact]
        public void J198_the_message_page_includes_the_message_box_that_shows_the_title_and_the_message()
        {
            CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
            // Without a session the relation page answers with the message page, which links the
            // style sheet and the message box script.
            string page = Relation("R");
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"App_Themes/Ufida/common.css\"></link><script charset=\"utf-8\" type=\"text/javascript\" src=\"JS/MessageBox.js\"></script>", page);
            // The style sheet and script the page links must exist in the repository's web folder.
            Assert.True(File.Exists(Path.Combine(Web, "App_Themes", "Ufida", "common.css")));
            string box = File.ReadAllText(Path.Combine(Web, "JS", "MessageBox.js"));
            Assert.Contains("Alert: function (title, message, fn, option) {", box);
            Assert.Contains("MessageBox.Alert(parts.shift(), parts.join(\" \"));", box); // Talert
            Assert.Contains("if (window.top == window && !window.logout) window.logout = function () { window.close(); };", box);
        }

        // J191: web/UIP/Relation.aspx as the web app serves it: its grid and the scripts it includes (the message box, the grid's script), which
        // join a row's double-click to 051's associateDblClickHandler (GetUrl reads the row's KeyValues) and a column's resizing to its GridColumnResized
        [Fact]
        public void J191_a_row_double_click_opens_its_voucher_a_resized_column_calls_GridColumnResized()
        {
            string dir = Path.Combine(Path.GetTempPath(), "uippage-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site");
            DBSessionFactory.UseDataFolder(dir);
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('3','clerk','pw3',1);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956')");
            // Wage settlement 5 (type WL10) lists source voucher 7, so the shipped relation finds
            // it for SA01 voucher 7.
            DBSessionFactory.getDBSession("acc7956").executeNonQuery("insert into SM_VoucherType(id,code,name) values(1,'SA01','销售单');" +
                "insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (5, 'WL10-5', 'WL10');insert into WL_LogisticsPieceWageSettle_Data (IdPieceWageSettleDTO, SourceVoucherId) values (5, '7')");
            Platform.WebSessionTests.Site web = Platform.WebSessionTests.Site.Start(site, dir);
            // The site gets the repository's TUIP.xml and UIP/Relation.aspx, so the relation and
            // the page are served as shipped.
            Directory.CreateDirectory(Path.Combine(site, "UIP"));
            File.Copy(Path.Combine(Web, "TUIP.xml"), Path.Combine(site, "TUIP.xml"));
            File.Copy(Path.Combine(Web, "UIP", "Relation.aspx"), Path.Combine(site, "UIP", "Relation.aspx"));
            web.Send("SM/Login.ashx?userName=clerk&password=pw3&accNum=7956&date=2026-12-13");
            string page = web.Send("UIP/Relation.aspx?RelationName=LogisticsPieceWageSettleVoucherRelation&SourceVoucherType=SA01&SourceVoucherID=7&RelationPosition=1");
            // The grid holds the settlement's id and code in one row.
            Assert.Matches("<table[^>]*id=\"GridDoc1\"[\\s\\S]*<td>5</td><td>WL10-5</td>", page);
            Assert.Contains("var row = window['GridDoc1'].MasterTableView.Rows[index];", page);
            Assert.Contains("GridColumnResized(columnIndex, width){AssociateTemplateBase.GridColumnResized('clerk','LogisticsPieceWageSettleVoucherRelation',this.Columns[columnIndex].UniqueName", page);
            // Each script's src is taken from the page and resolved under web/UIP, so the checks
            // read the files the page actually includes.
            Assert.Contains("Alert: function (title, message, fn, option)", File.ReadAllText(Path.Combine(Web, "UIP", System.Text.RegularExpressions.Regex.Match(page, "src=\"(\\.\\./JS/MessageBox.js)\"").Groups[1].Value)));
            string grid = File.ReadAllText(Path.Combine(Web, "UIP", System.Text.RegularExpressions.Regex.Match(page, "src=\"(js/Relation.js)\"").Groups[1].Value));
            Assert.Contains("var view = grid.MasterTableView = { Columns: [], Rows: [] };", grid);
            Assert.Contains("view.Rows.push({ KeyValues: new Proxy(values,", grid);
            Assert.Contains("tr.ondblclick = function () { associateDblClickHandler(index); };", grid);
            Assert.Contains("GridColumnResized.call(view, i, parseInt(th.style.width, 10));", grid);
            Assert.Contains("window.open(root + url, code);", grid); // CreateTab without a portal
        }

        /// <summary>The subsystems of the web site's TUIP.xml that configure a relation or a warning (none in an ASP.NET host's domain, tests/016, away from the repository).</summary>
        private static string Shipped()
        {
            // Goes two levels up from the test assembly to the repository's web/TUIP.xml; if it is
            // not there, nothing is added.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "TUIP.xml");
            if (!File.Exists(path)) return "";
            System.Xml.XmlDocument shipped = new System.Xml.XmlDocument();
            shipped.Load(path);
            // Keeps each whole SubSystem that has a Relation module or a Warning business type, as
            // XML text to splice into the generated TUIP.xml.
            return string.Concat(shipped.SelectNodes("Tong/SubSystem[Module/Relation or Module/@businessType='Warning']").Cast<System.Xml.XmlNode>().Select(n => n.OuterXml));
        }

        [Fact]
        public void J191_shipped_relation_lists_the_driver_wage_vouchers_made_from_the_source_voucher()
        {
            DBSessionFactory.getDBSession().executeNonQuery("insert into PBC_PieceWageSettle (id, code, VoucherTypeCode) values (1, 'WL10-1', 'WL10');" +
                "insert into WL_LogisticsPieceWageSettle_Data (IdPieceWageSettleDTO, SourceVoucherId) values (1, '7')");
            // Source voucher 7 matches the settlement row just added.
            string html = RelationGrid("RelationName=LogisticsPieceWageSettleVoucherRelation&SourceVoucherType=SA01&SourceVoucherID=7&RelationPosition=1");
            Assert.DoesNotContain("NoData", html);
            Assert.Matches("<table[^>]*id=\"GridDoc1\"[\\s\\S]*<td>WL10-1</td>", html);
            // Voucher 8 has no wage settlement, so the page shows NoData.
            Assert.Contains("NoData", RelationGrid("RelationName=LogisticsPieceWageSettleVoucherRelation&SourceVoucherType=SA01&SourceVoucherID=8&RelationPosition=1"));
        }

        public UFTable FindByRelation(object sourceVoucherID, VoucherTypeDTO voucherType, string selectFields, string unknown, int relationPosition)
        {
            // Logs the call's arguments as one space-separated line, with voucherType reduced to
            // its code; the unknown argument is left out.
            calls.Add(string.Join(" ", "FindByRelation", sourceVoucherID, voucherType.Code, selectFields, relationPosition));
            DataTable t = new DataTable();
            t.Columns.Add("ID");
            // A single row with ID 8, so relation R always has data.
            t.Rows.Add("8");
            return new UFTable(t);
        }

        /// <summary>The error the card's service raises on reading a record (J198), if any.</summary>
        private Exception refusal;

        /// <summary>
        /// Throws refusal when a test has set it; otherwise finds the card by ID text, and
        /// List.Find gives null when none matches.
        /// </summary>
        public CardDTO FindById(object id) { if (refusal != null) throw refusal; return cards.Find(c => c.ID.ToString() == id.ToString()); }
        public IList FindList(string where) { return cards; }
        /// <summary>
        /// Only logs the update and leaves cards unchanged, so later reads still see the old name.
        /// </summary>
        public void Update(CardDTO dto) { calls.Add("Update " + dto.ID + " " + dto.Name); }
    }

    /// <summary>A service of the platform answered by the test: f(method name, arguments), else the empty value.</summary>
    public class Fake : System.Runtime.Remoting.Proxies.RealProxy
    {
        /// <summary>
        /// Receives each call's method name and arguments and returns the call's result.
        /// </summary>
        private readonly Func<string, object[], object> f;

        private Fake(Type type, Func<string, object[], object> f) : base(type) { this.f = f; }

        /// <summary>
        /// Returns the transparent proxy as T; every call on it goes to Invoke.
        /// </summary>
        public static T Of<T>(Func<string, object[], object> f) { return (T)new Fake(typeof(T), f).GetTransparentProxy(); }

        public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
        {
            System.Runtime.Remoting.Messaging.IMethodCallMessage call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
            Type type = ((System.Reflection.MethodInfo)call.MethodBase).ReturnType;
            // A null from f becomes the default value for value-type returns (0 for an int count),
            // and null for reference types and void.
            object result = f(call.MethodName, call.Args) ?? (type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null);
            // The ReturnMessage carries the result back with no out arguments.
            return new System.Runtime.Remoting.Messaging.ReturnMessage(result, null, 0, null, call);
        }
    }
}
