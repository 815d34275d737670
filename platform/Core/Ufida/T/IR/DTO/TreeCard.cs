using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.IR.Interface;

// The tree-and-card page framework the IR module carries (not in the repo), plainest form: a target picks its
// service, an action runs on the request, the service builds the tree and the cards and saves a card's table.
namespace Ufida.T.IR.DTO
{
    /// <summary>A tree-card request: the menu, the models acted on, the card's grids.</summary>
    [Serializable]
    public class TreeCardRequestContext
    {
        public string menuCode { get; set; }
        public List<DataModel> oprateModels { get; set; }
        public Dictionary<string, ListTable> ListTableDic { get; set; } = new Dictionary<string, ListTable>();
        /// <summary>The models' values after the call, by model key.</summary>
        public Dictionary<string, EAP.Domains.DTO> RequestValues { get; } = new Dictionary<string, EAP.Domains.DTO>();
    }

    [Serializable]
    public class TreeCardResponseContext
    {
        public Dictionary<string, object> DynamicParameters { get; } = new Dictionary<string, object>();
    }

    /// <summary>A model acted on: its key, the record's id and ts.</summary>
    [Serializable]
    public class DataModel
    {
        public string modelKey { get; set; }
        public object id { get; set; }
        public string ts { get; set; }
    }

    /// <summary>A grid of the card: its columns and rows of cell texts.</summary>
    [Serializable]
    public class ListTable
    {
        public List<Column> columns { get; set; } = new List<Column>();
        public List<string[]> dataArry { get; set; } = new List<string[]>();
    }

    [Serializable]
    public class Column
    {
        public string fieldName { get; set; }
    }

    [Serializable]
    public class TabInfo
    {
        public string name { get; set; }
        public int showIndex { get; set; }
    }

    [Serializable]
    public class ModelInfo
    {
        public string modelTypeName { get; set; }
        public int showIndex { get; set; }
        public bool showTitle { get; set; }
        public string title { get; set; }
        public string modelKey { get; set; }
    }

    /// <summary>A control of a card panel, with its choices.</summary>
    [Serializable]
    public class CpmRefTable
    {
        public bool allowNull { get; set; }
        public string code { get; set; }
        public int col { get; set; }
        public string controlType { get; set; }
        public string dropDownStyle { get; set; }
        public string dropDownWhere { get; set; }
        public string dtoName { get; set; }
        public bool hasAll { get; set; }
        public bool hasEmpty { get; set; }
        public bool isMultiSelect { get; set; }
        public string keyColumn { get; set; }
        public int maxLength { get; set; }
        public string name { get; set; }
        public string nameColumn { get; set; }
        public string refComboBoxType { get; set; }
        public string refDataSource { get; set; }
        public string refShowField { get; set; }
        public string refWhere { get; set; }
        public int row { get; set; }
        public bool rowDispControl { get; set; }
        public int showIndex { get; set; }
        public string tableName { get; set; }
        public string valueFormater { get; set; }
        public string valueType { get; set; }
        public int width { get; set; }
        public DataTable data { get; set; }
    }

    [Serializable]
    public class treeTable
    {
        public string code { get; set; }
        public string keyColumn { get; set; }
        public string[] keyColumns { get; set; }
        public string nameColumn { get; set; }
        public string[] parentColumns { get; set; }
        public string rootTitle { get; set; }
        public string showIndexColumn { get; set; }
        public string[] titleColumns { get; set; }
        public DataTable data { get; set; }
    }

    public static class TableUtil
    {
        public static DataTable getDatatableInst(string[] names, Type[] types)
        {
            DataTable dt = new DataTable();
            for (int i = 0; i < names.Length; i++) dt.Columns.Add(names[i], types[i] ?? typeof(string));
            return dt;
        }

        public static void addDataRow(DataTable dt, object[] values) { dt.Rows.Add(values); }
    }

    /// <summary>A card of a tree-card page.</summary>
    public abstract class CardModelBase
    {
        public Dictionary<string, IList<CpmRefTable>> Panels { get; } = new Dictionary<string, IList<CpmRefTable>>();

        protected abstract object getVoHandler();

        protected abstract void createChildModels(TreeCardRequestContext ctx);

        public abstract EAP.Domains.DTO getDTO(object id, DataModel mdlInfo, TreeCardRequestContext ctx);

        public abstract EAP.Domains.DTO getDTOInstance(DataModel mdlInfo, TreeCardRequestContext ctx);

        protected virtual string getActionEditState(DataModel mdlInfo, EAP.Domains.DTO dto) { return "Edit"; }

        protected void addPanel(TabInfo tab, ModelInfo info, IList<CpmRefTable> cols) { Panels[info.modelKey] = cols; }

        protected void bindDataTable(CpmRefTable col, DataTable dt) { col.data = dt; }

        public static DataTable getDatatableInst(string[] names, Type[] types) { return TableUtil.getDatatableInst(names, types); }

        public static void addDataRow(DataTable dt, object[] values) { TableUtil.addDataRow(dt, values); }

        /// <summary>Builds the card's panels.</summary>
        public void create(TreeCardRequestContext ctx) { createChildModels(ctx); }
    }

    /// <summary>The service of a tree-card page: tree, cards, save, audit, delete.</summary>
    public abstract class TreeCardServiceBase
    {
        public Dictionary<string, CardModelBase> Cards { get; } = new Dictionary<string, CardModelBase>();

        protected TreeCardServiceBase() { addCardModels(); }

        protected abstract void addCardModels();

        protected void addCard(string code, CardModelBase card) { Cards[code] = card; }

        protected abstract IList<CpmRefTable> getPanel(string barcode, TreeCardRequestContext ctx);

