using System.Web.UI;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：提供编辑态，列表态，单据基本信息接口
    /// 场合：主要提供给操作模板来进行操作，状态以下的两个接口都用到了
    /// </summary>
    public interface IGetVoucherCommonControl
    {
        /// <summary>
        /// 获取对应单据类型名称
        /// </summary>
        string BusinessCode { get; }
    }
}
