// Compiled into 042 (Ufida.T.Tool.Sync.Service) alone: 042 imports these namespaces but calls no member of them.
// Each holds one empty marker class so that the namespace exists (kept out of platform/Core, where a namespace
// Ufida.T.EAP.DTO or Ufida.T.EAP.DTOPersister would hide the classes of that name from other folders).
namespace Ufida.T.EAP.Core { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.PE { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DTO.Interface { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DTOPersister { internal static class NamespaceMarker { } }


namespace Ufida.T.GL.BE.Common.SyncReference { internal static class NamespaceMarker { } }

namespace Ufida.T.Tool.Sync.Interface.DTO { internal static class NamespaceMarker { } }
