/*
 * Declares a single operation that syncs a document DTO.
 */
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public interface IDTOPersisterHelper
    {
        void SyncDocDto(DTO dto);
    }
}
