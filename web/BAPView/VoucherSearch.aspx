<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchView" %>
