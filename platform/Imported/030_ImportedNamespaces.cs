// Compiled into 030 (Ufida.T.PR.BP) alone: 030 imports these namespaces but calls no member of them.
// Each holds one empty marker class so that the namespace exists (kept out of platform/Core, where a namespace
// Ufida.T.EAP.DTOPersister or Ufida.T.EAP.ServiceFactory would hide the classes of that name from other folders).
namespace Ufida.T.AA.Message { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.BusinessVoucher.VoucherCheck { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.Enum { internal static class NamespaceMarker { } }
namespace Ufida.T.DR.Interface { internal static class NamespaceMarker { } }
namespace Ufida.T.DR.Pub { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.BusinessAop { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.Core { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.DataSctructs { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.DTOPersister { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.DTOUtils { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.Exp { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.Privilege.Util { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.ServiceFactory { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.SessionService { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.SMP.Message { internal static class NamespaceMarker { } }
namespace Ufida.T.Generator.DataAccessFramework { internal static class NamespaceMarker { } }
namespace Ufida.T.PR.Message { internal static class NamespaceMarker { } }
namespace Ufida.T.Retail.BE { internal static class NamespaceMarker { } }
namespace Ufida.T.Retail.BE.Helper { internal static class NamespaceMarker { } }
namespace Ufida.T.UA.Base { internal static class NamespaceMarker { } }
