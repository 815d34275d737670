<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.SysManage.RefreshCacheUIP, Ufida.T.SM.UIP" %>
