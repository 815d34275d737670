/*
 * Serves forecast-warning data and record counts, driven by Module nodes under SubSystem in the
 * menu configuration that ConfigManager.Root exposes. A Module is found by its name attribute. Its
 * parent SubSystem's interface attribute gives the assembly, and the Module's interface and
 * methodName or getCountMethodName attributes give the service type and method. These are loaded
 * by reflection and invoked on the instance ServiceFactory returns for that type. The
 * parameterless record count works differently: it calls a fixed set of stock, receivable,
 * payable, batch, sales and purchase interfaces, each gated by an account setting and a privilege
 * check. GetWarningConfigInfos copies Module attributes into WarningConfigInfo objects, and
 * GetWarningRecordCount(WarningConfigInfo) resolves and invokes the count method from them.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using System.Xml;
using System.Reflection;
using System.Web.Caching;
using Ufida.T.UIP.Util;
using Ufida.T.UIP.UAUIPrivilige;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
namespace Ufida.T.UIP.ForcastWarning
{
    public class ForcastWarningService : IForcastWarning
    {
        /// <summary>
        /// Looks up the configured data method for warningParameter and invokes it with two
        /// arguments, an empty string and orderByClause, so the configured method must take two
        /// parameters compatible with those. Returns null when no module matches or when the result
        /// is not a UFTable. An exception thrown inside the method comes out wrapped in a
        /// TargetInvocationException by Invoke.
        /// </summary>
        public UFTable GetWarningData(string warningParameter, string orderByClause)
        {
            object service = ServiceFactory.getService();
            MethodInfo method = this.GetWarningMethodInfo(warningParameter);
            if (method != null)
            {
                object[] args = new object[] { "", orderByClause };
                // The target instance comes from ServiceFactory for the method's declaring type,
                // so the call runs against that interface's implementation and not against this
                // class.
                object data = method.Invoke(ServiceFactory.getService(method.DeclaringType), args);
                if (data is UFTable)
                {
                    return (UFTable)data;
                }
            }
            return null;
        }

        /// <summary>
        /// Fills only the name, column set solution, jump flag and count-method name. If no module
        /// matches, the other fields keep their defaults and only WarningParameterName is set.
        /// </summary>
        public WarningConfigInfo GetWarningConfigInfo(string warningParameter)
        {
            XmlNode configNode = GetConfigNode(warningParameter);
            WarningConfigInfo info = new WarningConfigInfo();
            info.WarningParameterName = warningParameter;
            if (configNode != null)
            {
                if (configNode.Attributes["columnSetSolutionName"] != null)
                {
                    info.ColumnSetSolutionName = configNode.Attributes["columnSetSolutionName"].Value;
                }
                if (configNode.Attributes["needJump"] != null)
                {
                    // Compares after lowercasing, so needJump values True or TRUE give true, and
                    // any other text gives false.
                    info.NeedJump = configNode.Attributes["needJump"].Value.ToLower() == "true";
                }
                if (configNode.Attributes["getCountMethodName"] != null)
                {
                    info.GetCountMethodName = configNode.Attributes["getCountMethodName"].Value;
                }
            }
            return info;
        }
        /// <summary>
        /// Sums counts across warning kinds for the current user, starting from 0. With no user, or
        /// a blank user ID, it returns 0 without calling any service. Each kind is added only when
        /// its account setting reads "1" and the user holds the matching privilege code.
        /// Free-version users get only the stock counts and the batch warranty count. Other
        /// versions also get receivable, payable, sales delivery and purchase arrival counts.
        /// </summary>
        public int GetWarningRecordCount()
        {
            int count = 0;
            object service = ServiceFactory.getService();


            //获取库存预警记录数
            AccountInfo info = ServiceFactory.getService<AccountInfo>();
            // The stock interface type is looked up once by name and reused for both stock counts
            // in either branch.
            var type = Type.GetType("Ufida.T.ST.Interface.ICurrentStock");
            // A missing user is mapped to null, so one IsNullOrWhiteSpace check covers both a
            // missing user and an empty or blank user ID.
            if (!string.IsNullOrWhiteSpace((TPContext.Current.User != null ? TPContext.Current.User.UserID : null)))
                
            {
              //判断用户是否允许预警
              
                ///判断用户是否因为版本问题导致无权限

             
                if (((UserInfo)TPContext.Current.User).VersionType == VersionTypeEnum.Free)
                {
                    //免费版只支持 保质期 与 缺货预警
                    if (((AccInformationDTO)info.GetAccountInfo(string.Empty, "UseHLStockWarning")).Value == "1")
                    {
                        if ( UAUIPriviligeControl.HavePrevilige("PRT1011", "UseOutOfStockWarning"))
                        {
                            // Assigning here has the same effect as adding, because count is still
                            // 0 at this point. For example, a top-stock count of 3 plus a
                            // low-stock count of 2 gives 5.
                            count = (int)type.GetMethod("GetTopStockControlCount").Invoke(ServiceFactory.getService(type), null);
                        }
                        if( UAUIPriviligeControl.HavePrevilige("PRT1010", "UseShortOfStockWarning"))
                        {
                            count += (int)type.GetMethod("GetLowStockControlCount").Invoke(ServiceFactory.getService(type), null);
                        }
                    }
                    //获取批次保质期提醒
                    var warrantyPeriodInfo = info.GetAccountInfo(string.Empty, "UseQualityPeriodWarning");
                    var haveWarrantySettingPrivilege = UAUIPriviligeControl.HavePrevilige("PRT1012", "UseQualityPeriodWarning");
                    // This check is independent of the stock setting, so the warranty count is
                    // added even when stock warnings are switched off.
                    if (((AccInformationDTO)warrantyPeriodInfo).Value == "1" && haveWarrantySettingPrivilege)
                    {
                        var curType = Type.GetType("Ufida.T.ST.Interface.ICurrentBatch");
                        count += (int)curType.GetMethod("GetWarrantyPeriodWarningCount").Invoke(ServiceFactory.getService(curType), null);
                    }
                }
                else
                {
                    //获取库存预警记录数
                    if (((AccInformationDTO)info.GetAccountInfo(string.Empty, "UseHLStockWarning")).Value == "1")
                    {
                        if (UAUIPriviligeControl.HavePrevilige("PRT1011", "UseOutOfStockWarning"))
                        {
                            // As in the free branch, assigning here has the same effect as adding
                            // because nothing has been counted yet.
                            count = (int)type.GetMethod("GetTopStockControlCount").Invoke(ServiceFactory.getService(type), null);
                        }
                        if (UAUIPriviligeControl.HavePrevilige("PRT1010", "UseShortOfStockWarning"))
                        {
                            count += (int)type.GetMethod("GetLowStockControlCount").Invoke(ServiceFactory.getService(type), null);
                        }
                    }

                    // Resolved once and shared by the receivable and payable counts below.
                    var ARTtype = Type.GetType("Ufida.T.ARAP.Interface.IArapDetail");
                    var receiveWarningInfo = info.GetAccountInfo(string.Empty, "UseReceiveWarning");
                    var haveReceiveWarningPrivilege = UAUIPriviligeControl.HavePrevilige("PRT1021", "UseReceiveWarning");
                    if (((AccInformationDTO)receiveWarningInfo).Value == "1" && haveReceiveWarningPrivilege)
                    {
                        //应收预警
                        count += (int)ARTtype.GetMethod("FindWarningOfCountAr").Invoke(ServiceFactory.getService(ARTtype), null);
                    }

                    var paymentInfo = info.GetAccountInfo(string.Empty, "UsePaymentWarning");
                    // Payable warnings need both the account setting UsePaymentWarning and the
                    // privilege, the same pairing used by every other kind.
                    var havePaymentPrivilege = UAUIPriviligeControl.HavePrevilige("PRT1022", "UsePaymentWarning");//应付预警
                    if (((AccInformationDTO)paymentInfo).Value == "1" && havePaymentPrivilege)
                    {
                        //获取应付预警记录数
                        count += (int)ARTtype.GetMethod("FindWarningOfCountAp").Invoke(ServiceFactory.getService(ARTtype), null);
                    }

                    //获取批次保质期提醒
                    var warrantyPeriodInfo = info.GetAccountInfo(string.Empty, "UseQualityPeriodWarning");
                    var haveWarrantySettingPrivilege = UAUIPriviligeControl.HavePrevilige("PRT1012", "UseQualityPeriodWarning");
                    // Same warranty rule as in the free branch: the batch interface is resolved
                    // only when both the setting and the privilege allow it.
                    if (((AccInformationDTO)warrantyPeriodInfo).Value == "1" && haveWarrantySettingPrivilege)
                    {
                        var curType = Type.GetType("Ufida.T.ST.Interface.ICurrentBatch");
                        count += (int)curType.GetMethod("GetWarrantyPeriodWarningCount").Invoke(ServiceFactory.getService(curType), null);
                    }
                    //获取销售出库发货预警
                    var SARtype = Type.GetType("Ufida.T.SA.Interface.ISaleOrderService");
                    var deliveryInfo = info.GetAccountInfo(string.Empty, "UseDeliveryWarning");
                    var haveShipPrivilege = UAUIPriviligeControl.HavePrevilige("PRT1030", "UseDeliveryWarning");
                    // The sales delivery count is added only for non-free versions, after the
                    // setting and privilege check.
                    if (((AccInformationDTO)deliveryInfo).Value == "1" && haveShipPrivilege)
                    {
                        count += (int)SARtype.GetMethod("GetSaleEarlyWarningCount").Invoke(ServiceFactory.getService(SARtype), null);
                    }
                    //获取采购到货预警
                    var purchaseInfo = info.GetAccountInfo(string.Empty, "UsePurchaseWarning");
                    var usePurchasePrivilige = UAUIPriviligeControl.HavePrevilige("PRT1040", "UsePurchaseWarning");
                    if (((AccInformationDTO)purchaseInfo).Value == "1" && usePurchasePrivilige)
                    {
                        var purchaseType = Type.GetType("Ufida.T.Purchase.Interface.IPurchaseOrder");
                        // The purchase interface is resolved inside the condition, so it is looked
                        // up only when purchase warnings are on and permitted.
                        count += (int)purchaseType.GetMethod("FindWarningOfCount").Invoke(ServiceFactory.getService(purchaseType), null);
                    }
                }
            }
            // Each invoked count is unboxed straight to int, so a count method that returns
            // another type throws InvalidCastException.
            return count;
        }

        /// <summary>
        /// Returns the Module node whose name matches warningParameter, or null when none does.
        /// </summary>
        private XmlNode GetConfigNode(string warningParameter)
        {
            //获取菜单路径
            XmlElement menuRoot = ConfigManager.Root;
            XmlNode node = SelectModuleNode(menuRoot, warningParameter);
            return node;
        }

        /// <summary>
        /// Scans SubSystem/Module nodes in document order and returns the first one whose name
        /// attribute equals name exactly, with case counted. A null name is compared as an empty
        /// string.
        /// </summary>
        private static XmlNode SelectModuleNode(XmlElement root, string name)
        {
            string value = name ?? string.Empty;
            foreach (XmlNode candidate in root.SelectNodes("SubSystem/Module"))
            {
                XmlAttribute attribute = candidate.Attributes == null ? null : candidate.Attributes["name"];
                if (attribute != null && attribute.Value == value)
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the data method from three attributes: the parent SubSystem's interface (assembly
        /// name), the Module's interface (type name) and methodName. All three must be present.
        /// GetMethod by name alone throws AmbiguousMatchException if the type has several overloads
        /// of that name.
        /// </summary>
        private MethodInfo GetWarningMethodInfo(string warningParameter)
        {
            //获取菜单路径
            XmlElement menuRoot = ConfigManager.Root;
            XmlNode node = SelectModuleNode(menuRoot, warningParameter);
            if (node != null && node.ParentNode != null)
            {
                string assemblyName = node.ParentNode.Attributes["interface"].Value;
                string interfaceName = node.Attributes["interface"].Value;
                string methodName = node.Attributes["methodName"].Value;
                return (Assembly.Load(assemblyName).GetType(interfaceName)).GetMethod(methodName);
            }
            return null;
        }
        /// <summary>
        /// Same lookup as GetWarningMethodInfo, but it reads the getCountMethodName attribute.
        /// </summary>
        private MethodInfo GetRecordCountMethodInfo(string warningParameter)
        {
            XmlElement menuRoot = ConfigManager.Root;
            XmlNode node = SelectModuleNode(menuRoot, warningParameter);
            if (node != null && node.ParentNode != null)
            {
                string assemblyName = node.ParentNode.Attributes["interface"].Value;
                string interfaceName = node.Attributes["interface"].Value;
                string methodName = node.Attributes["getCountMethodName"].Value;
                return (Assembly.Load(assemblyName).GetType(interfaceName)).GetMethod(methodName);
            }
            return null;
        }

        /// <summary>
        /// Builds one WarningConfigInfo for each Module whose businessType is Warning, in document
        /// order. An absent attribute leaves its field null, or NeedJump false. When nothing
        /// matches, the result is an empty list, never null.
        /// </summary>
        public IList<WarningConfigInfo> GetWarningConfigInfos()
        {
            XmlElement menuRoot = ConfigManager.Root;
            string selectMenuXml = "SubSystem/Module[@businessType='Warning']";
            XmlNodeList warningNodeList = menuRoot.SelectNodes(selectMenuXml);
            IList<WarningConfigInfo> list = new List<WarningConfigInfo>();
            if (warningNodeList != null && warningNodeList.Count > 0)
            {
                foreach (XmlNode warningNode in warningNodeList)
                {
                    WarningConfigInfo info = new WarningConfigInfo();
                    if (warningNode.Attributes["name"] != null)
                    {
                        info.WarningParameterName = warningNode.Attributes["name"].Value;
                    }
                    if (warningNode.Attributes["code"] != null)
                    {
                        info.WarningParameterCode = warningNode.Attributes["code"].Value;
                    }
                    // The XPath reaches each Module through its SubSystem element, so ParentNode
                    // is always that element here.
                    if (warningNode.ParentNode.Attributes["interface"] != null)
                    {
                        // The parent's interface value becomes the assembly name that
                        // GetWarningRecordCount(WarningConfigInfo) passes to Assembly.Load.
                        info.InterfaceAssemblyName = warningNode.ParentNode.Attributes["interface"].Value;
                    }
                    if (warningNode.Attributes["interface"] != null)
                    {
                        info.ServiceInterfaceName = warningNode.Attributes["interface"].Value;
                    }
                    if (warningNode.Attributes["methodName"] != null)
                    {
                        info.GetDataMethodName = warningNode.Attributes["methodName"].Value;
                    }
                    if (warningNode.Attributes["getCountMethodName"] != null)
                    {
                        info.GetCountMethodName = warningNode.Attributes["getCountMethodName"].Value;
                    }
                    if (warningNode.Attributes["columnSetSolutionName"] != null)
                    {
                        info.ColumnSetSolutionName = warningNode.Attributes["columnSetSolutionName"].Value;
                    }
                    if (warningNode.Attributes["needJump"] != null)
                    {
                        info.NeedJump = warningNode.Attributes["needJump"].Value.ToLower() == "true";
                    }
                    if (warningNode.Attributes["businessCode"] != null)
                    {
                        info.WarningBusinessCode = warningNode.Attributes["businessCode"].Value;
                    }
                    list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// Resolves and invokes the count method described by warningInfo. Returns 0 at the first
        /// missing piece: a null info; an empty assembly, type or method name; or a type or method
        /// that cannot be found. The method is called with no arguments, and its result is unboxed
        /// to int.
        /// </summary>
        public int GetWarningRecordCount(WarningConfigInfo warningInfo)
        {
            if (warningInfo == null)
            {
                return 0;
            }
            if(string.IsNullOrEmpty(warningInfo.InterfaceAssemblyName))
            {   
                return 0;
            }
            if(string.IsNullOrEmpty(warningInfo.ServiceInterfaceName))
            {
                return 0;
            }
            if(string.IsNullOrEmpty(warningInfo.GetCountMethodName))
            {
                return 0;
            }
            Assembly interfaceAssembly = Assembly.Load(warningInfo.InterfaceAssemblyName);
            if (interfaceAssembly == null)
            {
                return 0;
            }
            Type serviceType = interfaceAssembly.GetType(warningInfo.ServiceInterfaceName);
            if (serviceType == null)
            {
                return 0;
            }
            MethodInfo method = serviceType.GetMethod(warningInfo.GetCountMethodName);
            if (method == null)
            {
                return 0;
            }
            object service = ServiceFactory.getService(serviceType);
            return (int)method.Invoke(service, new object[] {});
        }

        /// <summary>
        /// A fixed page size of 20 records, with no configuration read.
        /// </summary>
        public int GetWarningRecordPageCount()
        {
            return 20;
        }
    }
}
