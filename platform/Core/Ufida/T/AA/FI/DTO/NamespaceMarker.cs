// 032 imports this namespace but calls no member of it; an empty marker class makes the namespace exist.
namespace Ufida.T.AA.FI.DTO { internal static class NamespaceMarker { } }
