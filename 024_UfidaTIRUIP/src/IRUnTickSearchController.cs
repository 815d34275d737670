/*
 * Customizes the base voucher search page. Besides adding its scripts and hiding the
 * filter-setting button, it hooks the search control's pre-render filter event. The handler copies
 * the VoucherDate range of the current quick-query plan into both the trade date and tick date
 * filters, so all three show the same range.
 */
using System;
using Ufida.T.IR.Interface;
using System.Web.UI;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Web.Base.NewControls;

namespace Ufida.T.IR.UIP
{
    public class IRUnTickSearchController : VoucherSearchController
    {
        #region 服务引用

        /// <summary>
        /// Resolved at construction and used only by the pre-render handler to read the current
        /// search plan.
        /// </summary>
        private ISearchService queryService = ServiceFactory.getService<ISearchService>();
        #endregion

        #region 初始化

        /// <summary>
        ///     添加JavaScript文件引用
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("FI/IR/IRInteReconciliation/JS/UnTickSearch.js");
            this.AddJsFile("FI/IR/JS/IR-resx.JS");
        }

        /// <summary>
        /// 初始化bap提供的控件的显示特性
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();
            this.SetFilterButton.Visible = false;
        }

        #endregion

        #region 注册事件

        /// <summary>
        ///   事件处理
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Subscribed after base.RegisterEvent, so the handler runs when the filter controls
            // pre-render.
            this.SearchManager.SearchControl.PreRenderFilterControl += this.SearchControl_AfterBindSearchPlanControl;
        }

        /// <summary>
        /// 设置勾兑日期与流水日期一致
        /// </summary>
        private void SearchControl_AfterBindSearchPlanControl(object sender, System.EventArgs e)
        {
            // Reads the quick-query plan of "IR_InteRecoDoubleList". The begin and end values of
            // its VoucherDate item are written unchanged into all four date boxes; a plan with
            // begin B and end E gives B to both begin boxes and E to both end boxes.
            SearchPlanInfo tSearchPlanInfo = queryService.GetCurrentSearchPlan("IR_InteRecoDoubleList", SearchStyle.QuickQuery);
            string beginDate = tSearchPlanInfo.SearchPlanItems["BEIBankAccountStatementDTO.VoucherDate"].BeginValue;
            string endDate = tSearchPlanInfo.SearchPlanItems["BEIBankAccountStatementDTO.VoucherDate"].EndValue;
            // These casts throw InvalidCastException if a filter control is not a DateDropDown.
            DateDropDown tradeDate_DateDropDown_BEGIN = (DateDropDown)this.SearchManager.SearchControl.FilterControls["tradeDate"].SearcherControl1;
            DateDropDown tradeDate_DateDropDown_END = (DateDropDown)this.SearchManager.SearchControl.FilterControls["tradeDate"].SearcherControl2;
            DateDropDown tickDate_DateDropDown_BEGIN = (DateDropDown)this.SearchManager.SearchControl.FilterControls["tickDate"].SearcherControl1;
            DateDropDown tickDate_DateDropDown_END = (DateDropDown)this.SearchManager.SearchControl.FilterControls["tickDate"].SearcherControl2;
            tradeDate_DateDropDown_BEGIN.Value = beginDate;
            tradeDate_DateDropDown_END.Value = endDate;
            tickDate_DateDropDown_BEGIN.Value = beginDate;
            tickDate_DateDropDown_END.Value = endDate;
        }

        #endregion
        #region 查询组件个性化

        protected override void SetSearchState()
        {
            base.SetSearchState();
        }
        #endregion
    }
}
