/*
 * Holds a patch's version strings and the current product, whose flag and edition are typed values
 * here.
 */
namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>补丁编译信息：补丁版本、产品版本、当前产品</summary>
    public partial class PatchBuildInfo
    {
        public string PatchVersion { get; set; }
        public string ProductVersion { get; set; }
        public ProductInfo CurrentProduct { get; set; }
    }

    public class ProductInfo
    {
        public string ProductFlag { get; set; }
        public VersionTypeEnum VersionType { get; set; }
    }
}
