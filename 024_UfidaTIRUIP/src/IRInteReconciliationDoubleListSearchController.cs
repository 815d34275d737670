/*
 * Search page controller for the reconciliation double list. It extends the voucher search
 * controller with its own scripts, a client lookup of enum items through IRHelper, and a call that
 * logs out the same mutex function the list page registers.
 */
using System;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.OutData;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using VoucherSearchController = Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchController;
using Ufida.T.EAP.Mutex.Interface;

namespace Ufida.T.IR.UIP
{
    /// <summary>
    /// 双列表查询界面的controller
    /// </summary>
    [ClientObjectAttribute("Ufida.T.IR.Client.IRInteReconciliationDoubleListSearchController")]
    public class IRInteReconciliationDoubleListSearchController : VoucherSearchController
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("FI/IR/IRInteReconciliation/JS/IRInteReconciliationDoubleListSearch.js");
            AddJsFile("FI/IR/JS/IR-resx.JS");
        }

        protected override void RegisterClientEvent()
        {
            // Calls the base RegisterEvent and then attaches a handler to the filter control's
            // pre-render event; that handler does nothing.
            base.RegisterEvent();
            this.SearchManager.SearchControl.PreRenderFilterControl += new EventHandler(this.SearchControl_AfterBindSearchPlanControl);
        }

        private void SearchControl_AfterBindSearchPlanControl(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Search state setup is replaced with nothing.
        /// </summary>
        protected override void SetSearchState()
        {
        }

        [AjaxPro.AjaxMethod]
        public EnumItem GetEnumItem(string enumName, string itemCode)
        {
            return IRHelper.GetEnumItem(enumName, itemCode);
        }

        [AjaxPro.AjaxMethod]
        public void logOutFunction()
        {
            // Uses the same URL and function code as the list controller, so leaving from the
            // search page releases that registration too.
            ServiceFactory.getService<IMutex>().LogoutFunction(@"BAPView/DoubleList.aspx?sysId=ARAP&mId=arap0602&pId=doubleListView&SourceType=FromMenu&IsFirst=Yes&taskID=%E6%99%BA%E8%83%BD%E5%AF%B9%E8%B4%A6%E7%94%9F%E5%8D%95", "ARAP06020201");
        }
    }
}
