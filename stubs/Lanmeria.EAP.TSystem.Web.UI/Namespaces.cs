// Stand-in: namespaces of the Lanmeria web library that the code imports and calls nothing of.
namespace Lanmeria.EAP.TSystem.Web { public static class WebNamespace { } }
namespace Lanmeria.EAP.TSystem.Web.Common { public static class CommonNamespace { } }
namespace Lanmeria.EAP.TSystem.Globalization { public static class GlobalizationNamespace { } }
namespace Lanmeria.EAP.AopBase.EapPageAop.CommonService.WebClientHolder { public static class WebClientHolderNamespace { } }
