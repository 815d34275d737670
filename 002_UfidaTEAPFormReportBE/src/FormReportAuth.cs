namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 报表模板的菜单、按钮与权限：即 046 的 FormReportAuth（Ufida.T.TUFO.FormReport.BE），本库的实体是它的实体的子类。
    /// </summary>
    public class FormReportAuth : Ufida.T.TUFO.FormReport.BE.FormReportAuth
    {
    }
}
