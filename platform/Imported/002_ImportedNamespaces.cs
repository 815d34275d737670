// Compiled into 002 (Ufida.T.EAP.FormReport.BE) alone: 002 imports these namespaces but calls no member of them.
// Each holds one empty marker class so that the namespace exists.
namespace System.Log { internal static class NamespaceMarker { } }

namespace Ufida.T.SMTemplate { internal static class NamespaceMarker { } }

namespace Ufida.T.CodeBehind { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.DBLayer { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.FormReport.FormulaEngine { internal static class NamespaceMarker { } }
