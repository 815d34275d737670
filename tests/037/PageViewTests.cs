using System;
using System.IO;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J111, J117, J121: 037's option, print control and enumeration pages of web/SM, opened by the web app's host in this process, the administrator of account 7956 signed in.</summary>
    public class PageViewTests
    {
        private readonly string site;
        private readonly WebSessionTests.Site web;
        private readonly DBSession acc;

        public PageViewTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "smpages-" + Guid.NewGuid().ToString("N"));
            site = Path.Combine(dir, "site");
            DBSessionFactory.UseDataFolder(dir);
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1);insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(7956,'演示账套','acc7956')");
            acc = DBSessionFactory.getDBSession("acc7956");
            web = WebSessionTests.Site.Start(site, dir);
            web.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=7956&date=2026-12-13");
        }

        private string Open(string page)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", page), Path.Combine(site, page));
            return web.Send(page);
        }

        [Fact]
        public void J121_the_enumeration_page_shows_its_grid_columns_its_toolbars_and_the_page_size_last_chosen()
        {
            Directory.CreateDirectory(Path.Combine(site, "SM", "PublicFile"));
            File.WriteAllText(Path.Combine(site, "SM", "PublicFile", "Pager.html"), "<select><option>100</option></select>"); // the page's own pager (not in the repo)
            web.Send("ajaxpro/Ufida.T.SM.UIP.EnumControl.EnumListController,Ufida.T.SM.UIP.ashx", "{\"enumId\":\"e1\",\"pageSize\":30,\"pageNumb\":1,\"beginId\":0,\"flag\":0,\"filterValue\":\"\"}", ajaxMethod: "GetEnumItemList");
            string page = Open("SM/EnumControl/V_EnumList.aspx");
            Assert.DoesNotContain("系统未知异常", page);
            Assert.Contains("<tr><th>Voucher8078</th><th>Voucher8021</th><th>Voucher8206</th><th>Voucher8079</th><th>Voucher8205</th></tr>", page); // code, value, default, used, remark
            Assert.Contains("$T.Bap.UI.Toolbar.Create('toolbarContainer','Radtoolbar_Click_Handler',[{\"Id\":\"AddRow\",\"Text\":\"增行\",\"ShortKey\":\"N\",\"Enable\":true", page);
            Assert.Contains("'imageToolbarContainer','Radtoolbar_Click_Handler','../../BAPView/style/Ufida/images/toolbar.png',[{\"Text\":\"CommonNewAdd\",\"CommandName\":\"rpNewAdd\"", page);
            Assert.Contains("<span id=\"divPager\"><select><option>30</option></select></span>", page);
        }

        [Fact]
        public void J111_the_option_page_shows_each_option_as_kept_the_hidden_ones_and_those_that_cannot_be_changed_now()
        {
            acc.executeNonQuery("insert into eap_accInformation(name,value,SysID,OptionType) values('Retail','0','SM',1),('Stock','1','SM',1),('NewRetail','0','SM',1),('PS','1','SM',1),('StdIERP','1','SM',1),('CS','0','SM',1)," +
                "('DSTTWO','0','SM',1),('Asset','0','SM',1),('Member','0','SM',1),('Manufacture','0','SM',1),('OutSource','0','SM',1),('ARAPProjectManagement','0','SM',1),('PriceOpportunity','2','SM',0);" +
                "insert into eap_accInformation(name,value,SysID,OptionType,isvisible) values('IsMultiMarketing','1','SM',0,1),('IsEInvoice','0','SM',0,1),('UseRunShop','1','SM',0,1),('DetaileMerge','1','SM',0,0);insert into DI_RunShopRecord default values");
            string page = Open("SM/AccountOption/MainOption.aspx");
            Assert.Contains("name=\"chkIsMultiMarketing\" checked=\"checked\"", page);
            Assert.Contains("name=\"chkIsEInvoice\" id=", page);
            Assert.Contains("DetaileMerge;", Regex.Match(page, "id=\"_VisibleHidden\" name=\"_VisibleHidden\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.DoesNotContain("IsMultiMarketing;", Regex.Match(page, "id=\"_VisibleHidden\" name=\"_VisibleHidden\" value=\"([^\"]*)\"").Groups[1].Value);
            Assert.Contains("id=\"_EnableHidden\" name=\"_EnableHidden\" value=\"chkUseRunShop;\"", page); // 048's validator: production lines are in use
            Assert.Contains("value=\"PriceOpportunity|2;\"", page);
        }

        [Fact]
        public void J117_the_print_control_page_lists_each_voucher_types_print_settings()
        {
            acc.executeNonQuery("insert into eap_PrintControl(id,voucherInfoid,voucherInfoName,title,iscontrol,Password,maxPrintNum,supMenuName,PrintOccasion) values" +
                "('1','v1','销货单','销货单打印',1,'pw',3,'销售管理','0'),('2','v2','销售订单','销售订单打印',0,'',0,'销售管理','1')");
            string page = Open("SM/PrintSetting/PrintSetting.aspx");
            Assert.Contains("<th>Voucher8095</th><th>Voucher8138</th><th>Voucher8139</th>", page); // title, repeated printing controlled, most copies
            Assert.Contains("<tr><td>销售管理</td><td>销货单打印</td><td>True</td><td>3</td><td>******</td><td>******</td><td>0</td><td></td></tr><tr><td></td><td>销售订单打印</td><td>False</td><td></td><td></td><td></td><td>1</td><td></td></tr>", page);
        }
    }
}
