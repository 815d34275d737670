<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.LinkTplus, Ufida.T.SM.UIP" %>
