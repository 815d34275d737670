/*
 * Integration tests for the member module's services and reports, run against a data folder of
 * their own and seeded with two member types, two members with points, and one upgrade rule. For
 * each test the constructor registers objects for the service types in StandIns, points
 * DBSessionFactory at a fresh temporary folder, signs in user 1 of account acc1 and inserts the
 * seed rows. Dispose clears the user and those registrations. Tests call services through
 * ServiceFactory, the REST path in Rest, or ReportEngine, and then read tables back with Value.
 * Tests that store top-ups must first run Settlement and Grant the ME26 Add right.
 */
using Ufida.T.BAP.Base.Report;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.Stubs;
using Ufida.T.Tests.Rest;
using Ufida.T.EAP.Aop.Session;
using System.Runtime.Remoting.Messaging;
using Xunit;

namespace Ufida.T.Tests.ME
{
    /// <summary>账套 acc1：会员类别 1 普通、2 银卡（积分），会员 1（普通，积分 120，累计消费 800）、2（银卡）；升级规则 1→2 积分满 100。</summary>
    public class MemberTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so the Guid in "N" form (32 hex digits, no
        /// dashes) gives each test a data folder of its own, and seed rows never collide across
        /// tests.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "tplus-027-" + Guid.NewGuid().ToString("N"));

        // platform services that other tests' classes answer are answered by the stand-in here
        private static readonly Type[] StandIns = { typeof(IVoucherTypeService), typeof(IVoucherMessageRule) };

        /// <summary>
        /// The order matters: UseDataFolder has to come before the Sql call, because Sql takes its
        /// session from DBSessionFactory. Member 1's effectivedate is date('now') while member 2's
        /// is fixed in the past, so only member 1 falls in the current month. Member 1 is type 1
        /// with a points balance of 120, which is over rule 01's threshold of 100.
        /// </summary>
        public MemberTests()
        {
            // One object is registered per type, namely whatever ServiceStandIn.Create returns for
            // that type. It is registered before any service call in the test.
            foreach (Type t in StandIns) ServiceFactory.Register(t, ServiceStandIn.Create(t));
            DBSessionFactory.UseDataFolder(root);
            // User ID 1 and market organ 1 match the eap_user row '1' and the AA_MarketingOrgan
            // row 1 inserted below. Later checks expect makerid 1, maker u1 and organ 1 on the
            // rows that services write.
            TPContext.Current.SetUser(new UserInfo("u1", "", "acc1", new DateTime(2026, 12, 13), "1", 2026, 12) { UserID = "1", PersonName = "张三", CurrentMarketOrg = new MarketOrg { ID = "1" } });
            // the signed-in user 1 (u1) of the account, in its marketing organ 1 (read by the platform's user service)
            Sql("insert into eap_user (id,code,name) values ('1','u1','张三'); insert into AA_MarketingOrgan (id,code,name) values (1,'01','总部');" +
                "insert into AA_DR_MemberType (id,code,name,isintegral) values (1,'01','普通',1),(2,'02','银卡',1);" +
                "insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,totalamount,effectivedate,ts) values (1,'M1','王一','C1',1,'1636',800,date('now'),'t1'),(2,'M2','李二','C2',2,'1636',50,'2020-01-05','t1');" +
                "insert into AA_DR_Member_Integral values (1,120,120,0),(2,10,10,0);" +
                "insert into ME_MemberUpgradeSetting (id,code,idbeforeMemType,idafterMemType,upgradecondition,LowestTotalConsumAmount,LowestStorageAmount) values (1,'01',1,2,100,0,0)");
        }

        public void Dispose()
        {
            // The user is cleared here so that the next test's constructor starts from its own
            // SetUser call.
            TPContext.Current.SetUser(null);
            // This mirrors the constructor's loop over the same StandIns types, registering null
            // in place of the created objects.
            foreach (Type t in StandIns) ServiceFactory.Register(t, null);
        }

        /// <summary>
        /// Runs the whole text through one executeNonQuery on the factory's session, so one call
        /// may carry several statements separated by semicolons, as the constructor and Settlement
        /// pass. It always returns null.
        /// </summary>
        private static object Sql(string sql) { DBSession db = DBSessionFactory.getDBSession(); db.executeNonQuery(sql); return null; }

        /// <summary>
        /// Returns the single value findValue reads. A query that matches no row gives null, which
        /// the refused top-up test asserts on for ME_MemberStorage.
        /// </summary>
        private static object Value(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        /// <summary>A right given to a user by README's line: copied from its EAP_FunctionAuth row.</summary>
        private static void Grant(string menuCode, string name, string user)
        {
            // Copies every EAP_FunctionAuth row with the given menu code and right name into
            // EAP_HoldFunctionAuth, with idactor set to the user. If no such row exists, nothing
            // is inserted and the right stays missing. The values travel as parameters, not in the
            // text.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,@u from EAP_FunctionAuth where menucode=@m and name=@n",
                new System.Data.SqlClient.SqlParameter("@u", user), new System.Data.SqlClient.SqlParameter("@m", menuCode), new System.Data.SqlClient.SqlParameter("@n", name));
        }

        [Fact]
        public void J069_SettingsAreCreatedChangedAndAnySqlRuns()
        {
            // The same DTO object is sent twice: first as New to create rule 02 (type 2 → 1), then
            // as Modified with IdafterMemType 3. Reading code 02 back as 3 shows the second
            // UpdateList wrote the change to the table.
            IMemberUpgradeSetting settings = ServiceFactory.getService<IMemberUpgradeSetting>();
            MemberUpgradeSettingDTO dto = new MemberUpgradeSettingDTO { Code = "02", IdbeforeMemType = 2, IdafterMemType = 1, DTOStatus = DTOStatus.New };
            settings.UpdateList(new List<MemberUpgradeSettingDTO> { dto });
            dto.IdafterMemType = 3;
            dto.DTOStatus = DTOStatus.Modified;
            settings.UpdateList(new List<MemberUpgradeSettingDTO> { dto });
            Assert.Equal(3, Convert.ToInt32(Value("select idafterMemType from ME_MemberUpgradeSetting where code='02'")));
            // executeNonQuery on the gift-setting service runs arbitrary SQL against the account's
            // tables. Rule 01's threshold moves from the seeded 100 to 150, and this is checked
            // through the ordinary session.
            ServiceFactory.getService<IIntegralForGiftSetting>().executeNonQuery("update ME_MemberUpgradeSetting set upgradecondition=150 where code='01'");
            Assert.Equal(150, Convert.ToInt32(Value("select upgradecondition from ME_MemberUpgradeSetting where code='01'")));
        }

        /// <summary>lanmeria.ME.&lt;service&gt;.&lt;method&gt; over REST (015's handler) in the session of the test's user.</summary>
        private static string Rest(string method, string args)
        {
            // Args is spliced into the JSON as raw text, so callers pass valid JSON. The whole Api
            // value is then URL-escaped as one form field. The call runs in session me027. The
            // returned string begins with the HTTP status, for example "200 {\"Value\":null}".
            string result = RestTests.Call("/tplus/api/rest?IsFree=1", "POST", "Api=" + Uri.EscapeDataString("{\"MethodName\":\"lanmeria.ME." + method + "\",\"Args\":" + args + "}"), session: "me027");
            // After the call, the session slot of this thread's call context is set back to me027.
            // Code that runs next on this thread, such as Value reads, then sees the same session
            // name the REST call used.
            CallContext.SetData(SessionManager.SessionSlot, "me027");
            return result;
        }

        [Fact]
        public void J069_RulesKeepTheirThresholdAndPointsToCashTakesEachMemberTypeOnce()
        {
            // The slot and the user are set before the first REST call. This user has no
            // CurrentMarketOrg, unlike the one the constructor signs in.
            CallContext.SetData(SessionManager.SessionSlot, "me027");
            TPContext.Current.SetUser(new UserInfo("u1", "", "acc1", new DateTime(2026, 12, 13), "1", 2026, 12) { UserID = "1", PersonName = "张三" });
            // Status 0 in the JSON creates rule 02, and the read-back that follows finds it. Only
            // a reply starting with "200" counts as success.
            Assert.StartsWith("200", Rest("MemberUpgradeSetting.UpdateList", "{\"dtoList\":[{\"Code\":\"02\",\"IdbeforeMemType\":2,\"IdafterMemType\":1,\"Upgradecondition\":900,\"LowestTotalConsumAmount\":500,\"DTOStatus\":0}]}"));
            // Both numbers are cast to int before being joined with '|', so the stored 900 and 500
            // compare as "900|500" whatever numeric form the columns hold.
            Assert.Equal("900|500", Convert.ToString(Value("select cast(upgradecondition as int)||'|'||cast(LowestTotalConsumAmount as int) from ME_MemberUpgradeSetting where code='02'")));
            // Member types 1 and 2 each appear once, so the check passes and returns a null Value.
            // Listing type 1 twice makes the reply carry the error code
            // ME_IntegralSteadCashSetting_Error_00001.
            Assert.Equal("200 {\"Value\":null}", Rest("IntegralSteadCashSetting.CheckMemberType", "{\"list\":[{\"IdmemberType\":1},{\"IdmemberType\":2}]}"));
            Assert.Contains("ME_IntegralSteadCashSetting_Error_00001", Rest("IntegralSteadCashSetting.CheckMemberType", "{\"list\":[{\"IdmemberType\":1},{\"IdmemberType\":1}]}"));
        }

        [Fact]
        public void J070_MembersReachingTheirRuleAreUpgraded()
        {
            // FindMemberUpgrade returns 1. Member 1 (type 1, balance 120) meets rule 01's
            // threshold of 100. Member 2 is type 2, and no seeded rule starts from type 2.
            IMemberUpgrade upgrade = ServiceFactory.getService<IMemberUpgrade>();
            Assert.Equal(1, upgrade.FindMemberUpgrade("", false));
            upgrade.MemberUpgrade();
            // AA_DR_Member is read with columns that the tests seed into AA_DR_MemberNew,
            // AA_DR_Member_Integral and AA_DR_Member_Storage. Here member 1's type has become 2.
            Assert.Equal(2, Convert.ToInt32(Value("select idmembertype from AA_DR_Member where id=1")));
            // The upgrade record for 1 → 2 keeps the member's card code C1 as newcardcode.
            Assert.Equal("C1", Value("select newcardcode from AA_DR_MemberUpgradeRecord where idmember=1 and idoldmembertype=1 and idnewmembertype=2"));
        }

        [Fact]
        public void J063_TopUpIsRefusedWithoutTheFunctionRight()
        {
            // The top-up names its member only by card code C1, with a header amount of 100 equal
            // to its single detail.
            MemberStorageDTO dto = new MemberStorageDTO { ExternalCode = "POS-1", StorageAmount = 100, VoucherDate = new DateTime(2026, 12, 13),
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Member = new Ufida.T.AA.DR.DTO.MemberDTO { CardCode = "C1" }, ThisStorageAmount = 100 } } };
            // Without the ME26 Add right the call throws before storing anything. The next asserts
            // check that no voucher row exists and that a log row holds the refusal text.
            Exception refused = Assert.Throws<Exception>(() => ServiceFactory.getService<IMemberStorage>().CreateMemberStorage(dto, new Dictionary<string, object>()));
            Assert.Equal("当前操作员没有会员储值单新增权限", refused.Message);
            Assert.Null(Value("select id from ME_MemberStorage where externalcode='POS-1'"));
            // The log row is read through getUserCtrlTranSession, not the session Value uses. Its
            // logtiming holds the parameter-error text.
            Assert.Equal("会员储值单参数异常", DBSessionFactory.getUserCtrlTranSession().findValue("select logtiming from ME_MemberStorage_Logs where details='当前操作员没有会员储值单新增权限'"));
            Grant("ME26", "Add", "1");
            dto.ExternalCode = null;
            // With the right granted, the same DTO without ExternalCode fails on the next check.
            // So the right is checked before the external code.
            Assert.Equal("没有传入外部系统单据编码(ExternalCode)", Assert.Throws<Exception>(() => ServiceFactory.getService<IMemberStorage>().CreateMemberStorage(dto, new Dictionary<string, object>())).Message);
            // with its organ, settle style and bank account by name, the top-up is stored
            Sql(Settlement);
            dto.ExternalCode = "POS-1";
            dto.MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "01" };
            dto.StorageMutiSettleDetails = CashOf100();
            // stored and audited: member 1's stored value 5 + 100, a 2121 stored-value detail of the voucher
            Sql("insert into AA_DR_Member_Storage (idmember,balancestorage,totalstorage) values (1,5,5)");
            // IsAudit set to true makes the save also audit the voucher, so the member's balance
            // changes in this call.
            ServiceFactory.getService<IMemberStorage>().CreateMemberStorage(dto, new Dictionary<string, object> { { "IsAudit", true } });
            // Amount 100, organ 1 resolved from organ code 01, and poststate 93003. Member 1's
            // seeded 5 plus 100 gives 105 for both balance and total in the next assert.
            Assert.Equal("100|1|93003", Value("select cast(storageamount as int)||'|'||idmarketingOrgan||'|'||poststate from ME_MemberStorage where externalcode='POS-1'"));
            Assert.Equal("105|105", Value("select cast(balancestorage as int)||'|'||cast(totalstorage as int) from AA_DR_Member where id=1"));
            // The stored-value detail is tied to the voucher through its generated code, looked up
            // by the external code POS-1.
            Assert.Equal("2121|100|1", Value("select storagetype||'|'||cast(storage as int)||'|'||idmarketingOrgan from AA_DR_MemberStorageDetails where idmember=1 and vouchercode=(select code from ME_MemberStorage where externalcode='POS-1')"));
            // from the till (IsPosPost) of account 1, made by user 2 of organ 2 (the retail customer now of organ 2 only; member 1, now 银卡, takes stored value): stored as his organ's
            Sql("update AA_DR_MemberType set isstorage=1 where id=2; insert into eap_user (id,code,name,IdMarketingOrgan) values ('2','u2','李四',2); insert into AA_MarketingOrgan (id,code,name) values (2,'02','分部');" +
                "update AA_Partner set idmarketingOrgan=2 where id=9");
            Grant("ME26", "Add", "2");
            // The AccNum option of 1 has an EAP_Account row to match in the system data source,
            // and its DsName acc1 is the signed-in account.
            DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource).executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc1')");
            // MakerId "2" names user 2, who belongs to organ 2. With IsPosPost set, the voucher is
            // stored under organ 2, as the following assert reads back.
            ServiceFactory.getService<IMemberStorage>().CreateMemberStorage(new MemberStorageDTO { ExternalCode = "POS-2", MakerId = "2", StorageAmount = 100, VoucherDate = new DateTime(2026, 12, 13), MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "02" }, StorageMutiSettleDetails = CashOf100(),
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Member = new Ufida.T.AA.DR.DTO.MemberDTO { CardCode = "C1" }, ThisStorageAmount = 100 } } }, new Dictionary<string, object> { { "IsPosPost", true }, { "AccNum", 1 } });
            Assert.Equal("100|2", Value("select cast(storageamount as int)||'|'||idmarketingOrgan from ME_MemberStorage where externalcode='POS-2'"));
        }

        [Fact]
        public void J063_UnauditOfATopUpThatUpgradedGivesBackTheTypeAndDropsTheUpgrade()
        {
            // a top-up of 100 reaches rule 01 (type 1 → 2 from a single top-up of 0): audited at once, member 1 becomes type 2
            Sql(Settlement);
            Grant("ME26", "Add", "1");
            Sql("insert into AA_DR_Member_Storage (idmember,balancestorage,totalstorage) values (1,5,5)");
            IMemberStorage storage = ServiceFactory.getService<IMemberStorage>();
            // IsAudit makes the 100 top-up count at once: the balance goes 5 → 105 and rule 01
            // moves member 1 from type 1 to type 2.
            storage.CreateMemberStorage(new MemberStorageDTO { ExternalCode = "UP-1", StorageAmount = 100, VoucherDate = new DateTime(2026, 12, 13), MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "01" }, StorageMutiSettleDetails = CashOf100(),
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Member = new Ufida.T.AA.DR.DTO.MemberDTO { CardCode = "C1" }, ThisStorageAmount = 100 } } }, new Dictionary<string, object> { { "IsAudit", true } });
            // One read returns type, balance and the number of upgrade records of type '1663':
            // "2|105|1".
            Assert.Equal("2|105|1", Value("select idmembertype||'|'||cast(balancestorage as int)||'|'||(select count(*) from AA_DR_MemberUpgradeRecord where idmember=1 and upgradetype='1663') from AA_DR_Member where id=1"));
            // FindById loads the voucher through its id, which is found by external code UP-1, and
            // Unaudit reverses it.
            storage.Unaudit(storage.FindById(Value("select id from ME_MemberStorage where externalcode='UP-1'")));
            // After unaudit the type is back to 1, the balance back to 5, and the poststate is
            // 93000 instead of 93003. The upgrade count runs over the whole record table, so no
            // upgrade record is left for any member.
            Assert.Equal("1|5|0|93000", Value("select idmembertype||'|'||cast(balancestorage as int)||'|'||(select count(*) from AA_DR_MemberUpgradeRecord)||'|'||(select poststate from ME_MemberStorage) from AA_DR_Member where id=1"));
        }

        /// <summary>
        /// A single settlement line of 100, with the settle style and bank account given by name
        /// only. The names match the AA_SettleStyle and AA_BankAccount rows that Settlement
        /// inserts. Callers pair it with top-ups of 100.
        /// </summary>
        private static List<MemberStorageMutiSettleDetailDTO> CashOf100()
        {
            return new List<MemberStorageMutiSettleDetailDTO> { new MemberStorageMutiSettleDetailDTO { StorageAmount = 100,
                SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { Name = "现金" }, BankAccount = new Ufida.T.AA.DTO.BankAccountDTO { Name = "现金户" } } };
        }

        /// <summary>The member module on, the account's December period, its retail customer of organ 1, a settle style and a bank account; type 1 takes stored value.</summary>
        private const string Settlement = "update AA_DR_MemberType set isstorage=1 where id=1; update eap_accInformation set value='1' where name='Member'; insert into SM_Period (id,currentyear,currentperiod,begindate,enddate) values (12,2026,12,'2026-12-01','2026-12-31');" +
            "insert into AA_Partner (id,code,name,sellcustomer,disabled,idmarketingOrgan) values (9,'C09','零售客户',1,0,1);" +
            "insert into AA_SettleStyle (id,code,name) values (1,'01','现金'); insert into AA_BankAccount (id,code,name) values (1,'01','现金户')";

        [Fact]
        public void J073_PosShiftGetsItsTopUpsBySettleStyle()
        {
            // Vouchers 1 and 2 belong to till POS1, shift SH1, with poststates 93003 and 637.
            // Voucher 3 belongs to POS2. Their settlement lines are style 7: 100, style 7: 50,
            // style 8: 20, and style 7: 999 on voucher 3.
            Sql("insert into ME_MemberStorage (id,code,poststate,poscode,shiftvouchercode) values (1,'S1','93003','POS1','SH1'),(2,'S2','637','POS1','SH1'),(3,'S3','93003','POS2','SH1');" +
                "insert into ME_MemberStorage_MutiSettle (id,idMemberStorageDTO,idsettleStyle,storageamount) values (1,1,7,100),(2,2,7,50),(3,2,8,20),(4,3,7,999)");
            // The result is "style|sum," pairs for POS1/SH1 only. Style 7 gives 100 + 50 = 150
            // across both poststates, style 8 gives 20, and voucher 3's 999 is left out.
            string info = ServiceFactory.getService<IMemberStorage>().GetPosMemberStorageInfo("POS1", "SH1", "");
            // The trailing comma is trimmed and the pairs are sorted, so the assert does not
            // depend on the order of the pairs.
            Assert.Equal(new[] { "7|150", "8|20" }, info.TrimEnd(',').Split(',').OrderBy(x => x));
            // An empty shift code yields the empty string, not every shift of the till.
            Assert.Equal("", ServiceFactory.getService<IMemberStorage>().GetPosMemberStorageInfo("POS1", "", ""));
            Grant("ME26", "Add", "1");
            // This voucher names its member by Idmember 1 instead of a card code, and starts with
            // an empty settlement list.
            MemberStorageDTO pos = new MemberStorageDTO { VoucherDate = new DateTime(2026, 12, 13), StorageMutiSettleDetails = new List<MemberStorageMutiSettleDetailDTO>(),
                StorageDetails = new List<MemberStorageDetailDTO> { new MemberStorageDetailDTO { Idmember = 1, ThisStorageAmount = 100 } } };
            Assert.Equal("没有传入外部系统单据编码(ExternalCode)", Assert.Throws<Exception>(() => ServiceFactory.getService<INewRetailMemberStorage>().Save(pos)).Message); // past the ME26 right
            Sql(Settlement);
            pos.ExternalCode = "POS1-1";
            pos.MarketingOrgan = new Ufida.T.AA.DTO.MarketingOrganDTO { Code = "01" };
            pos.StorageMutiSettleDetails = CashOf100();
            // The member starts this test with a stored balance of 0, so after the 100 top-up the
            // balance is exactly 100.
            Sql("insert into AA_DR_Member_Storage (idmember,balancestorage,totalstorage) values (1,0,0)");
            ServiceFactory.getService<INewRetailMemberStorage>().Save(pos);
            Assert.Equal(100, Convert.ToInt32(Value("select storageamount from ME_MemberStorage where externalcode='POS1-1'")));
            Assert.Equal(100, Convert.ToInt32(Value("select balancestorage from AA_DR_Member where id=1")));   // audited on the POS's save
            // a refund at the till wants RE3002 ReturnStorage: given, the refund of more than the balance is refused by its amount
            Grant("RE3002", "ReturnStorage", "1");
            pos.ExternalCode = "POS1-2";
            // The same voucher with a new external code and -500 becomes a refund. That is more
            // than the balance of 100, so it is refused with error 00028.
            pos.StorageDetails[0].ThisStorageAmount = -500;
            Assert.Equal("AADR_Member_Error_00028: 本次退还的储值金额不可超出原储值余数！", Assert.ThrowsAny<Exception>(() => ServiceFactory.getService<INewRetailMemberStorage>().Save(pos)).Message);
        }

        [Fact]
        public void J065_AdjustingPointsChangesBalanceAndTotalAndKeepsADetail()
        {
            // member 3's type (普通) earns points: its type is read with the member
            Sql("insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,ts) values (3,'M3','赵三','C3',1,'1636','t1'); insert into AA_DR_Member_Integral values (3,40,60,0)");
            // An adjustment of -15 is applied to both figures: 40 - 15 = 25 and 60 - 15 = 45. A
            // detail row of -15 is written with the reason text.
            Assert.True(ServiceFactory.getService<IIntegralAdjust>().IntegralAdjust(new[] { "3" }, new IntegralAdjustDTO { AdjustIntegral = -15, AdjustReason = "补录" }));
            Assert.Equal("25|45", Value("select cast(balanceintegral as int)||'|'||cast(totalintegral as int) from AA_DR_Member where id=3"));
            Assert.Equal(-15, Convert.ToInt32(Value("select integral from AA_DR_MemberIntegralDetails where idmember=3 and integralchangereason='补录'")));
            // Member 4 has memberstate '1637' where the others have '1636', and has no type.
            // Member 5 is of the new type 3, whose isintegral is 0.
            Sql("insert into AA_DR_MemberNew (id,code,cardcode,memberstate,ts) values (4,'M4','C4','1637','t1');" +
                "insert into AA_DR_MemberType (id,code,name,isintegral) values (3,'03','储值卡',0); insert into AA_DR_MemberNew (id,code,cardcode,idmembertype,memberstate,ts) values (5,'M5','C5',3,'1636','t1')");
            // The refusal text is read from the exception's Data values, not from its Message. For
            // member 4 it reports the member as not enabled.
            Exception disabled = Assert.Throws<Exception>(() => ServiceFactory.getService<IIntegralAdjust>().IntegralAdjust(new[] { "4" }, new IntegralAdjustDTO { AdjustIntegral = 5 }));
            Assert.Contains("没有启用", string.Concat(disabled.Data.Values.Cast<object>()));
            // For member 5 the message includes the card code C5, followed by the text saying the
            // member has no points feature.
            Exception noPoints = Assert.Throws<Exception>(() => ServiceFactory.getService<IIntegralAdjust>().IntegralAdjust(new[] { "5" }, new IntegralAdjustDTO { AdjustIntegral = 5 }));
            Assert.Contains("C5的会员没有积分功能", string.Concat(noPoints.Data.Values.Cast<object>()));
        }

        [Fact]
        public void J063_TopUpRulesOfAMemberFollowItsTypeAndItsTotal()
        {
            // Member 1 is type 1 with a running top-up total of 300. Type 1 has single rules
            // (2099) of 100→10 and 500→80 and a total rule (2100) of 350→20. Type 2 has 50→8.
            Sql("insert into AA_DR_Member_Storage (idmember,balancestorage,balanceTotalStorage) values (1,0,300);" +
                "insert into AA_DR_MemberType_StorageRule (id,idMemberTypeDTO,storagetype,fullamount,presentamount,effectivedate) values (1,1,'2099',100,10,'2026-01-01'),(2,1,'2099',500,80,'2026-01-01'),(3,1,'2100',350,20,'2026-01-01'),(4,2,'2099',50,8,'2026-01-01')");
            // 100 now: the single top-up rule of 100 and the total of 300 + 100 over 350
            System.Data.DataTable rules = ServiceFactory.getService<IMemberStorage>().GetSingleMemberStorageRules(new DateTime(2026, 12, 13), "100", "M1");
            // For 100, the single 100 rule applies but 500 does not. The total 300 + 100 = 400
            // passes 350. Type 2's rule is left out because member 1 is type 1. Rows are labeled
            // by name.
            Assert.Equal(new[] { "10|单次储值", "20|累计储值" }, rules.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r["presentamount"]) + "|" + r["name"]).OrderBy(x => x));
        }

        [Fact]
        public void J066_BulkClearingClearsThePointsUpToTheDateThroughItsTempTable()
        {
            // The account row is written through the user-control session named CALVERIXSystem,
            // with cState 1.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,cState) values(1,'demo','acc1',1)");
            // member 1: 100 points up to the date, 20 after; member 2: 10 up to the date
            Sql("insert into AA_DR_MemberIntegralDetails (id,idmember,integral,integraltype,createdate) values (1,1,100,'1639','2026-11-01'),(2,1,20,'1639','2026-12-11'),(3,2,10,'1639','2026-10-01')");
            ServiceFactory.getService<IIntegralClear>().IntegralClear(new[] { "1", "2" }, new IntegralClearDTO { ClearDate = new DateTime(2026, 12, 10), ClearReason = "年末" });
            // The test polls for the two ME_IntegralClear rows, up to 100 times with a 100 ms
            // sleep (about ten seconds), instead of reading once after the call returns.
            for (int i = 0; i < 100 && Convert.ToInt32(Value("select count(*) from ME_IntegralClear")) < 2; i++) System.Threading.Thread.Sleep(100);
            // One clear row per member, ordered by member: member 1 clears 100 and member 2 clears
            // 10. The 20 dated after the clear date is kept.
            Assert.Equal("1:1:100,2:2:10", Value("select group_concat(id||':'||idmember||':'||cast(clearintegral as int)) from (select * from ME_IntegralClear order by idmember)"));
            // The balances fall by the cleared amounts: 120 - 100 = 20, and 10 - 10 = 0.
            Assert.Equal("20|0", Value("select (select cast(balanceintegral as int) from AA_DR_Member_Integral where idmember=1)||'|'||(select cast(balanceintegral as int) from AA_DR_Member_Integral where idmember=2)"));
            // The clearing detail rows of type '1641' carry the signed-in user's ID 1, code u1 and
            // organ 1 from the constructor's SetUser.
            Assert.Equal("1|u1|1", Value("select group_concat(distinct makerid||'|'||maker||'|'||idmarketingOrgan) from AA_DR_MemberIntegralDetails where integraltype='1641' and integralchangereason='年末'"));
            Assert.Equal("4,5", Value("select group_concat(id) from AA_DR_MemberIntegralDetails where integraltype='1641' and integralchangereason='年末'")); // numbered as the database numbers them
        }

        [Fact]
        public void J072_UpgradeWarningReportListsMembersNearTheirRule()
        {
            // The join keeps members whose points balance reaches the threshold of a rule that
            // starts from their type. Member 1 (type 1, 120 ≥ 100) is kept. Member 2 is type 2,
            // and no rule starts there.
            ReportQueryContext query = new ReportQueryContext
            {
                ReportName = "ME_MemberUpgradeWarningRpt",
                SqlResult = new ReportSqlResult
                {
                    SelectSql = "MemberDTO.code AS Member_Code, NewMemberType.name AS NewMemberType_Name",
                    JoinSql = " FROM AA_DR_Member MemberDTO JOIN ME_MemberUpgradeSetting MemberUpgradeSettingDTO ON MemberUpgradeSettingDTO.idbeforeMemType=MemberDTO.idmembertype" +
                        " AND MemberDTO.balanceintegral>=MemberUpgradeSettingDTO.upgradecondition JOIN AA_DR_MemberType NewMemberType ON NewMemberType.id=MemberUpgradeSettingDTO.idafterMemType",
                    WhereSql = "where 1=1",
                    OrderBySql = " ORDER BY MemberDTO.code"
                }
            };
            ReportQueryResult result = ReportEngine.Execute(query);
            Assert.Equal(1, result.Data.Rows.Count);
            Assert.Equal("M1", result.Data.Rows[0]["Member_Code"]);
            // The same context under a report name with no definition throws BusinessException.
            query.ReportName = "ME_NoSuchRpt";
            Assert.Throws<BusinessException>(() => ReportEngine.Execute(query));
        }

        [Fact]
        public void J072_BirthdayWarningAndProjectDetailsWithTheirSettleStyles()
        {
            // member 1's birthday in 5 days, member 2's 60 days ago: a warning of 10 days lists member 1
            Sql("update AA_DR_MemberNew set birthdate='" + DateTime.Today.AddDays(5).AddYears(-30).ToString("yyyy-MM-dd") + "' where id=1; update AA_DR_MemberNew set birthdate='" + DateTime.Today.AddDays(-60).AddYears(-25).ToString("yyyy-MM-dd") + "' where id=2");
            ReportQueryResult result = ReportEngine.Execute(new ReportQueryContext { ReportName = "ME_MemberBirthdayWarningRpt",
                SqlResult = new ReportSqlResult { SelectSql = "MemberDTO.code AS Member_Code", JoinSql = " FROM AA_DR_Member MemberDTO", WhereSql = "where 1=1 And (MemberBirthdayWarningDays='10')" } });
            Assert.Equal(new[] { "M1" }, result.Data.Rows.Cast<System.Data.DataRow>().Select(r => r["Member_Code"]));
            // a project top-up paid in cash and by card: each of its lines shows both settle styles
            Sql("insert into AA_SettleStyle (id,code,name) values (1,'01','现金'),(2,'02','刷卡'); insert into ME_ProjectStorage (id,code,idmember) values (1,'ME27-0001',1);" +
                "insert into ME_ProjectStorage_b (id,idProjectStorageVoucherDTO,amount) values (1,1,250),(2,1,60); insert into ME_ProjectStorage_MutiSettle (id,idProjectStorageVoucherDTO,idsettleStyle) values (1,1,1),(2,1,2)");
            // The select asks for SettleStyle.Name, but the join names only the detail table. The
            // expected rows show each line getting both style names.
            result = ReportEngine.Execute(new ReportQueryContext { ReportName = "ME_StoredValueOfProjectDetailsRpt", SqlResult = new ReportSqlResult { SelectSql = "ProjectStorageVoucherProjectDetail.amount AS Amount, SettleStyle.Name as SettleStyle_Name",
                JoinSql = " FROM ME_ProjectStorage_b ProjectStorageVoucherProjectDetail", WhereSql = " where 1=1" } });
            // Each name is followed by a space, so both lines read "现金 刷卡 " with a trailing space.
            Assert.Equal(new[] { "250|现金 刷卡 ", "60|现金 刷卡 " }, result.Data.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToInt32(r["Amount"]) + "|" + r["SettleStyle_Name"]));
        }

        /// <summary>
        /// Builds a context with an empty SearchPlanInfo, adds any plan items to it, and runs the
        /// report. Each row becomes its values joined by '|', in the order of the result table's
        /// columns.
        /// </summary>
        private static string[] Rows(string report, string select, string join, string where, string group = null, params SearchPlanItem[] items)
        {
            ReportQueryContext query = new ReportQueryContext { ReportName = report, SearchPlanInfo = new SearchPlanInfo(),
                SqlResult = new ReportSqlResult { SelectSql = select, JoinSql = join, WhereSql = where, GroupBySql = group } };
            foreach (SearchPlanItem item in items) query.SearchPlanInfo.SearchPlanItems.Add(item);
            return ReportEngine.Execute(query).Data.Rows.Cast<System.Data.DataRow>().Select(r => string.Join("|", r.ItemArray.Select(Convert.ToString))).ToArray();
        }

        [Fact]
        public void J072_ReportsFillTheirOwnContextAndAnOrdinarySearchReadsItsOwnRows()
        {
            // Details of types 1640 (30) and 1641 (-20) are adjustments and clearings. Type 1639
            // (50) is not one of them. The points-to-storage voucher ME28-001 moves 200 points for
            // member 1.
            Sql("insert into AA_DR_MemberIntegralDetails (id,idmember,integral,integraltype) values (1,1,30,'1640'),(2,2,-20,'1641'),(3,1,50,'1639');" +
                "insert into ME_IntegralForStorage (id,code) values (1,'ME28-001'); insert into ME_IntegralForStorage_b (id,idIntegralForStorageDTO,idmember,forstorageintegral) values (1,1,1,200)");
            // the adjustments and clearings only: the report's own step sets its context's mappings on the context the base filled
            Assert.Equal(new[] { "M1|30", "M2|-20" }, Rows("ME_IntegralModifyDetailRpt", "Member.code AS Member_Code, IntegralModify.integral AS Integral",
                " FROM AA_DR_MemberIntegralDetails IntegralModify left join AA_DR_Member Member on IntegralModify.idmember=Member.id", " where 1=1"));
            // a query of its own (not a drill-through from another report) reads the report's rows with its filter
            Assert.Equal(new[] { "ME28-001|200" }, Rows("ME_IntegralForStorageDetailRpt", "Header.code AS Code, Detail.forstorageintegral AS ForStorageIntegral",
                " FROM ME_IntegralForStorage_b Detail JOIN ME_IntegralForStorage Header ON Header.id=Detail.idIntegralForStorageDTO", " where 1=1"));
            // the top-up statistics read the signed-in user's current plan of the report (kept by the viewer)
            Sql("insert into ME_MemberStorageDetail_b (id,idMemberStorageDTO,idmember,thisstorageamount) values (1,1,1,200),(2,1,2,80)");
            // The current plan is stored for report ME_MemberStorageStatsRpt, report style, and
            // user "1", the signed-in user.
            Ufida.T.EAP.QueryExt.BP.SearchContext.SetCurrentPlan("ME_MemberStorageStatsRpt", SearchStyle.Report, new SearchPlanInfo { SearchName = "ME_MemberStorageStatsRpt" }, "1");
            // Grouping by Member.code sums each member's top-up lines: member 1 has 200 and member
            // 2 has 80.
            Assert.Equal(new[] { "M1|200", "M2|80" }, Rows("ME_MemberStorageStatsRpt", "Member.code AS Member_Code, sum(Detail.thisstorageamount) AS Amount",
                " FROM ME_MemberStorageDetail_b Detail left join AA_DR_Member Member on Member.id=Detail.idmember", " where 1=1", "Member.code"));
            // the storage sum of cash top-ups (its plan's business type 0001): joined as its definition's section 1 maps, grouped by its solution's member
            // column, its type and balance as its special fields give them (the balance read back through the database's function, kept in clear)
            Sql("insert into ME_MemberStorage (id,code,voucherstate) values (1,'ME26-0001','189'); insert into AA_DR_Member_Storage (idmember,balancestorage) values (1,240)");
            // The sum report's context carries no JoinSql. Its joins come from this section-1
            // mapping: DetailDTO as the from table, and Member left-joined on Member.id =
            // DetailDTO.idmember.
            ReportSqlBuilder.LeftJoinMappings["ME_MemberStorageSumRpt"] = new Dictionary<int, Dictionary<string, Dictionary<string, string>>> { { 1, new Dictionary<string, Dictionary<string, string>> {
                { "DetailDTO", ReportSqlBuilder.GetLeftTableMapping("ME_MemberStorageDetail_b", " from ", "", "", "True") },
                { "Member", ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", " left join ", "DetailDTO", "Member.id=DetailDTO.idmember", "False") } } } };
            // The plan's BussinessType item begins at 0001. The same plan is set as the user's
            // current plan and passed on the context.
            SearchPlanInfo plan = new SearchPlanInfo { SearchName = "ME_MemberStorageSumRpt", SearchPlanItems = { new SearchPlanItem { SearchItem = new SearchItem { FieldName = "BussinessType" }, BeginValue = "0001" } } };
            Ufida.T.EAP.QueryExt.BP.SearchContext.SetCurrentPlan("ME_MemberStorageSumRpt", SearchStyle.Report, plan, "1");
            // Member_id is the solution's group column. The visible columns make storageamount a
            // sum and Member_balancestorage a max.
            ReportQueryContext sum = new ReportQueryContext { ReportName = "ME_MemberStorageSumRpt", SearchPlanInfo = plan, QueryString = { { "ReportName", "ME_MemberStorageSumRpt" } },
                SqlResult = new ReportSqlResult { SelectSql = "Member.id as Member_id, Member.code as Member_code, BusinessType as BusinessType, sum(DetailDTO.thisstorageamount) as storageamount, max(Member.balancestorage) as Member_balancestorage",
                    WhereSql = " where 1=1", GroupBySql = "Member.id, Member.code, BusinessType" },
                ReportSolution = new ReportSolution { GroupColumnInfoCollection = { GroupColumnInfos = { new GroupColumnInfo { ColumnName = "Member_id", FieldName = "Member.id" } } } },
                VisibleColumnsInfoList = new List<ReportTableColumnInfo> { new ReportTableColumnInfo { FieldName = "Member_code", CanDisplay = true, Display = true },
                    new ReportTableColumnInfo { FieldName = "storageamount", DataType = 1, CanSum = AggregateType.Summation }, new ReportTableColumnInfo { FieldName = "Member_balancestorage", DataType = 1, CanSum = AggregateType.Max } } };
            // Member 1 has 200 of top-ups and a stored balance of 240 from AA_DR_Member_Storage.
            // Member 2 has 80 and no storage row, and the expected balance is 0. The rows are
            // sorted before comparing.
            Assert.Equal(new[] { "M1|200|240", "M2|80|0" }, ReportEngine.Execute(sum).Data.Rows.Cast<System.Data.DataRow>()
                .Select(r => r["Member_code"] + "|" + Convert.ToInt32(r["storageamount"]) + "|" + Convert.ToInt32(r["Member_balancestorage"])).OrderBy(r => r));
        }

        [Fact]
        public void J072_PointsToStorageDetailDrilledDownFromThePointChangeSumShowsItsAuditedRowsOnly()
        {
            // voucher 1 audited (189), voucher 2 not: the point change sum's drill-down reaches voucher 1's line only
            Sql("insert into ME_IntegralForStorage (id,code,voucherstate,makerid) values (1,'ME28-001','189','1'),(2,'ME28-002','181','1');" +
                "insert into ME_IntegralForStorage_b (id,idIntegralForStorageDTO,idmember,forstorageintegral) values (1,1,1,200),(2,2,2,50)");
            // DrillDown with SourceReportName ME_IntegralChangeSumRpt marks the query as reached
            // from the point change sum. Only the voucher with voucherstate 189 (ME28-001) is
            // returned, not the one with 181.
            ReportQueryContext query = new ReportQueryContext { ReportName = "ME_IntegralForStorageDetailRpt", ReportSearchType = Ufida.T.BAP.Base.ReportSearchType.DrillDown, SearchPlanInfo = new SearchPlanInfo(),
                QueryString = { { "SourceReportName", "ME_IntegralChangeSumRpt" }, { "reportname", "ME_IntegralForStorageDetailRpt" } },
                SqlResult = new ReportSqlResult { SelectSql = "IntegralForStorageDetailDTO_IntegralForStorage.code AS Code", WhereSql = " where 1=1",
                    JoinSql = " FROM ME_IntegralForStorage_b IntegralForStorageDetailDTO JOIN ME_IntegralForStorage IntegralForStorageDetailDTO_IntegralForStorage ON IntegralForStorageDetailDTO_IntegralForStorage.id=IntegralForStorageDetailDTO.idIntegralForStorageDTO" } };
            Assert.Equal(new[] { "ME28-001" }, ReportEngine.Execute(query).Data.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToString(r["Code"])));
        }

        [Fact]
        public void J072_StorageChangeAndProjectCheckSumsFindAMemberByACodeWithALetter()
        {
            // Storage details give member 1 200 and member 2 80. The times-card rows give member 1
            // amounts of 250 and 0, and member 2 90 and 0.
            Sql("insert into AA_DR_MemberStorageDetails (id,idmember,storagetype,createdate,storage,discountAmount) values (1,1,'2121','2026-12-01 00:00:00',200,20),(2,2,'2121','2026-12-01 00:00:00',80,0);" +
                "insert into ME_MemberProjectStorage_TimesCardDetail (id,idmember,idserviceproject,VoucherType,VoucherDate,Amount,Times,UsedAmount,UsedTimes) values (1,1,1,56749,'2026-12-01 00:00:00',250,5,0,0),(2,1,1,56750,'2026-12-06 00:00:00',0,0,100,2),(3,2,1,56749,'2026-12-01 00:00:00',90,3,0,0),(4,2,1,56750,'2026-12-06 00:00:00',0,0,30,1)");
            // both lowercase their SQL (the project check counts members with a use), so M1 reaches the database as m1: text compares without case, as on SQL Server
            Assert.Equal(new[] { "M1|200" }, Rows("ME_MemberStorageChangeSumRpt", "member.code as member_code, sum( cashstorage ) as cashstorage",
                " FROM AA_DR_MemberStorageDetails MemberStorageDetails left join aa_dr_member member on member.id=MemberStorageDetails.idmember", " where 1=1 And (member.code='M1')", "member.code"));
            // The project check sums member 1's amounts: 250 + 0 = 250. Member 2's rows are
            // filtered out by the code condition.
            Assert.Equal(new[] { "M1|250" }, Rows("ME_ProjectStorageCheckAccountSumRpt", "member.code as member_code, sum( projectstorageamount ) as projectstorageamount",
                " FROM ME_MemberProjectStorage_TimesCardDetail TimesCardDetail left join aa_dr_member member on member.id=TimesCardDetail.idmember", " where 1=1 And (member.code='M1')", "member.code"));
        }

        [Fact]
        public void J072_ConditionsStayInTheirOwnPartOfAReport()
        {
            // AA_DR_MemberRetail is recreated with only the columns the tests read. Member 1 has
            // one sale (2127, 20 points) before the filter date and one return (2128, -5) after
            // it.
            Sql("drop table AA_DR_MemberRetail; create table AA_DR_MemberRetail (id INTEGER, code TEXT, idmember INTEGER, voucherdate TEXT, consumetype TEXT, integral NUMERIC);" +
                "insert into AA_DR_MemberRetail values (1,'RE-1',1,'2026-11-15','2127',20),(2,'RE-2',1,'2026-12-02','2128',-5);" +
                "insert into AA_DR_MemberIntegralDetails (id,idmember,integral,integraltype) values (1,1,30,'1640'),(2,2,-20,'1641')");
            // members without a purchase since the date: the date is the subquery's, after the report's "where 1=1and"
            SearchPlanItem date = new SearchPlanItem { SearchItem = new SearchItem { FieldName = "VoucherDate" }, BeginValue = "2026-12-01" };
            // The date item goes in as the last argument of Rows after a null group. Member 1 has
            // a retail row on or after the date, so only M2 is listed.
            Assert.Equal(new[] { "M2" }, Rows("ME_RetailNoRecordDetailRpt", "MemberDTO.code AS Member_Code", " FROM AA_DR_Member MemberDTO", " where 1=1", null, date));
            // points of sales and of returns: the return half is not bound to the sale half's kind
            Assert.Equal(new[] { "RE-1|20", "RE-2|-5" }, Rows("ME_RetailIntegralDetailRpt", "MemberRetailDTO.code AS Code, MemberRetailDTO.integral AS Integral",
                " FROM AA_DR_MemberRetail MemberRetailDTO", " where 1=1"));
            // the points trace keeps its rows in a table of its own (dropped first if there) and sums them by their column names
            Assert.Equal(new[] { "M1|30", "M2|-20" }, Rows("ME_MemberIntegralTraceRpt", "Member.code AS Member_Code, sum( MemberAdjust.Integral ) AS MemberAdjustIntegral",
                " FROM AA_DR_Member Member left join (select SUM(integral) as integral,idmember from AA_DR_MemberIntegralDetails group by idmember) MemberAdjust on Member.id=MemberAdjust.idmember",
                " where 1=1", "Member.code"));
        }

        [Fact]
        public void J076_PointsPrecisionFollowsTheAccountOption()
        {
            // Without account options the precision is 0. Setting MEIntegralKeepDecimal to 1 and
            // MEIntegralKeepDecimalPrecision to 2 makes it 2.
            IMemberIntegral integral = ServiceFactory.getService<IMemberIntegral>();
            Assert.Equal(0, integral.GetIntegralPrecision());
            Sql("update eap_accInformation set value='1' where name='MEIntegralKeepDecimal'; update eap_accInformation set value='2' where name='MEIntegralKeepDecimalPrecision'");
            Assert.Equal(2, integral.GetIntegralPrecision());
        }

        [Fact]
        public void J076_APurchaseEarnsPointsByItemThenNewThenGeneralRule()
        {
            // The general rule is 1 point per 10 of amount and the new-item rule is 2 per 5. An
            // item rule for inventory 9 gives 1 per 2.
            var type = new Ufida.T.AA.DR.DTO.MemberTypeDTO { GeneralAmount = 10, GeneraIIntegral = 1, NewproAmount = 5, NewproIntegral = 2, IntegralType = new EnumItem { Id = "1607" },
                IntegralDetails = new List<Ufida.T.AA.DR.DTO.IntegralDTO> { new Ufida.T.AA.DR.DTO.IntegralDTO { Idinventory = 9, Amount = 2, Integral = 1 } } };
            IMemberIntegral integral = ServiceFactory.getService<IMemberIntegral>();
            // Inventory 9 uses its item rule even though it is new: 100 / 2 × 1 = 50.
            Assert.Equal(50m, integral.CalculatePerDetailIntegral(type, new Ufida.T.AA.DTO.InventoryDTO { ID = 9, IsNew = true }, 100));
            // Inventory 8 is new but has no item rule: 100 / 5 × 2 = 40. Without IsNew it falls to
            // the general rule: 100 / 10 × 1 = 10.
            Assert.Equal(40m, integral.CalculatePerDetailIntegral(type, new Ufida.T.AA.DTO.InventoryDTO { ID = 8, IsNew = true }, 100));
            Assert.Equal(10m, integral.CalculatePerDetailIntegral(type, new Ufida.T.AA.DTO.InventoryDTO { ID = 8 }, 100));
        }

        [Fact]
        public void J077_BoardListsThisMonthsNewMembers()
        {
            // Data holds one list of values per new member. Only member 1's effectivedate is in
            // the current month, so there is a single row. Index 0 is its card code C1 and index 2
            // its type name 普通.
            var entity = ServiceFactory.getService<IMemberMB>().MonthNewMemberList();
            var rows = (List<List<object>>)entity.Data;
            Assert.Single(rows);
            Assert.Equal("C1", rows[0][0]);
            Assert.Equal("普通", rows[0][2]);
        }
    }
}
