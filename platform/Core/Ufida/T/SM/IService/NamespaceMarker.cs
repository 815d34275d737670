// 032 imports this namespace but calls no member of it; an empty marker class makes the namespace exist.
namespace Ufida.T.SM.IService { internal static class NamespaceMarker { } }
