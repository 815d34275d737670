namespace Ufida.T.SM.Interface
{
    /// <summary>产品版本信息。</summary>
    public interface IBuildInfo
    {
        ProductBuildInfo GetProductBuildInfo();
    }

    /// <summary>产品版本。</summary>
    public class ProductBuildInfo
    {
        public string ProductVersion { get; set; }
    }
}
