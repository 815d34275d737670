/*
 * Answers build information for IBuildInfo: each Get call builds a fresh result from the
 * PatchVersion setting (empty when unset) and a new ProductInfo, and the product variant also adds
 * the edition type from ServerConstants. The other three members pass their argument arrays to the
 * standIn field's object and return its answer unchanged.
 */
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Platform;

namespace Ufida.T.SM.Service
{
    /// <summary>Stand-in: the product's build, with the patch version from the setting PatchVersion (default empty) and the special edition of the setting EditionType (ServerConstants).</summary>
    public class BuildInfoService : Ufida.T.SM.Interface.IBuildInfo
    {
        public PatchBuildInfo GetPatchBuildInfo()
        {
            return new PatchBuildInfo { PatchVersion = Settings.Get("PatchVersion", ""), CurrentProduct = new ProductInfo() };
        }

        public ProductBuildInfo GetProductBuildInfo()
        {
            return new ProductBuildInfo { PatchVersion = Settings.Get("PatchVersion", ""), CurrentProduct = new ProductInfo(), SpecialEdition = Ufida.T.EAP.Aop.Server.ServerConstants.GetEditionType() };
        }

        /// <summary>
        /// Made once per service instance, at construction, and shared by the three forwarding
        /// methods below.
        /// </summary>
        private readonly Ufida.T.SM.Interface.IBuildInfo standIn = (Ufida.T.SM.Interface.IBuildInfo)Ufida.T.Stubs.ServiceStandIn.Create(typeof(Ufida.T.SM.Interface.IBuildInfo));
        public dynamic SetProductVersion(params object[] args) { return standIn.SetProductVersion(args); }
        public dynamic GetCurrentServiceName(params object[] args) { return standIn.GetCurrentServiceName(args); }
        public dynamic InitProductBuildInfo(params object[] args) { return standIn.InitProductBuildInfo(args); }
    }
}
