// Compiled into 057 (Ufida.T.WL.BP) and 059 (Ufida.T.WL) alone: they import these namespaces but call no member of them.
// Each holds one empty marker class so that the namespace exists (kept out of platform/Core, see 020_ImportedNamespaces.cs).
namespace Ufida.T.BAP.Base.I { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.DTO.Interface { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.Voucher.Interface { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.Base.Report { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.DBLayer.Criteria.Conditions { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.Report.Model { internal static class NamespaceMarker { } }
