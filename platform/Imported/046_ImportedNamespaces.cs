// Compiled into 046 (Ufida.T.TUFO.FormReport.BE) alone: 046 imports these namespaces but calls no member of them.
// Each holds one empty marker class so that the namespace exists.
namespace Ufida.T.EAP.DBLayer { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DTO.Persistence { internal static class NamespaceMarker { } }
