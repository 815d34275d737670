/*
 * Declares one call returning the marked source voucher count, which DeliverToolService
 * implements.
 */
namespace Ufida.T.LM.Interface
{
    public interface IDeliverTool
    {
        int FindMarkDeliverySourceVoucherCount();
    }
}
