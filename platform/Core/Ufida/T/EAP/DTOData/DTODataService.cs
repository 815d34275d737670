using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.DTOData
{
    /// <summary>Plain stand-in: the platform here keeps no parameter or metadata cache per table, so a reset only writes the call to the log.</summary>
    public class DTODataService : IDTODataService
    {
        private static readonly ILog log = LogManager.GetLogger("DTOData");

        public void ResetCache(string DsName, string TableName, string ResetParamCache, string ResetMetaDataCache)
        {
            log.Info("ResetCache " + DsName + " " + TableName + " param=" + ResetParamCache + " metadata=" + ResetMetaDataCache);
        }
    }
}
