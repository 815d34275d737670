using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.Stubs;
using Xunit;

namespace Ufida.T.Tests.ME
{
    /// <summary>账套 acc1 的积分数据见 data/027/points.sql：会员 1 积分 330、储值 20，会员 2 积分 40；普通卡积分转储值规则 100→10、50→4。
    /// 项目储值（data/027/project.sql）：服务项目 1 洗车（存货 5，零售价 35），结算方式 1 现金，零售客户 9。</summary>
    public class PointsAndProjectStorageTests : IDisposable
    {
        private static readonly Type[] StandIns = { typeof(IUserService), typeof(IVoucherTypeService) };

        public PointsAndProjectStorageTests()
        {
            foreach (Type t in StandIns) ServiceFactory.Register(t, ServiceStandIn.Create(t));
            // A new GUID-named folder per test instance keeps each test's tables apart, since
            // xUnit builds a fresh class instance for every test.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-027p-" + Guid.NewGuid().ToString("N")));
            // The sign-in date 2026-12-13 matches the voucher dates used below, so the services
            // see them as falling in the current period.
            TPContext.Current.SetUser(new UserInfo("demo", "", "acc1", new DateTime(2026, 12, 13), "1", 2026, 12) { UserID = "1", PersonName = "张三" });
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/points.sql")));
        }

        public void Dispose()
        {
            TPContext.Current.SetUser(null);
            foreach (Type t in StandIns) ServiceFactory.Register(t, null);
        }

        [Fact]
        public void J064_TimesCardTopUpIsPaidSavedAndAudited()
        {
            // Organ 2 is added only here, and the sale below is tagged with it.
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/project.sql")) + "insert into AA_MarketingOrgan (id,code,name) values (2,'02','分部');");
            var calls = new List<string>();
            Action<string> log = ServiceStandIn.Log;
            // Each logged call is kept for the asserts and still forwarded to the previous logger;
            // the finally block puts that logger back so later tests do not write into this list.
            ServiceStandIn.Log = s => { calls.Add(s); log(s); };
            Ufida.T.ME.DTO.MemberMBDTO.MbSubCardEntity result;
            try
            {
                var sale = Sale(1);
                sale.IdMarketingOrgan = 2;
                result = ServiceFactory.getService<IProjectStorage>().SaveByPost(sale);
            }
            finally { ServiceStandIn.Log = log; }
            Assert.True(result.IsSucceed, result.ErrorMsg);
            // Customer 9 is the retail customer, 300 is the stored amount and 35 the project's
            // retail price copied onto the detail row.
            Assert.Equal("9|300|35", Value("select idcustomer||'|'||cast(storageamount as int)||'|'||(select cast(retailprice as int) from ME_ProjectStorage_b) from ME_ProjectStorage"));
            Assert.Equal("新增,自动审核", Value("select group_concat(logAction) from ME_ProjectStorage_Logs"));
            // the audit puts the 10 times and 300 on the member's times card of the project (10 times, 300 before)
            Assert.Equal("1|20|20|600|600", Value("select group_concat(id||'|'||cast(buytimes as int)||'|'||cast(balancetimes as int)||'|'||cast(projectamount as int)||'|'||cast(balanceamount as int)) from ME_MemberProjectStorage_TimesCard"));
            Assert.Contains(calls, c => c.Contains("IPayTool`1") && c.Contains(".ExecutePay("));
        }

        // J064: a sale for the disabled store 2 or for a store that does not exist is refused and not kept
        [Fact]
        public void J064_ASaleForADisabledOrUnknownStoreIsRefused()
        {
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/project.sql")));
            // Both stores get the same message, and the count below shows that neither refused
            // sale left a ProjectStorage row.
            foreach (int store in new[] { 2, 77 })
                Assert.Equal("当前门店(Store)不存在或已停用", ServiceFactory.getService<IProjectStorage>().SaveByPost(Sale(store)).ErrorMsg);
            Assert.Equal("0", Value("select count(*) from ME_ProjectStorage"));
        }

        /// <summary>
        /// Member 1 buys 10 uses of project 1 for 300, settled by one cash line of 300, so the
        /// header, detail and settle amounts agree.
        /// </summary>
        private static ProjectStorageVoucherDTO Sale(int store)
        {
            return new ProjectStorageVoucherDTO { IdMember = 1, IdStore = store, VoucherDate = new DateTime(2026, 12, 13), StorageAmount = 300,
                Details = new List<ProjectStorageVoucherProjectDetailDTO> { new ProjectStorageVoucherProjectDetailDTO { IdServiceProject = 1, Quantity = 10, Amount = 300 } },
                StorageMutiSettleDetails = new List<ProjectStorageVoucherMutiSettleDetailDTO> { new ProjectStorageVoucherMutiSettleDetailDTO { IdsettleStyle = 1, SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { ID = 1, Code = "01" }, StorageAmount = 300 } } };
        }

