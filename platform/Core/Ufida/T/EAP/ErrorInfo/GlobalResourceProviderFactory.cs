using System.Globalization;
using System.Resources;
using System.Web.Compilation;

namespace Ufida.T.EAP.ErrorInfo
{
    /// <summary>
    /// The site's resources (GetGlobalResourceObject / GetLocalResourceObject): ResourceHelper's texts, which fall
    /// back to the key. web.config names it (globalization resourceProviderFactoryType).
    /// </summary>
    public class GlobalResourceProviderFactory : ResourceProviderFactory
    {
        /// <summary>The host names the file "Resources." + classKey (Mono's GetGlobalResourceObject).</summary>
        public override IResourceProvider CreateGlobalResourceProvider(string classKey) { return new Provider(classKey.StartsWith("Resources.") ? classKey.Substring("Resources.".Length) : classKey); }

        public override IResourceProvider CreateLocalResourceProvider(string virtualPath) { return new Provider(virtualPath); }

        private class Provider : IResourceProvider
        {
            private readonly string file;

            public Provider(string file) { this.file = file; }

            public object GetObject(string resourceKey, CultureInfo culture) { return ResourceHelper.GetResourceValue(file, resourceKey); }

            public IResourceReader ResourceReader { get { return null; } }
        }
    }
}
