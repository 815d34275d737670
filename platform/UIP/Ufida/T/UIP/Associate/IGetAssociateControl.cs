namespace Ufida.T.UIP.Associate
{
    /// <summary>The page of the related-voucher list (no control of it is called).</summary>
    public interface IGetAssociateControl
    {
    }
}
