/*
 * Tests for the retail and member plug-in, driven through dispatchers, the option service and
 * test-account generators. Rows are seeded with Sql, options are set with Option or Options, and
 * results are read back with Value, all provided by UATestBase. The cases cover option switches
 * that delete or hide related data, validators that refuse a change and leave the stored option as
 * it was, an account-clear reset, a page's right check, and lookups of a member's related
 * vouchers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.AA.DR.DocService;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.UA.AA.DR;
using Xunit;

namespace Ufida.T.Tests.UA
{
    /// <summary>
    /// Sql, Value, Option, Options, Applied and SignIn come from UATestBase.
    /// </summary>
    public class AADRPluginTests : UATestBase
    {
        // J170: 测试账套的会员类型（档案 tests/data/048/testaccount.sql）：第二个（积分）的单品积分规则取账套里在售的存货（AA_Inventory.IsSale），有它这个会员类型才生成
        [Fact]
        public void TestAccountMemberTypeTakesASaleInventory()
        {
            // The update appended after the script puts inventory 9 on sale. Without it, the
            // points member type (the second of the two requested) is not produced, and only the
            // first one (code 0, isintegral 0) would be found.
            Sql(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/048/testaccount.sql")) + "; update AA_Inventory set issale=1 where id=9");
            new Ufida.T.UA.AA.DR.TestAccount.MemberTypeGenerator().GenerateEntity(new Ufida.T.BAP.Test.TestAccount.EntityGenerateDescription { EntityName = "MemberType", GenerateCount = 2 });
            Assert.Equal("会员类型0:0 会员类型1:1", Value("select group_concat(code || ':' || isintegral, ' ') from AA_DR_MemberType where IsSystem=0"));
        }

        // J166: 启用会员（零售已启用）：会员单据 304/305/245 可见，POS 查询显示会员列，会员菜单、权限、单据设计交给元数据
        [Fact]
        public void EnablingMemberShowsMemberVouchersAndFields()
        {
            // Retail is switched on first because enabling Member expects it.
            Option("Retail", "1");
            // All three vouchers start hidden, so a count of 3 afterwards means enabling turned
            // each of them visible.
            Sql("insert into eap_VoucherTable(ID,Visible) values ('304',0),('305',0),('245',0); insert into RE_POSSearchDesign_Retail values ('membername',0,0,0)");
            FunctionEnableDispatcher.Operate(new AccInformationDTO { Name = "Member", Value = "1" }, DataStatus.EnableFunction);
            Assert.Equal(3L, Value("select count(*) from eap_VoucherTable where Visible=1"));
            Assert.Equal(1L, Value("select Display from RE_POSSearchDesign_Retail"));
            // Whether the menu codes were applied is checked through the base class's Applied
            // rather than through table rows.
            Assert.True(Applied("MenuCode([ME05|ME01], 1)"));
        }

        // J167: 关掉多档口、储值结算方式两个选项删掉档口与储值结算方式；停用人脸识别删掉门店单上的说明
        [Fact]
        public void SwitchingOptionsOffDeletesStallsSettleStylesAndTheFaceMemo()
        {
            // Seeds one store with the multi-stall flag, one stall, one stored-value settle style,
            // and the TabFoot1_Label3 control on the voucher named Store. These are the rows the
            // three switches below are expected to delete.
            Sql("insert into AA_DR_Store(id,IsEnabledMultiKichenManage) values (1,1); insert into AA_DR_Store_Stall values (1); insert into AA_DR_Store_StorageSettleStyle values (1);" +
                "insert into eap_Voucher(id,name) values (9,'Store'); insert into eap_VoucherWebControls(Name,VoucherID) values ('TabFoot1_Label3',9)");
            Options.Update(new AccInformationDTO { Name = "IsEnabledMultiKichenManage", Value = "0" });
            Options.Update(new AccInformationDTO { Name = "IsSettleStyleForStorage", Value = "0" });
            AccountOptionDispatcher.Operate(new AccInformationDTO { Name = "FaceRecognition", Value = "0" }, DataStatus.Remove);
            // The three counts are added, so zero means the stalls, settle styles and web control
            // are all gone.
            Assert.Equal(0L, Value("select (select count(*) from AA_DR_Store_Stall) + (select count(*) from AA_DR_Store_StorageSettleStyle) + (select count(*) from eap_VoucherWebControls)"));
            // The store's own flag is reset to 0 along with its stalls.
            Assert.Equal(0L, Value("select IsEnabledMultiKichenManage from AA_DR_Store"));
        }

        // J168: 人脸识别设备未购买：拒绝启用，选项不变
        [Fact]
        public void FaceRecognitionIsRefusedWhenNotBought()
        {
            var e = Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "FaceRecognition", Value = "1" }));
            Assert.Equal("UADR0005", e.ErrorCode);
            // The refusal comes before anything is saved, so the option is still "0".
            Assert.Equal("0", Options.GetAccountInfo("FaceRecognition").Value);
        }

        // J168: 已开微信营销时不能改 U 会员；选项页：微信营销未购买（过期），已有商城令牌
        [Fact]
        public void UMemberValidatorRefusesAndTheOptionPageShowsOverdue()
        {
            Option("IsOpenWeChatMarketing", "1");
            // With WeChat marketing on, any change to UMember is refused with UADR0008.
            Assert.Equal("UADR0008", Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "UMember", Value = "1" })).ErrorCode);
            Sql("insert into DR_Token values (1,'51807')");
            var ctx = new GetAccMiddlewareContext { ViewModel = new AccInformationView { Name = "UMember" } };
            // The middleware returned for UMember fills the view model's Tag. Here it reports
            // overdue, and a DR_Token row counts as an existing record.
            Options.GetMiddlewareInvork("UMember")(ctx);
            Assert.True(ctx.ViewModel.Tag.overdue);
            Assert.True(ctx.ViewModel.Tag.HasRecodes);
        }

        // J168: 收银机在用时不能改收银机启用校验（UADR0003），选项不变；没有在用的收银机时改得了
        [Fact]
        public void CashierCheckAccountIsRefusedWhileAPosIsInUse()
        {
            Option("CashierCheckAccount", "1746");
            Sql("insert into AA_DR_Store_Pos(id,isused) values (1,1)");
            var change = new AccInformationDTO { Name = "CashierCheckAccount", Value = "1747" };
            // The refusal leaves 1746 stored; the same change is accepted once no POS is in use.
            Assert.Equal("UADR0003", Assert.Throws<BusinessException>(() => Options.Update(change)).ErrorCode);
            Assert.Equal("1746", Options.GetAccountInfo("CashierCheckAccount").Value);
            Sql("update AA_DR_Store_Pos set isused=0");
            Options.Update(change);
            Assert.Equal("1747", Options.GetAccountInfo("CashierCheckAccount").Value);
        }

        // J169: 清空账套（含基础信息 1742）：订单同步设置恢复默认，收银机未用、加密记录删掉
        [Fact]
        public void AccountClearResetsStoreData()
        {
            Sql("insert into AA_DR_Store(id,cashshieldnum) values (1,3); insert into AA_DR_Store_Pos(id,isused) values (1,1); insert into AA_DR_Store_PosEncryption values (1); insert into RE_OrderSyncSetting(OrderSource) values ('x')");
            // Clearing with base-information item 1742 returns true and resets the store data
            // checked below.
            Assert.True(AccountClearDispatcher.AfterClear("acc1", new List<EnumItem> { new EnumItem { Id = "1742" } }));
            // The order source is set back to its default, replacing the seeded 'x'.
            Assert.Equal("55935", Value("select OrderSource from RE_OrderSyncSetting"));
            Assert.Equal(0L, Value("select cashshieldnum from AA_DR_Store"));
            Assert.Equal(0L, Value("select count(*) from AA_DR_Store_PosEncryption"));
        }

        // J170: 门店页（ME05）按门店档案（AA1060）的权限查：没登录时会话过期；登录的用户没有 AA1060 的权限时拒绝并说明，授权后可以打开
        [Fact]
        public void StorePageIsCheckedWithTheStoreArchiveRight()
        {
            // Without a signed-in session, validating ME05 throws SessionException instead of
            // returning a refused result.
            Assert.Throws<SessionException>(() => PreConditionDispatcher.Validate("u", "ME05", new string[0]));
            Sql("insert into EAP_FunctionAuth(menucode,name) values ('AA1060','Read')");
            var login = SignIn("s047");
            try
            {
                var manager = new Ufida.T.UIP.Util.PagePreConditionManager();
                var refused = manager.Validate("u", "ME05");
                Assert.False(refused.Succeed);
                // Page ME05 is checked against the store archive right AA1060, and the message
                // names that menu code.
                Assert.Equal("没有此功能（AA1060）的权限", refused.Message);
                // Granting Read on AA1060 to actor '1' is enough for the same check to succeed.
                Sql("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values ('AA1060','Read','1')");
                Assert.True(manager.Validate("u", "ME05").Succeed);
            }
            finally
            {
                // Signing out in finally keeps later tests from running with this session.
                login.UnRegister("s047", "browser");
            }
        }

        // J170: 测试账套的门店（例 048 testaccount 所跑的 047 生成器）：机构 1 有零售客户 9，门店0 为其门店(Store)，带每个在用结算方式的明细（停用的不带），随门店读回
        [Fact]
        public void TestAccountStoreIsTheOrgansRetailStoreWithTheActiveSettleStyles()
        {
            // Bank account 1 is cash and 2 is a bank. Settle style 1 uses account 2, style 2 uses
            // account 1, and style 3 is disabled.
            Sql(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/048/testaccount.sql")) +
                "insert into AA_BankAccount(id,code,name,BankNoType) values (1,'01','现金','Cash'),(2,'02','工行','Bank');" +
                "insert into AA_SettleStyle(id,code,name,idbankAccount,disabled) values (1,'02','银行卡',2,0),(2,'01','现金',1,0),(3,'03','停用',2,1);" +
                "insert into AA_Partner(id,code,name,idpartnerType,sellcustomer,idmarketingOrgan) values (9,'C09','总部零售客户','Customer',1,1)");
            // The generator builds the store for the current marketing organization 1, whose
            // retail customer is partner 9.
            Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.CurrentMarketOrg = new Ufida.T.EAP.DataStruct.Context.MarketOrg { ID = "1" };
            new Ufida.T.UA.AA.DR.TestAccount.AADRGenerator().Generate();
            var store = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.AA.DR.Interface.IStore>().FindById(1);
            Assert.Equal("Store 9", store.StoreType.Id + " " + store.Idcustomer);
            // Each detail pairs a settle style with its bank account, giving 1:2 and 2:1. The
            // disabled style 3 is not included.
            Assert.Equal("1:2 2:1", string.Join(" ", store.SettleStyleDetails.Select(d => d.IdsettleStyle + ":" + d.IdbankAccount)));
        }

        // J166: 停用零售（模块）：分销明细表、汇总表的门店编码携带项成为系统的（隐藏），补货的仓库页签改回要货仓库
        [Fact]
        public void RetailOffHidesTheStoreCarriedItems()
        {
            // Retail starts on. The voucher tab and three carried items are seeded so their
            // changes can be seen after the switch-off.
            Sql("update eap_accInformation set value='1',OptionType=1 where name='Retail'; insert into eap_VoucherTab(ID,Title) values ('395','门店仓库可用量');" +
                "insert into eap_reportcarrieditem(ReportName,ColumnName,IsSystem) values ('DI_DistributionDetailRpt','Store.code',0),('DI_DistributionSummaryRpt','Store.code',0),('DI_DistributionDetailRpt','Customer.code',0)");
            Options.Update(new AccInformationDTO { Name = "Retail", Value = "0" });
            Assert.Equal("0", Options.GetAccountInfo("Retail").Value);
            // Both store-code rows become system rows (1), while the customer-code row stays 0.
            Assert.Equal("1,1,0", Value("select group_concat(IsSystem) from eap_reportcarrieditem"));
            Assert.Equal("要货仓库可用量", Value("select Title from eap_VoucherTab"));
        }

        // J171: 会员的关联单据：会员零售
        [Fact]
        public void FindsTheRetailVouchersOfAMember()
        {
            Sql("insert into AA_DR_MemberNew(id,code,name) values ('m1','M01','张'); insert into AA_DR_MemberRetail(id,code,idMember,VoucherDate,ConsumeType) values ('r1','R01','m1','2026-01-02','1'), ('r2','R02','m2','2026-01-03','1')");
            // Only m1's retail rows are returned; r2 belongs to m2.
            var table = AbstractFindMemberByRelation.Create("AA1060_2").FindByRelation("m1", "AA1060_2", "MemberRetailDTO.Code", null);
            Assert.Equal("R01", table.DataTable.Rows[0]["Code"]);
            Assert.Single(table.DataTable.Rows);
        }

        // J171: 会员的关联单据：换卡、升级、储值、储值注销、计次卡，各取其表中该会员的行
        [Fact]
        public void FindsTheMembersRowsOnTheOtherTabs()
        {
            Sql("insert into AA_DR_MemberNew(id,code,name) values ('m1','M01','张'),('m2','M02','李');" +
                "insert into AA_DR_MemberChangeCard(id,idmember,createdate,newcode) values (1,'m1','2026-11-01','M01a'),(2,'m2','2026-11-02','M02a');" +
                "insert into AA_DR_MemberUpgradeRecord(id,idmember,upgradedate,newcode) values (1,'m1','2026-11-03','M01b'),(2,'m2','2026-11-04','M02b');" +
                "insert into AA_DR_MemberStorageDetails(id,idmember,storagetype,createdate,vouchercode) values (1,'m1','2121','2026-11-05','ME26-1'),(2,'m1','2125','2026-11-06','ME26-2'),(3,'m2','2121','2026-11-05','ME26-3');" +
                "insert into ME_MemberProjectStorage_TimesCardDetail(id,idmember,VoucherCode,VoucherDate) values (1,'m1','ME30-1','2026-11-07'),(2,'m2','ME30-2','2026-11-07')");
            // Looks up m1's rows for the given relation code and joins one column's values with
            // commas in the order returned.
            Func<string, string, string, string> rows = (code, fields, column) =>
                string.Join(",", AbstractFindMemberByRelation.Create(code).FindByRelation("m1", code, fields, null).DataTable.Rows.Cast<DataRow>().Select(r => r[column]));
            Assert.Equal("M01a", rows("AA1060_1", "MemberChangeCardDTO.NewCode", "NewCode"));
            Assert.Equal("M01b", rows("AA1060_4", "MemberUpgradeRecordDTO.NewCode", "NewCode"));
            // AA1060_5 returns both of m1's storage rows, ME26-2 first. AA1060_6 returns only the
            // row with storage type 2125.
            Assert.Equal("ME26-2,ME26-1", rows("AA1060_5", "MemberStorageDetailsDTO.VoucherCode", "VoucherCode"));
            Assert.Equal("ME26-2", rows("AA1060_6", "MemberStorageDetailsDTO.VoucherCode", "VoucherCode"));
            // The times-card lookup is called with null fields and still returns m1's voucher
            // code.
            Assert.Equal("ME30-1", rows("AA1060_7", null, "VoucherCode"));
        }
    }
}
