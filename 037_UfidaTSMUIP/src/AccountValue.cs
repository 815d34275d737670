/*
 * Keeps per-session account-setup data and decides which option-page controls a session may see.
 * AccountValue stores a Hashtable keyed by AccountEnum in a local memory cache whose key is the
 * session ID plus KeyValue.CreateAccount. OptionsPage reads the FunctionEnabledSetModel entry from
 * that table and asks IAccountOptionService which option names are enabled. It then matches those
 * names against fixed control-ID maps to count, report or set control visibility. Until that entry
 * is saved with SaveAccount, the name lookups return an empty list. OptionsPage also caches the
 * product version and whether the edition is U8CTP_150 in static fields shared by every session in
 * the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.VCache;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.AppCrypto.Interface;
using Ufida.T.API.Interface;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.Tool.InjectAttribute;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.UIP;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.EAP.Utilities;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.Login;
using DeploymentType = Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType;

public class CreateAccount
{
    
}

public class AccountValue
{
    private static ILog log = LogManager.GetLogger("CreateAccount.log", "AccountValue");

    /// <summary>
    /// Returns the value stored for AE in the current session's table, or null when nothing was
    /// saved for it, because a Hashtable indexer yields null for a missing key.
    /// </summary>
    public static object GetAccount(AccountEnum AE)
    {
        return GetObject()[AE];
    }

    public static void SaveAccount(AccountEnum AE,object O)
    {
        // Read, replace, write back: the whole table is stored again after each change, so values
        // saved earlier for other AccountEnum keys are kept.
        Hashtable ht = GetObject();
        // Hashtable.Add throws on an existing key, so an old value is removed first to make saving
        // the same AE twice a plain overwrite.
        if (ht.Contains(AE))
        {
            ht.Remove(AE);
        }
        ht.Add(AE, O);
        SaveObject(ht);
    }
    /// <summary>
    /// 判断缓存是否是Session用户的
    /// </summary>
    /// <returns></returns>
    private static string GetKey()
    {
        // Builds the cache key from the current user's session ID, or from the "c_u_i_d"
        // call-context value when no context user exists. For example, session "abc" gives
        // "abcCreateAccount".
        string sessionID = string.Empty;
        if (TPContext.Current != null && TPContext.Current.User != null)
        {
             sessionID = TPContext.Current.User.SessionID;
        }
        else
        {
            sessionID = CallContext.GetData("c_u_i_d").ToString();
        }
        return sessionID + KeyValue.CreateAccount;
    }
    /// <summary>
    /// Falls back to a new empty table when the session has no cache or no CreateAccount entry.
    /// That table is not stored until SaveObject is called.
    /// </summary>
    private static Hashtable GetObject()
    {
        string key = GetKey();
        if (CacheManager.HasCache(key))
        {
            ICache iCache = CacheManager.getMemoryCache(key, CacheType.LocalCache);
            if (iCache.Contains(KeyValue.CreateAccount))
            {
                return iCache[KeyValue.CreateAccount] as Hashtable;
            }
        }
        return new Hashtable();
    }

    /// <summary>
    /// Both branches end by handing the cache back through SetMemoryCache, so the table is stored
    /// under the session key even when no cache existed before.
    /// </summary>
    private static void SaveObject(Hashtable ht)
    {
        string Key = GetKey();
        if (CacheManager.HasCache(Key))
        {
            ICache iCache = CacheManager.getMemoryCache(Key, CacheType.LocalCache);
            if (iCache.Contains(KeyValue.CreateAccount))
            {
                iCache[KeyValue.CreateAccount] = ht;
            }
            else
            {
                iCache.Add(KeyValue.CreateAccount, ht);
            }
            CacheManager.SetMemoryCache(Key, iCache);
        }
        else 
        {
            // A cache that did not exist before cannot hold the entry yet, so Add is used here
            // without the Contains check done above.
            ICache iCache = CacheManager.getMemoryCache(Key, CacheType.LocalCache);
            iCache.Add(KeyValue.CreateAccount, ht);
            CacheManager.SetMemoryCache(Key, iCache);
        }
    }

    /// <summary>
    /// 清理缓存
    /// </summary>
    public static void RemoveObject()
    {
        // Drops the whole cache for this session's key, so every AccountEnum value saved through
        // SaveAccount is lost, not just one entry.
        CacheManager.RemoveCache(GetKey());
    }
}
public class KeyValue
{

    /// <summary>
    /// The same text serves as the suffix of the per-session cache key and as the entry name inside
    /// that cache.
    /// </summary>
    public static string CreateAccount
    {
        get
        {
            return "CreateAccount";
        }
    }
}

/// <summary>
/// Pairs an option name (Name) with the ID of the page control it drives (PageID). Several controls
/// can share one Name, so a checkbox and its label show or hide together.
/// </summary>
public class OptionsPage
{
    public string Name;
    public string PageID;

    /// <summary>
    /// The getter calls IsTPlusPop, which can read the session cache, set the product version and
    /// update the session. Calling it therefore has side effects beyond building the list.
    /// </summary>
    static ILog log = LogManager.GetLogger("CreateAccount.log", "AccountValue");
    /// <summary>
    /// 常用设置页面控件对应的名称
    /// </summary>
    /// <returns>常用设置页面控件对应的名称</returns>
    public static IList<OptionsPage> GetOptions()
    {
        IList<OptionsPage> List = new List<OptionsPage>();
        Dictionary<string, string> ControlNames = new Dictionary<string, string>();
        // Enabled when the edition is not U8CTP_150. In that case the partner, project, inventory,
        // currency and extra precision controls are added to the common settings that every
        // edition gets.
        if (!IsTPlusPop)
        {
            ControlNames["cbPartnerClass"] = "IsPartnerClass";
            ControlNames["lblPartnerClass"] = "IsPartnerClass";
            ControlNames["cbProjectInfoClass"] = "IsProgramDossier";
            ControlNames["lblProjectInfoClass"] = "IsProgramDossier";
            ControlNames["cbInventoryClass"] = "IsInventoryClass";
            ControlNames["lblInventoryClass"] = "IsInventoryClass";
            ControlNames["cbMultiCurrency"] = "IsMultiCurrency";
            ControlNames["lblMultiCurrency"] = "IsMultiCurrency";
            ControlNames["trPriceIntegeration"] = "PriceIntegeration";
            ControlNames["trInvoicePriceIntegeration"] = "InvoicePriceIntegeration";
            ControlNames["trInvoicePricePrecision"] = "InvoicePricePrecision";
            ControlNames["trExchangeRatePrecision"] = "ExchangeRatePrecision";
            ControlNames["trProductRateDecimalDigits"] = "ProductRateDecimalDigits";
            ControlNames["trShrinkageRateDecimalDigits"] = "ShrinkageRateDecimalDigits";
            ControlNames["trDeprRateDecimalDigits"] = "DeprRateDecimalDigits";
        }
        ControlNames["trCurrencyCode"] = "CurrencyCode";
        ControlNames["trCurrencyName"] = "CurrencyName";
        ControlNames["trCurrencySymbol"] = "CurrencySymbol";
        ControlNames["trDiscountRateDecimalDigits"] = "DiscountRateDecimalDigits";
        ControlNames["trQuantityPrecision"] = "QuantityPrecision";
        ControlNames["trPricePrecision"] = "PricePrecision";
        ControlNames["trProportionRatePrecision"] = "ProportionRatePrecision";
        ControlNames["fieldsetPriceMode"] = "PriceMode";
        ControlNames["fieldsetPriceOpportunity"] = "PriceOpportunity";
        ControlNames["fieldDataPrecision"] = "DataPrecision";
        ControlNames["fieldsetCashierCheckAccount"] = "CashierCheckAccount";

        // Each dictionary entry becomes one OptionsPage, so the list holds one item per control ID
        // and an option name can occur several times.
        foreach (var key in ControlNames)
        {
            OptionsPage option = new OptionsPage();
            option.Name = key.Value;
            option.PageID = key.Key;
            List.Add(option);
        }
        return List;
    }

    /// <summary>
    /// Emits one EnumItem per page, with Name set to the control ID. Code is "1" when the page's
    /// option name is among the enabled names from GetName and "0" otherwise.
    /// </summary>
    public static List<EnumItem> GetControlVisibleStatusByOptions(IList<OptionsPage> OPs)
    {
        List<EnumItem> Ebs = new List<EnumItem>();
        IList<string> names = OptionsPage.GetName();
        foreach (var item in OPs)
        {
            EnumItem eb = new EnumItem();
            if (!names.Contains(item.Name))
            {
                eb.Name = item.PageID;
                eb.Code = "0";
            }
            else
            {
                eb.Name = item.PageID;
                eb.Code = "1";
            }
            Ebs.Add(eb);
        }
        return Ebs;
    }
    /// <summary>
    /// 会计选项页面控件对应的名称
    /// </summary>
    /// <returns>会计选项页面控件对应的名称</returns>
    public static IList<OptionsPage> GetAccountOptions()
    {
        var List = new List<OptionsPage>();
        Dictionary<string, string> ControlNames = new Dictionary<string, string>();
        // Voucher approval, cashier signature and voucher type controls are added only when the
        // edition is not U8CTP_150.
        if (!IsTPlusPop)
        {
            ControlNames["cbNeedApprove"] = "IsBookkeepOnlyWhenVoucherAudit";
            ControlNames["lblNeedApprove"] = "IsBookkeepOnlyWhenVoucherAudit";
            ControlNames["cbNeedSign"] = "IsPayOnlyWhenCashierSignature";
            ControlNames["lblNeedSign"] = "IsPayOnlyWhenCashierSignature";
            ControlNames["lblVoucherType"] = "DocType";
            ControlNames["DropDownListVoucherType"] = "DocType";
        }
        ControlNames["lblIndustryType"] = "TradeKind";
        ControlNames["DropDownListIndustryType"] = "TradeKind";
        ControlNames["lblIsSetAccountCodingByTradeKind"] = "IsSetAccountCodingByTradeKind";
        ControlNames["cbIsSetAccountCodingByTradeKind"] = "IsSetAccountCodingByTradeKind";
        ControlNames["ButtonPreview"] = "ButtonPreview";
        // "DocType" is mapped from three controls, so all three follow the same enabled state.
        ControlNames["fieldsetDocType"] = "DocType";
        ControlNames["fieldsetAccountCodingLevel"] = "AccountCodingLevel";
        foreach (var key in ControlNames)
        {
            OptionsPage option = new OptionsPage();
            option.Name = key.Value;
            option.PageID = key.Key;
            List.Add(option);
        }
        return List;
    }

    /// <summary>
    /// 生成POP的常用设置页面和会计选项页面的对应关系
    /// </summary>
    /// <returns>生成POP的常用设置页面和会计选项页面的对应关系</returns>
    public static IList<OptionsPage> GetPopOptions()
    {
        IList<OptionsPage> list = new List<OptionsPage>();
        Dictionary<string, string> Dic = new Dictionary<string, string>();
        IList<OptionsPage> oListPurchase = new List<OptionsPage>();
        // The result is the common-settings pages followed by the accounting-option pages.
        list = OptionsPage.GetOptions();
        foreach (var item in OptionsPage.GetAccountOptions())
        {
            list.Add(item);
        }
        return list;
    }

    /// <summary>
    /// 获取业务流程对应的页面控件的ID 
    /// </summary>
    /// <returns>业务流程对应的页面控件的ID</returns>
    private static IList<OptionsPage> GetBusinessProcess()
    {
        IList<OptionsPage> List = new List<OptionsPage>();
        // For the workflow pages the option name and the control ID are the same text.
        Dictionary<string, string> dicOptPages = new Dictionary<string, string>()
        {
            { "PUWorkflow", "PUWorkflow" },
            { "SAWorkflow", "SAWorkflow" },
            { "SADefaultWorkflow", "SADefaultWorkflow" },
            { "PUDefaultWorkflow", "PUDefaultWorkflow" },
            { "SAAccount", "SAAccount" },
            { "PUAccount", "PUAccount" },
            { "SAAccountDefaultWorkflow", "SAAccountDefaultWorkflow" }, 
            { "PUAccountDefaultWorkflow", "PUAccountDefaultWorkflow" }
        };

        foreach (var item in dicOptPages)
        {
            OptionsPage optPage = new OptionsPage();
            optPage.Name = item.Key;
            optPage.PageID = item.Value;
            List.Add(optPage);
        }

        return List;
    }

    /// <summary>
    /// 页面验证(如果修改了设置后，跳转常用（会计）设置页面，需为改功能添加提示)
    /// </summary>
    /// <param name="page">页面</param> 
    /// <param name="AE">哪个模块</param>
    public static void OptionsFuntionEnabledValidate(Lanmeria.EAP.TSystem.Web.UI.Page P, AccountEnum AE)
    {
        // Uses GetFuntionEnabledName rather than GetName, so options that the function-enable
        // service reports as "FunPeriodChange" are hidden on the page.
        IList<string> Names = GetFuntionEnabledName();
        SetControlsVisibleStatus(P, AE,Names);
    }

    /// <summary>
    /// 设置页面控件可见性
    /// </summary>
    /// <param name="page">页面</param>
    /// <param name="AE">哪个模块</param>
    /// <param name="Names">可选设置对应的名称</param>
    private static void SetControlsVisibleStatus(Lanmeria.EAP.TSystem.Web.UI.Page P, AccountEnum AE, IList<string> Names)
    {
        // Only OptionsModel and AccountOptionsModel are handled; any other AE leaves every control
        // unchanged. Control IDs that FindControl does not find on the page are skipped.
        if (AE == AccountEnum.OptionsModel)
        {
            foreach (OptionsPage item in GetOptions())
            {
                Lanmeria.EAP.TSystem.Web.UI.Control C = P.FindControl(item.PageID);
                if (C != null)
                {
                    if (!Names.Contains(item.Name))
                    {
                        C.Visible = false;
                    }
                    else
                    {
                        C.Visible = true;
                    }
                }

            }
        }

        if (AE == AccountEnum.AccountOptionsModel)
        {
            foreach (OptionsPage item in GetAccountOptions())
            {
                Lanmeria.EAP.TSystem.Web.UI.Control C = P.FindControl(item.PageID);
                if (C != null)
                {
                    if (!Names.Contains(item.Name))
                    {
                        C.Visible = false;
                    }
                    else
                    {
                        C.Visible = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 获取页面是否可同时（用于判断整个布局页面是否可见）
    /// </summary>
    /// <param name="aEnum">模块</param>
    /// <returns>页面是否可同时</returns>
    public static bool GetPageVisible(AccountEnum aEnum)
    {
        IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
        // The function-enable page is always visible. The other listed modules are visible as soon
        // as one of their mapped option names is enabled, and any unlisted module gets false.
        if (aEnum == AccountEnum.FunctionEnabledSetModel)
        { return true; }
        else if (aEnum == AccountEnum.OptionsModel)
        {
            IList<string> names = OptionsPage.GetName();
            foreach (OptionsPage item in GetOptions())
            {
                if (names.Contains(item.Name))
                {
                    return true;
                }
            }
        }
        else if (aEnum == AccountEnum.AccountOptionsModel)
        {
            AccountManager.GetSetupVersion();
            IList<string> names = OptionsPage.GetName();
            foreach (OptionsPage item in GetAccountOptions())
            {
                if (names.Contains(item.Name))
                {
                    return true;
                }
            }
        }

        else if (aEnum == AccountEnum.BusinessProcessModel)
        {
            AccountManager.GetSetupVersion();
            IList<string> names = OptionsPage.GetName();
            foreach (OptionsPage item in GetBusinessProcess())
            {
                if (names.Contains(item.Name))
                {
                    return true;
                }
            }
        }
        return false;
    }

    //验证Options，如果是0则需要隐藏编辑按钮
    public static int OptionsValidate(AccountEnum AE)
    {
        // Apart from function enabling, the count starts at 1 and grows by one per mapped control
        // whose option is enabled, so those modules never return 0. For example, on OptionsModel
        // outside U8CTP_150, with IsMultiCurrency and CurrencyCode enabled, cbMultiCurrency,
        // lblMultiCurrency and trCurrencyCode match and x ends at 4.
        int x = 1;
        DeploymentType deploymentType =ServiceFactory.getService<ISystemRunTime>().GetDeploymentType();
        if (AE == AccountEnum.FunctionEnabledSetModel)//功能启用
        {
            AccountManager.GetSetupVersion();
            // For function enabling the result is 0 only on the SaasCommunity deployment and 1
            // otherwise.
            if (deploymentType == DeploymentType.SaasCommunity)
            { return 0; }
            return 1;
        }

        IList<string> Names = OptionsPage.GetName();
        if (AE == AccountEnum.OptionsModel)//常用
        {
            foreach (OptionsPage item in GetOptions())
            {
                if (Names.Contains(item.Name))
                { x = x + 1; }
            }
        }

        if (AE == AccountEnum.AccountOptionsModel)//会计
        {
            foreach (OptionsPage item in GetAccountOptions())
            {
                if (Names.Contains(item.Name))
                { x = x + 1; }
            }
        }
        if (AE == AccountEnum.BusinessProcessModel)//业务
        {
            foreach (OptionsPage item in GetBusinessProcess())
            {
                if (Names.Contains(item.Name))
                { x = x + 1; }
            }
        }


        return x;
    }

    /// <summary>
    /// 获取启用的业务功能的Name 
    /// </summary>
    /// <returns></returns>
    public static IList<string> GetName()
    {
        // Reads the function-enable list saved under FunctionEnabledSetModel. When nothing was
        // saved, the method returns an empty list without calling the service.
        IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> infos = (IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>)AccountValue.GetAccount(AccountEnum.FunctionEnabledSetModel);
        IList<string> names = new List<string>();
        //判断账套信息是否为空
        if (infos != null)
        {
            IList<string> list = new List<string>();
            //得到账套信息实体List里面账套属性值而个数的List
            foreach (var item in infos)
            {
                // Only entries whose Value is the text "1" are passed on.
                // IAccountOptionService.GetSetName turns those function names into the option
                // names used by the control maps.
                if (item.Value == "1")
                {
                    list.Add(item.Name);
                }
            }
            IAccountOptionService servive = ServiceFactory.getService<IAccountOptionService>();
            names = servive.GetSetName(list);
        }
        return names;
    }

    //请注意这个字段是一个内存级别的缓存，如创建账套或者变更账套后这个字段需要清空
    static VersionTypeEnum? currentVersionType = null;

    /// <summary>
    /// Lazily read from IBuildInfo on first use and then served from the static field. That field
    /// is shared by every session in the process until the setter or IsTPlusPop assigns a new
    /// value.
    /// </summary>
    public static VersionTypeEnum CurrentVersion
    {
        get
        {
            if (currentVersionType.HasValue && currentVersionType.HasValue)
                return currentVersionType.Value;

            var buildInfoService = ServiceFactory.getService<IBuildInfo>();
            currentVersionType = buildInfoService.GetProductBuildInfo().VersionType;
            return currentVersionType.Value;
        }
        set
        {
            currentVersionType = value;
        }
    }

    public static DeploymentType GetDeployment()
    {
        return ServiceFactory.getService<ISystemRunTime>().GetDeploymentType();
    }

    /// <summary>
    /// 获取启用的业务功能的Name 
    /// </summary>
    /// <returns></returns>
    public static IList<string> GetFuntionEnabledName()
    {
        // Works like GetName, but first drops entries for which the function-enable service
        // returns "FunPeriodChange" for status 2, as the check below notes.
        IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> infos = (IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>)AccountValue.GetAccount(AccountEnum.FunctionEnabledSetModel);
        IList<string> names = new List<string>();
        IFunctionEnable service = ServiceFactory.getService<IFunctionEnable>();
        //判断账套信息是否为空
        if (infos != null)
        {
            IList<string> list = new List<string>();
            //得到账套信息实体List里面账套属性值而个数的List
            foreach (var item in infos)
            {
                //判断当前周期是否预启用
                //预启用的不显示在设置页面上
                if (service.GetDataStatus(item, 2) == "FunPeriodChange")
                {
                    continue;
                }
                if (item.Value == "1")
                {
                    list.Add(item.Name);
                }
            }
            IAccountOptionService servive = ServiceFactory.getService<IAccountOptionService>();
            names = servive.GetSetName(list);
        }
        return names;
    }

    /// <summary>
    /// Process-wide cache of the U8CTP_150 check. It is reused on any deployment except
    /// SaasCommunity, where it is computed again on each read.
    /// </summary>
    static bool? isTPlusPop = null;
    /// <summary>
    /// 判断是否是U8C，供（平台模型设置与前端设置调用）
    /// </summary>
    /// <returns>是否是U8C</returns>
    public static bool IsTPlusPop
    {
        get
        {
            var deployment = OptionsPage.GetDeployment();
            if (isTPlusPop != null && deployment != DeploymentType.SaasCommunity)
            {
                return isTPlusPop.Value;
            }
            // Prefers the business info cached for this session under the session key plus
            // "_BusiInfo_Key", for example "abc_BusiInfo_Key". The key is taken from the call
            // context when there is no current session.
            UserInfo user = TPContext.Current.User as UserInfo;
            if (user != null)
            {
                string keyID = string.Empty;
                if (null == TPContext.Current.Session)
                {
                    keyID = CallContext.GetData("c_u_i_d").ToString();
                }
                else
                {
                    keyID = TPContext.Current.User.SessionID;
                }
                var hashtable = CacheManager.getMemoryCache(keyID + "_BusiInfo_Key");
                BusinessInfo businessInfo = hashtable[AccountEnum.BusiInfo.ToString()] as BusinessInfo;
                // Reading this property with business info present also copies that info into
                // AccountValue, may change the product version, updates the user's and the static
                // current version, and pushes the user back into the session.
                if (businessInfo != null)
                {
                    //使最后修改的-业务信息赋值到公共方法保存至缓存中
                    AccountValue.SaveAccount(AccountEnum.BusiInfo, businessInfo);
                    // The version type is fetched from the SaaS authentication service using the
                    // card number and CD key when purchase info is empty or no version type is set
                    // yet.
                    if (string.IsNullOrEmpty(businessInfo.BuyInfos) || businessInfo.VersionType == null)
                    {
                        string msg;
                        ISaasAuthentication sAuth = ServiceFactory.getService<ISaasAuthentication>();
                        businessInfo.VersionType = sAuth.GetVersionType(businessInfo.CardNo, businessInfo.CDKey, out msg);
                    }
                    isTPlusPop = businessInfo.VersionType == VersionTypeEnum.U8CTP_150;
                    IBuildInfo buildInfoService = ServiceFactory.getService<IBuildInfo>();
                    ProductBuildInfo productBuildInfo = buildInfoService.GetProductBuildInfo();
                    // The product version is rewritten only when its version type or product flag
                    // differs from the business info's version type.
                    if (productBuildInfo.VersionType != businessInfo.VersionType.Value
                        || productBuildInfo.ProductFlag != businessInfo.VersionType.ToString())
                    {
                        buildInfoService.SetProductVersion(businessInfo.VersionType.Value);
                    }
                    user.VersionType = CurrentVersion = businessInfo.VersionType.Value;
                    var session = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();
                    session.SetSession(user);
                    return isTPlusPop.Value;
                }
            }
            // Without a user or cached business info, the answer comes from the product build's
            // version type alone.
            var currentVersion = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().VersionType;
            isTPlusPop = currentVersion == VersionTypeEnum.U8CTP_150;
            return isTPlusPop.Value;
        }
        set
        {
            isTPlusPop = value;
        }
    }

    /// <summary>
    ///是专属云
    /// </summary>
    /// <returns></returns>
    private static bool IsDechRds()
    {
        var accountService = ServiceFactory.getService<IAccountService>();
        return accountService.IsDechRds();
    }

    /// <summary>
    /// Returns "dedicatedcloudhost" for a dedicated cloud. Otherwise it returns whatever IAppCrypto
    /// holds under "deployment".
    /// </summary>
    public static string GetDeplymentType()
    {
        if (IsDechRds())
        {
            return "dedicatedcloudhost";
        }
        var deploymentStr = ServiceFactory.getService<IAppCrypto>().Fetch("deployment");

        return deploymentStr;
    }

    /// <summary>
    /// 获取当前版本
    /// </summary>
    /// <returns></returns>
    public static string GetSpecialEditionType()
    {
        // Returns the build's SpecialEdition value as lower-case text and logs it at warning
        // level.
        var productBuildInfo = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo();
        var productCode = productBuildInfo.ProductFlag;
        string isSpEdition = Convert.ToString(productBuildInfo.SpecialEdition).ToLower();
        log.Warn("获取当前版本GetSpecialEditionType_" + isSpEdition);
        return isSpEdition;
    }

    /// <summary>
    /// 功能启用由当前周期变更为启用周期，月初或年初初始化时，开始日期与当前周期相同
    /// </summary>
    /// <param name="functionEnable"></param>
    public static void InitFunctionEnablePeriod(ref IList<AccInformationDTO> functionEnable, IList<PeriodDTO> PDs)
    {
        // Picks the first period whose CurrentPeriod equals the Duration in the BaseModel account
        // data. Every function-enable entry then gets that period and its ID.
        var btInfo = (AccountStruct)AccountValue.GetAccount(AccountEnum.BaseModel);
        // If no period matches, each entry receives this new, blank PeriodDTO and its default ID.
        PeriodDTO pd = new PeriodDTO();
        foreach (PeriodDTO item in PDs)
        {
            if (item.CurrentPeriod == btInfo.Duration)
            {
                pd = item;
                break;
            }
        }
        // The entries are changed in place; the list passed by ref is never replaced.
        for (int i = 0; i < functionEnable.Count; i++)
        {
            functionEnable[i].EnablePeriod = pd;
            functionEnable[i].idEnablePeriod = pd.ID;
        }
    }
}
