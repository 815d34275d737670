// 040 imports these namespaces but calls no member of them; each holds one empty marker class so that
// the namespace exists.
namespace Ufida.T.EAP.CodeStruct { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.AopBase.Aop { internal static class NamespaceMarker { } }

namespace Ufida.T.EAP.SM.Service { internal static class NamespaceMarker { } }
