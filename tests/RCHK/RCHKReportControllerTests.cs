/*
 * Calls the RCHKReport Web API controller in memory through an HttpServer and checks dashboard
 * data, settings and the catalogue BPs against account DS033. The constructor makes a fresh data
 * folder, adds user u1 and account 7956 on DS033 to the system database, runs the rchk.sql script
 * on DS033, and signs in to session s033. call builds the routing for each request and parses the
 * reply; data parses the JSON string held in a reply's Data field. Some tests set TPContext's user
 * directly and call the BPs without going through HTTP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using Lanmeria.TP.Web.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.RCHK.BP;
using Ufida.T.RCHK.DTO;
using Ufida.T.RCHK.UIP;
using Ufida.T.SM.Login.Interface;
using Xunit;

namespace Ufida.T.RCHK.Tests
{
    /// <summary>J084, J085, J087: the dashboards' Web API controller on 032's BPs; J086: 032's catalogue BPs.</summary>
    public class RCHKReportControllerTests
    {
        /// <summary>
        /// The range part of a query string; J087 reuses it as a JSON pair by turning = into a
        /// quote, colon and quote.
        /// </summary>
        const string Month = "range=2026-12-01,2026-12-31";

        public RCHKReportControllerTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-033-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values ('1','u1','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values (7956,'demo','DS033')");
            // The script is read from the output folder, so data/033/rchk.sql must be copied next
            // to the test assembly.
            DBSessionFactory.getDBSession("DS033").executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/033/rchk.sql")));
            CallContextLogin();
            typeof(RCHKReportController).Assembly.GetName(); // Web API finds controllers in the loaded assemblies
        }

        static void CallContextLogin()
        {
            // Puts s033 into the call context under c_u_i_d, the same session ID that the login
            // below registers.
            System.Runtime.Remoting.Messaging.CallContext.SetData("c_u_i_d", "s033");
            // Unregistering first lets each test's constructor sign in to s033 again.
            ServiceFactory.getService<ILogin>().UnRegister("s033", "browser");
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum("u1", "pw", "7956", "browser", "s033", new DateTime(2026, 12, 13));
        }

        // api/RCHKReport/{action} as the web app routes it, in the call's session s033.
        static JToken call(string action, string json = null)
        {
            // A new configuration on each call, so no route or service replacement carries over
            // between calls.
            HttpConfiguration config = new HttpConfiguration();
            config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}");
            // TApiControllerSelector replaces the default selector, so that api/RCHKReport finds
            // RCHKReportController.
            config.Services.Replace(typeof(IHttpControllerSelector), new TApiControllerSelector(config));
            // Error details are always included, so failures come back as JSON with the Msg or
            // ExceptionType fields that the tests read.
            config.IncludeErrorDetailPolicy = IncludeErrorDetailPolicy.Always;
            using (HttpClient client = new HttpClient(new HttpServer(config)))
            {
                string url = "http://127.0.0.1/api/RCHKReport/" + action;
                // A null body sends a GET; any other body, even an empty one, sends a POST with
                // UTF-8 JSON content.
                HttpResponseMessage r = json == null ? client.GetAsync(url).Result : client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result;
                // Each call blocks on Result, and the whole reply body is parsed whatever its
                // status code.
                return JToken.Parse(r.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Some actions answer a JSON string in Data, so this parses that string a second time.
        /// </summary>
        static JToken data(JToken apiReturn) { return JToken.Parse((string)apiReturn["Data"]); }

        [Fact]
        public void J084_chart_data_carries_dimension_rows_analysis_text_and_metrics()
        {
            JToken root = call("GetChartData?name=AccountBalance&type=-1&selector=&" + Month);
            // Each dimension row holds id, name and amount, all as strings.
            Assert.Equal("[[\"1\",\"销售部\",\"1500.5\"],[\"2\",\"门店\",\"800\"]]", root["data"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal("red", (string)root["tips"]["type"]);
            Assert.Equal("2026-12-01至2026-12-31垫资比高于预警线0.8", (string)root["tips"]["text"]);
            // The members' row data carries the amount with a thousands separator and two
            // decimals.
            Assert.Equal("1,500.50", (string)root["extraData"]["members"]["rowData"][0][1]);
            Assert.False((bool)call("Refresh", "")); // no data pool runner here: the stand-in answers false
        }

        [Fact]
        public void J085_settings_theme_and_search_item_are_saved_and_read_back()
        {
            // the body is a JSON string holding the snapshot, whose settings are JSON again
            Assert.True((bool)call("SaveTheme", JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { theme = "2", ReportName = "FundAnalysis" }))));
            // @checked is needed because checked is a C# keyword; the string false is expected
            // back as 0.
            string set = JsonConvert.SerializeObject(new[] { new { key = "AccountBalance", show = false, dimensions = new[] { new { key = "Dept", @checked = "false" } }, warningvalue = new[] { new { key = "warnLine", value = 0.9m } } } });
            Assert.True((bool)call("SaveSettings", JsonConvert.SerializeObject(JsonConvert.SerializeObject(new { settings = set }))));
            // Asking for chart data with a selector stores that selector as the top search item of
            // report 93110.
            call("GetChartData?name=AccountBalance&type=-1&selector=acc_SAAmount&" + Month);
            JToken s = call("GetSettings?reportName=FundAnalysis");
            Assert.Equal(2, (int)s["theme"]);
            Assert.False((bool)s["settings"][0]["show"]);
            Assert.Equal("0", (string)s["settings"][0]["dimensions"][0]["checked"]);
            Assert.Equal(0.9m, (decimal)s["settings"][0]["warningvalue"][0]["value"]);
            Assert.Equal("acc_SAAmount", DBSessionFactory.getDBSession("DS033").findValue("select Selector from RCHK_SearchItem where IsTop=1 and IdReport=93110"));
        }

        [Fact]
        public void J085_a_users_single_saved_search_item_is_read_back_as_the_users()
        {
            // Two rows for the report, with IsTop 1 and 0, exist before a query with type 2.
            DBSessionFactory.getDBSession("DS033").executeNonQuery("insert into RCHK_SearchItem(Type,Range,Selector,IsTop,IdReport) values (-1,'','acc_SAAmount',1,93110),(-1,'','acc_SAAmount',0,93110)");
            call("GetChartData?name=AccountBalance&type=2&selector=acc_SAAmount&" + Month);
            // Only one search item comes back, and it carries the type of the last query, 2.
            Assert.Equal("2 acc_SAAmount", string.Join(",", call("GetSettings?reportName=FundAnalysis")["searchItem"].Select(i => i["type"] + " " + i["selector"])));
        }

        [Fact]
        public void J085_bulk_saving_a_setting_table_runs_up_to_the_sql_server_bulk_copy()
        {
            JToken r = call("YlfxSaveZlSetting", "{\"reportName\":\"lrfx\",\"settings\":{\"fytjfw\":{\"key\":\"fytjfw\",\"settingObjects\":{\"EXPENSE\":{\"rowData\":[[\"1\",\"F01\",\"差旅费\",\"ChangeExpense\",\"变动\",\"1\"]]}}}}}");
            // The expected result is a RuntimeError whose text mentions a connection.
            Assert.Equal((int)EnumErrorType.RuntimeError, (int)r["Msg"]["Type"]);
            Assert.Contains("connection", (string)r["Msg"]["Text"]);
        }

        [Fact]
        public void J085_a_report_without_cards_answers_no_settings()
        {
            // ywy_sale has no setting cards, so settings is an empty array.
            Assert.Empty(call("GetSettings?reportName=ywy_sale")["settings"]);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS033", IsLogin = true });
            Assert.Equal("ywy_sale", new RCHKReportModelBP().GetRepoetDetailModelInfo("PersonAnalysis", "wechat", 1, 1)[0].key); // no main card
        }

        [Fact]
        public void J086_a_wechat_report_without_a_main_card_keeps_its_page_count()
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS033", IsLogin = true });
            Assert.Equal(1, new RCHKReportModelBP().GetRepoetDetailModelInfo("PersonAnalysis", "wechat", 1, 1)[0].TotalPage);
        }

        [Fact]
        public void J086_catalogue_dimensions_and_info_for_api_callers()
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS033", IsLogin = true });
            var wechat = new RCHKReportModelBP().GetRepoetDetailModelInfo("FundAnalysis", "wechat", 1, 1);
            // The wechat catalogue lists AccountBalance first, then FundInFlow.
            Assert.Equal("AccountBalance FundInFlow", wechat[0].key + " " + wechat[1].key);
            Assert.Equal(1, wechat[0].TotalPage);
            Assert.Equal("1", new RCHKDimensionBP().GetDimensionTableForApi("AccountBalance")[0].@checked); // SQLite's visible is 1, not True
            // The info row's value of 0.8 is the warning line that appears in J084's tips text.
            Assert.Equal(0.8m, new RCHKInfoBP().GetInfoTableForApi("AccountBalance")[0].value);
        }

        [Fact]
        public void J087_person_analysis_loads_charts_reads_settings_and_caches_keywords()
        {
            // Grants actor 1 the Operation right of RCHK1003 by copying its EAP_FunctionAuth row;
            // without that right the settings call is refused, as shown below for lrfx.
            DBSessionFactory.getDBSession("DS033").executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,'1' from EAP_FunctionAuth where menucode='RCHK1003' and name='Operation'");
            JToken load = data(call("YlfxLoadData", "{\"reportName\":\"ywyfx\",\"QueryPeriodType\":-1,\"" + Month.Replace("=", "\":\"") + "\",\"queryReportKeys\":[\"ywy_sale\"]}"));
            // The second row of ywy_sale carries the amount 800.
            Assert.Equal("800", (string)load["roots"]["ywy_sale"]["data"][1][2]);
            JToken set = data(call("YlfxGetSetting", "{\"reportName\":\"ywyfx\",\"querySettingsKeys\":[\"ywy_saleSetting\"]}"));
            Assert.True((bool)set["reportInfo"]["ywy_sale"]);
            Assert.Equal("ywy_sale", (string)set["settings"]["ywy_saleSetting"]["key"]);
            // No right is granted for lrfx in this test, so the reply carries the refusal text.
            Assert.Equal("没有盈利分析操作权限！", (string)call("YlfxGetSetting", "{\"reportName\":\"lrfx\"}")["Msg"]["Text"]);
            // The keywords are cached under the given sessionId k1, as a dataset at web-session
            // level.
            call("ReportAssociate", "{\"reportName\":\"ywyfx\",\"sessionId\":\"k1\",\"searchKeywords\":[\"张三\"]}");
            Assert.NotNull(ServiceFactory.getService<EAP.Cache.Interface.ICacheService>().Get("k1", EAP.Cache.Interface.DataType.DATASET, EAP.VCache.CacheLevel.WEBSESSION));
        }

        [Fact]
        public void J087_profit_analysis_settings_carry_their_stored_rows()
        {
            // Grants the RCHK1001 right this time, and stores one INCOME row and one AmountUnit
            // row, both selected.
            DBSessionFactory.getDBSession("DS033").executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,'1' from EAP_FunctionAuth where menucode='RCHK1001' and name='Operation';" +
                "insert into RCHK_Setting(settingType,settingID,settingCode,settingName,isSelected) values ('INCOME',1,'S01','主营业务收入',1),('AmountUnit',2,'1','万元',1)");
            JToken set = data(call("YlfxGetSetting", "{\"reportName\":\"lrfx\",\"querySettingsKeys\":[\"srtjfw\",\"jedwawyxs\"]}"))["settings"];
            // srtjfw shows the INCOME row and jedwawyxs the AmountUnit row, each as code, name and
            // selected flag under the default object.
            Assert.Equal("S01 主营业务收入 1", string.Join(" ", set["srtjfw"]["settingObjects"]["default"]["rowData"][0].Take(3)));
            Assert.Equal("1 万元 1", string.Join(" ", set["jedwawyxs"]["settingObjects"]["default"]["rowData"][0].Take(3)));
        }

        [Fact]
        public void A_session_that_is_no_longer_online_is_refused()
        {
            // After UnRegister, the session s033 set on the user is no longer online, so the call
            // answers a SessionException.
            ServiceFactory.getService<ILogin>().UnRegister("s033", "browser");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", SessionID = "s033", IsLogin = true });
            Assert.Equal(typeof(SessionException).FullName, (string)call("GetUserInfo")["ExceptionType"]);
        }

        [Fact]
        public void A_member_query_needs_a_report_model_and_a_dimension_on_the_data_pool()
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "DS033", IsLogin = true });
            RCHKMemberBP bp = new RCHKMemberBP();
            // With neither a model nor a member set, the call fails with RCHK_00001; with both set
            // but no dimension on the data pool, it fails with RCHK_00003.
            Assert.Equal("RCHK_00001", Assert.Throws<BusinessException>(() => bp.GetMemberValueForList(new ParasOfGetMember())).ErrorCode);
            Assert.Equal("RCHK_00003", Assert.Throws<BusinessException>(() => bp.GetMemberValueForList(new ParasOfGetMember { ReportModelCode = "FundAnalysis", RCHKMemberDTO = bp.FindByCode("acc_SAAmount") })).ErrorCode);
        }
    }
}
