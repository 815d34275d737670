/*
 * Report-center service contract; it sets a report's system flag by code.
 */
namespace Ufida.T.RT.Interface
{
    /// <summary>报表中心</summary>
    public interface IReportCenterService
    {
        void SetIsSystemByCode(string code, bool isSystem);
    }
}
