using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.SM.AccountInfo.DTO;
using Xunit;

namespace Ufida.T.Tests.UA
{
    public class AADRPluginTests : UATestBase
    {
        // J166: 启用会员（零售已启用）：会员单据 304/305/245 可见，POS 查询显示会员列，会员菜单、权限、单据设计交给元数据
        [Fact]
        public void EnablingMemberShowsMemberVouchersAndFields()
        {
            Option("Retail", "1");
            Sql("insert into eap_VoucherTable values ('304',0),('305',0),('245',0); insert into RE_POSSearchDesign_Retail values ('membername',0,0,0)");
            FunctionEnableDispatcher.Operate(new AccInformationDTO { Name = "Member", Value = "1" }, DataStatus.EnableFunction);
            Assert.Equal(3L, Value("select count(*) from eap_VoucherTable where Visible=1"));
            Assert.Equal(1L, Value("select Display from RE_POSSearchDesign_Retail"));
            Assert.True(Applied("MenuCode([ME05|ME01], True)"));
        }
    }
}
