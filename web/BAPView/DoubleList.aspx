<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.DoubleList.DoubleListView" %>
