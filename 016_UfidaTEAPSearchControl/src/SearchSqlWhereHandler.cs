/*
 * Serves a postback that carries a search control's StateKey and CtrlId, and answers with nothing
 * but that control's SQL where text. CreateChildControls builds a bare form holding a
 * SearchPlanControl with the posted ID. When the post carries no state, the custom state persister
 * feeds the StateKey to that control as control state. ProcessRequest runs the normal page cycle,
 * discards the buffered page output and writes the plan's SearchPlanSQLWhere.
 */
using System;


using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;

using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.DataStruct.SystemVo;
namespace Ufida.T.EAP.SearchControl
{
    public class SearchSqlWhereHandler : Page
    {
        private SearchPlanControl spc;
        #region 主题

        /// <summary>
        /// Returning null for both theme properties keeps theme settings from being applied to this
        /// page.
        /// </summary>
        public override string Theme
        {
            get { return null; }
        }
        public override string StyleSheetTheme
        {
            get { return null; }
        }
        #endregion

        public SearchSqlWhereHandler()
        {
            this.Init += new EventHandler(Page_Init);
        }

        private void Page_Init(object sender, EventArgs e)
        {
            // Buffered output lets ProcessRequest clear everything the page rendered before
            // writing the SQL.
            Response.BufferOutput = true;
            // 强制创建控件树以加载 ViewState ControlState 从而避免 AVE
            this.EnsureChildControls();
        }


        public override void ProcessRequest(System.Web.HttpContext context)
        {
            try
            {
                base.ProcessRequest(context);
            }
            catch (Exception)
            {
                throw;
            }
            // This runs after the full page cycle, so the control has had its state loaded; if no
            // control was created, the response ends up empty.
            context.Response.Clear();
            if (this.spc != null)
            {
                // 服务器端调用WhereSQL属性时，先设为当前计划
                spc.SetAsCurrentPlan();
                context.Response.Write(spc.SearchPlanSQLWhere);
            }

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The control is created only on a postback that posts both StateKey and CtrlId;
            // otherwise spc stays null and ProcessRequest writes nothing.
            if (IsPostBack
                && !String.IsNullOrEmpty(Request.Form["StateKey"])
                && !String.IsNullOrEmpty(Request.Form["CtrlId"])
            )
            {
                this.Controls.Add(new HtmlForm());
                this.spc = new SearchPlanControl();
                this.spc.AfterBindSearchPlan += new EventHandler(spc_AfterBindSearchPlan);
                // The ID must match CtrlId so that the state keyed by that ID in the persister
                // reaches this control.
                this.spc.ID = Request.Form["CtrlId"];
                this.Form.Controls.Add(this.spc);
            }
        }

        void spc_AfterBindSearchPlan(object sender, EventArgs e)
        {
        }

        protected override Lanmeria.EAP.TSystem.Web.UI.PageStatePersister PageStatePersister
        {
            get { return new MyPageStatePersister(this); }
        }
        public class MyPageStatePersister : Lanmeria.EAP.TSystem.Web.UI.HiddenFieldPageStatePersister
        {
            public MyPageStatePersister(Lanmeria.EAP.TSystem.Web.UI.Page page)
                : base(page)
            {
            }
            public override void Load()
            {
                base.Load();
                // A state is built only when the post brought none: a dictionary keyed by CtrlId
                // with "_" turned into "$" (a_b becomes a$b), holding a Pair whose first item is
                // the StateKey.
                if (this.ControlState == null && this.ViewState == null
                    && Page.Request.Form["CtrlId"] != null)
                {
                    String stateKey =
                        Page.Request.Form["StateKey"];
                    String ctrlId =
                        Page.Request.Form["CtrlId"];
                    System.Collections.Generic.Dictionary<string, object> ds
                        = new System.Collections.Generic.Dictionary<string, object>();
                    Pair pair = new Pair(stateKey, null);
                    ds.Add(ctrlId.Replace("_", "$"), pair);
                    ds.Add("__ControlsRequirePostBackKey__", null);
                    this.ControlState = ds;
                    this.ViewState = null;
                }

            }
        }
    }
}