        /// <summary>
        /// Reads the first column of the first row and returns it as text so asserts can compare
        /// concatenated SQL results as strings.
        /// </summary>
        private static string Value(string sql) { return Convert.ToString(DBSessionFactory.getDBSession().findValue(sql)); }

        /// <summary>
        /// Each argument becomes one use line of project 1 in a single limited package, for member
        /// 1 at store 1 on POS P1.
        /// </summary>
        private static Ufida.T.ME.DTO.MemberMBDTO.ProjectStorageUseData Use(params decimal[] times)
        {
            return new Ufida.T.ME.DTO.MemberMBDTO.ProjectStorageUseData { IdMember = 1, IdStore = 1, PosCode = "P1", PackageInfo = new List<Ufida.T.ME.DTO.MemberMBDTO.PackageInfo> { new Ufida.T.ME.DTO.MemberMBDTO.PackageInfo { PackageIsLimit = true,
                ProjectInfo = times.Select(t => new Ufida.T.ME.DTO.MemberMBDTO.ProjectInfo { ProjectID = "1", IDKey = "1", UseQuantity = t }).ToList() } } };
        }

        [Fact]
        public void J064_ConsumingATimesCardMakesARetailReceiptAndTakesItsTimes()
        {
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/project.sql")));
            var result = ServiceFactory.getService<IProjectStorage>().ConsumeByPost(Use(4));
            Assert.True(result.IsSucceed, result.ErrorMsg);
            Assert.Equal("1|1|P1|2", Value("select id||'|'||idmember||'|'||POSCode||'|'||idmarketingOrgan from RE_Retail"));   // the organ of store 1
            // 4 uses out of the card's 10 times and 300 are charged 4 × 30 = 120, with retail
            // price 35 still carried on the line.
            Assert.Equal("1|5|4|120|35", Value("select idRetailDTO||'|'||idinventory||'|'||cast(quantity as int)||'|'||cast(taxamount as int)||'|'||cast(retailprice as int) from RE_Retail_b"));
            // The card drops from 10 times and 300 to 10−4=6 times and 300−120=180.
            Assert.Equal("6|180", Value("select cast(balancetimes as int)||'|'||cast(balanceamount as int) from ME_MemberProjectStorage_TimesCard where id=1"));
        }

        [Fact]
        public void J064_StockCheckAnswersFromTheCurrentStockOfTheItem()
        {
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/project.sql")));
            IProjectStorage projects = ServiceFactory.getService<IProjectStorage>();
            // Use(2, 1) needs 2+1=3 of item 5 in total, and with no stock row at all the check
            // reports not enough.
            Assert.False(((Ufida.T.RE.DTO.AvailableFeedBackEntity)projects.ServiceProjectInventoryAvailableQuantityCheck(Use(2, 1)).Data).IsEnough);   // 没有现存量
            DBSessionFactory.getDBSession().executeNonQuery("insert into ST_CurrentStock (idinventory,idwarehouse,BaseQuantity) values (5,1,2)");
            Assert.False(((Ufida.T.RE.DTO.AvailableFeedBackEntity)projects.ServiceProjectInventoryAvailableQuantityCheck(Use(2, 1)).Data).IsEnough);   // 2 < 3
            // A second warehouse adds 1, so warehouses 1 and 2 together hold 2+1=3, which matches
            // what is needed.
            DBSessionFactory.getDBSession().executeNonQuery("insert into ST_CurrentStock (idinventory,idwarehouse,BaseQuantity) values (5,2,1)");
            var enough = projects.ServiceProjectInventoryAvailableQuantityCheck(Use(2, 1));
            // When there is enough stock the check returns neither feedback data nor an error.
            Assert.Null(enough.Data);
            Assert.Null(enough.ErrorMsg);
        }


