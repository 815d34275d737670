// Stand-in: namespaces that 051's files import; each holds a marker class (the types the code calls sit in their own files).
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
