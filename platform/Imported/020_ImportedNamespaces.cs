// Compiled into 020 (Ufida.T.EAP.WF.BE) alone: 020 imports these namespaces but calls no member of them (its
// persister and OQL command are those of Ufida.T.EAP.Domains). Each holds one empty marker class so that the
// namespace exists; kept out of platform/Core, where a namespace Ufida.T.EAP.DTOPersister would hide the class
// DTOPersister from other folders.
namespace Ufida.T.EAP.DBLayer { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DBLayer.Common { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DTOPersister { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Dal.DbHelper { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DataStruct.QueryAssistant { internal static class NamespaceMarker { } }
