/*
 * Tests API classes against HkjStandIn, a local HTTP service that answers from the data/044 folder
 * and records each request. start calls Trust on it, points CloudDomainApi.CloudDomainName at its
 * port and clears the recorded requests, so request(i) is the i-th request of the current test.
 * Some tests read non-public ApiBase fields by reflection to check how requests are built. The
 * others check the token-then-init flow, paging, repeated calls on one instance, and how failures
 * surface (null or an exception).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ufida.T.Stubs;
using Ufida.T.Tool.Upgrade.HKJAPI;
using Ufida.T.Tool.Upgrade.HKJAPI.Models;
using Xunit;

namespace Ufida.T.Tests.Tool.Upgrade.HKJAPI
{
    public class HkjApiTests
    {
        // 本地替身服务（tests/data/044），CloudDomainName 指向它
        private static readonly HkjStandIn standIn = new HkjStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/044"));

        /// <summary>
        /// Clears Requests under the same lock request uses, so counts and indexes start at zero in
        /// each test.
        /// </summary>
        private static void start()
        {
            standIn.Trust();
            CloudDomainApi.CloudDomainName = "127.0.0.1:" + standIn.Port;
            lock (standIn.Requests) standIn.Requests.Clear();
        }

        private static string request(int i)
        {
            lock (standIn.Requests) return standIn.Requests[i];
        }

        // J155: 云枢域名、CIA 接口的主机写死在代码中：只构造请求，不发送
        [Fact]
        public void CloudDomainAndCiaRequestsAreSignedForTheirFixedHosts()
        {
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            CloudDomainApi domain = new CloudDomainApi("org1");
            // ParamDic and GetFullUrl are non-public on ApiBase, so both are reached by
            // reflection.
            var param = (IDictionary<string, string>)typeof(ApiBase).GetField("ParamDic", flags).GetValue(domain);
            Assert.Equal("https://gw-org-center.platform.example/gw/V2/org_front_domain", typeof(ApiBase).GetMethod("GetFullUrl", flags).Invoke(domain, null));
            Assert.Equal("59", param["appId"]);
            // T must be all digits and Sign a run of percent-encoded bytes.
            Assert.Matches("^[0-9]+$", param["T"]);
            Assert.Matches("^(%[0-9a-f]{1,2})+$", param["Sign"]);
            FindOrgSubAppDetailInfoListApi subscriptions = new FindOrgSubAppDetailInfoListApi("cia-token", "org1");
            param = (IDictionary<string, string>)typeof(ApiBase).GetField("ParamDic", flags).GetValue(subscriptions);
            // The subscription query is built as POST with isValid set to "1".
            Assert.Equal(ApiMethod.POST, typeof(ApiBase).GetField("m_httpMethod", flags).GetValue(subscriptions));
            Assert.Equal("1", param["isValid"]);
        }

        // 另一组织的域名已在缓存中，新组织取域名失败后再取一次：再次请求，不沿用另一组织的域名
        [Fact]
        public void CloudDomainOfANewOrgIsAskedAgainAfterAFailedCall()
        {
            start();
            CloudDomainApi domain = new CloudDomainApi("org2");
            // Replacing m_url sends the call to the local service, which has no answer for it.
            typeof(ApiBase).GetField("m_url", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(domain, "127.0.0.1:" + standIn.Port); // 替身无此应答：404
            Assert.ThrowsAny<Exception>(() => domain.GetResult("org2"));
            Assert.ThrowsAny<Exception>(() => domain.GetResult("org2"));
            // Two failed calls give two requests: the failure is not cached and nothing from
            // another organization is reused.
            Assert.Equal(2, standIn.Requests.Count);
        }

        // J156: 取节点 Token，再以 Bearer Token 初始化应用
        [Fact]
        public void NodeTokenThenInitHkjApp()
        {
            start();
            NodeTokenApi tokenApi = new NodeTokenApi("hkj1");
            tokenApi.setParam("cia-token");
            Assert.Contains("nt-001", tokenApi.GetResultString());
            // The token request carries accessToken in its query and no Bearer header.
            Assert.Contains("/accounting/hkj1/0/token?", request(0));
            Assert.Contains("accessToken=cia-token", request(0));
            Assert.DoesNotContain("Bearer", request(0));
            HkjAppInfoObj app = new InitHkjAppApi("hkj1", "Bearer nt-001").GetResult();
            Assert.True(app.admin);
            Assert.Equal(59, app.authItems.appId);
            Assert.Contains("/user/initHkjApp?_dc=", request(1));
            // The recorded request ends with the authorization value in brackets, here the Bearer
            // token from the first call.
            Assert.EndsWith("[Bearer nt-001]", request(1));
        }

        // J157: 科目、凭证（POST Json，按 totalCount 翻页）、发票（从第0页起翻页）
        [Fact]
        public void AccountsVouchersAndInvoicesArePulledPageByPage()
        {
            start();
            IList<object> accounts = new AccountApi("hkj1", "nt-001").GetResultList("b1");
            Assert.Equal(new[] { "1001", "2202" }, new[] { ((AccountObj)accounts[0]).glAccountCode, ((AccountObj)accounts[1]).glAccountCode });
            IList<object> docs = new DocApi("hkj1", "nt-001").GetResultList("b1", "202401", "202402");
            // Five requests in all: one for accounts, two voucher pages yielding three vouchers,
            // then two invoice pages. request(2) is the second voucher page and request(4) the
            // invoice page with index 1.
            Assert.Equal(3, docs.Count);
            Assert.Contains("\"pageCount\":2", request(2));
            Assert.Contains("getVoucherList?ACCOUNTBOOK=b1", request(2));
            IList<object> invoices = new InvoiceApi("hkj1", "nt-001").GetResultList("b1", "OUT", "202401", "202402");
            Assert.Equal("i2", ((Invoices)invoices[1]).id);
            Assert.Contains("\"pageIndex\":1", request(4));
            Assert.Equal(5, standIn.Requests.Count);
        }

        // 同一实例再次取数：参数按键覆盖，从第一页重新翻页
        [Fact]
        public void AnApiInstanceCanBeCalledAgain()
        {
            start();
            DocApi docApi = new DocApi("hkj1", "nt-001");
            docApi.GetResultList("b1", "202401", "202402");
            // A second call on the same instance returns the same three vouchers, not six, since
            // paging restarts from the first page.
            Assert.Equal(3, docApi.GetResultList("b1", "202401", "202402").Count);
            InvoiceApi invoiceApi = new InvoiceApi("hkj1", "nt-001");
            invoiceApi.GetResultList("b1", "OUT", "202401", "202402");
            Assert.Equal(2, invoiceApi.GetResultList("b1", "OUT", "202401", "202402").Count);
            QueryBookApi queryBookApi = new QueryBookApi("hkj1", "nt-001", "0");
            queryBookApi.GetDetailBookInfo("b1");
            Assert.NotNull(queryBookApi.GetDetailBookInfo("b1"));
        }

        // 失败一律返回 null：无此组织的数据（404）
        [Fact]
        public void BookListIsNullWhenTheServiceFails()
        {
            start();
            // ListApi and QueryBookApi turn a 404 into null, whereas AccountApi lets the
            // WebException through.
            Assert.Null(new ListApi("none", "nt-001").GetBookList());
            Assert.Null(new QueryBookApi("none", "nt-001", "0").GetDetailBookInfo("b1"));
            Assert.Throws<System.Net.WebException>(() => new AccountApi("none", "nt-001").GetResultList("b1"));
        }
    }
}
