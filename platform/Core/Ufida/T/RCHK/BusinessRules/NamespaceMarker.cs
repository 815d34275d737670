// 032 imports this namespace but calls no member of it; an empty marker class makes the namespace exist.
namespace Ufida.T.RCHK.BusinessRules { internal static class NamespaceMarker { } }
