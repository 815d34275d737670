/*
 * Checks the logistics plugins. The tests cover the option operators for delivery source,
 * transport distribution, logistics on/off and the sales approval workflow, along with option-page
 * middlewares and carry-forward validation. They also cover the workbench page preconditions,
 * user-defined items and partner merges, and the conversion of deliver-tool rows into a delivery.
 * Most tests seed tables with Sql, change an option through Options, and read the effects back
 * with Value. The conversion tests use Row, which builds DataRows whose columns come from the
 * converter's own non-public column lists via reflection.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.BAP.Base.PagePreCondition.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.LM.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.UA.LM;
using Ufida.T.UA.LM.CarryForward;
using Xunit;

namespace Ufida.T.Tests.UA
{
    public class LMPluginTests : UATestBase
    {
        // J179: 物流已启用，发货来源改为销售订单：清掉别的来源的发货工具行，清电子面单备注，标记发货枚举项按选项隐藏
        [Fact]
        public void DeliverySourceChangeCleansDeliverTool()
        {
            // Logistics is switched on first, so the delivery-source change runs with logistics
            // enabled.
            Option("LM", "1");
            // Deliver-tool rows carry source types 43 and 104. The enum item '51' (code '04' under
            // LogisticsStatus) starts undeleted.
            Sql("insert into LM_DeliverTool(id,IdSourceVoucherType) values (1,43),(2,104); insert into LM_ElecOrderTempletCainiao values (1,'m','1');" +
                "insert into eap_enum(id,name) values ('5','LogisticsStatus'); insert into eap_EnumItem(id,idEnum,code,IsDeleted) values ('51',5,'04',0)");
            Options.Update(new AccInformationDTO { Name = "LMDeliverFromSaleOrder", Value = "1" });
            // Only the source type 43 row survives.
            Assert.Equal("43", Value("select group_concat(IdSourceVoucherType) from LM_DeliverTool"));
            // The template row must have a null sellermemo afterwards.
            Assert.Equal(1L, Value("select count(*) from LM_ElecOrderTempletCainiao where sellermemo is null"));
            // IsDeleted changes from 0 to 1 for the '04' item.
            Assert.Equal(1L, Value("select IsDeleted from eap_EnumItem where id='51'"));
        }

        // J180: 运输配送开关经账套选项服务改变：只运行绑定到该选项的操作（按仓储物流工资选项设 TruckSource/TruckType 的 Custom）
        [Fact]
        public void OptionChangeRunsTheOperatorsOfThatOption()
        {
            // With the wage option on, enabling transport distribution sets Custom on TruckSource
            // rather than clearing it.
            Option("WarehousingLogisticsWage", "1");
            // LMAutoLocation is an unrelated enum, included to show that its Custom is left alone.
            Sql("insert into eap_enum(id,name,enumType,Custom) values ('1','TruckSource','TruckSource',0), ('2','LMAutoLocation','x',0)");
            Options.Update(new AccInformationDTO { Name = "UseTransportDistribution", Value = "1" });
            // The option value itself is saved as well as the operator's side effects.
            Assert.Equal("1", Options.GetAccountInfo("UseTransportDistribution").Value);
            Assert.Equal(1L, Value("select Custom from eap_enum where name='TruckSource'"));
            Assert.Equal(0L, Value("select Custom from eap_enum where name='LMAutoLocation'"));
        }

        // J180: 仓储物流工资未启用时，开运输配送清掉车辆来源、车型枚举的 Custom，关掉时恢复
        [Fact]
        public void TransportDistributionSetsTheTruckEnumsWithoutTheWageOption()
        {
            // Both truck enums start with Custom 1, so the first update must clear them and the
            // second must restore them.
            Option("WarehousingLogisticsWage", "0");
            Sql("insert into eap_enum(id,name,enumType,Custom) values ('1','TruckSource','TruckSource',1),('2','TruckType','TruckType',1)");
            Options.Update(new AccInformationDTO { Name = "UseTransportDistribution", Value = "1" });
            Assert.Equal("0,0", Value("select group_concat(Custom) from eap_enum"));
            Options.Update(new AccInformationDTO { Name = "UseTransportDistribution", Value = "0" });
            Assert.Equal("1,1", Value("select group_concat(Custom) from eap_enum"));
        }

        // J179: 运输配送在用时不能停用物流（值不变）；不在用时停用走到卸载（存储过程 LM_SP_UnInstallLM，SQL 替身没有：到此为止）
        [Fact]
        public void LogisticsCannotBeSwitchedOffWhileTransportDistributionIsInUse()
        {
            // Logistics is on and transport distribution is in use, which is the state that must
            // block switching logistics off.
            Sql("insert into eap_accInformation(name,value,OptionType) values ('LM','1',1); update eap_accInformation set value='1' where name='UseTransportDistribution'");
            // The error code carries the option name as a prefix, "LM: ".
            Assert.Equal("LM: LMFunctionEnableVaildate", Assert.Throws<BusinessException>(() => Options.Update(new AccInformationDTO { Name = "LM", Value = "0" })).ErrorCode);
            // Reading LM again shows that the refused switch-off kept "1".
            Assert.Equal("1", Options.GetAccountInfo("LM").Value);
            Assert.False(new Ufida.T.SM.AccountOption.AccountOptionService().AccValidat("LM")); // the option page greys it out
            // Clearing transport distribution removes the only blocker, so the switch-off proceeds
            // further.
            Sql("update eap_accInformation set value='0' where name='UseTransportDistribution'");
            // The failure now comes from the uninstall step; only its message naming
            // LM_SP_UnInstallLM is checked.
            Assert.Contains("LM_SP_UnInstallLM", Assert.ThrowsAny<System.Exception>(() => Options.Update(new AccInformationDTO { Name = "LM", Value = "0" })).Message);
        }

        // J180: 选项页的中间件按选项名：单据类型列表
        [Fact]
        public void OptionPageMiddlewareFillsTheBillTypes()
        {
            // One enum row of type ExpenseVoucherBillType is the only data the middleware can
            // list.
            Sql("insert into eap_enum(id,enumType,code,name) values ('7','ExpenseVoucherBillType','01','费用单')");
            var ctx = new GetAccMiddlewareContext { ViewModel = new AccInformationView { Name = "LMBillType" } };
            // GetMiddlewareInvork picks a delegate by option name. The delegate fills the view
            // model held by ctx in place.
            Options.GetMiddlewareInvork("LMBillType")(ctx);
            // Exactly one data source must be added, built from the single seeded bill type.
            Assert.Single(ctx.ViewModel.DataSources);
        }

        // J179: 启用物流：销货单生成出库且发货来源为销货单（U821 以上迁来的）时改为发货来源销售出库单，选来源的业务操作随之
        [Fact]
        public void EnablingLogisticsMovesTheSaleDeliverySourceToDispatch()
        {
            // Logistics is off. Sales deliveries auto-generate stock orders, and the delivery
            // source is the sales delivery, which is the state the enable operator converts.
            Sql("insert into eap_accInformation(name,value,OptionType) values ('LM','0',1); update eap_accInformation set value='1' where name in ('IsDeliveryOrderAutoStockOrder','LMDeliverFromSaleDeliver');" +
                "insert into EAP_BusOperation(ID,Code,OperationName,issystem) values (1,'LM1001','SelectSaleDispatch',1),(2,'LM1001','SelectSaleDelivery',0),(3,'LM1001','LMDeliverFromSaleOrder',0)");
            Options.Update(new AccInformationDTO { Name = "LM", Value = "1" });
            // Rows are ordered by name (LM, LMDeliverFromSaleDeliver, LMDeliverFromSaleDispatch).
            // "1 0 1" therefore means logistics is on and the source has moved from sales delivery
            // to sales dispatch.
            Assert.Equal("1 0 1", Value("select group_concat(value,' ') from (select value from eap_accInformation where name in ('LM','LMDeliverFromSaleDeliver','LMDeliverFromSaleDispatch') order by name)"));
            // "0,1,1": SelectSaleDispatch is opened, while SelectSaleDelivery and the sales-order
            // selection become system.
            Assert.Equal("0,1,1", Value("select group_concat(issystem) from (select issystem from EAP_BusOperation order by ID)"));
        }

        // J179: 物流已启用时停用新销售审批流：发货来源由销售出库单改回销货单，不再自动生成销售出库单，选来源的业务操作随之
        [Fact]
        public void SAWorkflowOffMovesTheDeliverySourceBackToSaleDelivery()
        {
            // Here LM is inserted with SysID 'SM'. Dispatch as the source and auto-generation of
            // dispatch are both on.
            Sql("insert into eap_accInformation(name,value,SysID) values ('LM','1','SM'); update eap_accInformation set value='1' where name in ('LMDeliverFromSaleDispatch','LMDeliverAutoGenSaleDispatch');" +
                "insert into EAP_BusOperation(ID,Code,OperationName,issystem) values (1,'LM1001','SelectSaleDispatch',0),(2,'LM1001','SelectSaleDelivery',1),(3,'LM1001','LMDeliverFromSaleOrder',0)");
            Options.Update(new AccInformationDTO { Name = "SAWorkflow", Value = "0" });
            // Ordered by name, "0 1 0 0" means auto-generation is off, the sales-delivery source
            // is on, the dispatch source is off and SAWorkflow is off.
            Assert.Equal("0 1 0 0", Value("select group_concat(value,' ') from (select value from eap_accInformation where name in ('LMDeliverAutoGenSaleDispatch','LMDeliverFromSaleDeliver','LMDeliverFromSaleDispatch','SAWorkflow') order by name)"));
            // "1,0,1": dispatch selection returns to system, delivery selection is opened, and the
            // sales-order selection becomes system.
            Assert.Equal("1,0,1", Value("select group_concat(issystem) from (select issystem from EAP_BusOperation order by ID)"));
        }

        // J180: 选项页的标记发货：有来源单据已标记发货时不能取消（CanUnInstallMarkDelivery 0）
        [Fact]
        public void MarkDeliveryCannotBeUninstalledWhileSourceVouchersAreMarked()
        {
            // The same context is reused for both invocations, so the second call overwrites
            // Tag.CanUnInstallMarkDelivery.
            var ctx = new GetAccMiddlewareContext { ViewModel = new AccInformationView { Name = "IsMarkDeliveryInUse" } };
            // A source row that is not marked for delivery leaves uninstalling allowed (1).
            Sql("insert into LM_Delivery_b(id,IdSourceVoucherType,sourceVoucherId,IsMarkDelivery) values (1,104,7,0)");
            Options.GetMiddlewareInvork("IsMarkDeliveryInUse")(ctx);
            Assert.Equal(1, ctx.ViewModel.Tag.CanUnInstallMarkDelivery);
            // One row with IsMarkDelivery 1 is enough to turn the flag to 0.
            Sql("insert into LM_Delivery_b(id,IdSourceVoucherType,sourceVoucherId,IsMarkDelivery) values (2,104,8,1)");
            Options.GetMiddlewareInvork("IsMarkDeliveryInUse")(ctx);
            Assert.Equal(0, ctx.ViewModel.Tag.CanUnInstallMarkDelivery);
        }

        // J181: 结转前的检查删掉发货工具的行
        [Fact]
        public void CarryForwardValidateDeletesDeliverTool()
        {
            Sql("insert into LM_DeliverTool(id) values (1); insert into LM_DeliverTool_b(id) values (1)");
            // Validate returns true and empties LM_DeliverTool as a side effect. Only the header
            // table is checked afterwards.
            Assert.True(new LMForwardProcessor().Validate(new Ufida.T.EAP.Interface.DBInfo { DataSource = "acc1" }, new PeriodDTO()));
            Assert.Equal(0L, Value("select count(*) from LM_DeliverTool"));
        }

        // J182 (J170, J177): 打开页面前的检查（051 的 PagePreConditionManager，平台的页面前置检查服务）：调度工作台在演示版到期（未购买）时不能打开；门店页、备货请求页可以
        [Fact]
        public void WorkbenchIsRefusedWhenTheDemoIsOver()
        {
            // The user and the account entry are written to the system database, and account 49 is
            // mapped to data source acc1.
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values ('1','u1','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values (49,'demo','acc1')");
            ILogin login = ServiceFactory.getService<ILogin>();
            // A browser session s049 is simulated for u1 on account 49 and released in finally.
            login.SimulationLoginByAccNum("u1", "pw", "49", "browser", "s049", new System.DateTime(2026, 12, 13));
            // The read grants let the store page and the stock-request page pass, so the workbench
            // refusal comes from the demo check.
            Sql("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values ('AA1060','Read','1'),('DI15','Read','1')");
            try
            {
                var manager = new Ufida.T.UIP.Util.PagePreConditionManager();
                // PagePreConditionManager reports failure through Succeed instead of throwing.
                Assert.False(manager.Validate("u", "CCMENUDISPATCHCAR-WORKBENCH").Succeed);
                Assert.True(manager.Validate("u", "ME05").Succeed && manager.Validate("u", "ST1030").Succeed);
                // The platform service form of the same check throws, which lets the error code be
                // read.
                var e = Assert.Throws<BusinessException>(() => ServiceFactory.getService<IPagePreConditionService>().Validate("u", "CCMENUDISPATCHCAR-WORKBENCH"));
                Assert.Equal("SysManage_DemoEdition_NoBuy", e.ErrorCode);
            }
            finally
            {
                login.UnRegister("s049", "browser");
            }
        }

        // J182: 配送依据为销售订单（DistributionBasis 43）时，调度工作台要销售订单的查看权限（平台的功能权限）：没授权时拒绝并说明，授权后可以打开
        [Fact]
        public void WorkbenchNeedsTheReadRightOfTheDistributionBasis()
        {
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values ('1','u1','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values (49,'demo','acc1')");
            Option("DistributionBasis", "43");
            ILogin login = ServiceFactory.getService<ILogin>();
            login.SimulationLoginByAccNum("u1", "pw", "49", "browser", "s049r", new System.DateTime(2026, 12, 13));
            // The demo-over flag is shared. It is forced false so the demo check passes, and set
            // back to true in finally.
            Ufida.T.SCM.Base.SCMSystem.DemoOver = false;
            try
            {
                var manager = new Ufida.T.UIP.Util.PagePreConditionManager();
                // Without the read right, the check fails with this exact message rather than
                // throwing.
                Assert.Equal("请先去授权销售订单的查看权限，再来操作！", manager.Validate("u", "CCMENUDISPATCHCAR-WORKBENCH").Message);
                // Granting SA03 Read to actor '1' is enough for the workbench to open.
                Sql("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values ('SA03','Read','1')");
                Assert.True(manager.Validate("u", "CCMENUDISPATCHCAR-WORKBENCH").Succeed);
            }
            finally
            {
                Ufida.T.SCM.Base.SCMSystem.DemoOver = true;
                login.UnRegister("s049r", "browser");
            }
        }

        // J183: 公共自定义项用于销售订单：物流的自定义项信息启用并改名；往来单位合并改配送单与发货工具的客户
        [Fact]
        public void UdiAndPartnerMergeUpdateLogistics()
        {
            // SaleOrder has voucher id 3, which is what VoucherIDs "3" below refers to. A delivery
            // and a deliver-tool row both belong to customer 7.
            Sql("insert into eap_Voucher(id,name) values (3,'SaleOrder'); insert into LM_LMUserDefineMessage values ('SaleOrder','priuserdef1','x',1);" +
                "insert into LM_Delivery(id,idcustomer) values (1,7); insert into LM_DeliverTool(id,idcustomer) values (1,7)");
            UDIModifyingDispatcher.Operate(new List<UserDefineItemInfo> { new UserDefineItemInfo { FieldName = "priuserdef1", Title = "颜色", IsPublic = true, beUsed = true, VoucherIDs = "3" } });
            // The seeded message row must come back non-system and renamed to the item's title.
            Assert.Equal("颜色", Value("select name from LM_LMUserDefineMessage where issystem=0"));
            Assert.ThrowsAny<System.Data.Common.DbException>(() => ReplacePartnerDispatcher.ReplacePartners(new PartnerDTO { ID = 7 }, new PartnerDTO { ID = 8 })); // PR's merge: PR_SP_ReplacePartner
            // Both rows move from customer 7 to 8 before the merge fails: 8 + 8 = 16.
            Assert.Equal(16L, Value("select (select idcustomer from LM_Delivery) + (select idcustomer from LM_DeliverTool)"));
        }

        // J170 J177 J183 J189: 往来单位合并的服务（REST lanmeria.AA.ReplacePartner 得到的）运行每个模块的合并：047、048 交给其模块的服务，049 改配送单与发货工具的客户，050 的促销合并止于其存储过程
        [Fact]
        public void PartnerMergeServiceRunsEveryModulesMerge()
        {
            // Customer 9's delivery is a control that the merge must not touch.
            Sql("insert into LM_Delivery(id,idcustomer) values (1,7),(2,9); insert into LM_DeliverTool(id,idcustomer) values (1,7)");
            var calls = new List<string>();
            System.Action<string> log = Ufida.T.Stubs.ServiceStandIn.Log;
            // The shared Log delegate is wrapped so every logged line is also collected in calls.
            // The finally block restores the previous delegate.
            Ufida.T.Stubs.ServiceStandIn.Log = s => { calls.Add(s); log(s); };
            try { Assert.ThrowsAny<System.Data.Common.DbException>(() => ServiceFactory.getService<IReplacePartnerService>().ReplacePartners(new PartnerDTO { ID = 7 }, new PartnerDTO { ID = 8 })); }
            finally { Ufida.T.Stubs.ServiceStandIn.Log = log; }
            // "8,9 8": the deliveries of customer 7 and the tool row move to 8, and customer 9 is
            // untouched.
            Assert.Equal("8,9 8", Value("select (select group_concat(idcustomer) from LM_Delivery) || ' ' || (select idcustomer from LM_DeliverTool)"));
            foreach (string service in new[] { "AA.DR.Interface.ICommon", "DI.Interface.IDistributionService" })
                Assert.Contains(calls, c => c.StartsWith("stand-in Ufida.T." + service + ".ReplacePartners("));
        }

        // J184: 发货工具的行转成配送单：表头、明细的属性与来源单据列表
        [Fact]
        public void ConvertsDeliverToolRowsIntoADelivery()
        {
            var convert = new FromDeliverToolToLMDelivery();
            DataRow head = Row(convert, "ConvertHeadProperties"), detail = Row(convert, "ConvertDetailProperties");
            // Every head column holds its own name as a string, except IsMarkDelivery, which is
            // true. This way, every column the converter reads is non-empty.
            foreach (DataColumn c in head.Table.Columns) head[c] = c.ColumnName == "IsMarkDelivery" ? (object)true : c.ColumnName;
            // TransDocNo is the shared value linking the head row to its detail row.
            head["TransDocNo"] = detail["TransDocNo"] = "T1";
            detail["SourceVoucherId"] = "s1"; detail["SourceVoucherCode"] = "SO1"; detail["id"] = "d1";
            var delivery = new DeliveryDTO();
            convert.ConvertDeliveryFromDeliverTool(head, new List<DataRow> { detail }, delivery);
            Assert.Single(delivery.DeliveryDetailDTOs);
            Assert.Equal("T1", delivery.DeliveryDetailDTOs[0].TransDocNo);
            // The source voucher codes end up in the dynamic field ListSourceVoucherCode, one
            // entry per detail.
            Assert.Equal(new List<string> { "SO1" }, delivery.GetDynamicFieldValue("ListSourceVoucherCode"));
        }

        // J184: 表头的空列（如无标记发货、付款方式）不写进配送单
        [Fact]
        public void ConvertsAHeadRowWithEmptyColumns()
        {
            var convert = new FromDeliverToolToLMDelivery();
            DataRow head = Row(convert, "ConvertHeadProperties"), detail = Row(convert, "ConvertDetailProperties");
            // Apart from TransDocNo, the head columns stay DBNull. This checks that empty values
            // are skipped rather than written.
            head["TransDocNo"] = detail["TransDocNo"] = "T1";
            detail["SourceVoucherId"] = "s1"; detail["SourceVoucherCode"] = "SO1"; detail["id"] = "d1";
            var delivery = new DeliveryDTO();
            convert.ConvertDeliveryFromDeliverTool(head, new List<DataRow> { detail }, delivery);
            Assert.Null(delivery.PayType);
            Assert.Equal("T1", delivery.DeliveryDetailDTOs[0].TransDocNo);
        }

        // 发货工具行：转换要读的列（取自转换类自己的属性表）加上 id、来源
        static DataRow Row(FromDeliverToolToLMDelivery convert, string properties)
        {
            var table = new DataTable();
            // The converter's non-public instance property, named by properties, supplies the
            // column names. It is cast to List<string>, and names already added are skipped.
            foreach (string c in (List<string>)typeof(FromDeliverToolToLMDelivery).GetProperty(properties, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(convert, null))
                if (!table.Columns.Contains(c)) table.Columns.Add(c, typeof(object));
            // id and the two source columns are added when the converter's list lacks them,
            // because the tests write them directly.
            foreach (string c in new[] { "id", "SourceVoucherId", "SourceVoucherCode" })
                if (!table.Columns.Contains(c)) table.Columns.Add(c, typeof(object));
            // Rows.Add() with no values appends one row of DBNull. Each call builds a fresh table,
            // so head and detail never share columns.
            return table.Rows.Add();
        }
    }
}
