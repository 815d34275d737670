// 017 imports these namespaces (ContextManager.cs, SqlListBE.cs) but calls none of their members; each
// holds one empty marker class so that the namespace exists.
namespace Ufida.T.EAP.Utils.Config { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.Utils.CommonUtils { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.CommonInterface.Utils { internal static class NamespaceMarker { } }
