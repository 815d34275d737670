using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.QueryExt
{
    public class WizardViewSetTests
    {
        [Fact] // J022: the search of a voucher list is found by its menu in the account's views, and copied with its plan
        public void On_a_wizard_account_the_search_found_by_a_menus_view_is_copied()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "query-wizard-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(71, "a71", "pw71", "GL");
            Wizard.SignIn(71, "a71", "pw71");
            // the account's view of menu GL0101 in view module 2 (voucher lists), whose item names the list's search
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into eap_ViewModule(ID) values (2);insert into eap_ViewSet(ID,MenuCode,IDViewModule) values (5,'GL0101',2);"
                + "insert into eap_ViewSetItem(IDViewSet,ParameterValue) values (5,'GL_FormulaQC')");
            string name = SearchInfoBE.GetVoucherListSearchInfoName("GL0101");
            SearchInfoBE.CopySearchInfo(name, name + "2");
            SearchPlanInfo copied = SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(SearchInfoBE.GetSearchInfoByName("GL_FormulaQC2").ID.ToString()).Single();
            Assert.Equal(6, SearchPlanItemBE.GetSearchPlanItems(copied.ID.ToString(), true, SearchStyle.Report).Count);
        }
    }
}
