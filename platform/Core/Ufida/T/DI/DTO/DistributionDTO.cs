namespace Ufida.T.DI.DTO
{
    /// <summary>门店配送单</summary>
    public class DistributionDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
