<%@ Page Language="C#" Inherits="Ufida.T.SM.UIP.SysManage.ClientToolControler, Ufida.T.SM.UIP" %><%-- The client check tool download (J126): the package of ~/Templates/local.ini (this server, from the referring page) and ~/components/checkenvclient.exe, zipped and sent. --%><script runat="server">
    protected void Page_PreRender(object sender, EventArgs e)
    {
        string zipFile = string.Empty;
        if (CreateZipFile(ref zipFile))
        {
            DownFile(zipFile);
            Response.End();
        }
    }
</script>