// Compiled into 022, 023 and 024 (IR) alone: they import these namespaces but call none of their members; each
// holds one empty marker class so that the namespace exists.

namespace Lanmeria.TP.EAP.Translate.DTO.SQLBuild { internal static class NamespaceMarker { } }


namespace Ufida.T.BAP.BusinessApplication.Views { internal static class NamespaceMarker { } }


namespace Ufida.T.EAP.DBLayer { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DBLayer.Hook { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DataPersistence { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Query { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Query.Interface { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.QueryObject { internal static class NamespaceMarker { } }



namespace Ufida.T.IR.BizService.BatchWS { internal static class NamespaceMarker { } }



namespace Ufida.T.SM.DTO.VoucherSetting { internal static class NamespaceMarker { } }


namespace Ufida.T.SystemFramework { internal static class NamespaceMarker { } }








namespace Ufida.T.BAP.BusinessApplication { internal static class NamespaceMarker { } }









namespace Ufida.T.EAP.DataStruct.Interface { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DataStruct.TreeParameter { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Domains.General { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Domains.Interface { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.OQL { internal static class NamespaceMarker { } }

namespace Ufida.T.BAP.Web.Base.TongGrid { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Voucher.WebController { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.OutData { internal static class NamespaceMarker { } }

namespace Ufida.T.BAP.Web.Base.NewControls { internal static class NamespaceMarker { } }
