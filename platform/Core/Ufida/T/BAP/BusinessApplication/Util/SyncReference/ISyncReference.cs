using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.BAP.BusinessApplication.Util.SyncReference
{
    /// <summary>Fills the referenced DTOs (member, store ...) of DTOs read with their ids only.</summary>
    public interface ISyncReference
    {
        void SyncReferenceProperty(DTO newDTO, DTO oldDTO, bool withDetail);
        void SyncReferenceProperty(IList<DTO> dtoList);
        void SyncReferenceProperty(IList<DTO> dtoList, Dictionary<string, string> fieldsInfo);
    }
}
