/*
 * Creates a new voucher DTO from a source voucher's ID and type.
 */
namespace Ufida.T.UIP
{
    /// <summary>
    /// 定义生成接口
    /// </summary>
    public interface IGenerateable
    {
        Ufida.T.EAP.Domains.DTO GenerateVoucher(object sourceVoucherID, string sourceVoucherType);
    }
}
