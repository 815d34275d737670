// Stand-in: namespaces that 051's files import and that no file declares; each holds a marker class. Ufida.T.UIP references
// this assembly privately: a namespace such as Ufida.T.Util, Ufida.T.EAP.DTO or Ufida.T.EAP.Page would hide a type of that name
// from the code of the assemblies that reference Ufida.T.UIP.
namespace Ufida.T.BAP.PIM.Persistent { public static class BAPPIMPersistentNamespace { } }
namespace Ufida.T.EAP.CommonInterface.Privilege { public static class EAPCommonInterfacePrivilegeNamespace { } }
namespace Ufida.T.EAP.Core { public static class EAPCoreNamespace { } }
namespace Ufida.T.EAP.DataStruct.Attribute { public static class EAPDataStructAttributeNamespace { } }
namespace Ufida.T.EAP.DataStruct.PIM { public static class EAPDataStructPIMNamespace { } }
namespace Ufida.T.EAP.Session { public static class EAPSessionNamespace { } }
namespace Ufida.T.EAP.UIP { public static class EAPUIPNamespace { } }
namespace Ufida.T.EAP.Util { public static class EAPUtilNamespace { } }
namespace Ufida.T.EAP.Voucher.WebComponent.Paper { public static class EAPVoucherWebComponentPaperNamespace { } }
namespace Ufida.T.EAP.Web { public static class EAPWebNamespace { } }
namespace Ufida.T.EAP.WebControls.ContextMenu { public static class EAPWebControlsContextMenuNamespace { } }
namespace Ufida.T.EAP.WebControls.Controller { public static class EAPWebControlsControllerNamespace { } }
namespace Ufida.T.SM.AccountInfo.Interface { public static class SMAccountInfoInterfaceNamespace { } }
namespace Ufida.T.UIP.DI.Services { public static class UIPDIServicesNamespace { } }
namespace Ufida.T.Util.Properties { public static class UtilPropertiesNamespace { } }
namespace Ufida.T.Util { public static class UtilNamespace { } }
namespace Ufida.T.EAP.DTO { public static class EAPDTONamespace { } }
namespace Ufida.T.EAP.Page { public static class EAPPageNamespace { } }
namespace Ufida.T.EAP.DTS.DTO { public static class EAPDTSDTONamespace { } }
