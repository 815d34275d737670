// Compiled into 060 (Ufida.T.XT.BE) alone: 060 imports these namespaces but calls no member of them. Each holds one
// empty marker class so that the namespace exists (kept out of platform/Core, see 020_ImportedNamespaces.cs).
namespace Ufida.T.ApplicationService.Deploy { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.Entity.Layer { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.Entity.Ref { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.Entity.Security { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessApplication.Policy { internal static class NamespaceMarker { } }
namespace Ufida.T.BAP.BusinessDataManagement.CodingRules { internal static class NamespaceMarker { } }
namespace Ufida.T.CodingRules.BaseService { internal static class NamespaceMarker { } }
namespace Ufida.T.DM.ErrorInfo { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.DTOPersister { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.MDD.Common.Aop.ServiceAop.ServiceError { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.MDD.Common.Procedure { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.MDD.Common.Procedure.Step { internal static class NamespaceMarker { } }
namespace Ufida.T.EAP.Utilities { internal static class NamespaceMarker { } }
namespace Ufida.T.PU.DTO.BD { internal static class NamespaceMarker { } }
namespace Ufida.T.SCM.DTO.SC { internal static class NamespaceMarker { } }
namespace Ufida.T.SCM.DTO.SC.Flow { internal static class NamespaceMarker { } }
