using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.ErrorInfo;

// The BAP web page framework, plainest form: a page (TongPage) holds a controller; the controller builds its view in
// fixed steps, answers the page's Ajax actions by name, and exposes [AjaxMethod]s that the AjaxPro handler calls.
namespace Ufida.T.BAP.Web.Base.Attribute
{
    /// <summary>Names the client-side object of a controller.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ClientObjectAttribute : System.Attribute
    {
        public ClientObjectAttribute(string clientObject) { ClientObject = clientObject; }

        public string ClientObject { get; private set; }
    }

    /// <summary>A controller field kept in a hidden field of the page.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HiddenFieldAttribute : System.Attribute
    {
    }
}

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    /// <summary>An Ajax action's request and response.</summary>
    public class AjaxActionContext
    {
        public Dictionary<string, object> RequestData { get; set; } = new Dictionary<string, object>();
        public AjaxResponseData ResponseData { get; set; } = new AjaxResponseData();
    }

    public class AjaxResponseData
    {
        public object Data { get; set; }
    }

    /// <summary>A named action of a page.</summary>
    public interface IAjaxAction
    {
        void Execute(AjaxActionContext ctx);
    }

    public class AjaxActionDictionary : Dictionary<string, IAjaxAction>
    {
        public void AddAction(string name, IAjaxAction action) { this[name] = action; }
    }

    /// <summary>A controller that has its own Ajax actions.</summary>
    public interface IAjaxable
    {
        AjaxActionDictionary GetAjaxActionDictionary();
    }
}

namespace Ufida.T.BAP.Web.Base
{
    public enum FunctionState { Show, Hide, Disable }

    /// <summary>The page's toolbar functions and their states.</summary>
    public class UiFunction
    {
        public Dictionary<string, FunctionState> States { get; } = new Dictionary<string, FunctionState>();

        public void SetFunction(string names, FunctionState state)
        {
            foreach (string name in names.Split(',')) States[name] = state;
        }
    }

    /// <summary>The page a controller renders into.</summary>
    public class TongPage : Page
    {
    }

    /// <summary>The base of the page controllers: the steps that build the view, and the page's Ajax actions.</summary>
    public abstract class ControllerBase
    {
        public string Action { get; set; }

        public TongPage View { get; set; } = new TongPage();

        public List<string> JsFiles { get; } = new List<string>();

        public List<string> JsRender { get; } = new List<string>();

        protected HttpRequest Request { get { return HttpContext.Current.Request; } }

        protected void AddJsFile(string file) { JsFiles.Add(file); }

        protected object GetGlobalResourceObject(string resourceFile, string key) { return ResourceHelper.GetGlobalResourceText(resourceFile, key); }

        protected virtual void ImportJsFile() { }

        protected virtual void InitView(TongPage view) { }

        protected virtual void InitControl() { }

        protected virtual void InitCulture() { }

        protected virtual void InitFunction() { }

        protected virtual void InitTemplateInfo() { }

        protected virtual void LayoutControl() { }

        protected virtual void RegisterClientEvent() { }

        protected virtual void SetState() { }

        protected virtual void SaveStateToView() { }

        /// <summary>Runs a named Ajax action of the page: the controller's own (IAjaxable) or nothing.</summary>
        protected virtual void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            IAjaxAction action;
            if (this is IAjaxable && ((IAjaxable)this).GetAjaxActionDictionary().TryGetValue(Action ?? "", out action)) action.Execute(ctx);
        }

        /// <summary>The page's request: build the view, then run the action it names.</summary>
        public AjaxActionContext Process(string action, AjaxActionContext ctx)
        {
            Action = action;
            ImportJsFile();
            InitView(View);
            InitTemplateInfo();
            InitControl();
            InitCulture();
            InitFunction();
            LayoutControl();
            RegisterClientEvent();
            SetState();
            if (!string.IsNullOrEmpty(action)) ExecuteAjaxAction(ctx);
            SaveStateToView();
            return ctx;
        }
    }
}

namespace Ufida.T.BAP.Web.Base
{
    using Ufida.T.EAP.SystemObject.TongGrid;
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>A page of two grids side by side, filled from the page's search plan through its service.</summary>
    public abstract class DoubleListController<TService, TDTO> : ControllerBase where TDTO : DTO
    {
        protected TService CurrentService { get { return Ufida.T.EAP.Aop.ServiceFactory.getService<TService>(); } }

        public TableInfo GridInfo { get; set; } = new TableInfo();

        public TableInfo Grid2Info { get; set; } = new TableInfo();

        public string SearchName { get; set; }

        public bool IsPeriodCarried { get; set; }

        public UiFunction UiFunction { get; } = new UiFunction();

        protected virtual IList<DTO>[] GetGridData() { return new IList<DTO>[] { new List<DTO>(), new List<DTO>() }; }

        protected virtual string GridTitle { get { return null; } }

        protected virtual string Grid2Title { get { return null; } }
    }
}

namespace Ufida.T.BAP.Web.Controller
{
    /// <summary>A page built from a voucher template: the view's controls are handed to it by id.</summary>
    public abstract class TemplateControllerBase : Ufida.T.BAP.Web.Base.ControllerBase
    {
        protected abstract void CollectControls(Dictionary<string, Control> viewControls);
    }
}

namespace Ufida.T.EAP.Voucher.WebComponent
{
    using Ufida.T.EAP.SystemObject;

    public delegate void EnumEventHandler(IList<Ufida.T.EAP.Domains.EnumObj> enumList, string enumName);

    /// <summary>A voucher form: its template and the DTO it shows.</summary>
    public class WebVoucher : Control
    {
        public string OnValueChange { get; set; }
        public string OnRefChanged { get; set; }
        public event EnumEventHandler EnumServerRequest;
        public VoucherInfo VoucherInfo { get; private set; }
        public Ufida.T.EAP.Domains.DTO DTO { get; private set; }

        public void LoadVoucher(VoucherInfo voucherInfo) { VoucherInfo = voucherInfo; }

        public void SetDTO(Ufida.T.EAP.Domains.DTO dto) { DTO = dto; }
    }
}

namespace Ufida.T.BAP.Web.Voucher.VoucherView
{
    using Ufida.T.EAP.SystemObject;

    public static class VoucherHelper
    {
        /// <summary>The DTO's values by the names of the template's controls.</summary>
        public static Dictionary<string, object> getDictionayDTOByVoucherInfo(VoucherInfo voucherInfo, Ufida.T.EAP.Domains.DTO dto)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (LabelControlInfo c in voucherInfo.LabelControls) values[c.Name] = dto.GetFieldValue(c.FieldName ?? c.Name);
            return values;
        }
    }
}
