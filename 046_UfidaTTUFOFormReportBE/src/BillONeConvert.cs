/*
 * An empty class with only a parameterless constructor and no state.
 */
namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// 主子表(单据转系统报表)
    /// </summary>
    public class BillONeConvert
    {
        public BillONeConvert()
        {
        }
    }
}