        [Fact]
        public void J066_OneMembersPointsAreClearedAndABulkClearNeedsEnabledMembers()
        {
            IIntegralClear clear = ServiceFactory.getService<IIntegralClear>();
            // Member 2 holds 40 points, and clearing all 40 should bring the balance to 0 and
            // write one clear record and one points detail of 40.
            clear.Create(new IntegralClearDTO { Member = new Ufida.T.AA.DR.DTO.MemberDTO { ID = 2, BalanceIntegral = 40 }, ClearIntegral = 40, ClearDate = new DateTime(2026, 12, 10), ClearReason = "单个清除" });
            Assert.Equal("0", Value("select cast(balanceintegral as int) from AA_DR_Member_Integral where idmember=2"));
            Assert.Equal("40", Value("select cast(integral as int) from AA_DR_MemberIntegralDetails where idmember=2 and integraltype='1641'"));
            Assert.Equal("40", Value("select cast(clearintegral as int) from ME_IntegralClear where idmember=2"));
            // Changing member 1's state leaves the bulk clear with no member to work on, so it
            // throws instead of clearing.
            DBSessionFactory.getDBSession().executeNonQuery("update AA_DR_MemberNew set memberstate='1637' where id=1");
            BusinessException none = Assert.Throws<BusinessException>(() => clear.IntegralClear(new[] { "1" }, new IntegralClearDTO { ClearDate = new DateTime(2026, 12, 10) }));
            Assert.Contains("需要清理积分的会员为空", none.Message);
            // The failed bulk clear must not leave a task lock row behind.
            Assert.Equal("0", Value("select count(*) from RE_TaskLock"));
        }

        [Fact]
        public void J067_AuditedGiftRedemptionTakesThePointsAndAsksForAStockDispatch()
        {
            IIntegralForGift gifts = ServiceFactory.getService<IIntegralForGift>();
            var calls = new List<string>();
            Action<string> log = ServiceStandIn.Log;
            ServiceStandIn.Log = s => { calls.Add(s); log(s); };
            try
            {
                // AutoOutStock set to true is what should make the audit ask the other-dispatch
                // service to generate a stock dispatch.
                gifts.Audit(new IntegralForGiftDTO { ID = 1, Code = "ME25-001", Idmember = 1, ThisTotalIntegral = 80, VoucherDate = new DateTime(2026, 12, 12), AutoOutStock = true, Ts = "t1",
                    Details = new List<IntegralForGiftDetailDTO> { new IntegralForGiftDetailDTO { ID = 1, Idinventory = 5, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5 }, Quantity = 1 } } });
            }
            finally { ServiceStandIn.Log = log; }
            // The audit writes an 80-point detail under the voucher's code, matching
            // ThisTotalIntegral.
            Assert.Equal("80", Value("select cast(integral as int) from AA_DR_MemberIntegralDetails where idmember=1 and integraltype='1642' and vouchercode='ME25-001'"));
            Assert.Contains(calls, c => c.Contains("IOtherDispatch.AutoGenDispatch(Ufida.T.ME.DTO.IntegralForGiftDTO)"));
        }

        // J067: a gift voucher keeps the marketing organ it is made with and is read back with it
        [Fact]
        public void J067_GiftVoucherKeepsItsMarketingOrgan()
        {
            IntegralForGiftDTO read = CreatedGiftVoucher();
            Assert.Equal("01|总部", read.MarketingOrgan?.Code + "|" + read.MarketingOrgan?.Name);
        }

        // J067: a gift voucher is kept made (181) and audited (189); unaudited, it gives its points back (its points details removed); changed as
        // read back, its update takes the stored voucher's points back and writes its own; deleted, it takes its points details with it
        [Fact]
        public void J067_GiftVoucherIsAuditedUnauditedChangedAndDeleted()
        {
            IIntegralForGift gifts = ServiceFactory.getService<IIntegralForGift>();
            IntegralForGiftDTO read = CreatedGiftVoucher();
            Assert.Equal("181", read.VoucherState?.Id);
            gifts.Audit(read);
            read = gifts.FindById(read.ID);
            Assert.Equal("189", read.VoucherState?.Id);
            gifts.Unaudit(read);
            read = gifts.FindById(read.ID);
            // After unaudit the voucher is back in state 181 and no points detail of that type
            // remains.
            Assert.Equal("181|0", read.VoucherState?.Id + "|" + Value("select count(*) from AA_DR_MemberIntegralDetails where integraltype='1642'"));
            read.VoucherDate = new DateTime(2026, 12, 11);
            gifts.Update(read);
            read = gifts.FindById(read.ID);
            // The update keeps the new date and leaves a single 40-point detail, not the old one
            // plus a new one.
            Assert.Equal("2026-12-11|40", read.VoucherDate.ToString("yyyy-MM-dd") + "|" + Value("select group_concat(cast(integral as int)) from AA_DR_MemberIntegralDetails where integraltype='1642'"));
            gifts.Delete(read);
            // Deleting removes the voucher row and its points details together.
            Assert.Equal("0|0", Value("select (select count(*) from ME_IntegralForGift where id=" + read.ID + ")||'|'||(select count(*) from AA_DR_MemberIntegralDetails where integraltype='1642')"));
        }

