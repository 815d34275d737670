// Namespace markers for the namespaces 030 (Ufida.T.PR.BP) imports but calls no member of: one empty class each so
// that the namespace exists. Ufida.T.PR.BP references this assembly privately, so that a marker namespace (e.g.
// Ufida.T.Retail, Ufida.T.EAP.DTOPersister) hides no type of that name from the assemblies that reference 030.
namespace Ufida.T.AA.Message { public static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.BusinessVoucher.VoucherCheck { public static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.Enum { public static class NamespaceMarker { } }
namespace Ufida.T.DR.Interface { public static class NamespaceMarker { } }
namespace Ufida.T.DR.Pub { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.BusinessAop { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.Core { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.DataSctructs { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.DTOPersister { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.DTOUtils { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.Exp { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.Privilege.Util { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.ServiceFactory { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.SessionService { public static class NamespaceMarker { } }
namespace Ufida.T.EAP.SMP.Message { public static class NamespaceMarker { } }
namespace Ufida.T.Generator.DataAccessFramework { public static class NamespaceMarker { } }
namespace Ufida.T.PR.Message { public static class NamespaceMarker { } }
namespace Ufida.T.Retail.BE { public static class NamespaceMarker { } }
namespace Ufida.T.Retail.BE.Helper { public static class NamespaceMarker { } }
namespace Ufida.T.UA.Base { public static class NamespaceMarker { } }