        protected abstract treeTable GetTree(string barCode, TreeCardRequestContext ctx);

        protected abstract void SaveTable(string mdlCode, TreeCardRequestContext context, DataTable dt);

        protected virtual void modelReview(DataModel dm, TreeCardRequestContext ctx) { }

        protected virtual void modelUnReview(DataModel dm, TreeCardRequestContext ctx) { }

        protected virtual void modelDelete(DataModel dm, TreeCardRequestContext ctx) { }

        protected void bindDataTable(treeTable tree, DataTable dt) { tree.data = dt; }

        protected void updateOprateModels(string mdlCode, TreeCardRequestContext ctx, EAP.Domains.DTO dto)
        {
            if (ctx.oprateModels == null) ctx.oprateModels = new List<DataModel>();
            ctx.oprateModels.RemoveAll(m => m.modelKey == mdlCode);
            ctx.oprateModels.Add(new DataModel { modelKey = mdlCode, id = dto.ID, ts = dto.Ts });
        }

        protected void updateRequestValue(string mdlCode, TreeCardRequestContext ctx, EAP.Domains.DTO dto) { ctx.RequestValues[mdlCode ?? ""] = dto; }

        /// <summary>The page's calls, as the tree-card handler makes them.</summary>
        public treeTable getTree(string barCode, TreeCardRequestContext ctx) { return GetTree(barCode, ctx); }

        public void save(string mdlCode, TreeCardRequestContext ctx, DataTable dt) { SaveTable(mdlCode, ctx, dt); }

        public void review(DataModel dm, TreeCardRequestContext ctx) { modelReview(dm, ctx); }

        public void unReview(DataModel dm, TreeCardRequestContext ctx) { modelUnReview(dm, ctx); }

        public void delete(DataModel dm, TreeCardRequestContext ctx) { modelDelete(dm, ctx); }
    }

    /// <summary>A tree-card page's target (chosen by menu code).</summary>
    public abstract class TreeCardTargetBase
    {
        public TreeCardRequestContext Context { get; private set; }

        public abstract string getName();

        public abstract ITreeCard getService();

        public virtual void Init(TreeCardRequestContext ctx) { Context = ctx; }

        /// <summary>
        /// A request of the page (the ajaxaction door): the posted context, with the card's model code "mdlCode" and its row
        /// "data" for save (the card's panels for create), the tree's "barCode" for getTree. An action class of the target's namespace (StartAction ...)
        /// runs on it; else the service's call of that name runs (getTree, create, save, review, unReview, delete of the models).
        /// </summary>
        public object RunAction(string action, Newtonsoft.Json.Linq.JObject request)
        {
            TreeCardRequestContext ctx = request.ToObject<TreeCardRequestContext>();
            Init(ctx);
            Type actionType = GetType().Assembly.GetType(GetType().Namespace + "." + action);
            if (actionType != null && typeof(TreeCardActionBase).IsAssignableFrom(actionType))
            {
                TreeCardActionBase treeCardAction = (TreeCardActionBase)Activator.CreateInstance(actionType);
                TreeCardResponseContext rps = treeCardAction.Excute(ctx);
                return new { treeCardAction.Message, rps.DynamicParameters };
            }
            TreeCardServiceBase service = (TreeCardServiceBase)getService();
            switch (action)
            {
                case "getTree":
                    return service.getTree((string)request["barCode"], ctx);
                case "create":
                    CardModelBase card = service.Cards[(string)request["mdlCode"]];
                    card.create(ctx);
                    return card.Panels;
                case "save":
                    service.save((string)request["mdlCode"], ctx, request["data"].ToObject<DataTable>());
                    break;
                case "review":
                case "unReview":
                case "delete":
                    foreach (DataModel dm in ctx.oprateModels ?? new List<DataModel>())
                    {
                        if (action == "review") service.review(dm, ctx);
                        else if (action == "unReview") service.unReview(dm, ctx);
                        else service.delete(dm, ctx);
                    }
                    break;
                default:
                    throw new ArgumentException("TreeCard_NoAction: " + action);
            }
            return new { ctx.oprateModels, ctx.RequestValues };
        }
    }

    /// <summary>A tree-list page's request (by menu code).</summary>
    [Serializable]
    public class CpmGoalRequestContext
    {
        public string menuCode { get; set; }
    }

    /// <summary>A tree-list page's target.</summary>
    public abstract class TreeListTargetBase
    {
    }

    /// <summary>A button's action on a tree-card page.</summary>
    public abstract class TreeCardActionBase
    {
        /// <summary>The message shown after the action.</summary>
        public string Message { get; private set; }

        protected void SetMessage(string message) { Message = message; }

        protected abstract void MyExcute(TreeCardRequestContext paras, TreeCardResponseContext rpsctx);

        public TreeCardResponseContext Excute(TreeCardRequestContext paras)
        {
            TreeCardResponseContext rps = new TreeCardResponseContext();
            MyExcute(paras, rps);
            return rps;
        }
    }
}

namespace Ufida.T.IR.DTO
{
    public enum ConvertParaEnum { keyColumn, nameColumn }

    /// <summary>Marks a card VO's key or name column.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class VoConvertParaAttribute : Attribute
    {
        public string propName;
        public ConvertParaEnum option;
    }

    /// <summary>Marks the method that turns a DTO property into a card field.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class VDPropConvertAttribute : Attribute
    {
        public string propName;
        public string fieldName;
    }

    /// <summary>A default value of a scheme as the card shows it.</summary>
    [Serializable]
    public class IRDefaultValueVO
    {
        public object ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string FieldName { get; set; }
    }
}
