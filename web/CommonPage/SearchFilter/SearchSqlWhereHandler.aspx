<%@ Page Language="C#" Inherits="Ufida.T.EAP.SearchControl.SearchSqlWhereHandler" %>
<%-- POST StateKey (the filter panel's) and CtrlId: the panel is rebuilt from its state; the answer is its SQL WHERE. --%>
<html><head runat="server"></head></html>
