/*
 * Reads the product's build information and the patch's build information as platform structures.
 */
namespace Ufida.T.SM.Interface
{
    /// <summary>产品的编译信息</summary>
    public partial interface IBuildInfo
    {
        Ufida.T.EAP.DataStruct.Context.PatchBuildInfo GetPatchBuildInfo();
        Ufida.T.EAP.DataStruct.Context.ProductBuildInfo GetProductBuildInfo();
    }
}
