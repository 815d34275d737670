// Stand-in: namespaces that 051's files import whose last names (DTO, Page) are types for code in Ufida.T.EAP.*,
// so they can't sit in platform/Core; each holds a marker class.
namespace Ufida.T.EAP.DTO { public static class EAPDTONamespace { } }
namespace Ufida.T.EAP.Page { public static class EAPPageNamespace { } }
