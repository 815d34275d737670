<%@ Page Language="C#" Inherits="Lanmeria.EAP.TSystem.Web.UI.Page" %>
<%@ Import Namespace="Ufida.T.EAP.QueryExt.DTO" %>
<%@ Import Namespace="Ufida.T.EAP.SearchControl" %>
<%-- A filter panel's 更多条件 (its FilterSetPage, ?planId=..): the search's items, those of the plan ticked and first, in its order; the user
     ticks and moves them. 确定 keeps the set (SimpleSearchItem: ItemID, OrderNum, Visible) in the panel's cache under a new id, writes the id
     into the opener's <panel>$filterSetCacheId and posts the opener's form: the panel's ConfigFilterSet shows those items. 取消 closes. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack) return;
        SearchPlanInfo plan = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>().GetSearchPlanInfoByID(Request.QueryString["planId"]);
        SearchItemCollection items = new SearchItemCollection();
        foreach (SearchPlanItem planItem in plan.SearchPlanItems) items.Add(planItem.SearchItem);
        foreach (SearchItem item in Ufida.T.EAP.QueryExt.BE.SearchItemBE.GetSearchItems(plan.SearchInfo.ID.ToString()))
            if (items.FindById(item.ID) == null) items.Add(item);
        System.Collections.Generic.List<object> rows = new System.Collections.Generic.List<object>();
        for (int i = 0; i < items.Count; i++)
            if (!items[i].IsSystem && items[i].CanFilterSearch)
                rows.Add(new { ItemID = items[i].ID.ToString(), Title = items[i].FieldTitle, OrderNum = rows.Count + 1, Visible = i < plan.SearchPlanItems.Count });
        items_rows.Value = Newtonsoft.Json.JsonConvert.SerializeObject(rows);
    }

    protected void btnOk_Click(object sender, EventArgs e)
    {
        string cacheId = "filterset_" + Guid.NewGuid().ToString("N");
        new SearchPlanControlSessionCache().SetToCache(cacheId, Newtonsoft.Json.JsonConvert.DeserializeObject<SimpleSearchItemCollection>(items_rows.Value));
        ClientScript.RegisterStartupScript(GetType(), "done", "FilterSetDone('" + cacheId + "');", true);
    }
</script>
<html><head runat="server"><title>更多条件</title></head><body>
<form id="form1" runat="server">
<table id="items"><tr><th>显示</th><th>条件项</th></tr></table>
<input type="hidden" id="items_rows" runat="server" data-columns='[{"Field":"Visible","Type":"CheckBox"},{"Field":"Title"}]' />
<input type="button" id="btnUp" value="上移" onclick="move('up')" /><input type="button" id="btnDown" value="下移" onclick="move('down')" />
<asp:Button ID="btnOk" runat="server" Text="确定" OnClick="btnOk_Click" /><input type="button" id="btnCancel" value="取消" onclick="window.close()" />
<script type="text/javascript" src="<%= ResolveUrl("~/v/s/CommonJS.js") %>"></script>
<script type="text/javascript">
    var move = SearchGridRows(document.getElementById("items"), null, "OrderNum");
    function FilterSetDone(cacheId) {
        var field = window.opener.document.querySelector("input[name$='$filterSetCacheId']");
        field.value = cacheId;
        field.form.submit();
        window.close();
    }
</script>
</form></body></html>
