/*
 * Runs cloud-accounting API clients in one of three modes named by the first input. J155 only
 * builds requests and prints them through reflection. J156 and J157 start HkjStandIn on the data
 * folder, trust it and point CloudDomainApi.CloudDomainName at its port before any API object is
 * built, then list the requests it received. J156 fetches a node token and uses it for app
 * initialisation and the org list; J157 uses a fixed token and the first book's id for each query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ufida.T.Stubs;
using Ufida.T.Tool.Upgrade.HKJAPI;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 044: the cloud accounting client. Input: job [dataFolder], e.g. `J157 tests/data/044`.
    /// J155 (and OpenedOrgListApi in J156) go to hosts fixed in the code: the request is built and printed, not sent.
    /// J156/J157 run against the stand-in (stubs/Ufida.T.Stubs.Hkj) serving dataFolder: CloudDomainApi.CloudDomainName points at it.
    /// </summary>
    public static class Example044
    {
        public static void Run(string[] input)
        {
            if (input[0] == "J155")
            {
                show(new CloudDomainApi("hkj1"));
                show(new CiaUserApi("cia-token"));
                show(new FindOrgSubAppDetailInfoListApi("cia-token", "hkj1"));
                return;
            }
            using (HkjStandIn standIn = new HkjStandIn(input[1]))
            {
                // Trust is called and the domain name is set before any API object is created
                // here, so every client talks to the local server on its port.
                standIn.Trust();
                CloudDomainApi.CloudDomainName = "127.0.0.1:" + standIn.Port;
                if (input[0] == "J156")
                {
                    NodeTokenApi tokenApi = new NodeTokenApi("hkj1");
                    tokenApi.setParam("cia-token");
                    // The token is taken from the token field of the JSON answer and then passed
                    // to InitHkjAppApi and OpenedOrgListApi.
                    string token = (string)JObject.Parse(tokenApi.GetResultString())["token"];
                    HkjAppInfoObj app = new InitHkjAppApi("hkj1", token).GetResult();
                    Console.WriteLine("node token {0}; initHkjApp admin={1} appId={2} edition={3}", token, app.admin, app.authItems.appId, app.authItems.edition);
                    show(new OpenedOrgListApi(token));
                }
                else
                {
                    string token = "nt-001";
                    // Only the first book is used; an empty book list would throw here.
                    string book = new ListApi("hkj1", token).GetBookList()[0].id;
                    Console.WriteLine("book " + JsonConvert.SerializeObject(new QueryBookApi("hkj1", token, "0").GetDetailBookInfo(book), ignore));
                    print("accounts", new AccountApi("hkj1", token).GetResultList(book));
                    print("persons", new PersonApi("hkj1", token).GetResultList(book));
                    print("vouchers", new DocApi("hkj1", token).GetResultList(book, "202401", "202402"));
                    IList<object> invoices = new InvoiceApi("hkj1", token).GetResultList(book, "OUT", "202401", "202402");
                    print("invoices", invoices);
                    // The first invoice's id selects its detail, and the cast takes the list items
                    // to be Invoices.
                    print("invoice detail", new InvoiceDetailApi("hkj1", token).GetResultList(book, ((Invoices)invoices[0]).id));
                    print("wages", new WagesApi("hkj1", token, "0").GetResultList(book, "202401"));
                }
                foreach (string request in standIn.Requests) Console.WriteLine("  stand-in got: " + request);
            }
        }

        /// <summary>
        /// Properties holding their default values are left out of the printed JSON.
        /// </summary>
        private static readonly JsonSerializerSettings ignore = new JsonSerializerSettings { DefaultValueHandling = DefaultValueHandling.Ignore };

        private static void print(string what, IList<object> list)
        {
            Console.WriteLine("{0} ({1}):", what, list.Count);
            foreach (object item in list) Console.WriteLine("  " + JsonConvert.SerializeObject(item, ignore));
        }

        /// <summary>The request an api would send: method, URL and parameters (protected members of ApiBase).</summary>
        private static void show(ApiBase api)
        {
            // Reflection reads ApiBase's non-public m_httpMethod field and ParamDic and calls
            // GetFullUrl, so the request is shown without being sent.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            Console.WriteLine("{0}: {1} {2} (fixed host, not sent)", api.GetType().Name, typeof(ApiBase).GetField("m_httpMethod", flags).GetValue(api),
                typeof(ApiBase).GetMethod("GetFullUrl", flags).Invoke(api, null));
            // ParamDic is walked as a non-generic IDictionary, printing one key=value line per
            // parameter.
            foreach (DictionaryEntry p in (IDictionary)typeof(ApiBase).GetField("ParamDic", flags).GetValue(api))
                Console.WriteLine("  {0}={1}", p.Key, p.Value);
        }
    }
}
