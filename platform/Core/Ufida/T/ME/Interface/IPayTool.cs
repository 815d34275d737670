namespace Ufida.T.ME.Interface
{
    /// <summary>Charges or refunds one settlement line through its settle style's payment channel.</summary>
    public interface IPayTool<T>
    {
        void ExecutePay(T settleDetail);
        void ExecuteRefund(T settleDetail);
    }
}
