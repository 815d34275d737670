// Stand-in: namespaces that 016's files import but whose types they call none of (or only the ones
// written beside them); each holds a marker class.
namespace Ufida.T.BusinessProfile.DTO { public static class BusinessProfileDTONamespace { } }
namespace Ufida.T.CodeBehind._u8m { public static class U8mNamespace { } }
namespace U8MobileCommon { public static class U8MobileCommonNamespace { } }
namespace Ufida.T.EAP.BusinessAdpter.Interface { public static class BusinessAdpterInterfaceNamespace { } }
namespace Ufida.T.EAP.ColumnSet { public static class ColumnSetNamespace { } }
namespace Ufida.T.EAP.ColumnSet.Interface { public static class ColumnSetInterfaceNamespace { } }
namespace Ufida.T.EAP.DataStruct.guid { public static class GuidNamespace { } }
namespace Ufida.T.EAP.DataUtil { public static class DataUtilNamespace { } }
namespace Ufida.T.EAP.Exceptions { public static class ExceptionsNamespace { } }
namespace Ufida.T.EAP.Query.Interface { public static class QueryInterfaceNamespace { } }
namespace Ufida.T.EAP.Query.Interface.BaseInfo.BizMdAgentService { public static class BizMdAgentServiceNamespace { } }
namespace Ufida.T.EAP.QueryExt.Core { public static class QueryExtCoreNamespace { } }
namespace Ufida.T.EAP.QueryExt.DTO.DropDownList { public static class DropDownListNamespace { } }
namespace Ufida.T.EAP.SearchControl.Interface { public static class SearchControlInterfaceNamespace { } }
namespace Ufida.T.EAP.UFModel { public static class UFModelNamespace { } }
namespace Ufida.T.EAP.UFModel.Sql { public static class UFModelSqlNamespace { } }
namespace Ufida.T.EAP.Voucher.BusinessEntity { public static class VoucherBusinessEntityNamespace { } }
namespace Ufida.T.EAP.Voucher.MetaModel { public static class VoucherMetaModelNamespace { } }
namespace Ufida.T.EAP.Voucher.Utility { public static class VoucherUtilityNamespace { } }
namespace Ufida.T.EAP.WebComponent { public static class WebComponentNamespace { } }
namespace Ufida.T.EAP.WebComponent.Tools { public static class WebComponentToolsNamespace { } }
namespace Ufida.T.SM.UIP.Interface { public static class UIPInterfaceNamespace { } }
namespace Smart.Web.UI { public static class SmartWebUINamespace { } }
namespace Smart.Web.UI.WebControls { public static class SmartWebControlsNamespace { } }
