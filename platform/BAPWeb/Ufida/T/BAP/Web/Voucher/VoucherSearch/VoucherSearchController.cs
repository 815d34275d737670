using System.Web.UI.WebControls;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.BAP.Web.Voucher.VoucherSearch
{
    /// <summary>The search control of a search page.</summary>
    public class SearchManager
    {
        public SearchPlanControl SearchControl { get; set; } = new SearchPlanControl();
    }

    /// <summary>A search page: its search plan control and the filter-setting button; events are hooked in RegisterEvent.</summary>
    public class VoucherSearchController : ControllerBase
    {
        public Button SetFilterButton { get; } = new Button();

        public SearchManager SearchManager { get; } = new SearchManager();

        protected virtual void RegisterEvent() { }

        protected virtual void SetSearchState() { }

        protected override void RegisterClientEvent() { RegisterEvent(); }

        protected override void SetState() { SetSearchState(); }
    }
}
