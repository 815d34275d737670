using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Platform;

namespace Ufida.T.SM.Service
{
    /// <summary>Stand-in: the product's build, with the patch version from the setting PatchVersion (default empty).</summary>
    public class BuildInfoService : Ufida.T.SM.Interface.IBuildInfo
    {
        public PatchBuildInfo GetPatchBuildInfo()
        {
            return new PatchBuildInfo { PatchVersion = Settings.Get("PatchVersion", ""), CurrentProduct = new ProductInfo() };
        }

        public PatchBuildInfo GetProductBuildInfo()
        {
            return GetPatchBuildInfo();
        }
    }
}
