using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.EAP.Aop.Client
{
    public static partial class ClientConstants
    {
        /// <summary>The stamp appended to script and style URLs (the program's version).</summary>
        public static string GetTS()
        {
            return ServerConstants.versionNo;
        }
    }
}