        // J067: of two copies of a gift voucher read back, the second's delete, the voucher deleted by the first, is refused and a cloud member's points come back once
        [Fact]
        public void J067_ASecondCopysDeleteOfADeletedGiftVoucherIsRefused()
        {
            IIntegralForGift gifts = ServiceFactory.getService<IIntegralForGift>();
            // Giving member 1 a uid marks it as the cloud member the test's comment refers to.
            DBSessionFactory.getDBSession().executeNonQuery("update AA_DR_MemberNew set uid=7 where id=1");
            IntegralForGiftDTO first = CreatedGiftVoucher(), second = gifts.FindById(first.ID);
            gifts.Delete(first);
            Assert.Throws<IntercurrentException>(() => gifts.Delete(second));
            // The second delete throws rather than returning the 40 points again, which would have
            // made the balance 370.
            Assert.Equal("330", Value("select cast(balanceintegral as int) from AA_DR_Member_Integral where idmember=1"));   // 290 while it was made
        }

        /// <summary>
        /// Loads the project data and adds organ 01. It sets the account's Member setting and a
        /// period 12 of 2026 that covers the voucher date. It then creates a 40-point gift voucher
        /// for member 1 and reads it back by looking up its id through its code.
        /// </summary>
        private IntegralForGiftDTO CreatedGiftVoucher()
        {
            DBSessionFactory.getDBSession().executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/project.sql")) + "insert into AA_MarketingOrgan (id,code,name) values (1,'01','总部'); update eap_accInformation set value='1' where name='Member';" +
                "insert into SM_Period (id,currentyear,currentperiod,begindate,enddate) values (12,2026,12,'2026-12-01','2026-12-31')");
            IIntegralForGift gifts = ServiceFactory.getService<IIntegralForGift>();
            gifts.Create(new IntegralForGiftDTO { Code = "ME25-002", Idmember = 1, ThisTotalIntegral = 40, VoucherDate = new DateTime(2026, 12, 13), IdmarketingOrgan = 1,
                Details = new List<IntegralForGiftDetailDTO> { new IntegralForGiftDetailDTO { Idinventory = 5, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5 }, Quantity = 1 } } });
            return gifts.FindById(Value("select id from ME_IntegralForGift where code='ME25-002'"));
        }

        [Fact]
        public void J068_PointsTurnIntoStoredValueByTheTypesRulesAndTheVoucherIsPosted()
        {
            IIntegralForStorage storage = ServiceFactory.getService<IIntegralForStorage>();
            // Called with no member and the date 2026-12-13, it yields exactly one member line
            // from points.sql.
            IntegralForStorageDetailDTO detail = Assert.Single(storage.MemberChanged(null, "2026-12-13"));
            // Member 1's 330 points under rules 100→10 and 50→4 convert 3×100=300 points into 30.
            // The remaining 30 points are under 50, so nothing more converts, and stored value
            // goes from 20 to 20+30=50.
            Assert.Equal(new decimal?[] { 300, 30, 30, 50 }, new[] { detail.ForStorageIntegral, detail.ForStorageAmount, detail.BalanceIntegralAfter, detail.BalanceStorageAfter });
            // The voucher is audited by ID and timestamp alone, and the assert below reads its
            // post state back.
            storage.Audit(new IntegralForStorageDTO { ID = 1, Code = "ME28-001", VoucherDate = new DateTime(2026, 12, 13), Ts = "t1" });
            Assert.Equal("637", Value("select poststate from ME_IntegralForStorage where id=1"));
            // member 1: 330 - 300 points, 20 + 30 stored value (30 of it from points), a 2118 points detail and a 2123 stored-value detail
            Assert.Equal("30|50|30", Value("select cast(balanceintegral as int)||'|'||cast(balancestorage as int)||'|'||cast(balanceinteforstorage as int) from AA_DR_Member where id=1"));
            Assert.Equal("2118|300|2123|30", Value("select (select integraltype||'|'||cast(integral as int) from AA_DR_MemberIntegralDetails where vouchercode='ME28-001')||'|'||(select storagetype||'|'||cast(storage as int) from AA_DR_MemberStorageDetails where vouchercode='ME28-001' and idmember=1)"));
        }
    }
}
