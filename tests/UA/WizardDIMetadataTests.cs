/*
 * Checks what happens on an account the wizard makes: setting SAWorkflow, SmartReplenish and Stock
 * and marking priuserdef1 as used rewrites that account's seeded edit columns, operation tooltip,
 * mobile app and column captions. Each instance points the database at a fresh temp folder.
 * Dispose clears the HTTP context and the context's user, so no sign-in carries over into the next
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.UA
{
    /// <summary>On an account the wizard makes, 048's option, function-enable and user-defined item SQL runs on the account's rows.</summary>
    public class WizardDIMetadataTests : IDisposable
    {
        public WizardDIMetadataTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-048w-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        // J172 J174 (SAWorkflow, SmartReplenish: the replenishment names), J173 (Stock: the mobile stock-request app under its menu tree node), J177 (a used item: the per-user distribution list's caption)
        [Fact]
        public void J172_J174_J173_J177_the_options_and_a_used_item_rename_the_accounts_replenishment_columns_app_and_captions()
        {
            // MakeAccount returns the account's data source name. Every later query here goes
            // through it, to read the account's own database rather than the current session's.
            string ds = Wizard.MakeAccount(98, "a98", "pw98");
            // Seeds the rows the updates must rewrite: an edit column known only by its field and
            // one known only by its name, operation DI1015, a mobile app whose type and tree are
            // not yet set, menu node 7, and two captions in the DistributionList column set.
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into eap_EditTable(ID,Name,DtoName) values (1,'RRAStoreCustomerTable',null),(2,'RRAInventoryTable','RRAInventoryDTO');" +
                "insert into eap_EditTableColumn(TableID,Name,FieldName,Title) values (1,null,'RequestQuantity','t'),(2,'RequestTotalQuantity',null,'t');" +
                "insert into EAP_BusOperation_User(Code,OperationName,ToolTip) values ('DI1015','SelectVoucher','t');" +
                "insert into EAP_MBApps(appid,appCode,apptype,treeid) values ('30278','tplusrequirement',-1,-9999); insert into Eap_MenuTree(id,title,parentID) values (7,'移动要货',62);" +
                "insert into eap_ColumnSetSolution(ID,Name) values (5,'DistributionList'); insert into Eap_ColumnSet_User(SolutionID,Field,Caption) values (5,'Distribution.Customer.priuserdef1','c'),(5,'Distribution.Store.priuserdef1','s')");
            // Signing in before the option and item calls makes them act on account 98, whose data
            // source is ds.
            Wizard.SignIn(98, "a98", "pw98");
            ServiceFactory.getService<IAccountOptionService>().Update(new List<AccInformationView> { new AccInformationView { Name = "SAWorkflow", Value = "0" }, new AccInformationView { Name = "SmartReplenish", Value = "1" }, new AccInformationView { Name = "Stock", Value = "1" } });
            // The user-defined item is marked used after the options are saved; the captions
            // asserted below depend on this call.
            UDIModifyingDispatcher.Operate(new List<UserDefineItemInfo> { new UserDefineItemInfo { FieldName = "priuserdef1", beUsed = true } });
            // One query joins four results with '|': the column titles, the tooltip, the app's
            // type and tree id, and the captions. A change to any one row therefore shows in the
            // single compared string. In '8 7' the tree id points to the seeded menu node 7.
            Assert.Equal("DI_RRA_101011,DI_RRA_101013|DI_RRA_101015|8 7|c(表头),s(表头)", DBSessionFactory.getDBSession(ds).findValue("select (select group_concat(Title) from eap_EditTableColumn) || '|' || (select ToolTip from EAP_BusOperation_User) || '|' || " +
                "(select apptype || ' ' || treeid from EAP_MBApps) || '|' || (select group_concat(Caption) from Eap_ColumnSet_User)"));
        }
    }
}
