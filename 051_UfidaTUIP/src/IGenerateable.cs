using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 作用：动态改变单据状态，并以种子单据为参照，生成新单据
    /// 场合：如果单据有生单至本单据或本单据生单至下一张单据，必须实现此接口   
    /// </summary>
    public interface IGenerateable
    {
        /// <summary>
        /// 根据单据状态自动产生单据，并带有样板信息
        /// </summary>
        /// <param name="sourceVoucherID">来源单据ID</param>
        /// <param name="sourceVoucherType">来源单据类型</param>
        /// <returns>风格单据</returns>
        DTO GenerateVoucher(object sourceVoucherID, string sourceVoucherType);
    }
}
