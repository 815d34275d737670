/*
 * Subclass of the base report-auth entity that changes only how a template's report type is
 * resolved. Type IDs that parse as a GUID come from this library's ReportType, and anything else
 * from the base class.
 */
namespace Ufida.T.EAP.FormReport.BE
{
    /// <summary>
    /// 报表模板的菜单、按钮与权限：即 046 的 FormReportAuth（Ufida.T.TUFO.FormReport.BE），本库的实体是它的实体的子类。
    /// </summary>
    public class FormReportAuth : Ufida.T.TUFO.FormReport.BE.FormReportAuth
    {
        /// <summary>
        /// 模板的分类是本库的分类（EAP_ReportType）：菜单树节点按它的名称找、加；不是 Guid 的分类号照旧取
        /// </summary>
        protected override Ufida.T.TUFO.FormReport.DTO.ReportTypeDTO GetReportTypeByID(string typeID)
        {
            System.Guid id;
            return System.Guid.TryParse(typeID, out id) ? new ReportType().GetReportTypeByID(id) : base.GetReportTypeByID(typeID);
        }
    }
}
