using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Tools
{
    /// <summary>Reference sync of a DTO read by a BE: the persister reads the references with the DTO (StandardLevel), so nothing is left to do.</summary>
    public static class SyncReferenceHelper
    {
        public static void SyncReferenceProperty(DTO newDTO, DTO oldDTO = null) { }
    }
}
