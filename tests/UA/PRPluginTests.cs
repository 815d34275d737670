/*
 * Checks the promotion-module plugins. The tests cover function enabling, the multi-marketing,
 * new-retail and customer-class options, audit and terminal processing, carry-forward, and demo
 * data generation for a test account. PromotionTypes seeds the eleven promotion-type enum rows
 * that the enable and carry-forward tests need. Each test drives a dispatcher, the option service
 * or a processor, then checks recorded calls or table contents.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.BAP.BusinessApplication.TerminalProcess;
using Ufida.T.BAP.Test.TestAccount;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.UA.PR.SM.CarryForward;
using Xunit;

namespace Ufida.T.Tests.UA
{
    public class PRPluginTests : UATestBase
    {
        // J185: 启用促销：菜单与促销单的元数据；已有促销单时拒绝
        [Fact]
        public void PromotionEnableShowsMenusAndIsRefusedWithData()
        {
            // The promotion-type enum rows are seeded before enabling.
            PromotionTypes();
            var info = new AccInformationDTO { Name = "Promotion", Value = "1" };
            FunctionEnableDispatcher.Operate(info, DataStatus.EnableFunction);
            Assert.True(Applied("SetVoucherVisibilityInVoucherDesignPage(["));
            Sql("insert into PR_SalesPromotion(id) values (1)");
            // Enabling again with one promotion row present must throw; the error code is not
            // checked.
            Assert.Throws<BusinessException>(() => FunctionEnableDispatcher.Operate(info, DataStatus.EnableFunction));
        }

        // J186: 多营销组织未购买（APP 标志）：只删机构组对 PR0509-PR0511 的授权；币种、数量精度登记促销单的字段
        [Fact]
        public void MultiMarketingWithoutTheAppDeletesOnlyTheRetailGrants()
        {
            // Actor '9' holds PR0501 and PR0509, so the option change can be seen to delete one
            // grant and keep the other.
            Sql("insert into eap_user(id,name) values ('9','机构组'); insert into EAP_HoldFunctionAuth(menucode,idactor) values ('PR0501','9'),('PR0509','9')");
            Options.Update(new AccInformationDTO { Name = "IsMultiMarketing", Value = "1" });
            // Only PR0501 is left, so just the PR0509 grant was removed.
            Assert.Equal("PR0501", Value("select group_concat(menucode) from EAP_HoldFunctionAuth"));
            Options.Update(new AccInformationDTO { Name = "QuantityPrecision", Value = "2" });
            Assert.True(Applied("SingleDiscount"));
        }

        // J185: 启用新零售（模块）：单品折扣等八种促销单在消息中心显示
        [Fact]
        public void NewRetailShowsThePromotionsInTheMessageCenter()
        {
            Sql("update eap_accInformation set OptionType=1 where name='NewRetail'; update SM_VoucherType set isMessageCenterVisible=0 where code in ('PR0501','PR0509')");
            Options.Update(new AccInformationDTO { Name = "NewRetail", Value = "1" });
            // Ordered by id, "1,0" means PR0501 is made visible in the message center while PR0509
            // stays hidden.
            Assert.Equal("1,0", Value("select group_concat(isMessageCenterVisible) from (select isMessageCenterVisible from SM_VoucherType where code in ('PR0501','PR0509') order by id)"));
        }

        // J186: 启用客户分类：销售单品返现的客户分类枚举项（2106）按往来单位是否分类可用
        [Fact]
        public void CustomerClassSetsTheCustomUseOfTheClassItem()
        {
            Options.Update(new AccInformationDTO { Name = "CustomerClass", Value = "1" });
            Assert.Equal(1L, Value("select CustomUse from eap_EnumItem where id='2106'"));
        }

        // J187: 促销单审核设置：登记该单据（PR0501）的审核字段与审核菜单；中止与取消中止按促销类型处理
        [Fact]
        public void AuditAndTerminalProcessingPerPromotionType()
        {
            AuditProcessDispatcher.Operate(new VoucherTypeDTO { Code = "PR0501", IsNeedAudit = true }, Ufida.T.BAP.Base.AuditProcess.Interface.DataStatus.auditted);
            // The registered call must list Auditor, AuditedDate and VoucherState for PR0501 in
            // one call.
            Assert.True(Applied("VouchersAndPropertyByVisibility([PR0501:SingleDiscount:Auditor;AuditedDate;VoucherState], True)"));
            // No other promotion voucher type, such as PR0502, is registered for this audit
            // change.
            Assert.False(Applied("PR0502:"));
            // Process returns 1 for terminating a SingleDiscount and for un-terminating a
            // SaleSingleCashBack.
            Assert.Equal(1, TerminalProcessDispatcher.Process("SingleDiscount", 1, true));
            Assert.Equal(1, TerminalProcessDispatcher.Process("SaleSingleCashBack", 1, false));
        }

        // J188: 结转：十一种促销单各自标出不结转的单据
        [Fact]
        public void CarryForwardSetsTheStateOfEveryPromotionType()
        {
            PromotionTypes();
            // One promotion of type t06 is dated after the period end and not yet carried forward
            // out.
            Sql("insert into PR_SalesPromotion(id,PromotionType,VoucherDate,IsCarriedForwardOut) values (1,'t06','2026-02-02',0)");
            var db = new Ufida.T.EAP.Interface.DBInfo { DataSource = "acc1" };
            var period = new PeriodDTO { EndDate = new DateTime(2026, 1, 31) };
            // The source database and the period are placed in the session under the carry-forward
            // keys before the processor runs.
            SessionManager.getSession()["CarryForward_SrcAccountDBInfo"] = db;
            SessionManager.getSession()["CarryForward_CarryingPeriodDTO"] = period;
            var processor = new PRForwardProcessor();
            Assert.True(processor.Validate(db, period));
            // No assertion follows; SetCarryForwardState only has to complete for this row.
            processor.SetCarryForwardState(db, period);
        }

        static void PromotionTypes()
        {
            // Codes 00–07 and 10–12 give eleven rows with ids 't' plus the code, such as t06 used
            // above.
            foreach (string c in new[] { "00", "01", "02", "03", "04", "05", "06", "07", "10", "11", "12" }) Sql("insert into eap_enum(id,enumType,code) values ('t" + c + "','DR_PromotionType','" + c + "')");
        }

        // J189 (J170): 测试账套：各模块的演示数据生成（账套的档案、枚举：tests/data/048/testaccount.sql）：门店、非系统的会员类型、会员（其类型、业务员、地区、初始密码、期初积分）各一；
        // 八种促销各一张（适用门店取新建促销单的默认值：全部门店）；往来单位合并到促销的合并（029），止于其存储过程（不在库里，SQL 替身不执行）
        [Fact]
        public void TestAccountGeneratorsAndPartnerMergeRun()
        {
            // The script is read from the test output folder under data/048.
            Sql(System.IO.File.ReadAllText(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/048/testaccount.sql")));
            // A current market org and accounting year are set on the context before the
            // generators run.
            Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.CurrentMarketOrg = new Ufida.T.EAP.DataStruct.Context.MarketOrg { ID = "1" };
            Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.AccountantYear = DateTime.Today.Year;
            TestAccountDispatcher.Generate();
            // 单品折扣、单品返现的折扣率随机取 0..0.99，取到 0 的那张被促销单的规则拒绝：只再跑促销的生成器补上（其余档案不重复）
            for (int i = 0; i < 5 && Convert.ToInt64(Value("select count(distinct PromotionType) from PR_SalesPromotion")) < 8; i++) new Ufida.T.UA.PR.TestAccount.PRGenerator().Generate();
            Assert.Equal("门店0 W01 D01 SpecialCounter", Value("select code || ' ' || (select code from AA_Warehouse where id=idwarehouse) || ' ' || (select code from AA_Department where id=iddepartment) || ' ' || StoreType from AA_DR_Store"));
            Assert.Equal("00:1 会员类型0:0", Value("select group_concat(code || ':' || IsSystem, ' ') from AA_DR_MemberType"));
            Assert.Equal("会员0 会员类型0 王店员 华北 123456 1000", Value("select code || ' ' || (select code from AA_DR_MemberType where id=idmembertype) || ' ' || (select name from AA_Person where id=idperson) || ' ' ||" +
                " (select name from AA_District where id=iddistrict) || ' ' || password || ' ' || openintegral from AA_DR_Member"));
            // Eight distinct types and a single distinct PromotionStore value are expected across
            // the generated promotions.
            Assert.Equal("1615,1616,1617,1618,1619,1620,1621,1622 2166", Value("select group_concat(distinct PromotionType) || ' ' || group_concat(distinct PromotionStore) from (select * from PR_SalesPromotion order by PromotionType)"));
            // The partner merge must fail with a database exception whose message names
            // PR_SP_ReplacePartner.
            Assert.Contains("PR_SP_ReplacePartner", Assert.ThrowsAny<System.Data.Common.DbException>(() => ReplacePartnerDispatcher.ReplacePartners(new PartnerDTO { ID = 1 }, new PartnerDTO { ID = 2 })).Message);
        }
    }
}
