using Ufida.T.BAP.BusinessApplication.PagePreCondition;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SCM.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.UA.LM.CarryForward;
using Xunit;

namespace Ufida.T.Tests.UA
{
    public class LMPluginTests : UATestBase
    {
        // J180: 运输配送开关经账套选项服务改变：只运行绑定到该选项的操作（按仓储物流工资选项设 TruckSource/TruckType 的 Custom）
        [Fact]
        public void OptionChangeRunsTheOperatorsOfThatOption()
        {
            Sql("insert into eap_accInformation(name,value) values ('WarehousingLogisticsWage','1'), ('UseTransportDistribution','0');" +
                "insert into eap_enum(id,name,enumType,Custom) values ('1','TruckSource','TruckSource',0), ('2','LMAutoLocation','x',0)");
            ServiceFactory.getService<IAccountOptionService>().Update(new AccInformationDTO { Name = "UseTransportDistribution", Value = "1" });
            Assert.Equal("1", ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UseTransportDistribution").Value);
            Assert.Equal(1L, Value("select Custom from eap_enum where name='TruckSource'"));
            Assert.Equal(0L, Value("select Custom from eap_enum where name='LMAutoLocation'"));
        }

        // J180: 选项页的中间件按选项名：单据类型列表
        [Fact]
        public void OptionPageMiddlewareFillsTheBillTypes()
        {
            Sql("insert into eap_enum(id,enumType,code,name) values ('7','ExpenseVoucherBillType','01','费用单')");
            var ctx = new GetAccMiddlewareContext { ViewModel = new AccInformationView { Name = "LMBillType" } };
            ServiceFactory.getService<IAccountOptionService>().GetMiddlewareInvork("LMBillType")(ctx);
            Assert.Single(ctx.ViewModel.DataSources);
        }

        // J181: 结转前的检查删掉发货工具的行
        [Fact]
        public void CarryForwardValidateDeletesDeliverTool()
        {
            Sql("insert into LM_DeliverTool(id) values (1); insert into LM_DeliverTool_b(id) values (1)");
            Assert.True(new LMForwardProcessor().Validate(new DBInfo { DataSource = "acc1" }, new PeriodDTO()));
            Assert.Equal(0L, Value("select count(*) from LM_DeliverTool"));
        }

        // J182: 调度工作台：演示版到期（未购买）时拒绝打开
        [Fact]
        public void WorkbenchIsRefusedWhenTheDemoIsOver()
        {
            var e = Assert.Throws<BusinessException>(() => PreConditionDispatcher.Validate("u", "CCMENUDISPATCHCAR-WORKBENCH", new string[0]));
            Assert.Contains("SysManage_DemoEdition_NoBuy", e.Message + e.ErrorCode);
        }
    }
}
