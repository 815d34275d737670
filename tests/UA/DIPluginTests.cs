/*
 * Checks that the distribution-module plugins react correctly to account option changes, function
 * enabling, audit settings, period checks, page preconditions, user-defined item saves, partner
 * merges and batch allocation. Each test seeds rows with Sql, then drives one entry point: the
 * option service, a dispatcher, a service or a helper. It then checks either the calls recorded
 * through Applied or the table values read back with Value. Refusals are checked by their
 * BusinessException error code. Where it matters, the option or setting is read again to show that
 * the old value stayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.PeriodSetting.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using Ufida.T.DI.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.UA.DI.Common;
using Xunit;

namespace Ufida.T.Tests.UA
{
    public class DIPluginTests : UATestBase
    {
        // J172: 数量精度、币种改变：配送单据和报表的精度与显隐（只运行这两个选项的操作）
        [Fact]
        public void PrecisionAndCurrencyOptionsRegisterTheirFields()
        {
            // A precision change must register both the voucher-detail decimals and the
            // replenishment header Quantity field. The MenuCode check confirms that the
            // distribution menu operator did not run for this unrelated option.
            Options.Update(new AccInformationDTO { Name = "QuantityPrecision", Value = "3" });
            Assert.True(Applied("VoucherDetailsDecimalByPrecision([") && Applied("DI_RRASelectHeader:Quantity"));
            Assert.False(Applied("MenuCode("));
            Options.Update(new AccInformationDTO { Name = "Currency", Value = "1" });
            // Only the tail of a registered call is matched, so any field list closed with the
            // argument 1 satisfies this check.
            Assert.True(Applied("], 1)"));
        }

        // J173: 启用分销：有门店销售日报时拒绝（DI25）；没有时显示分销菜单
        [Fact]
        public void DistributionEnableIsRefusedWhenDataExists()
        {
            var info = new AccInformationDTO { Name = "Distribution", Value = "1" };
            // DataStatus.Added goes straight to the enable dispatcher without the option service.
            // With an empty report table, this first call succeeds and issues the DI menu call.
            FunctionEnableDispatcher.Operate(info, DataStatus.Added);
            Assert.True(Applied("MenuCode([DI;"));
            // A single stock sales report row is enough to make the identical call fail with DI25.
            Sql("insert into DI_StockSalesReport(id) values (1)");
            Assert.Equal("DI25", Assert.Throws<BusinessException>(() => FunctionEnableDispatcher.Operate(info, DataStatus.Added)).ErrorCode);
        }

        // 选项改变：操作拒绝时，选项值和操作写下的都不保留
        [Fact]
        public void AnOperatorsRefusalKeepsNeitherTheValueNorWhatItWrote()
        {
            // The option starts at "0". ConcreteRefusedByTestOperator below writes a Caption and
            // then throws, so updating to "1" is refused.
            Option("RefusedByTest", "0");
            Assert.Equal("refused", Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "RefusedByTest", Value = "1" })).ErrorCode);
            // The query joins value and ifnull(Caption,'') with a space. The expected "0 "
            // therefore means the value was rolled back to 0 and the operator's Caption 'x' was
            // rolled back to null as well.
            Assert.Equal("0 ", Value("select value || ' ' || ifnull(Caption,'') from eap_accInformation where name='RefusedByTest'"));
        }

        /// <summary>绑定到选项 RefusedByTest 的操作：先写下标题，再拒绝</summary>
        public class ConcreteRefusedByTestOperator : Ufida.T.BAP.BusinessApplication.AccountOption.AbstractOperator
        {
            /// <summary>
            /// Operate writes before it throws, so the test can tell whether the option service
            /// discards the operator's own writes along with the option value.
            /// </summary>
            public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
            {
                Sql("update eap_accInformation set Caption='x' where name='RefusedByTest'");
                // The code "refused" is what the test above matches.
                throw new BusinessException("refused");
            }
        }

        // J173: 启用分销（账套选项保存）：任务上报报表挂到分销报表下
        [Fact]
        public void DistributionOnMovesTheTaskReportUnderDistribution()
        {
            // DI3540 starts under RE45 (idparent 2). After enabling it must point at id 1, the
            // DI35 row.
            Sql("insert into rt_reportcenter(id,code,idparent) values (1,'DI35',null),(2,'RE45',null),(3,'DI3540',2)");
            Options.Update(new AccInformationDTO { Name = "Distribution", Value = "1" });
            Assert.Equal(1L, Value("select idparent from rt_reportcenter where code='DI3540'"));
        }

        // J174: 智能补货未购买（APP 标志）：补货菜单、按钮仍隐藏；启用生产线：其报表与打印表单不再是系统隐藏的
        [Fact]
        public void SmartReplenishStaysHiddenWithoutTheApp()
        {
            Options.Update(new AccInformationDTO { Name = "SmartReplenish", Value = "1" });
            Assert.True(Applied("SetMenuVisibility([DIM], False)"));
            // The report and both voucher design rows are seeded as system, so any 0 read back was
            // set by the UseRunShop operator.
            Sql("insert into rt_reportcenter(id,code,IsSystem) values (1,'DI3507',1); insert into eap_voucherdesigntree(VoucherInfoID,isSystem) values ('223',1),('9',1)");
            Options.Update(new AccInformationDTO { Name = "UseRunShop", Value = "1" });
            // Expected "0 0,1": the report becomes non-system, and of the two design rows, listed
            // by VoucherInfoID, only the first is opened.
            Assert.Equal("0 0,1", Value("select (select IsSystem from rt_reportcenter) || ' ' || (select group_concat(isSystem) from (select isSystem from eap_voucherdesigntree order by VoucherInfoID))"));
        }

        // J172: 启用新销售审批流：三张分销报表的客户编码携带项不再是系统的
        [Fact]
        public void SAWorkflowShowsTheCustomerCarriedItems()
        {
            // The third row, Store.code on the same report, is a control. Only the two
            // Customer.code items should change.
            Sql("insert into eap_reportcarrieditem(ReportName,ColumnName,IsSystem) values ('DI_DistributionSummaryRpt','Customer.code',1),('DI_DistributionSummaryAnalysisRpt','Customer.code',1),('DI_DistributionSummaryRpt','Store.code',1)");
            Options.Update(new AccInformationDTO { Name = "SAWorkflow", Value = "1" });
            // The expected "0,0,1" shows that the two Customer.code items opened and Store.code
            // stayed system.
            Assert.Equal("0,0,1", Value("select group_concat(IsSystem) from eap_reportcarrieditem"));
        }

        // J173: 启用标准版（零售已启用）：要货单编码可设，配送单的选择、关联要货单操作不再是系统的；有当前生产线时不能启用生产
        [Fact]
        public void StdIERPOpensTheStockRequestCodingAndPSIsRefusedWithRunShopLines()
        {
            // The operations form two trees. Select (1) has SelectStockRequest (3) and SelectOther
            // (5) under it, and AssociateInfo (2) has AssociateStockRequest (4) under it.
            Sql("update eap_accInformation set value='1',OptionType=1 where name='Retail'; update eap_accInformation set OptionType=1 where name in ('StdIERP','PS'); insert into SM_VoucherType(id,code,isCodingVisible) values (15,'DI15',0);" +
                "insert into EAP_BusOperation(ID,Code,OperationName,issystem,ParentID) values (1,'DI20','Select',1,null),(2,'DI20','AssociateInfo',1,null),(3,'DI20','SelectStockRequest',1,1),(4,'DI20','AssociateStockRequest',1,2),(5,'DI20','SelectOther',1,1)");
            Options.Update(new AccInformationDTO { Name = "StdIERP", Value = "1" });
            Assert.Equal(1L, Value("select isCodingVisible from SM_VoucherType where code='DI15'"));
            // Expected "1,1,0,0,1": the two parents and SelectOther stay system. Only the
            // stock-request selection and association are opened.
            Assert.Equal("1,1,0,0,1", Value("select group_concat(issystem) from (select issystem from EAP_BusOperation order by ID)"));
            // A run-shop line flagged current is enough to refuse enabling PS.
            Sql("insert into DI_RunShopLine(id,isCurrent) values (1,1)");
            Assert.Equal("DI_UA_RunShopDI", Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "PS", Value = "1" })).ErrorCode);
            // Re-reading PS shows that the refused update left its value at "0".
            Assert.Equal("0", Options.GetAccountInfo("PS").Value);
        }

        // J174: 有生产记录时不能停用生产线
        [Fact]
        public void UseRunShopCannotBeSwitchedOffWithRunShopRecords()
        {
            Option("UseRunShop", "1");
            // A single run-shop record is enough to block switching UseRunShop off.
            Sql("insert into DI_RunShopRecord(id) values (1)");
            Assert.Equal("DI0001065", Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "UseRunShop", Value = "0" })).ErrorCode);
        }

        // J174: 停用智能补货：有门店补货规则时拒绝（DI00012）；补货规则、优先级都没有时停用
        [Fact]
        public void SmartReplenishIsSwitchedOffWithoutReplenishRules()
        {
            Option("SmartReplenish", "1");
            Sql("insert into DI_RRARuleSet_Store(id) values (1)");
            Assert.Equal("DI00012", Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "SmartReplenish", Value = "0" })).ErrorCode);
            // Removing the only store rule set lets the same switch-off request pass on the second
            // attempt.
            Sql("delete from DI_RRARuleSet_Store");
            Options.Update(new AccInformationDTO { Name = "SmartReplenish", Value = "0" });
            Assert.Equal("0", Options.GetAccountInfo("SmartReplenish").Value);
        }

        // J175: 配送单的审核设置（单据类型服务）：开审核时登记审核字段并保存；有待审单据时不能关审核，设置不变
        [Fact]
        public void DistributionAuditSettingFollowsVoucherState()
        {
            Sql("insert into SM_VoucherType(id,code,name,IsNeedAudit) values (20,'DI20','配送单',0)");
            // The voucher type service is built directly rather than taken from ServiceFactory.
            var voucherTypes = new Ufida.T.SM.VoucherSetting.Service.VoucherTypeService();
            // Turning audit on must register Auditor, AuditedDate and AuditedTime as visible for
            // DI20 in a single call.
            voucherTypes.SetIsNeedAudit("DI20", true);
            Assert.True(Applied("VouchersAndPropertyByVisibility([DI20:DistributionVoucher:Auditor;AuditedDate;AuditedTime;], True)"));
            // One distribution row with VoucherState '181' is enough to refuse switching audit
            // off.
            Sql("insert into DI_Distribution(id,VoucherState) values (1,'181')");
            Assert.Equal("DR_UA_00006", Assert.Throws<BusinessException>(() => voucherTypes.SetIsNeedAudit("DI20", false)).ErrorCode);
            // IsNeedAudit still reads 1, so the earlier true was saved and the refused false was
            // not.
            Assert.Equal(1L, Value("select IsNeedAudit from SM_VoucherType where code='DI20'"));
        }

        // J176: 期间里有配送单时不能改期间
        [Fact]
        public void PeriodWithDistributionVouchersIsRefused()
        {
            var period = new PeriodDTO { BeginDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 1, 31) };
            // Validate returns a bool rather than throwing. It is true while no distribution falls
            // inside the period.
            Assert.True(PeriodValidatorDispatcher.Validate(period));
            // The voucher date lies between the period's begin and end dates, so the same period
            // is now rejected.
            Sql("insert into DI_Distribution(id,VoucherDate) values (1,'2026-01-15 00:00:00')");
            Assert.False(PeriodValidatorDispatcher.Validate(period));
        }

        // J177: 备货请求页（ST1030）按要货单（DI15）的权限查；未用的自定义项不改列；往来单位合并交给配送服务
        [Fact]
        public void PreConditionUdiAndPartnerMergeReachTheDIPlugins()
        {
            // The DI15 Read right is declared here, but no user holds it yet.
            Sql("insert into EAP_FunctionAuth(menucode,name) values ('DI15','Read')");
            var login = SignIn("s048");
            try
            {
                var pages = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.BAP.Base.PagePreCondition.Interface.IPagePreConditionService>();
                // Opening ST1030 without a held DI15 grant throws PermissionException.
                Assert.Throws<PermissionException>(() => pages.Validate("u", "ST1030"));
                // Granting DI15 Read to actor '1' lets the same call pass without throwing.
                Sql("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values ('DI15','Read','1')");
                pages.Validate("u", "ST1030");
            }
            finally
            {
                // UnRegister sits in finally so that the s048 session is released even when an
                // assertion fails.
                login.UnRegister("s048", "browser");
            }
            // The item is not marked as used. The call only has to complete; nothing is asserted
            // about columns here.
            UDIModifyingDispatcher.Operate(new List<UserDefineItemInfo> { new UserDefineItemInfo { FieldName = "priuserdef1" } });
            Assert.ThrowsAny<System.Data.Common.DbException>(() => ReplacePartnerDispatcher.ReplacePartners(new PartnerDTO { ID = 1 }, new PartnerDTO { ID = 2 })); // PR's merge: PR_SP_ReplacePartner
        }

        // J177: 用过的自定义项再次保存：配送单列表的列名只带一个“(表头)”
        [Fact]
        public void UsedItemCaptionKeepsOneSuffixWhenSavedAgain()
        {
            // Two list columns in the DistributionList solution use priuserdef1, one on Customer
            // and one on Store, with captions 颜色 and 尺码.
            Sql("insert into eap_ColumnSetSolution(ID,Name) values (1,'DistributionList'); insert into Eap_ColumnSet(ID,SolutionID,Field,Caption) values (1,1,'Distribution.Customer.priuserdef1','颜色'),(2,1,'Distribution.Store.priuserdef1','尺码')");
            var items = new List<UserDefineItemInfo> { new UserDefineItemInfo { FieldName = "priuserdef1", beUsed = true } };
            UDIModifyingDispatcher.Operate(items);
            // The second save runs on captions that already carry the suffix, so the expected
            // result proves that the suffix is not appended twice.
            UDIModifyingDispatcher.Operate(items);
            Assert.Equal("颜色(表头),尺码(表头)", Value("select group_concat(Caption) from (select Caption from Eap_ColumnSet order by ID)"));
        }

        // J178: 批号自动分配（选项打开时）：已有批号的行保留，没有的取出库仓库现存量的批号，按行号排
        [Fact]
        public void AutoAllocateBatchKeepsLinesWithBatch()
        {
            var dto = new DistributionDTO();
            dto.DistributionDetails.Add(new DistributionDetailDTO { Code = "3", Idinventory = 7, IdoutWarehouse = 1 });
            dto.DistributionDetails.Add(new DistributionDetailDTO { Code = "2", Batch = "B2" });
            dto.DistributionDetails.Add(new DistributionDetailDTO { Code = "1", Batch = "B1" });
            // The batch option is not yet on, so this call must leave the lines untouched and
            // unsorted: the first line is still code "3".
            AllocateBatchHelper.AutoAllocateBatchForDistribution(dto);
            Assert.Equal("3", dto.DistributionDetails[0].Code);
            Option("AutoConfirmBatchNumberMode", "1");
            // Stock for inventory 7: B6 in warehouse 1 with quantity 0, B7 in warehouse 1 with
            // quantity 5, and B5 in warehouse 2.
            Sql("insert into ST_CurrentStock(idinventory,idwarehouse,batch,baseQuantity) values (7,1,'B6',0),(7,1,'B7',5),(7,2,'B5',5)");
            AllocateBatchHelper.AutoAllocateBatchForDistribution(dto);
            Assert.Equal("1:B1 2:B2 3:B7", string.Join(" ", dto.DistributionDetails.Select(d => d.Code + ":" + d.Batch)));
        }
    }
}
