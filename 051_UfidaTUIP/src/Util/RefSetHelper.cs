/*
 * Configures the reference (lookup) controls on vouchers and on grid columns for a fixed set of
 * archive types. It sets each control's drop-down filter, magnifier filter (RefWhere), add-record
 * page, add permission and a stored "solidify" range. The archive-specific overloads resolve to a
 * few private cores. SetArchivesRef finds the control or column, stamps the add page from
 * archivesHrefTable and puts the user's authorization string in front of DropDownWhere.
 * SetRefWhere inserts that same string after the colon of the prefix:condition RefWhere, and
 * SetSolidifyRef and GetSolidifyRef write and read a range kept in an attribute. The two static
 * tables, filled once by the static constructor, are the shared state that decides which archive
 * names are accepted and which privilege code each uses, and type-specific overloads must call a
 * core first and adjust buttons, input flags and extra filters only afterwards, because the cores
 * overwrite some of the same properties.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Voucher.WebComponent.Paper;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls.ContextMenu;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.Page;
using System.Web.UI;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DTO;
using Ufida.T.UIP.Privilege;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    ///  档案参照帮助类
    /// 函数说明
    /// SetBankAccountSolidifyRef(引用参数),引用固实范围设置
    /// SetBankAccountRef(引用参数),下拉范围非固实设置
    /// 固实与非固实的区别:固实为开启下拉时显示的范围,非固实为开启放大镜后包含的范围
    /// 引用参数如下:
    /// v:WebVoucher,必需.voucher实例
    /// BankAccountName: 引用控件字段名称
    /// SolidifyWhere: 固实范围
    /// dropDownWhere: 下拉范围
    /// 其中罗列了以下函数.
    /// SetBankAccountRef
    /// SetBankAccountSolidifyRef
    /// GetBankAccountSolidifyRef
    /// SetBOMRef
    /// SetBOMSolidifyRef
    /// GetBOMSolidifyRef
    /// SetBusiTypeRef
    /// SetBusiTypeSolidifyRef
    /// GetBusiTypeSolidifyRef
    /// SetCostItemRef
    /// SetCostItemSolidifyRef
    /// GetCostItemSolidifyRef
    /// SetCurrencyRef
    /// SetCurrencySolidifyRef
    /// GetCurrencySolidifyRef
    /// SetDepartmentRef
    /// SetDepartmentSolidifyRef
    /// GetDepartmentSolidifyRef
    /// SetPartnerClassRef
    /// SetDistrictRef
    /// SetDistrictSolidifyRef
    /// GetDistrictSolidifyRef
    /// SetExpenseItemRef
    /// SetExpenseItemSolidifyRef
    /// GetExpenseItemSolidifyRef
    /// SetIncomeRef
    /// SetIncomeSolidifyRef
    /// GetIncomeSolidifyRef
    /// SetInventoryClassRef
    /// SetInventoryClassSolidifyRef
    /// GetInventoryClassSolidifyRef
    /// SetInventoryRef
    /// SetInventorySolidifyRef
    /// GetInventorySolidifyRef
    /// SetInvLocationRef
    /// SetInvLocationSolidifyRef
    /// GetInvLocationSolidifyRef
    /// SetPartnerRef
    /// SetPartnerSolidifyRef
    /// GetPartnerSolidifyRef
    /// SetPersonRef
    /// SetPersonSolidifyRef
    /// GetPersonSolidifyRef
    /// SetRdStyleRef
    /// SetRdStyleSolidifyRef
    /// GetRdStyleSolidifyRef
    /// SetSettleStyleRef
    /// SetSettleStyleSolidifyRef
    /// GetSettleStyleSolidifyRef
    /// SetUnitRef
    /// SetUnitSolidifyRef
    /// GetUnitSolidifyRef
    /// SetUnitGroupRef
    /// SetUnitGroupSolidifyRef
    /// GetUnitGroupSolidifyRef
    /// SetWarehouseRef
    /// SetWarehouseSolidifyRef
    /// GetWarehouseSolidifyRef
    /// </summary>
    [AjaxPro.AjaxNamespace("RefSetHelper")]
    public static class RefSetHelper
    {
        #region 档案字段和href对应关系
        /// <summary>
        /// Maps each accepted archive name to the page a reference control opens for adding a
        /// record; the cores copy the value into RefAddPage and also treat this table as the list
        /// of names they accept, throwing for any name that is not a key here.
        /// </summary>
        private static Dictionary<string, string> archivesHrefTable = new Dictionary<string, string>();
        /// <summary>
        /// Maps archive names to an object array whose element 0 is a privilege code, read by
        /// PrivilegeManager and copied into RefBussCode, and whose optional element 1 is the family
        /// name GetAuthString turns into a row filter. A name missing here but present in
        /// archivesHrefTable is still accepted, gets an empty filter and is allowed to add.
        /// </summary>
        private static Dictionary<string, object[]> archivesHasAuthTable = new Dictionary<string, object[]>();
        /// <summary>
        /// Runs once, before the first member of the class is used, and is the only place the two
        /// tables are written. Dictionary.Add throws on a repeated key, so a duplicated archive
        /// name here would make type initialization fail and every member of RefSetHelper unusable.
        /// </summary>
        static RefSetHelper()
        {
            // Two-element entries such as this one are the only ones for which GetAuthString
            // builds a non-empty filter; Department reference controls are therefore row-filtered.
            archivesHasAuthTable.Add("Department", new object[] { "AA1001", AuthArchivesEnum.DepartmentArchiveID });
            // The add page for most archives is the base info card view, told apart by its mId
            // query parameter.
            archivesHrefTable.Add("Department", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1001");

            // Partner controls are filtered with the customer family, whatever partner type a
            // caller later asks SetPartnerRef for.
            archivesHasAuthTable.Add("Partner", new object[] { "AA1003", AuthArchivesEnum.CustomerArchiveID });
            archivesHrefTable.Add("Partner", "~/BAPView/BaseInfoCard.aspx?sysId=aa&mId=aa1003&pId=baseInfoCardView");

            // Inventory carries a family name, so both its drop-down and its magnifier filters
            // gain an auth condition on non-overlay calls.
            archivesHasAuthTable.Add("Inventory", new object[] { "AA1022", AuthArchivesEnum.InventoryArchiveID });
            archivesHrefTable.Add("Inventory", "~/BAPView/BaseInfoCard.aspx?sysId=aa&mId=aa1022&pId=baseInfoCardView");

            // Element 1 here is a literal string rather than an AuthArchivesEnum member;
            // GetAuthString reads it through the same 'as string' cast as the others.
            archivesHasAuthTable.Add("InvLocation", new object[] { "AA1024", "80" });
            archivesHrefTable.Add("InvLocation", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1024");

            // The Person archive uses the clerk family for its row filter.
            archivesHasAuthTable.Add("Person", new object[] { "AA1002", AuthArchivesEnum.ClerkArchiveID });
            archivesHrefTable.Add("Person", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1002");

            // Warehouse carries a family name, so warehouse drop-downs are auth-filtered when
            // overlay is false.
            archivesHasAuthTable.Add("Warehouse", new object[] { "AA1023", AuthArchivesEnum.WarehourseArchiveID });
            archivesHrefTable.Add("Warehouse", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1023");

            // BankAccount carries a family name, so bank account controls are auth-filtered on the
            // non-overlay path.
            archivesHasAuthTable.Add("BankAccount", new object[] { "AA3005", AuthArchivesEnum.BankAccountID });
            archivesHrefTable.Add("BankAccount", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa3005");

            // One-element entry: GetAuthString returns an empty string for BOM, but SetArchivesRef
            // still builds a PrivilegeManager from this code to decide whether adding is allowed
            // and copies it into RefBussCode.
            archivesHasAuthTable.Add("BOM", new object[] { "AA1041" });
            // Unlike most entries, this add page is a list or edit page with no query string.
            archivesHrefTable.Add("BOM", "~/BaseInfo/BOMList.aspx");

            // BusiType has a code but no family name; the BusiType helpers later force adding off
            // regardless of what this code allows.
            archivesHasAuthTable.Add("BusiType", new object[] { "AA1026" });
            archivesHrefTable.Add("BusiType", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1026");

            // CostItem gets no row filter, only the privilege-driven add button.
            archivesHasAuthTable.Add("CostItem", new object[] { "AA1042" });
            archivesHrefTable.Add("CostItem", "~/BaseInfo/CostItemEdit.aspx");

            // Currency has no family name; its helpers restrict the drop-down by the
            // multi-currency option instead.
            archivesHasAuthTable.Add("Currency", new object[] { "AA3006" });
            archivesHrefTable.Add("Currency", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa3006");

            // District has only a privilege code, so its drop-down filter is exactly what the
            // caller passes.
            archivesHasAuthTable.Add("District", new object[] { "AA1028" });
            archivesHrefTable.Add("District", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1028");

            // ExpenseItem has only a privilege code, so SetRefWhere falls back to " 1=1 " as its
            // auth part.
            archivesHasAuthTable.Add("ExpenseItem", new object[] { "AA3002" });
            // The sysId parameter of this page differs from the archives above.
            archivesHrefTable.Add("ExpenseItem", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aafi&mId=aa3002");

            //收支项目的权限
            archivesHasAuthTable.Add("Income", new object[] { "AA3001" });
            // Income opens the same card view with the same sysId as ExpenseItem but a different
            // mId and privilege code.
            archivesHrefTable.Add("Income", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aafi&mId=aa3001");

            // InventoryClass has only a privilege code.
            archivesHasAuthTable.Add("InventoryClass", new object[] { "AA1081" });
            // Edit page without query parameters, like the BOM and CostItem entries.
            archivesHrefTable.Add("InventoryClass", "~/BaseInfo/InventoryClassEdit.aspx");
            // RdStyle has only a privilege code; its voucher helpers also switch typing off.
            archivesHasAuthTable.Add("RdStyle", new object[] { "AA1025" });
            archivesHrefTable.Add("RdStyle", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa1025");

            // SettleStyle has only a privilege code; its helpers switch typing off.
            archivesHasAuthTable.Add("SettleStyle", new object[] { "AA3004" });
            archivesHrefTable.Add("SettleStyle", "~/BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=aa&mId=aa3004");

            // Unit has only a privilege code; the grid Unit helpers force adding off afterwards.
            archivesHasAuthTable.Add("Unit", new object[] { "AA1021" });
            // Unit and UnitGroup share one page and mId and differ only in the cId parameter.
            archivesHrefTable.Add("Unit", "~/BAPView/BaseInfoCard.aspx?cId=aa1021single_card&sysId=aa&mId=aa1021");
            // UnitGroup has no entry in archivesHasAuthTable, so the cores accept it, give it an
            // empty auth string, and on the non-overlay path always enable adding for it.
            archivesHrefTable.Add("UnitGroup", "~/BAPView/BaseInfoCard.aspx?cId=aa1021muti_card&sysId=aa&mId=aa1021");

            // PartnerClass is set up only through SetPartnerClassRef, which always passes overlay
            // false.
            archivesHasAuthTable.Add("PartnerClass", new object[] { "AA1080" });
            archivesHrefTable.Add("PartnerClass", "~/BaseInfo/PartnerClassEdit.aspx");

            // Project carries a family name, so project reference controls get a row filter from
            // GetAuthString.
            archivesHasAuthTable.Add("Project", new object[] { "AA1027", AuthArchivesEnum.ProjectID });
            // The Project add page is the user-defined article page, parameterised by DTO name,
            // rather than the base info card.
            archivesHrefTable.Add("Project", "~/CommonPage/UserDefineArticle/UserDefineArticle.aspx?articleName=ProjectDTO");
        }

        /// <summary>
        /// 获取权限Where,格式为:DtoName.PropertyName in ('',...)familyName代表档案的类型,如客户(Customer)
        /// </summary>
        /// <param name="archives"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public static string GetAuthString(string archives)
        {
            // Looks the archive up by exact, case-sensitive name; an unknown name falls through to
            // the empty result, while a null name makes ContainsKey throw ArgumentNullException.
            if (RefSetHelper.archivesHasAuthTable.ContainsKey(archives))
            {
                // Only entries that carry a family name in element 1 produce a filter; for example
                // "BOM" has one element and yields an empty string.
                if (archivesHasAuthTable[archives].Length >= 2)
                {
                    // The family name is element 1 read as a string; it is handed unchanged to the
                    // privilege manager.
                    string familyName = archivesHasAuthTable[archives][1] as string;
                    // A new PrivilegeManager is built on every call from the element 0 code;
                    // nothing is cached between calls.
                    PrivilegeManager authService = new PrivilegeManager(archivesHasAuthTable[archives][0] as string); ;
                    // The returned condition becomes the prefix of DropDownWhere in SetArchivesRef
                    // and the part right after the colon of RefWhere in SetRefWhere.
                    return authService.GetAuthString(familyName);
                }
            }
            // An empty string rather than null is returned so callers can Trim the result and test
            // its length without a null check.
            return "";
        }

        /// <summary>
        /// Exposed to browser script through AjaxPro; reports whether the current user may see one
        /// specific record.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public static bool IsHaveAuth(string dtoName,string dtoID)
        {
            // Resolves the row-authorization service afresh on every call.
            var holdRowAuthService = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService>();
            // Asks whether the logged-in user, taken from TPContext.Current, holds row access to
            // the record identified by dtoName and dtoID; the service's answer is returned
            // unchanged.
            return holdRowAuthService.IsHasRowObjectAuth(TPContext.Current.User.UserID, dtoName, dtoID);
        }

        #endregion
        #region 银行函数

        /// <summary>
        /// 设置银行账号的下拉和放大镜范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboBox SetBankAccountRef(WebVoucher v, string bankAccountName, string dropDownWhere, bool overlay)
        {
            // Delegates to the voucher SetArchivesRef core, which finds the control by
            // bankAccountName and returns null if the voucher has none; with overlay true
            // dropDownWhere replaces DropDownWhere verbatim, otherwise it is appended after the
            // user's BankAccount auth filter.
            return SetArchivesRef(v, "BankAccount", dropDownWhere, bankAccountName, overlay);
        }

        /// <summary>
        /// 设置银行账号的下拉和放大镜范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboBox SetBankAccountRef(WebVoucher v, string bankAccountName, string dropDownWhere)
        {
            // Same path with overlay fixed to false, so the auth filter always stays in front of
            // dropDownWhere and the add button follows the user's privilege.
            return SetArchivesRef(v, "BankAccount", dropDownWhere, bankAccountName, false);
        }

        /// <summary>
        /// 设置银行账号的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        /// <param name="SolidifyWhere">固实范围</param>
        public static RefComboBox SetBankAccountSolidifyRef(WebVoucher v, string bankAccountName, string SolidifyWhere)
        {
            // Stores SolidifyWhere in the control's SolidifyRefWhere attribute without touching
            // DropDownWhere or RefWhere; returns null when the voucher has no such RefComboBox.
            return SetSolidifyRef(v, "BankAccount", bankAccountName, SolidifyWhere);
        }

        /// <summary>
        /// 获取银行账号的固实范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        public static string GetBankAccountSolidifyRef(TongGrid grid, string bankAccountName)
        {
            // Reads the range back from the grid attribute named "Solidify_" plus bankAccountName,
            // which the grid SetBankAccountSolidifyRef wrote.
            return GetSolidifyRef(grid, "BankAccount", bankAccountName);
        }

        /// <summary>
        /// 设置银行账号的固实范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetBankAccountSolidifyRef(TongGrid grid, string bankAccountName, string SolidifyWhere)
        {
            // Grid ranges are kept on the grid, not on the column, under a key that includes the
            // column name, so two bank account columns keep separate ranges.
            return SetSolidifyRef(grid, "BankAccount", bankAccountName, SolidifyWhere);
        }

        /// <summary>
        /// 获取银行账户的固实范围
        /// </summary>
        /// <param name="v"></param>
        /// <param name="bankAccountName"></param>
        public static string GetBankAccountSolidifyRef(WebVoucher v, string bankAccountName)
        {
            // Returns the SolidifyRefWhere attribute of the voucher control, or null when the
            // control is missing or no range was stored.
            return GetSolidifyRef(v, "BankAccount", bankAccountName);
        }
        /// <summary>
        /// 设置银行账号参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboBox SetBankAccountRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // The field name defaults to "BankAccount"; the call goes through the four-argument
            // overload and so reaches the same core.
            return SetBankAccountRef(v, "BankAccount", dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置银行账号参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetBankAccountRef(WebVoucher v, string dropDownWhere)
        {
            // Both defaults applied: field "BankAccount" and overlay false, giving the auth filter
            // followed by dropDownWhere.
            return SetBankAccountRef(v, "BankAccount", dropDownWhere, false);
        }
        /// <summary>
        /// 设置银行账号下拉和放大镜范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboColumn SetBankAccountRef(TongGrid grid, string bankAccountName, string dropDownWhere, bool overlay)
        {
            // Grid counterpart: the column is found with ColumnFromName and the auth string is
            // stored on the grid under "AuthString_" plus the column name instead of on a control.
            return SetArchivesRef(grid, "BankAccount", dropDownWhere, bankAccountName, overlay);
        }

        /// <summary>
        /// 设置银行账号参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="bankAccountName">银行账号字段名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetBankAccountRef(TongGrid grid, string bankAccountName, string dropDownWhere)
        {
            // Grid path with overlay false, so the column's DropDownWhere becomes the auth filter,
            // then " and " and dropDownWhere when both are non-blank.
            return SetArchivesRef(grid, "BankAccount", dropDownWhere, bankAccountName, false);
        }
        /// <summary>
        /// 设置银行账号参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboColumn SetBankAccountRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Uses "BankAccount" as the column name; a grid whose bank column is named differently
            // gets null back.
            return SetBankAccountRef(grid, "BankAccount", dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置银行账号下拉和放大镜范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboColumn SetBankAccountRef(TongGrid grid, string dropDownWhere)
        {
            // Column name "BankAccount" and overlay false are both defaulted.
            return SetBankAccountRef(grid, "BankAccount", dropDownWhere, false);
        }
        #endregion
        #region BOM函数
        /// <summary>
        /// set BOM Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="BOMName">BOM reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetBOMSolidifyRef(WebVoucher v, string BOMName, string SolidifyWhere)
        {
            // Saves the BOM range in the control's SolidifyRefWhere attribute; the core checks
            // that "BOM" is a known archive only after the control has been found.
            return SetSolidifyRef(v, "BOM", BOMName, SolidifyWhere);
        }

        /// <summary>
        /// 获取BOM的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="BOMName"></param>
        /// <returns></returns>
        public static string GetBOMSolidifyRef(TongGrid grid, string BOMName)
        {
            // Returns the "Solidify_" attribute stored on the grid for this column, or null if the
            // column does not exist.
            return GetSolidifyRef(grid, "BOM", BOMName);
        }

        /// <summary>
        /// 设置BOM的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="BOMName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetBOMSolidifyRef(TongGrid grid, string BOMName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for BOMName; the column is looked up only to
            // confirm that it exists.
            return SetSolidifyRef(grid, "BOM", BOMName, SolidifyWhere);
        }
        /// <summary>
        /// 获取BOM的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="BOMName">BOM reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetBOMSolidifyRef(WebVoucher v, string BOMName)
        {
            // Null comes back both when the control is missing and when no range was ever stored
            // on it.
            return GetSolidifyRef(v, "BOM", BOMName);
        }

        /// <summary>
        /// set BOM reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="BOMName">BOM参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false </param>
        public static RefComboBox SetBOMRef(WebVoucher v, string BOMName, string dropDownWhere, bool overlay)
        {
            // BOM has a one-element auth entry, so the auth filter is empty and with overlay false
            // DropDownWhere ends up equal to dropDownWhere; the add button still depends on the
            // BOM privilege code.
            return SetArchivesRef(v, "BOM", dropDownWhere, BOMName, overlay);
        }

        /// <summary>
        /// Overlay false; the result is the box configured by the core, or null when the voucher
        /// has no control of that name.
        /// </summary>
        public static RefComboBox SetBOMRef(WebVoucher v, string BOMName, string dropDownWhere)
        {
            // The argument order passed to the core is archive, filter, then field name.
            return SetArchivesRef(v, "BOM", dropDownWhere, BOMName, false);
        }
        /// <summary>
        /// Assumes the voucher field is named "BOM".
        /// </summary>
        public static RefComboBox SetBOMRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            return SetBOMRef(v, "BOM", dropDownWhere, overlay);
        }

        /// <summary>
        /// Field "BOM" and overlay false.
        /// </summary>
        public static RefComboBox SetBOMRef(WebVoucher v, string dropDownWhere)
        {
            return SetBOMRef(v, "BOM", dropDownWhere, false);
        }

        /// <summary>
        /// Grid core for BOM: sets the add page, stores the empty auth string on the grid and hides
        /// the continuous-select button.
        /// </summary>
        public static RefComboColumn SetBOMRef(TongGrid grid, string BOMName, string dropDownWhere, bool overlay)
        {
            // Grid path with the caller's overlay choice.
            return SetArchivesRef(grid, "BOM", dropDownWhere, BOMName, overlay);
        }
        /// <summary>
        /// Grid path with overlay false.
        /// </summary>
        public static RefComboColumn SetBOMRef(TongGrid grid, string BOMName, string dropDownWhere)
        {
            // Overlay false, so the privilege check decides AllowAdd on the column.
            return SetArchivesRef(grid, "BOM", dropDownWhere, BOMName, false);
        }

        /// <summary>
        /// Column name defaults to "BOM".
        /// </summary>
        public static RefComboColumn SetBOMRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Goes through the four-argument grid overload, so the result is identical to calling
            // it with "BOM".
            return SetBOMRef(grid, "BOM", dropDownWhere, overlay);
        }

        /// <summary>
        /// Column "BOM" and overlay false.
        /// </summary>
        public static RefComboColumn SetBOMRef(TongGrid grid, string dropDownWhere)
        {
            // Both defaults filled in before reaching the grid core.
            return SetBOMRef(grid, "BOM", dropDownWhere, false);
        }

        #endregion
        #region 业务类型函数
        /// <summary>
        /// 设置业务类型的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="BusiTypeName">业务类型字段名称</param>
        /// <param name="SolidifyWhere">固实范围</param>
        public static RefComboBox SetBusiTypeSolidifyRef(WebVoucher v, string BusiTypeName, string SolidifyWhere)
        {
            // Stores the business-type range on the voucher control; buttons and filters are left
            // as they are.
            return SetSolidifyRef(v, "BusiType", BusiTypeName, SolidifyWhere);
        }

        /// <summary>
        /// 获取业务类型的固实范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="BusiTypeName">业务类型字段名称</param>
        public static string GetBusiTypeSolidifyRef(TongGrid grid, string BusiTypeName)
        {
            // Reads the business-type range kept on the grid for this column name.
            return GetSolidifyRef(grid, "BusiType", BusiTypeName);
        }

        /// <summary>
        /// 设置业务类型的固实范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="BusiTypeName">业务类型字段名称</param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetBusiTypeSolidifyRef(TongGrid grid, string BusiTypeName, string SolidifyWhere)
        {
            // Writes the range under "Solidify_" plus BusiTypeName on the grid.
            return SetSolidifyRef(grid, "BusiType", BusiTypeName, SolidifyWhere);
        }

        /// <summary>
        /// 获取业务类型的固实范围
        /// </summary>
        /// <param name="v"></param>
        /// <param name="BusiTypeName"></param>
        public static string GetBusiTypeSolidifyRef(WebVoucher v, string BusiTypeName)
        {
            // Reads the SolidifyRefWhere attribute of the business-type control, or null.
            return GetSolidifyRef(v, "BusiType", BusiTypeName);
        }

        /// <summary>
        /// 设置业务类型参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="busiTypeName">业务类型字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboBox SetBusiTypeRef(WebVoucher v, string busiTypeName, string dropDownWhere, bool overlay)
        {
            // SetArchivesRef returns null when the voucher has no such control.
            RefComboBox refBox = SetArchivesRef(v, "BusiType", dropDownWhere, busiTypeName, overlay);
            if (refBox == null)
            {
                return null;
            }
            // Runs after the core on purpose: SetArchivesRef may have turned AllowAdd on from the
            // privilege check, and this line forces it off so business types cannot be added from
            // the voucher; editing is switched off through the EditControl cast on the next line.
            refBox.AllowAdd = false;
            ((EditControl)refBox).AllowEdit = false;
            // The same control instance that the core configured is returned.
            return refBox;
        }

        /// <summary>
        /// 设置业务类型参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="busiTypeName">业务类型字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboBox SetBusiTypeRef(WebVoucher v, string busiTypeName, string dropDownWhere)
        {
            // Same steps as the overload above with overlay false; adding and editing are switched
            // off afterwards.
            RefComboBox refBox = SetArchivesRef(v, "BusiType", dropDownWhere, busiTypeName, false);
            refBox.AllowAdd = false;
            ((EditControl)refBox).AllowEdit = false;
            // Callers receive the box with both add and edit disabled.
            return refBox;
        }
        /// <summary>
        /// 设置业务类型下拉和放大镜范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboBox SetBusiTypeRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Defaults the field name to "BusiType" and keeps the add and edit lock by routing
            // through the four-argument overload.
            return SetBusiTypeRef(v, "BusiType", dropDownWhere, overlay);
        }

        /// <summary>
        /// 设置业务类型下拉和放大镜范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboBox SetBusiTypeRef(WebVoucher v, string dropDownWhere)
        {
            // Field "BusiType" and overlay false, still through the locking overload.
            return SetBusiTypeRef(v, "BusiType", dropDownWhere, false);
        }

        /// <summary>
        /// 设置业务类型参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="busiTypeName">业务类型字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboColumn SetBusiTypeRef(TongGrid grid, string busiTypeName, string dropDownWhere, bool overlay)
        {
            // Grid version: the core configures the column, then adding and editing are forced off
            // on it when the column exists.
            RefComboColumn refBox = SetArchivesRef(grid, "BusiType", dropDownWhere, busiTypeName, overlay);
            // A missing column skips the lock and returns null.
            if (refBox != null)
            {
                // Overrides the AllowAdd value the grid core derived from the privilege code.
                refBox.AllowAdd = false;
                refBox.AllowEdit = false;
            }
            // Returns the column or null.
            return refBox;
        }
        /// <summary>
        /// 设置业务类型参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="busiTypeName">业务类型字段名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboColumn SetBusiTypeRef(TongGrid grid, string busiTypeName, string dropDownWhere)
        {
            // Grid, overlay false, with the same add and edit lock.
            RefComboColumn refBox = SetArchivesRef(grid, "BusiType", dropDownWhere, busiTypeName, false);
            if (refBox != null)
            {
                refBox.AllowAdd = false;
                refBox.AllowEdit = false;
            }
            // Returns the locked column, or null if the grid has no such column.
            return refBox;
        }
        /// <summary>
        /// 设置业务类型下拉和放大镜范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false システム返回设置后的字符串</param>
        public static RefComboColumn SetBusiTypeRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "BusiType"; the lock is applied by the called overload.
            return SetBusiTypeRef(grid, "BusiType", dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置业务类型下拉和放大镜范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboColumn SetBusiTypeRef(TongGrid grid, string dropDownWhere)
        {
            // Column "BusiType", overlay false, lock applied.
            return SetBusiTypeRef(grid, "BusiType", dropDownWhere, false);
        }

        #endregion
        #region 费用项目单据函数
        /// <summary>
        /// set CostItem Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="CostItemName">费用项目(CostItem) reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetCostItemSolidifyRef(WebVoucher v, string CostItemName, string SolidifyWhere)
        {
            // Saves the cost item range on the voucher control's SolidifyRefWhere attribute.
            return SetSolidifyRef(v, "CostItem", CostItemName, SolidifyWhere);
        }
        /// <summary>
        /// 获取费用项目的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="CostItemName"></param>
        /// <returns></returns>
        public static string GetCostItemSolidifyRef(TongGrid grid, string CostItemName)
        {
            // Reads the cost item range kept on the grid.
            return GetSolidifyRef(grid, "CostItem", CostItemName);
        }

        /// <summary>
        /// 设置费用项目的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="CostItemName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetCostItemSolidifyRef(TongGrid grid, string CostItemName, string SolidifyWhere)
        {
            // Writes the cost item range to the grid attribute for CostItemName.
            return SetSolidifyRef(grid, "CostItem", CostItemName, SolidifyWhere);
        }
        /// <summary>
        /// 获取费用项目的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="CostItemName">费用项目reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetCostItemSolidifyRef(WebVoucher v, string CostItemName)
        {
            // Reads the voucher control's SolidifyRefWhere attribute, or null when the control is
            // missing.
            return GetSolidifyRef(v, "CostItem", CostItemName);
        }

        /// <summary>
        /// set costItem reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="costItemName">费用项目参照控件名称 </param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false </param>
        public static RefComboBox SetCostItemRef(WebVoucher v, string costItemName, string dropDownWhere, bool overlay)
        {
            // CostItem has a one-element auth entry, so only its privilege code has an effect: it
            // decides AllowAdd, and with overlay false DropDownWhere is dropDownWhere alone.
            return SetArchivesRef(v, "CostItem", dropDownWhere, costItemName, overlay);
        }

        /// <summary>
        /// Overlay false variant without further adjustments.
        /// </summary>
        public static RefComboBox SetCostItemRef(WebVoucher v, string costItemName, string dropDownWhere)
        {
            // No flags beyond those set by the core are touched.
            return SetArchivesRef(v, "CostItem", dropDownWhere, costItemName, false);
        }
        /// <summary>
        /// Field name defaults to "CostItem".
        /// </summary>
        public static RefComboBox SetCostItemRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Routes through the four-argument overload with the default name.
            return SetCostItemRef(v, "CostItem", dropDownWhere, overlay);
        }

        /// <summary>
        /// Field "CostItem" and overlay false.
        /// </summary>
        public static RefComboBox SetCostItemRef(WebVoucher v, string dropDownWhere)
        {
            return SetCostItemRef(v, "CostItem", dropDownWhere, false);
        }

        /// <summary>
        /// Grid counterpart using the column named costItemName.
        /// </summary>
        public static RefComboColumn SetCostItemRef(TongGrid grid, string costItemName, string dropDownWhere, bool overlay)
        {
            // The grid core also hides the continuous-select button.
            return SetArchivesRef(grid, "CostItem", dropDownWhere, costItemName, overlay);
        }
        /// <summary>
        /// Grid, overlay false.
        /// </summary>
        public static RefComboColumn SetCostItemRef(TongGrid grid, string costItemName, string dropDownWhere)
        {
            return SetArchivesRef(grid, "CostItem", dropDownWhere, costItemName, false);
        }

        /// <summary>
        /// Column name defaults to "CostItem".
        /// </summary>
        public static RefComboColumn SetCostItemRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            return SetCostItemRef(grid, "CostItem", dropDownWhere, overlay);
        }

        /// <summary>
        /// Column "CostItem" and overlay false.
        /// </summary>
        public static RefComboColumn SetCostItemRef(TongGrid grid, string dropDownWhere)
        {
            return SetCostItemRef(grid, "CostItem", dropDownWhere, false);
        }
        #endregion
        #region 币种单据函数
        /// <summary>
        /// set Currency Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="CurrencyName">Currency reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetCurrencySolidifyRef(WebVoucher v, string CurrencyName, string SolidifyWhere)
        {
            // SetSolidifyRef already returns a RefComboBox, so the cast leaves the value
            // unchanged; null still means the control was not found.
            RefComboBox refcb = SetSolidifyRef(v, "Currency", CurrencyName, SolidifyWhere) as RefComboBox;
            // When the system has no multi-currency option the drop-down is limited to the native
            // currency; the stored solidify range itself is not changed.
            if (refcb != null && !GetSystemOption.HasMultiCurrency())
            {
                // Null and whitespace-only filters are replaced outright, so no leading " and " is
                // produced.
                if (refcb.DropDownWhere == null || refcb.DropDownWhere.Trim() == "")
                {
                    // Example: an empty DropDownWhere becomes "IsNative=1".
                    refcb.DropDownWhere = "IsNative=1";
                }
                else
                {
                    // Example: "Code='01'" becomes "Code='01' and IsNative=1".
                    refcb.DropDownWhere += " and IsNative=1";
                }
            }

            // Returns the control, or null when the voucher has no such control.
            return refcb;
        }
        /// <summary>
        /// 获取币种的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="CurrencyName"></param>
        /// <returns></returns>
        public static string GetCurrencySolidifyRef(TongGrid grid, string CurrencyName)
        {
            // Reads the currency range kept on the grid for this column.
            return GetSolidifyRef(grid, "Currency", CurrencyName);
        }

        /// <summary>
        /// 设置币种的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="CurrencyName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetCurrencySolidifyRef(TongGrid grid, string CurrencyName, string SolidifyWhere)
        {
            // The grid range is stored first; the IsNative restriction below then applies to the
            // column's own DropDownWhere.
            RefComboColumn rcc = SetSolidifyRef(grid, "Currency", CurrencyName, SolidifyWhere);

            // HasMultiCurrency is consulted on each call, so the restriction follows the current
            // system option.
            if (rcc != null && !GetSystemOption.HasMultiCurrency())
            {
                // A null or blank column filter is replaced rather than joined.
                if (rcc.DropDownWhere == null || rcc.DropDownWhere.Trim() == "")
                {
                    // Example: an empty filter becomes "IsNative=1".
                    rcc.DropDownWhere = "IsNative=1";
                }
                else
                {
                    // Example: "Code='01'" becomes "Code='01' and IsNative=1".
                    rcc.DropDownWhere += " and IsNative=1";
                }
            }

            // Returns the column or null.
            return rcc;
        }
        /// <summary>
        /// 获取币种的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="CurrencyName">币种 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetCurrencySolidifyRef(WebVoucher v, string CurrencyName)
        {
            // Reads the currency control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Currency", CurrencyName);
        }

        /// <summary>
        /// set currency reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="currencyName">币种参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);false </param>
        public static RefComboBox SetCurrencyRef(WebVoucher v, string currencyName, string dropDownWhere, bool overlay)
        {
            // After the core has set the auth-prefixed or overlaid DropDownWhere, this overload
            // adds the native-currency restriction and switches input off.
            RefComboBox refCombo = SetArchivesRef(v, "Currency", dropDownWhere, currencyName, overlay) as RefComboBox;
            if (refCombo == null)
            {
                return null;
            }
            // The restriction is added only while the system option reports a single currency.
            if (!GetSystemOption.HasMultiCurrency())
            {
                 // DropDownWhere must be non-null at this point because it is trimmed; on the
                 // non-overlay path the core always sets it to the auth string joined with
                 // dropDownWhere, and on the overlay path it is the caller's dropDownWhere.
                 if (refCombo.DropDownWhere.Trim() == "")
                {
                    // Example: an empty filter becomes "IsNative=1".
                    refCombo.DropDownWhere = "IsNative=1";
                }
                else
                {
                    // Appended with " and " so an existing filter stays in force alongside the
                    // native-currency test.
                    refCombo.DropDownWhere += " and IsNative=1";
                }

            }
            // Input is switched off on every successful call, whatever overlay and the currency
            // option are.
            refCombo.AllowInput = false;
            // Returns the configured control.
            return refCombo;
        }

        /// <summary>
        /// Overlay false variant with the same currency rules.
        /// </summary>
        public static RefComboBox SetCurrencyRef(WebVoucher v, string currencyName, string dropDownWhere)
        {
            // Same as the four-argument overload with overlay false: auth filter, then the
            // native-currency restriction when applicable, then input off.
            RefComboBox refCombo = SetArchivesRef(v, "Currency", dropDownWhere, currencyName, false) as RefComboBox;
            if (refCombo == null)
            {
                return null;
            }
            // Same single-currency test as above.
            if (!GetSystemOption.HasMultiCurrency())
            {
                // DropDownWhere here is the concatenation built by the core, so it is never null
                // on this path.
                if (refCombo.DropDownWhere.Trim() == "")
                {
                    refCombo.DropDownWhere = "IsNative=1";
                }
                else
                {
                    // Keeps the core's filter and adds the native-currency condition after it.
                    refCombo.DropDownWhere += " and IsNative=1";
                }
            }
            // Input is disabled for every configured currency control.
            refCombo.AllowInput = false;
            return refCombo;
        }
        /// <summary>
        /// Field name defaults to "Currency".
        /// </summary>
        public static RefComboBox SetCurrencyRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Routes through the overload that applies the currency rules.
            return SetCurrencyRef(v, "Currency", dropDownWhere, overlay);
        }

        /// <summary>
        /// Field "Currency" and overlay false.
        /// </summary>
        public static RefComboBox SetCurrencyRef(WebVoucher v, string dropDownWhere)
        {
            // Both defaults filled in; currency rules still apply.
            return SetCurrencyRef(v, "Currency", dropDownWhere, false);
        }
        /// <summary>
        /// 设置单据 单据分录 中的币种参照控件
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="currencyName"></param>
        /// <param name="dropDownWhere"></param>
        /// <param name="overlay"></param>
        /// <returns></returns>
        public static RefComboColumn SetCurrencyRef(TongGrid grid, string currencyName, string dropDownWhere, bool overlay)
        {
            // Grid version of the currency rules; everything after the core is skipped when the
            // column is missing.
            RefComboColumn rcc = SetArchivesRef(grid, "Currency", dropDownWhere, currencyName, overlay);

            // Only an existing column is adjusted.
            if (rcc != null)
            {
                // Single-currency systems restrict the column's drop-down to the native currency.
                if (!GetSystemOption.HasMultiCurrency())
                {
                    // An empty filter is replaced rather than joined.
                    if (rcc.DropDownWhere.Trim() == "")
                    {
                        rcc.DropDownWhere = "IsNative=1";
                    }
                    else
                    {
                        // A non-empty filter gets " and IsNative=1" appended.
                        rcc.DropDownWhere += " and IsNative=1";
                    }
                }
                // Input is switched off for the column whenever it exists.
                rcc.AllowInput = false;
            }
            // Returns the column or null.
            return rcc;
        }

        /// <summary>
        /// 设置单据 单据分录 中的币种参照控件
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="currencyName"></param>
        /// <param name="dropDownWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetCurrencyRef(TongGrid grid, string currencyName, string dropDownWhere)
        {
            // Grid, overlay false, with the same currency rules.
            RefComboColumn rcc = SetArchivesRef(grid, "Currency", dropDownWhere, currencyName, false);

            // Skips all adjustments for a missing column.
            if (rcc != null)
            {
                // The multi-currency option decides whether the native restriction is added.
                if (!GetSystemOption.HasMultiCurrency())
                {
                    if (rcc.DropDownWhere.Trim() == "")
                    {
                        // Example: "" becomes "IsNative=1".
                        rcc.DropDownWhere = "IsNative=1";
                    }
                    else
                    {
                        // Example: "Code='01'" becomes "Code='01' and IsNative=1".
                        rcc.DropDownWhere += " and IsNative=1";
                    }
                }
                // Input off for the column.
                rcc.AllowInput = false;
            }
            // Returns the column or null.
            return rcc;
        }

        /// <summary>
        /// Column name defaults to "Currency".
        /// </summary>
        public static RefComboColumn SetCurrencyRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Routes through the four-argument grid overload so the currency rules apply.
            return SetCurrencyRef(grid, "Currency", dropDownWhere, overlay);
        }

        /// <summary>
        /// Column "Currency" and overlay false.
        /// </summary>
        public static RefComboColumn SetCurrencyRef(TongGrid grid, string dropDownWhere)
        {
            return SetCurrencyRef(grid, "Currency", dropDownWhere, false);
        }
        #endregion
        #region 部门单据函数
        /// <summary>
        /// set department Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="DepartmentName">Department reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetDepartmentSolidifyRef(WebVoucher v, string DepartmentName, string SolidifyWhere)
        {
            // Saves the department range on the voucher control.
            return SetSolidifyRef(v, "Department", DepartmentName, SolidifyWhere);
        }
        /// <summary>
        /// 获取部门的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="DepartmentName"></param>
        /// <returns></returns>
        public static string GetDepartmentSolidifyRef(TongGrid grid, string DepartmentName)
        {
            // Reads the department range stored on the grid.
            return GetSolidifyRef(grid, "Department", DepartmentName);
        }

        /// <summary>
        /// 设置部门的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="DepartmentName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetDepartmentSolidifyRef(TongGrid grid, string DepartmentName, string SolidifyWhere)
        {
            // Writes the department range to the grid attribute for DepartmentName.
            return SetSolidifyRef(grid, "Department", DepartmentName, SolidifyWhere);
        }
        /// <summary>
        /// 获取部门的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="DepartmentName">部门 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetDepartmentSolidifyRef(WebVoucher v, string DepartmentName)
        {
            // Reads the department control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Department", DepartmentName);
        }

        /// <summary>
        /// set department reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="departmentName">部门参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetDepartmentRef(WebVoucher v, string departmentName, string dropDownWhere, bool overlay)
        {
            // Department has a family name, so with overlay false the drop-down is prefixed with
            // the user's department auth filter; with overlay true the caller's dropDownWhere
            // alone is used.
            return SetArchivesRef(v, "Department", dropDownWhere, departmentName, overlay);
        }

        /// <summary>
        /// 设置参照条件和下拉范围,如果overlay为true,那么参照范围同下拉范围相同
        /// </summary>
        /// <param name="v">单据控件</param>
        /// <param name="departmentName">部门参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        /// <returns></returns>
        public static RefComboBox SetDepartmentRef(WebVoucher v, string departmentName, string refWhere, string dropDownWhere, bool overlay)
        {
            // First configures the drop-down through the core, then the magnifier filter RefWhere
            // from refWhere.
            RefComboBox refcb = SetArchivesRef(v, "Department", dropDownWhere, departmentName, overlay);
            // A missing control skips the RefWhere step and returns null.
            if (refcb != null)
            {
                // With overlay the caller's refWhere is taken as is and only gets a leading colon
                // if it has none, e.g. "Code like '01%'" becomes ":Code like '01%'".
                if (overlay)
                {
                    refcb.RefWhere = TestRefWhere(refWhere);
                }
                else
                {
                    // Without overlay the auth filter is inserted after the colon; SetRefWhere
                    // changes refcb in place, so its return value is not needed here.
                    SetRefWhere(refcb, "Department", departmentName, refWhere);
                }
            }
            // Returns the control or null.
            return refcb;
        }

        /// <summary>
        /// 按下拉范围设置参照控件
        /// </summary>
        /// <param name="v">单据控件</param>
        /// <param name="departmentName">部门参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围 </param>
        public static RefComboBox SetDepartmentRef(WebVoucher v, string departmentName, string dropDownWhere)
        {
            // Overlay false; only the drop-down is configured, RefWhere is left as it was.
            return SetArchivesRef(v, "Department", dropDownWhere, departmentName, false);
        }

        /// <summary>
        /// 按下拉范围和参照范围设置参照控件
        /// </summary>
        /// <param name="v">单据控件</param>
        /// <param name="departmentName">部门参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围 </param>
        public static RefComboBox SetDepartmentRef(WebVoucher v, string departmentName, string refWhere, string dropDownWhere)
        {
            // Overlay false, so both the drop-down and the magnifier filters carry the department
            // auth condition.
            return SetDepartmentRef(v, departmentName, refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置部门下拉和放大镜范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetDepartmentRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "Department".
            return SetDepartmentRef(v, "Department", dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置部门下拉和放大镜范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboBox SetDepartmentRef(WebVoucher v, string dropDownWhere)
        {
            // Field "Department" and overlay false.
            return SetDepartmentRef(v, "Department", dropDownWhere, false);
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// 上下文菜单 添加 单据分录 使用
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="departmentName">参照控件的名字（数据库字段名）</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetDepartmentRef(TongGrid grid, string departmentName, string dropDownWhere, bool overlay)
        {
           // Grid column version; returns null when the grid has no column named departmentName.
           return SetArchivesRef(grid, "Department", dropDownWhere, departmentName, overlay);
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="departmentName">参照控件的名字（数据库字段名）</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboColumn SetDepartmentRef(TongGrid grid, string departmentName, string dropDownWhere)
        {
            // Grid, overlay false: the column filter becomes the auth condition joined with
            // dropDownWhere.
            return SetArchivesRef(grid, "Department", dropDownWhere, departmentName, false);
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetDepartmentRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "Department".
            return SetDepartmentRef(grid, "Department", dropDownWhere, overlay);
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboColumn SetDepartmentRef(TongGrid grid, string dropDownWhere)
        {
            // Column "Department" and overlay false.
            return SetDepartmentRef(grid, "Department", dropDownWhere, false);
        }
        #endregion
        #region 供应商分类单据函数
        /// <summary>
        /// 设置供应商分类下拉和放大镜范围
        /// 此方法用于单据分录
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboBox SetPartnerClassRef(WebVoucher v, string dropDownWhere)
        {
            // The argument order here is (voucher, filter, name), the reverse of the other archive
            // helpers; the field name defaults to "PartnerClass".
            return SetPartnerClassRef(v, dropDownWhere, "PartnerClass");
        }

        /// <summary>
        /// 设置供应商分类下拉和放大镜范围
        /// 此方法用于单据主表
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="PartnerClassName">供应商分类控件的字段名
        /// </param>
        public static RefComboBox SetPartnerClassRef(WebVoucher v, string dropDownWhere, string PartnerClassName)
        {
            // Always overlay false: DropDownWhere is dropDownWhere alone because PartnerClass has
            // no family name, while adding depends on its privilege code.
            return SetArchivesRef(v, "PartnerClass", dropDownWhere, PartnerClassName, false);
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        public static RefComboColumn SetPartnerClassRef(TongGrid grid, string dropDownWhere)
        {
            // Grid version with the column name defaulted to "PartnerClass".
            return SetPartnerClassRef(grid, dropDownWhere, "PartnerClass");
        }
        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="PartnerClassName">供应商分类控件的字段名</param>
        public static RefComboColumn SetPartnerClassRef(TongGrid grid, string dropDownWhere, string PartnerClassName)
        {
            // Grid core with overlay false.
            return SetArchivesRef(grid, "PartnerClass", dropDownWhere, PartnerClassName, false);
        }
        #endregion
        #region 收货区域单据函数
        /// <summary>
        /// set District Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="DistrictName">District reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetDistrictSolidifyRef(WebVoucher v, string DistrictName, string SolidifyWhere)
        {
            // Saves the district range on the voucher control.
            return SetSolidifyRef(v, "District", DistrictName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收货区域的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="DistrictName"></param>
        /// <returns></returns>
        public static string GetDistrictSolidifyRef(TongGrid grid, string DistrictName)
        {
            // Reads the district range stored on the grid.
            return GetSolidifyRef(grid, "District", DistrictName);
        }

        /// <summary>
        /// 设置收货区域的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="DistrictName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetDistrictSolidifyRef(TongGrid grid, string DistrictName, string SolidifyWhere)
        {
            // Writes the district range to the grid attribute for DistrictName.
            return SetSolidifyRef(grid, "District", DistrictName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收货区域的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="DistrictName">收货区域 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetDistrictSolidifyRef(WebVoucher v, string DistrictName)
        {
            // Reads the district control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "District", DistrictName);
        }

        /// <summary>
        /// set district reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="districtName">收货区域参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetDistrictRef(WebVoucher v, string districtName, string dropDownWhere, bool overlay)
        {
            // District has a one-element auth entry, so non-overlay calls leave the drop-down
            // equal to dropDownWhere and only the add button depends on privilege.
            return SetArchivesRef(v, "District", dropDownWhere, districtName, overlay);
        }

        /// <summary>
        /// Overlay false variant.
        /// </summary>
        public static RefComboBox SetDistrictRef(WebVoucher v, string districtName, string dropDownWhere)
        {
            // No flags beyond those set by the core are touched.
            return SetArchivesRef(v, "District", dropDownWhere, districtName, false);
        }
        /// <summary>
        /// Field name defaults to "District".
        /// </summary>
        public static RefComboBox SetDistrictRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            return SetDistrictRef(v, "District", dropDownWhere, overlay);
        }

        /// <summary>
        /// Field "District" and overlay false.
        /// </summary>
        public static RefComboBox SetDistrictRef(WebVoucher v, string dropDownWhere)
        {
            return SetDistrictRef(v, "District", dropDownWhere, false);
        }

        /// <summary>
        /// Grid counterpart using the column named districtName.
        /// </summary>
        public static RefComboColumn SetDistrictRef(TongGrid grid, string districtName, string dropDownWhere, bool overlay)
        {
            return SetArchivesRef(grid, "District", dropDownWhere, districtName, overlay);
        }
        /// <summary>
        /// Grid, overlay false.
        /// </summary>
        public static RefComboColumn SetDistrictRef(TongGrid grid, string districtName, string dropDownWhere)
        {
            return SetArchivesRef(grid, "District", dropDownWhere, districtName, false);
        }

        /// <summary>
        /// Column name defaults to "District".
        /// </summary>
        public static RefComboColumn SetDistrictRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            return SetDistrictRef(grid, "District", dropDownWhere, overlay);
        }

        /// <summary>
        /// Column "District" and overlay false.
        /// </summary>
        public static RefComboColumn SetDistrictRef(TongGrid grid, string dropDownWhere)
        {
            return SetDistrictRef(grid, "District", dropDownWhere, false);
        }
        #endregion
        #region 支出项目单据函数
        /// <summary>
        /// set ExpenseItem Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="ExpenseItemName">收支项目 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetExpenseItemSolidifyRef(WebVoucher v, string ExpenseItemName, string SolidifyWhere)
        {
            // Saves the expense item range on the voucher control.
            return SetSolidifyRef(v, "ExpenseItem", ExpenseItemName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收支项目的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="ExpenseItemName"></param>
        /// <returns></returns>
        public static string GetExpenseItemSolidifyRef(TongGrid grid, string ExpenseItemName)
        {
            // Reads the expense item range stored on the grid.
            return GetSolidifyRef(grid, "ExpenseItem", ExpenseItemName);
        }

        /// <summary>
        /// 设置收支项目的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="ExpenseItemName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetExpenseItemSolidifyRef(TongGrid grid, string ExpenseItemName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for ExpenseItemName.
            return SetSolidifyRef(grid, "ExpenseItem", ExpenseItemName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收支项目的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="ExpenseItemName">收支项目 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetExpenseItemSolidifyRef(WebVoucher v, string ExpenseItemName)
        {
            // Reads the expense item control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "ExpenseItem", ExpenseItemName);
        }

        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string epenseItemName, string refWhere, string dropDownWhere, bool overlay)
        {
            // The drop-down filter and add settings come from the core; this method then puts the
            // control into magnifier mode and sets its magnifier filter.
            RefComboBox refBox = SetArchivesRef(v, "ExpenseItem", dropDownWhere, epenseItemName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode: the combo button is hidden and the reference button shown; the
            // drop-down overloads further down flip these two flags back.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere is used as given, with a leading colon added only when it
                // contains no colon at all.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                // Non-overlay: ExpenseItem's auth string is empty, so SetRefWhere stands " 1=1 "
                // in its place; refWhere "Code='1'" becomes ": 1=1  and Code='1'".
                string familyName = "ExpenseItem";
                refBox = SetRefWhere(refBox, familyName, epenseItemName, refWhere);
            }
            

            return refBox;
        }

        /// <summary>
        ///  设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string epenseItemName, string refWhere, string dropDownWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Same as the overload above, plus the magnifier's default search fields.
            RefComboBox refBox = SetArchivesRef(v, "ExpenseItem", dropDownWhere, epenseItemName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode as in the five-argument overload.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // The caller's refWhere, with a leading colon added if it has none.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "ExpenseItem";
                // Merges the auth part into refWhere through SetRefWhere.
                refBox = SetRefWhere(refBox, familyName, epenseItemName, refWhere);
            }


            // Only a value longer than three characters is stored, so null, empty and very short
            // strings leave any existing attribute untouched.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                refBox.Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }

            return refBox;
        }


        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, bool overlay, string epenseItemName, string dropDownWhere)
        {
            // Uses dropDownWhere for both filters, then switches the control back to drop-down
            // mode; the leading bool keeps this signature apart from (voucher, refWhere,
            // dropDownWhere, overlay).
            RefComboBox refBox = SetExpenseItemRef(v, epenseItemName, dropDownWhere, dropDownWhere, overlay);
            if (refBox == null)
            {
                return null;
            }
            // Drop-down mode: combo button shown, reference button hidden, reversing what the
            // called overload set.
            refBox.ShowComboButton = true;
            refBox.ShowRefButton = false;
            return refBox;
        }

        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string epenseItemName, string refWhere, string dropDownWhere)
        {
            // Overlay false, so RefWhere gets the auth part through SetRefWhere and the control
            // stays in magnifier mode.
            return SetExpenseItemRef(v, epenseItemName, refWhere, dropDownWhere, false);
        }


        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetExpenseItemRef(string epenseItemName, string dropDownWhere, WebVoucher v)
        {
            // Putting the voucher last separates this from SetExpenseItemRef(v, refWhere,
            // dropDownWhere), which has the same three types in another order; the result is in
            // drop-down mode with dropDownWhere used for both filters.
            RefComboBox refBox = SetExpenseItemRef(v, epenseItemName, dropDownWhere, dropDownWhere, false);
            if (refBox == null)
            {
                return null;
            }
            // Switched to drop-down mode after the magnifier setup.
            refBox.ShowComboButton = true;
            refBox.ShowRefButton = false;
            return refBox;
        }

        /// <summary>
        /// 设置下拉和参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string refWhere, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "ExpenseItem"; the control stays in magnifier mode.
            return SetExpenseItemRef(v, "ExpenseItem", refWhere, dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置下拉和参照范围 
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field "ExpenseItem", the same text for both filters, then drop-down mode.
            RefComboBox refBox = SetExpenseItemRef(v, "ExpenseItem", dropDownWhere, dropDownWhere, overlay);
            if (refBox == null)
            {
                return null;
            }
            // Overrides the magnifier-mode flags set by the called overload.
            refBox.ShowComboButton = true;
            refBox.ShowRefButton = false;
            return refBox;
        }

        /// <summary>
        /// 设置下拉和参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string refWhere, string dropDownWhere)
        {
            // Field "ExpenseItem", overlay false, magnifier mode kept.
            return SetExpenseItemRef(v, "ExpenseItem", refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置下拉和参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetExpenseItemRef(WebVoucher v, string dropDownWhere)
        {
            // Field "ExpenseItem", overlay false, one filter for both, then drop-down mode.
            RefComboBox refBox = SetExpenseItemRef(v, "ExpenseItem", dropDownWhere, dropDownWhere, false);
            if (refBox == null)
            {
                return null;
            }
            // Combo button back on, reference button off.
            refBox.ShowComboButton = true;
            refBox.ShowRefButton = false;
            return refBox;
        }

        #region 单据分录设置参照控件utility mtd

        /// <summary>
        /// 设置单据 单据分录 中的参照范围  
        /// 上下文菜单 添加 单据分录 使用
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string epenseItemName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Grid column version; grid overloads take dropDownWhere before refWhere, the reverse
            // of the voucher overloads.
            RefComboColumn refBox = SetArchivesRef(grid, "ExpenseItem", dropDownWhere, epenseItemName, overlay);
            if (refBox == null)
            {
                return null;
            }

            // Magnifier mode for the column, reversed by the drop-down overloads further down.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere gets only a leading colon if it lacks one.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "ExpenseItem";
                // Grid SetRefWhere stores the auth string on the grid, merges it into RefWhere and
                // in the two-part case also sets RefBussCode and shows the category tree; the next
                // line marks the editor for multi-select, relying on ControlEditor being a
                // RefComboBox.
                refBox = SetRefWhere(grid, refBox, familyName, epenseItemName, refWhere);
            }

            (refBox.ControlEditor as RefComboBox).Attributes["refMultiMode"] = "true";

            // Returns the column in magnifier mode with multi-select enabled on its editor.
            return refBox;
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string epenseItemName, string dropDownWhere, string refWhere)
        {
            // Overlay false with both filters supplied separately.
            return SetExpenseItemRef(grid, epenseItemName, dropDownWhere, refWhere, false);
        }

        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认字段</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string epenseItemName, string dropDownWhere, string refWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Same as the five-argument grid overload, plus default search fields on the column's
            // editor control.
            RefComboColumn refBox = SetArchivesRef(grid, "ExpenseItem", dropDownWhere, epenseItemName, overlay);
            if (refBox == null)
            {
                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere with a leading colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "ExpenseItem";
                // Non-overlay: auth part merged by the grid SetRefWhere.
                refBox = SetRefWhere(grid, refBox, familyName, epenseItemName, refWhere);
            }


            // Same length rule as the voucher overloads: values of three characters or fewer are
            // ignored.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                (refBox.ControlEditor as RefComboBox).Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields; 
            }
            (refBox.ControlEditor as RefComboBox).Attributes["refMultiMode"] = "true";
            // Returns the column with multi-select set on its editor.
            return refBox;
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string epenseItemName, string dropDownWhere, bool overlay)
        {
            // The overlay argument is forwarded to the five-argument overload.
            RefComboColumn refBox = SetExpenseItemRef(grid, epenseItemName, dropDownWhere, dropDownWhere, overlay);
            // Back to drop-down mode only when the column exists; a missing column returns null.
            if (refBox != null)
            {
                // Reference button hidden and combo button shown, reversing the magnifier setup.
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }

        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="epenseItemName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string epenseItemName, string dropDownWhere)
        {
            // Column name given, overlay false, the same filter for both, then drop-down mode.
            RefComboColumn refBox = SetExpenseItemRef(grid, epenseItemName, dropDownWhere, dropDownWhere, false);
            if (refBox != null)
            {
                // Drop-down flags applied only to an existing column.
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }


        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, bool overlay, string dropDownWhere, string refWhere)
        {
            // The bool in second place separates this signature from the other grid overloads; the
            // column name defaults to "ExpenseItem" and the column stays in magnifier mode.
            return SetExpenseItemRef(grid, "ExpenseItem", dropDownWhere, refWhere, overlay);
        }
        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Here overlay is forwarded, as in the four-argument overload above.
            RefComboColumn refBox = SetExpenseItemRef(grid, "ExpenseItem", dropDownWhere, dropDownWhere, overlay);
            // Drop-down mode applies only when the column was found.
            if (refBox != null)
            {
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }
        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetExpenseItemRef(string dropDownWhere, string refWhere, TongGrid grid)
        {
            // The grid comes last so this (filter, filter, grid) signature does not clash with
            // (grid, name, dropDownWhere); the column must be named "ExpenseItem".
            return SetExpenseItemRef(grid, "ExpenseItem", dropDownWhere, refWhere, false);
        }
        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetExpenseItemRef(TongGrid grid, string dropDownWhere)
        {
            // Column "ExpenseItem", overlay false, one filter for both, then drop-down mode.
            RefComboColumn refBox = SetExpenseItemRef(grid, "ExpenseItem", dropDownWhere, dropDownWhere, false);
            if (refBox != null)
            {
                // Reverses the magnifier flags on the existing column.
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }
        #endregion
        #endregion
        #region 收支项目电凭证函数
        /// <summary>
        /// set Income Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="IncomeName">收支项目 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetIncomeSolidifyRef(WebVoucher v, string IncomeName, string SolidifyWhere)
        {
            // Saves the income item range on the voucher control.
            return SetSolidifyRef(v, "Income", IncomeName, SolidifyWhere);
        }

        /// <summary>
        /// 获取收支项目的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="IncomeName"></param>
        /// <returns></returns>
        public static string GetIncomeSolidifyRef(TongGrid grid, string IncomeName)
        {
            // Reads the income item range stored on the grid.
            return GetSolidifyRef(grid, "Income", IncomeName);
        }

        /// <summary>
        /// 设置收支项目的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="IncomeName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetIncomeSolidifyRef(TongGrid grid, string IncomeName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for IncomeName.
            return SetSolidifyRef(grid, "Income", IncomeName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收支项目的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="IncomeName">收支项目 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetIncomeSolidifyRef(WebVoucher v, string IncomeName)
        {
            // Reads the income control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Income", IncomeName);
        }

        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string incomeName, string refWhere, string dropDownWhere, bool overlay)
        {
            // Same scheme as SetExpenseItemRef: core first, then magnifier mode and the Income
            // magnifier filter.
            RefComboBox refBox = SetArchivesRef(v, "Income", dropDownWhere, incomeName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the income control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere with a leading colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                // Income has a one-element auth entry, so SetRefWhere uses " 1=1 " as its auth
                // part whenever refWhere is non-blank.
                string familyName = "Income";
                refBox = SetRefWhere(refBox, familyName, incomeName, refWhere);
            }

            return refBox;
        }

        /// <summary>
        ///  设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string incomeName, string refWhere, string dropDownWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Same as the overload above, plus default search fields.
            RefComboBox refBox = SetArchivesRef(v, "Income", dropDownWhere, incomeName, overlay);
            if (refBox == null)
            {

                return null;
            }

            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: the caller's text, colon-prefixed if needed.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Income";
                // Non-overlay: auth part inserted after the colon.
                refBox = SetRefWhere(refBox, familyName, incomeName, refWhere);
            }


            // Values of three characters or fewer are not stored.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                refBox.Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }

            return refBox;
        }


        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, bool overlay, string incomeName, string dropDownWhere)
        {
            // Both filters take dropDownWhere, then the control is put into drop-down mode; the
            // result of the five-argument overload is used directly.
            RefComboBox refBox = SetIncomeRef(v, incomeName, dropDownWhere, dropDownWhere, overlay);
            refBox.ShowRefButton = false;
            refBox.ShowComboButton = true;
            return refBox;
        }

        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string incomeName, string refWhere, string dropDownWhere)
        {
            // Overlay false, magnifier mode kept.
            return SetIncomeRef(v, incomeName, refWhere, dropDownWhere, false);
        }


        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetIncomeRef(string incomeName, string dropDownWhere, WebVoucher v)
        {
            // Voucher last keeps this (name, filter, voucher) signature apart from (voucher,
            // refWhere, dropDownWhere); dropDownWhere serves as both filters.
            RefComboBox refBox = SetIncomeRef(v, incomeName, dropDownWhere, dropDownWhere, false);
            refBox.ShowRefButton = false;
            refBox.ShowComboButton = true;
            return refBox;
        }

        /// <summary>
        /// 设置下拉和参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string refWhere, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "Income".
            return SetIncomeRef(v, "Income", refWhere, dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置下拉和参照范围 
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field "Income", the same text for both filters, then drop-down mode.
            RefComboBox refBox = SetIncomeRef(v, "Income", dropDownWhere, dropDownWhere, overlay);
            refBox.ShowRefButton = false;
            refBox.ShowComboButton = true;
            return refBox;
        }

        /// <summary>
        /// 设置下拉和参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string refWhere, string dropDownWhere)
        {
            // Field "Income", overlay false, magnifier mode kept.
            return SetIncomeRef(v, "Income", refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置下拉和参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetIncomeRef(WebVoucher v, string dropDownWhere)
        {
            // Field "Income", overlay false, one filter for both, then drop-down mode.
            RefComboBox refBox = SetIncomeRef(v, "Income", dropDownWhere, dropDownWhere, false);
            refBox.ShowRefButton = false;
            refBox.ShowComboButton = true;
            return refBox;
        }

        #region 单据分录设置参照控件utility mtd

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// 上下文菜单 添加 单据分录 使用
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="overlay">true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, string incomeName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Grid column version for income items; dropDownWhere comes before refWhere in grid
            // overloads.
            RefComboColumn refBox = SetArchivesRef(grid, "Income", dropDownWhere, incomeName, overlay);
            if (refBox == null)
            {
                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere with a leading colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Income";
                // Non-overlay: the grid SetRefWhere merges " 1=1 " or the auth string into
                // RefWhere.
                refBox = SetRefWhere(grid, refBox, familyName, incomeName, refWhere);
            }

            (refBox.ControlEditor as RefComboBox).Attributes["refMultiMode"] = "true";
            // Returns the column with multi-select set on its editor.
            return refBox;
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, string incomeName, string dropDownWhere, string refWhere)
        {
            // Overlay false with both filters passed separately.
            return SetIncomeRef(grid, incomeName, dropDownWhere, refWhere, false);
        }

        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认字段</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, string incomeName, string dropDownWhere, string refWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Adds default search fields to the five-argument grid behaviour.
            RefComboColumn refBox = SetArchivesRef(grid, "Income", dropDownWhere, incomeName, overlay);
            if (refBox == null)
            {
                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay path: caller's refWhere, colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Income";
                // Non-overlay path through the grid SetRefWhere.
                refBox = SetRefWhere(grid, refBox, familyName, incomeName, refWhere);

            }
            // Only values longer than three characters reach the editor's attribute.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                (refBox.ControlEditor as RefComboBox).Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }
            (refBox.ControlEditor as RefComboBox).Attributes["refMultiMode"] = "true";
            // Returns the column with multi-select enabled on its editor.
            return refBox;
        }


        /// <summary>
        /// 设置单据 单据分录 中的参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, bool overlay, string incomeName, string dropDownWhere)
        {
            // Same text for both filters, then drop-down mode when the column exists.
            RefComboColumn refBox = SetIncomeRef(grid, incomeName, dropDownWhere, dropDownWhere, overlay);
            if (refBox != null)
            {
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }


        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="incomeName">收支项目参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetIncomeRef(string incomeName, string dropDownWhere, TongGrid grid)
        {
            // Grid last keeps this (name, filter, grid) signature apart from (grid, dropDownWhere,
            // refWhere); overlay false, then drop-down mode.
            RefComboColumn refBox = SetIncomeRef(grid, incomeName, dropDownWhere, dropDownWhere, false);
            if (refBox != null)
            {
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }
        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, string dropDownWhere, string refWhere, bool overlay)
        {
            // Column name defaults to "Income"; the column stays in magnifier mode.
            return SetIncomeRef(grid, "Income", dropDownWhere, refWhere, overlay);
        }
        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, bool overlay, string dropDownWhere)
        {
            // The bool in second place keeps this apart from (grid, dropDownWhere, refWhere); one
            // filter for both, then drop-down mode.
            RefComboColumn refBox = SetIncomeRef(grid, "Income", dropDownWhere, dropDownWhere, overlay);
            if (refBox != null)
            {
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }
        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, string dropDownWhere, string refWhere)
        {
            // Column "Income", overlay false, magnifier mode kept.
            return SetIncomeRef(grid, "Income", dropDownWhere, refWhere, false);
        }
        /// <summary>
        ///  设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetIncomeRef(TongGrid grid, string dropDownWhere)
        {
            // Column "Income", overlay false, one filter for both, then drop-down mode.
            RefComboColumn refBox = SetIncomeRef(grid, "Income", dropDownWhere, dropDownWhere, false);
            if (refBox != null)
            {
                refBox.ShowRefButton = false;
                refBox.ShowComboButton = true;
            }
            return refBox;
        }
        #endregion
        #endregion
        #region 存货类单据函数
        /// <summary>
        /// set InventoryClass Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="InventoryClassName">存货类 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetInventoryClassSolidifyRef(WebVoucher v, string InventoryClassName, string SolidifyWhere)
        {
            // Saves the inventory class range on the voucher control.
            return SetSolidifyRef(v, "InventoryClass", InventoryClassName, SolidifyWhere);
        }
        /// <summary>
        /// 获取存货类的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="InventoryClassName"></param>
        /// <returns></returns>
        public static string GetInventoryClassSolidifyRef(TongGrid grid, string InventoryClassName)
        {
            // Reads the inventory class range stored on the grid.
            return GetSolidifyRef(grid, "InventoryClass", InventoryClassName);
        }

        /// <summary>
        /// 设置存货类的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="InventoryClassName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetInventoryClassSolidifyRef(TongGrid grid, string InventoryClassName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for InventoryClassName.
            return SetSolidifyRef(grid, "InventoryClass", InventoryClassName, SolidifyWhere);
        }
        /// <summary>
        /// 获取存货类的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="InventoryClassName">存货类Inventoryclass </param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetInventoryClassSolidifyRef(WebVoucher v, string InventoryClassName)
        {
            // Reads the inventory class control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "InventoryClass", InventoryClassName);
        }

        /// <summary>
        /// set InventoryClass reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="inventoryClassName">存货类参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetInventoryClassRef(WebVoucher v, string inventoryClassName, string dropDownWhere, bool overlay)
        {
            
            // InventoryClass has a one-element auth entry, so with overlay false DropDownWhere is
            // dropDownWhere alone and only AllowAdd depends on privilege.
            return SetArchivesRef(v, "InventoryClass", dropDownWhere, inventoryClassName, overlay);
        }

        /// <summary>
        /// Overlay false variant.
        /// </summary>
        public static RefComboBox SetInventoryClassRef(WebVoucher v, string inventoryClassName, string dropDownWhere)
        {
            return SetArchivesRef(v, "InventoryClass", dropDownWhere, inventoryClassName, false);
        }

        /// <summary>
        /// 设置存货类参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetInventoryClassRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "InventoryClass".
            return SetInventoryClassRef(v, "InventoryClass", dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置存货类下拉范围
        /// </summary>
        /// <param name="v"></param>
        /// <param name="dropDownWhere"></param>
        /// <returns></returns>
        public static RefComboBox SetInventoryClassRef(WebVoucher v, string dropDownWhere)
        {
            // Field "InventoryClass" and overlay false.
            return SetInventoryClassRef(v, "InventoryClass", dropDownWhere, false);
        }

        /// <summary>
        /// Grid counterpart using the column named inventoryClassName.
        /// </summary>
        public static RefComboColumn SetInventoryClassRef(TongGrid grid, string inventoryClassName, string dropDownWhere, bool overlay)
        {
            return SetArchivesRef(grid, "InventoryClass", dropDownWhere, inventoryClassName, overlay);
        }

        /// <summary>
        /// Grid, overlay false.
        /// </summary>
        public static RefComboColumn SetInventoryClassRef(TongGrid grid, string inventoryClassName, string dropDownWhere)
        {
            return SetArchivesRef(grid, "InventoryClass", dropDownWhere, inventoryClassName, false);
        }


        /// <summary>
        /// Column name defaults to "InventoryClass".
        /// </summary>
        public static RefComboColumn SetInventoryClassRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            return SetInventoryClassRef(grid, "InventoryClass", dropDownWhere, overlay);
        }

        /// <summary>
        /// Column "InventoryClass" and overlay false.
        /// </summary>
        public static RefComboColumn SetInventoryClassRef(TongGrid grid, string dropDownWhere)
        {
            return SetInventoryClassRef(grid, "InventoryClass", dropDownWhere, false);
        }
        #endregion
        #region 存货档案单据函数

        /// <summary>
        /// set Inventory Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="InventoryName">存货档案Inventory reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetInventorySolidifyRef(WebVoucher v, string InventoryName, string SolidifyWhere)
        {
            // Saves the inventory range on the voucher control.
            return SetSolidifyRef(v, "Inventory", InventoryName, SolidifyWhere);
        }
        /// <summary>
        /// 获取存货档案的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="InventoryName"></param>
        /// <returns></returns>
        public static string GetInventorySolidifyRef(TongGrid grid, string InventoryName)
        {
            // Reads the inventory range stored on the grid.
            return GetSolidifyRef(grid, "Inventory", InventoryName);
        }

        /// <summary>
        /// 设置存货档案的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="InventoryName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetInventorySolidifyRef(TongGrid grid, string InventoryName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for InventoryName.
            return SetSolidifyRef(grid, "Inventory", InventoryName, SolidifyWhere);
        }
        /// <summary>
        /// 获取存货档案的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="InventoryName">存货档案Inventory reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetInventorySolidifyRef(WebVoucher v, string InventoryName)
        {
            // Reads the inventory control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Inventory", InventoryName);
        }

        /// <summary>
        /// 设置参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="inventoryName">存货档案参照控件名称</param>
        /// <param name="refWhere">
        /// 参照范围
        /// </param>
        /// <param name="dropDownWhere">
        /// 下拉范围
        /// </param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetInventoryRef(WebVoucher v, string inventoryName, string refWhere, string dropDownWhere, bool overlay)
        {
            // Inventory has a family name, so with overlay false both filters receive the user's
            // inventory auth condition.
            RefComboBox refBox = SetArchivesRef(v, "Inventory", dropDownWhere, inventoryName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the inventory control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere with a leading colon ensured.
                refBox.RefWhere =TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Inventory";
                // Non-overlay: the auth string goes right after the colon.
                refBox = SetRefWhere(refBox, familyName, inventoryName, refWhere);
            }

            // Category tree visibility follows the system classification option and overrides the
            // true value SetRefWhere sets in its two-part case.
            if (GetSystemOption.HasInventoryClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            // Restricts the magnifier to rows with a main unit or to single-unit inventories; when
            // RefWhere ends with a colon the condition follows it directly, otherwise it is joined
            // with " and ", e.g. ":" becomes ":((InventoryDTO...))".
            refBox.RefWhere += refBox.RefWhere.Trim().EndsWith(":")
                ? "((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))"
                : " and ((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))";
            // Returns the control with the unit restriction in place.
            return refBox;
        }

        /// <summary>
        ///设置参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="inventoryName">存货档案参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboBox SetInventoryRef(WebVoucher v, string inventoryName, string refWhere, string dropDownWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Same as the overload above plus default search fields.
            RefComboBox refBox = SetArchivesRef(v, "Inventory", dropDownWhere, inventoryName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the inventory control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere, colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Inventory";
                // Non-overlay: auth part inserted.
                refBox = SetRefWhere(refBox, familyName, inventoryName, refWhere);
            }

            // The classification option decides the category tree, after SetRefWhere has run.
            if (GetSystemOption.HasInventoryClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            // Here the unit condition is appended directly, beginning with "and" and no separating
            // space.
            refBox.RefWhere += "and ((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))";

            // Search fields longer than three characters are stored on the control.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                refBox.Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }
            return refBox;
        }

        /// <summary>
        /// 设置参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="inventoryName">存货档案参照控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetInventoryRef(WebVoucher v, string inventoryName, string refWhere, string dropDownWhere)
        {
            // Overlay false with an explicit field name.
            return SetInventoryRef(v, inventoryName, refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 如果overlay为false,系统写入的下拉范围将会覆盖你写的下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetInventoryRef(WebVoucher v, string refWhere, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "Inventory".
            return SetInventoryRef(v, "Inventory", refWhere, dropDownWhere, overlay);
        }

        /// <summary>
        /// 如果overlay为false,系统写入的下拉范围将会覆盖你写的下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// 
        public static RefComboBox SetInventoryRef(WebVoucher v, string refWhere, string dropDownWhere)
        {
            // Field "Inventory" and overlay false.
            return SetInventoryRef(v, "Inventory", refWhere, dropDownWhere, false);
        }

        #region 单据分录设置参照控件utility mtd

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="inventoryName">存货档案参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetInventoryRef(TongGrid grid, string inventoryName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Grid column version; dropDownWhere comes before refWhere here.
            RefComboColumn refBox = SetArchivesRef(grid, "Inventory", dropDownWhere, inventoryName, overlay);
            if (refBox == null)
            {
                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere with a leading colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Inventory";
                // Non-overlay: grid SetRefWhere merges the inventory auth string.
                refBox = SetRefWhere(grid, refBox, familyName, inventoryName, refWhere);
            }

            // The classification option overrides the category tree setting made by SetRefWhere.
            if (GetSystemOption.HasInventoryClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            // Set after the core and SetRefWhere, both of which hide the continuous-select button;
            // moving this line earlier would have it switched off again.
            refBox.RefContinuumSelectButtonVisible = true;
            // Same main-unit or single-unit restriction as the voucher overloads.
            refBox.RefWhere += "and ((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))";
            (refBox.ControlEditor as RefComboBox).Attributes["refMultiMode"] = "true";
            // Returns the column with multi-select set on its editor.
            return refBox;
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="inventoryName">参照控件的名字（数据库字段名）</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboColumn SetInventoryRef(TongGrid grid, string inventoryName, string dropDownWhere, string refWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Grid version with default search fields.
            RefComboColumn refBox = SetArchivesRef(grid, "Inventory", dropDownWhere, inventoryName, overlay);
            if (refBox == null)
            {
                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere colon-prefixed if needed.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Inventory";
                // Non-overlay: grid SetRefWhere applies the auth part.
                refBox = SetRefWhere(grid, refBox, familyName, inventoryName, refWhere);
            }

            // Classification option decides the category tree.
            if (GetSystemOption.HasInventoryClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            // Re-enabled after the cores hid it.
            refBox.RefContinuumSelectButtonVisible = true;
            // Unit restriction appended.
            refBox.RefWhere += "and ((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))";


            // Search fields stored on the column's editor only when longer than three characters.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                (refBox.ControlEditor as RefComboBox).Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }
            return refBox;
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="inventoryName">存货档案参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetInventoryRef(TongGrid grid, string inventoryName, string dropDownWhere, string refWhere)
        {
            // Overlay false with an explicit column name.
            return SetInventoryRef(grid, inventoryName, dropDownWhere, refWhere, false);
        }

        /// <summary>
        /// Column name defaults to "Inventory".
        /// </summary>
        public static RefComboColumn SetInventoryRef(TongGrid grid, string dropDownWhere, string refWhere, bool overlay)
        {
            return SetInventoryRef(grid, "Inventory", dropDownWhere, refWhere, overlay);
        }

        /// <summary>
        /// Column "Inventory" and overlay false.
        /// </summary>
        public static RefComboColumn SetInventoryRef(TongGrid grid, string dropDownWhere, string refWhere)
        {
            return SetInventoryRef(grid, "Inventory", dropDownWhere, refWhere, false);
        }
        #endregion
        #endregion
        #region 仓位档案函数
        /// <summary>
        /// set invLocation Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="InvLocationName">仓位档案 字段名</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetInvLocationSolidifyRef(WebVoucher v, string InvLocationName, string SolidifyWhere)
        {
            // Saves the location range on the voucher control.
            return SetSolidifyRef(v, "InvLocation", InvLocationName, SolidifyWhere);
        }
        /// <summary>
        /// 获取仓位档案的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="InvLocationName"></param>
        /// <returns></returns>
        public static string GetInvLocationSolidifyRef(TongGrid grid, string InvLocationName)
        {
            // Reads the location range stored on the grid.
            return GetSolidifyRef(grid, "InvLocation", InvLocationName);
        }

        /// <summary>
        /// 设置仓位档案的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="InvLocationName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetInvLocationSolidifyRef(TongGrid grid, string InvLocationName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for InvLocationName.
            return SetSolidifyRef(grid, "InvLocation", InvLocationName, SolidifyWhere);
        }
        /// <summary>
        /// 获取仓位档案固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="InvLocationName">仓位档案 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetInvLocationSolidifyRef(WebVoucher v, string InvLocationName)
        {
            // Reads the location control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "InvLocation", InvLocationName);
        }

        /// <summary>
        /// 设置仓位参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="invLocationName">仓位档案控件名</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetInvLocationRef(WebVoucher v, string invLocationName, string refWhere, string dropDownWhere, bool overlay)
        {
            // InvLocation's element 1 is a string family name, so non-overlay calls get a location
            // auth filter on both filters.
            RefComboBox refBox = SetArchivesRef(v, "InvLocation", dropDownWhere, invLocationName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the location control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere with a colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "InvLocation";
                // Non-overlay: auth part inserted after the colon.
                refBox = SetRefWhere(refBox, familyName, invLocationName, refWhere);
            }

            // RefWhere now has the prefix:condition form produced by TestRefWhere or SetRefWhere;
            // it is split at every colon.
            string[] splits = refBox.RefWhere.Split(new char[] { ':' });
            if (splits.Length >= 1)
            {
                // Keeps only the text after the first colon, up to any second colon, so the stored
                // RefWhere has no prefix; e.g. ": 1=1  and Code='A'" becomes " 1=1  and Code='A'".
                refBox.RefWhere = splits[1];
            }

            // Returns the control with the prefix removed from RefWhere.
            return refBox;
        }

        /// <summary>
        /// 设置仓位参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="invLocationName">仓位档案控件名</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboBox SetInvLocationRef(WebVoucher v, string invLocationName, string refWhere, string dropDownWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Same as the overload above plus default search fields.
            RefComboBox refBox = SetArchivesRef(v, "InvLocation", dropDownWhere, invLocationName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere, colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "InvLocation";
                // Non-overlay: auth part inserted.
                refBox = SetRefWhere(refBox, familyName, invLocationName, refWhere);
            }

            // Values longer than three characters become the default search fields.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                refBox.Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }

            // Splits the finished RefWhere at its colons, as in the five-argument overload.
            string[] splits = refBox.RefWhere.Split(new char[] { ':' });
            if (splits.Length >= 1)
            {
                // Keeps only the condition part after the first colon.
                refBox.RefWhere = splits[1];
            }

            return refBox;
        }

        /// <summary>
        /// 设置仓位参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="invLocationName">仓位档案控件名</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetInvLocationRef(WebVoucher v, string invLocationName, string refWhere, string dropDownWhere)
        {
            // Overlay false with an explicit field name.
            return SetInvLocationRef(v, invLocationName, refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetInvLocationRef(WebVoucher v, string refWhere, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "InvLocation".
            return SetInvLocationRef(v, "InvLocation", refWhere, dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetInvLocationRef(WebVoucher v, string refWhere, string dropDownWhere)
        {
            // Field "InvLocation" and overlay false.
            return SetInvLocationRef(v, "InvLocation", refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置仓位参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="invLocationName">仓位档案控件名</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetInvLocationRef(TongGrid grid, string invLocationName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Grid counterpart; unlike the voucher overloads, the colon-prefixed RefWhere is left
            // as SetRefWhere built it.
            RefComboColumn refBox = SetArchivesRef(grid, "InvLocation", dropDownWhere, invLocationName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;



            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere colon-prefixed if needed.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "InvLocation";
                // Non-overlay: grid SetRefWhere merges the auth string.
                refBox = SetRefWhere(grid, refBox, familyName, invLocationName, refWhere);
            }

            return refBox;
        }

        /// <summary>
        /// 设置仓位参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="invLocationName">仓位档案控件名</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboColumn SetInvLocationRef(TongGrid grid, string invLocationName, string dropDownWhere, string refWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Grid version with default search fields.
            RefComboColumn refBox = SetArchivesRef(grid, "InvLocation", dropDownWhere, invLocationName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;



            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere, colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "InvLocation";
                // Non-overlay through the grid SetRefWhere.
                refBox = SetRefWhere(grid, refBox, familyName, invLocationName, refWhere);
            }

            // Search fields stored on the column's editor when longer than three characters.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                (refBox.ControlEditor as RefComboBox).Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }
            return refBox;
        }

        /// <summary>
        /// 设置仓位参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="invLocationName">仓位档案控件名</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetInvLocationRef(TongGrid grid, string invLocationName, string dropDownWhere, string refWhere)
        {
            // Overlay false with an explicit column name.
            return SetInvLocationRef(grid, invLocationName, dropDownWhere, refWhere, false);
        }

        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetInvLocationRef(TongGrid grid, string dropDownWhere, string refWhere, bool overlay)
        {
            // Column name defaults to "InvLocation".
            return SetInvLocationRef(grid, "InvLocation", dropDownWhere, refWhere, overlay);
        }
        /// <summary>
        /// 设置参照条件和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetInvLocationRef(TongGrid grid, string dropDownWhere, string refWhere)
        {
            // Column "InvLocation" and overlay false.
            return SetInvLocationRef(grid, "InvLocation", dropDownWhere, refWhere, false);
        }
        #endregion
        #region 供应商单据函数
        /// <summary>
        /// set partner Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="PartnerName">供应商 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetPartnerSolidifyRef(WebVoucher v, string PartnerName, string SolidifyWhere)
        {
            // Saves the partner range on the voucher control.
            return SetSolidifyRef(v, "Partner", PartnerName, SolidifyWhere);
        }
        /// <summary>
        /// 获取供应商的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="PartnerName"></param>
        /// <returns></returns>
        public static string GetPartnerSolidifyRef(TongGrid grid, string PartnerName)
        {
            // Reads the partner range stored on the grid.
            return GetSolidifyRef(grid, "Partner", PartnerName);
        }

        /// <summary>
        /// 设置供应商的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="PartnerName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetPartnerSolidifyRef(TongGrid grid, string PartnerName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for PartnerName.
            return SetSolidifyRef(grid, "Partner", PartnerName, SolidifyWhere);
        }

        /// <summary>
        /// 获取供应商的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="PartnerName">供应商 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetPartnerSolidifyRef(WebVoucher v, string PartnerName)
        {
            // Reads the partner control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Partner", PartnerName);
        }

        /// <summary>
        /// 设置客户参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param> /// <param name="partnerType">客户类型</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetPartnerRef(WebVoucher v, string partnerName, PartnerType partnerType, string dropDownWhere, string refWhere, bool overlay)
        {
            // Core first, with overlay passed through; with overlay false the drop-down already
            // holds the partner auth filter before the type condition is added below.
            RefComboBox refBox = SetArchivesRef(v, "Partner", dropDownWhere, partnerName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the partner control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            // Only the non-overlay path adds the partner-type and default-address conditions; with
            // overlay the caller's two filters are used verbatim.
            if (!overlay)
            {
                //加条件,根据客户类型
                string typeWhere = string.Empty;
                // Maps the requested type onto PartnerType.Code: Customer '01', Vendor '00', Both
                // '02', NotCustomer anything but '01', NotVendor anything but '00'; any other
                // value leaves the type part empty.
                switch (partnerType)
                {
                    case PartnerType.Customer:
                        typeWhere = " PartnerDTO.PartnerType.Code='01' ";
                        break;
                    case PartnerType.Vendor:
                        typeWhere = " PartnerDTO.PartnerType.Code='00'";
                        break;
                    case PartnerType.Both:
                        typeWhere = " PartnerDTO.PartnerType.Code='02'";
                        break;
                    case PartnerType.NotCustomer:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '01'";
                        break;
                    case PartnerType.NotVendor:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '00'";
                        break;
                    default:
                        break;
                }
                // Puts a default-address test and an enabled test in front of the type test;
                // Vendor, for example, yields "((...IsDefaultAddress=1) or (...is null)) and
                // PartnerDTO.disabled = 0 and  PartnerDTO.PartnerType.Code='00'".
                typeWhere = "((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null)) and  PartnerDTO.disabled = 0 and " + typeWhere;
                string familyName = "Partner";
                if (dropDownWhere.Trim().Length > 0 && refBox.DropDownWhere.Trim().Length > 0)
                {
                    dropDownWhere = " and " + dropDownWhere;
                }
                // refWhere must be non-null on this path, since it is trimmed before it is tested.
                refWhere = refWhere.Trim();

                // Three cases: empty refWhere becomes the type condition, text ending in anything
                // but a colon gets " and " plus the condition, and text ending in a colon, such as
                // "Code:", gets the condition straight after it.
                if (refWhere.Length == 0)
                {
                    refWhere = typeWhere;
                }
                else if (refWhere[refWhere.Length - 1] != ':')
                {
                    refWhere = refWhere + " and " + typeWhere;
                }
                else
                {
                    refWhere = refWhere + typeWhere;
                }
                // The type condition is also added to DropDownWhere, joined with " and " when the
                // core left it non-blank, so the drop-down and the magnifier offer the same kind
                // of partner.
                if (typeWhere.Trim().Length > 0)
                {
                    refBox.DropDownWhere = (refBox.DropDownWhere.Trim().Length > 0 ? refBox.DropDownWhere + " and " : "") + typeWhere;
                }

                // SetRefWhere then inserts the partner auth filter after the colon, in front of
                // the combined condition.
                refBox = SetRefWhere(refBox, familyName, partnerName, refWhere);
            }
            else
            {
                // Overlay: DropDownWhere is set again from dropDownWhere and RefWhere only gets a
                // leading colon if it has none.
                refBox.DropDownWhere = dropDownWhere;
                refBox.RefWhere = TestRefWhere(refWhere);

            }

            // Category tree visibility follows the partner classification option, overriding
            // SetRefWhere's setting.
            if (GetSystemOption.HasPartnerClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }

            // Returns the control or, earlier, null when it was not found.
            return refBox;
        }

        /// <summary>
        /// 设置客户参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param> /// <param name="partnerType">客户类型</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboBox SetPartnerRef(WebVoucher v, string partnerName, PartnerType partnerType, string dropDownWhere, string refWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Identical to the overload above except for the search fields attribute at the end.
            RefComboBox refBox = SetArchivesRef(v, "Partner", dropDownWhere, partnerName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the partner control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            if (!overlay)
            {
                //加条件,根据客户类型
                string typeWhere = string.Empty;
                // Same type-to-code mapping as the six-argument overload.
                switch (partnerType)
                {
                    case PartnerType.Customer:
                        typeWhere = " PartnerDTO.PartnerType.Code='01' ";
                        break;
                    case PartnerType.Vendor:
                        typeWhere = " PartnerDTO.PartnerType.Code='00'";
                        break;
                    case PartnerType.Both:
                        typeWhere = " PartnerDTO.PartnerType.Code='02'";
                        break;
                    case PartnerType.NotCustomer:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '01'";
                        break;
                    case PartnerType.NotVendor:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '00'";
                        break;
                    default:
                        break;
                }
                // Same address and enabled prefix in front of the type test.
                typeWhere = "((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null)) and  PartnerDTO.disabled = 0 and " + typeWhere;
                string familyName = "Partner";
                if (dropDownWhere.Trim().Length > 0 && refBox.DropDownWhere.Trim().Length > 0)
                {
                    dropDownWhere = " and " + dropDownWhere;
                }
                // refWhere must be non-null here because it is trimmed.
                refWhere = refWhere.Trim();

                // Empty, ordinary and colon-terminated refWhere are joined with the type condition
                // as in the overload above.
                if (refWhere.Length == 0)
                {
                    refWhere = typeWhere;
                }
                else if (refWhere[refWhere.Length - 1] != ':')
                {
                    refWhere = refWhere + " and " + typeWhere;
                }
                else
                {
                    refWhere = refWhere + typeWhere;
                }
                // The type condition is added to the drop-down filter as well.
                if (typeWhere.Trim().Length > 0)
                {
                    refBox.DropDownWhere = (refBox.DropDownWhere.Trim().Length > 0 ? refBox.DropDownWhere + " and " : "") + typeWhere;
                }

                // The partner auth filter is inserted by SetRefWhere.
                refBox = SetRefWhere(refBox, familyName, partnerName, refWhere);
            }
            else
            {
                // Overlay: both filters taken from the caller.
                refBox.DropDownWhere = dropDownWhere;
                refBox.RefWhere = TestRefWhere(refWhere);

            }

            // The partner classification option decides the category tree.
            if (GetSystemOption.HasPartnerClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }

            

            // Values longer than three characters become the default search fields.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                refBox.Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }

            return refBox;
        }

       
        /// <summary>
        /// 设置客户参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param> /// <param name="partnerType">客户类型</param>
        public static RefComboBox SetPartnerRef(WebVoucher v, string partnerName, PartnerType partnerType, string dropDownWhere, string refWhere)
        {
            // Overlay false, so the type and default-address conditions are applied.
            return SetPartnerRef(v, partnerName, partnerType, dropDownWhere, refWhere, false);
        }

        /// <summary>
        /// 设置档案参照和下拉范围(供应商档案的另一个重载)
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="partnerName">供应商参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetPartnerRef(WebVoucher v, string partnerName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Partner helper without a type: on the non-overlay path only the default-address
            // condition is added, not the enabled test.
            RefComboBox refBox = SetArchivesRef(v, "Partner", dropDownWhere, partnerName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            // With overlay both filters come straight from the caller.
            if (overlay)
            {
                refBox.RefWhere = TestRefWhere(refWhere);
                refBox.DropDownWhere = dropDownWhere;

            }
            else
            {
                //加条件,只取默认地址
                string typeWhere = "((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null))";
                string familyName = "Partner";
                refWhere = refWhere.Trim();
                // An empty refWhere becomes the address condition alone; otherwise the condition
                // is joined with " and ".
                if (refWhere.Length == 0)
                {
                    refWhere = typeWhere;
                }
                else
                {
                    refWhere = refWhere + " and " + typeWhere;
                }

                // If SetArchivesRef left DropDownWhere empty, typeWhere alone becomes the filter.
                refBox.DropDownWhere = (refBox.DropDownWhere != null && refBox.DropDownWhere.Trim().Length > 0)
                    ? refBox.DropDownWhere + " and " + typeWhere
                    : typeWhere;

                // SetRefWhere adds the partner auth filter after the colon.
                refBox = SetRefWhere(refBox, familyName, partnerName, refWhere);
            }

            // The classification option decides the category tree.
            if (GetSystemOption.HasPartnerClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            return refBox;
        }

        /// <summary>
        /// 设置档案参照和下拉范围(供应商档案的另一个重载)
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param> /// <param name="partnerType">客户类型</param>
        public static RefComboBox SetPartnerRef(WebVoucher v, PartnerType partnerType, string dropDownWhere, string refWhere, bool overlay)
        {
            // Field name defaults to "Partner"; routes to the typed overload with the caller's
            // overlay.
            return SetPartnerRef(v, "Partner", partnerType, dropDownWhere, refWhere, overlay);
        }

        /// <summary>
        /// 设置档案参照和下拉范围(供应商档案的另一个重载)
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="partnerType">供应商类型</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboBox SetPartnerRef(WebVoucher v, PartnerType partnerType, string dropDownWhere, string refWhere)
        {
            // Field "Partner", overlay false, so the type conditions are applied.
            return SetPartnerRef(v, "Partner", partnerType, dropDownWhere, refWhere, false);
        }

        /// <summary>
        /// 设置供应商参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="partnerName">供应商参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="partnerType">客户类型</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetPartnerRef(TongGrid grid, string partnerName, string dropDownWhere, string refWhere, PartnerType partnerType, bool overlay)
        {
            // Grid column version of the typed partner helper; dropDownWhere comes before refWhere
            // and the type comes after them.
            RefComboColumn refBox = SetArchivesRef(grid, "Partner", dropDownWhere, partnerName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            // Type and address conditions are added only when overlay is false.
            if (!overlay)
            {
                //加条件,根据客户类型
                string typeWhere = string.Empty;
                // Same type-to-code mapping as the voucher overloads.
                switch (partnerType)
                {
                    case PartnerType.Customer:
                        typeWhere = " PartnerDTO.PartnerType.Code='01' ";
                        break;
                    case PartnerType.Vendor:
                        typeWhere = " PartnerDTO.PartnerType.Code='00'";
                        break;
                    case PartnerType.Both:
                        typeWhere = " PartnerDTO.PartnerType.Code='02'";
                        break;
                    case PartnerType.NotCustomer:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '01'";
                        break;
                    case PartnerType.NotVendor:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '00'";
                        break;
                    default:
                        break;
                }
                // Same address and enabled prefix as the voucher version.
                typeWhere = "((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null)) and PartnerDTO.disabled = 0 and " + typeWhere;
                string familyName = "Partner";

                if (dropDownWhere.Trim().Length > 0 && refBox.DropDownWhere.Trim().Length > 0)
                {
                    dropDownWhere = " and " + dropDownWhere;
                }
                // refWhere must be non-null on this path.
                refWhere = refWhere.Trim();

                // Empty, ordinary and colon-terminated refWhere are joined with the type condition
                // in the three ways described for the voucher version.
                if (refWhere.Length == 0)
                {
                    refWhere = typeWhere;
                }
                else if (refWhere[refWhere.Length - 1] != ':')
                {
                    refWhere = refWhere + " and " + typeWhere;
                }
                else
                {
                    refWhere = refWhere + typeWhere;
                }

                // The column's drop-down receives the type condition too.
                if (typeWhere.Trim().Length > 0)
                {
                    refBox.DropDownWhere = (refBox.DropDownWhere.Trim().Length > 0 ? refBox.DropDownWhere + " and " : "") + typeWhere;
                }
                // The grid SetRefWhere inserts the auth filter and stores it on the grid.
                refBox = SetRefWhere(grid, refBox, familyName, partnerName, refWhere);
            }
            else
            {
                // Overlay: the caller's filters are used, with a colon ensured on refWhere.
                refBox.DropDownWhere = dropDownWhere;
                refBox.RefWhere = TestRefWhere(refWhere);

            }

            // The classification option decides the category tree.
            if (GetSystemOption.HasPartnerClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            return refBox;
        }

        /// <summary>
        /// 设置供应商参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="partnerName">供应商参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="partnerType">客户类型</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboColumn SetPartnerRef(TongGrid grid, string partnerName, string dropDownWhere, string refWhere, PartnerType partnerType, bool overlay, string refPopScreenSearchFields)
        {
            // Grid version with default search fields.
            RefComboColumn refBox = SetArchivesRef(grid, "Partner", dropDownWhere, partnerName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            if (!overlay)
            {
                //加条件,根据客户类型
                string typeWhere = string.Empty;
                // Same type-to-code mapping.
                switch (partnerType)
                {
                    case PartnerType.Customer:
                        typeWhere = " PartnerDTO.PartnerType.Code='01' ";
                        break;
                    case PartnerType.Vendor:
                        typeWhere = " PartnerDTO.PartnerType.Code='00'";
                        break;
                    case PartnerType.Both:
                        typeWhere = " PartnerDTO.PartnerType.Code='02'";
                        break;
                    case PartnerType.NotCustomer:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '01'";
                        break;
                    case PartnerType.NotVendor:
                        typeWhere = " PartnerDTO.PartnerType.Code <> '00'";
                        break;
                    default:
                        break;
                }
                // Address and enabled prefix in front of the type test.
                typeWhere = "((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null)) and PartnerDTO.disabled = 0 and " + typeWhere;
                string familyName = "Partner";

                if (dropDownWhere.Trim().Length > 0 && refBox.DropDownWhere.Trim().Length > 0)
                {
                    dropDownWhere = " and " + dropDownWhere;
                }
                // refWhere must be non-null here.
                refWhere = refWhere.Trim();

                // Joins refWhere with the type condition by the same three rules.
                if (refWhere.Length == 0)
                {
                    refWhere = typeWhere;
                }
                else if (refWhere[refWhere.Length - 1] != ':')
                {
                    refWhere = refWhere + " and " + typeWhere;
                }
                else
                {
                    refWhere = refWhere + typeWhere;
                }

                // The type condition is added to the column's drop-down filter.
                if (typeWhere.Trim().Length > 0)
                {
                    refBox.DropDownWhere = (refBox.DropDownWhere.Trim().Length > 0 ? refBox.DropDownWhere + " and " : "") + typeWhere;

                }
                // Auth filter inserted through the grid SetRefWhere.
                refBox = SetRefWhere(grid, refBox, familyName, partnerName, refWhere);


            }
            else
            {
                // Overlay: caller's filters used directly.
                refBox.DropDownWhere = dropDownWhere;
                refBox.RefWhere = TestRefWhere(refWhere);

            }

            // Classification option decides the category tree.
            if (GetSystemOption.HasPartnerClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }

            

            // Search fields longer than three characters go on the column's editor.
            if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                (refBox.ControlEditor  as RefComboBox).Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }

            return refBox;
        }

       
        /// <summary>
        /// 设置供应商参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="partnerName">供应商参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="partnerType">客户类型</param>
        public static RefComboColumn SetPartnerRef(TongGrid grid, string partnerName, string dropDownWhere, string refWhere, PartnerType partnerType)
        {
            // Overlay false, so type and address conditions are applied to the column.
            return SetPartnerRef(grid, partnerName, dropDownWhere, refWhere, partnerType, false);
        }
        /// <summary>
        /// 设置供应商档案参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="partnerName">供应商参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetPartnerRef(TongGrid grid, string partnerName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Grid overload without a type: the non-overlay path adds neither the type nor the
            // default-address condition, only the auth filter through SetRefWhere.
            RefComboColumn refBox = SetArchivesRef(grid, "Partner", dropDownWhere, partnerName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;
            // Overlay: caller's filters used, refWhere colon-prefixed if needed.
            if (overlay)
            {
                refBox.RefWhere = TestRefWhere(refWhere);
                refBox.DropDownWhere = dropDownWhere;

            }
            else
            {
                string familyName = "Partner";
                // Non-overlay: only the partner auth string is merged into RefWhere.
                refBox = SetRefWhere(grid, refBox, familyName, partnerName, refWhere);
            }

            // The classification option decides the category tree.
            if (GetSystemOption.HasPartnerClassified())
            {
                refBox.RefCategoryTreeVisible = true;
            }
            else { refBox.RefCategoryTreeVisible = false; }
            return refBox;
        }
        /// <summary>
        /// 设置供应商档案参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="partnerType">客户类型</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetPartnerRef(TongGrid grid, string dropDownWhere, string refWhere, PartnerType partnerType, bool overlay)
        {
            // Column name defaults to "Partner"; routes to the typed grid overload.
            return SetPartnerRef(grid, "Partner", dropDownWhere, refWhere, partnerType, overlay);
        }

        /// <summary>
        /// Column "Partner", overlay false, type conditions applied.
        /// </summary>
        public static RefComboColumn SetPartnerRef(TongGrid grid, string dropDownWhere, string refWhere, PartnerType partnerType)
        {
            return SetPartnerRef(grid, "Partner", dropDownWhere, refWhere, partnerType, false);
        }
        #endregion
        #region 人员单据函数
        /// <summary>
        /// set Person Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="PersonName">Person reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetPersonSolidifyRef(WebVoucher v, string PersonName, string SolidifyWhere)
        {
            // Saves the person range on the voucher control.
            return SetSolidifyRef(v, "Person", PersonName, SolidifyWhere);
        }
        /// <summary>
        /// 获取人员的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="PersonName"></param>
        /// <returns></returns>
        public static string GetPersonSolidifyRef(TongGrid grid, string PersonName)
        {
            // Reads the person range stored on the grid.
            return GetSolidifyRef(grid, "Person", PersonName);
        }

        /// <summary>
        /// 设置人员的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="PersonName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetPersonSolidifyRef(TongGrid grid, string PersonName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for PersonName.
            return SetSolidifyRef(grid, "Person", PersonName, SolidifyWhere);
        }
        /// <summary>
        /// 获取人员的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="PersonName">
        /// 
        /// reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetPersonSolidifyRef(WebVoucher v, string PersonName)
        {
            // Reads the person control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Person", PersonName);
        }

        /// <summary>
        /// 设置人员参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="personName">人员控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        public static RefComboBox SetPersonRef(WebVoucher v, string personName, string refWhere, string dropDownWhere, bool overlay)
        {
            // The person control is configured only when it exists; every step after the core sits
            // inside the null check below.
            RefComboBox refBox = SetArchivesRef(v, "Person", dropDownWhere, personName, overlay);
            if (refBox != null)
            {
                refBox.ShowComboButton = false;
                refBox.ShowRefButton = true;
                // Overlay: caller's refWhere with a colon ensured.
                if (overlay)
                {
                    refBox.RefWhere = TestRefWhere(refWhere);
                }
                else
                {
                    // Non-overlay: the clerk-family auth filter is inserted after the colon.
                    string familyName = "Person";
                    refBox = SetRefWhere(refBox, familyName, personName, refWhere);
                }
            }
            // Returns the control or null.
            return refBox;
        }

        /// <summary>
        /// 设置人员参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="personName">人员控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹回配段</param>
        public static RefComboBox SetPersonRef(WebVoucher v, string personName, string refWhere, string dropDownWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Same as the overload above, with optional default search fields.
            RefComboBox refBox = SetArchivesRef(v, "Person", dropDownWhere, personName, overlay);
            if (refBox != null)
            {
                refBox.ShowComboButton = false;
                refBox.ShowRefButton = true;
                // Overlay: caller's refWhere, colon ensured.
                if (overlay)
                {
                    refBox.RefWhere = TestRefWhere(refWhere);
                }
                else
                {
                    string familyName = "Person";
                    // Non-overlay: auth filter merged in.
                    refBox = SetRefWhere(refBox, familyName, personName, refWhere);
                }
            }

            // A missing control leaves refBox null, and the search fields are then skipped.
            if (refBox != null && refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
            {
                refBox.Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
            }

            return refBox;
        }

        /// <summary>
        /// 设置人员参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="personName">人员控件名称</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetPersonRef(WebVoucher v, string personName, string refWhere, string dropDownWhere)
        {
            // Overlay false with an explicit field name.
            return SetPersonRef(v, personName, refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置人员档案参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetPersonRef(WebVoucher v, string refWhere, string dropDownWhere, bool overlay)
        {
            // Without a name the field is assumed to be "Clerk", not "Person"; the archive type
            // stays "Person" for the page and auth lookups.
            return SetPersonRef(v, "Clerk", refWhere, dropDownWhere, overlay);
        }

        /// <summary>
        /// 设置人员档案参照和下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetPersonRef(WebVoucher v, string refWhere, string dropDownWhere)
        {
            // Field "Clerk" and overlay false.
            return SetPersonRef(v, "Clerk", refWhere, dropDownWhere, false);
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="personName">人员参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetPersonRef(TongGrid grid, string personName, string dropDownWhere, string refWhere, bool overlay)
        {
            // Grid column version; all steps after the core are inside the null check.
            RefComboColumn refBox = SetArchivesRef(grid, "Person", dropDownWhere, personName, overlay);
            if (refBox != null)
            {
                refBox.ShowComboButton = false;
                refBox.ShowRefButton = true;
                // Overlay: refWhere colon-prefixed if needed.
                if (overlay)
                {
                    refBox.RefWhere = TestRefWhere(refWhere);
                }
                else
                {
                    string familyName = "Person";
                    // Non-overlay: grid SetRefWhere merges the auth string.
                    refBox = SetRefWhere(grid, refBox, familyName, personName, refWhere);
                }
            }
            return refBox;
        }

        /// <summary>
        /// 设置单据 单据分录 中的参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="personName">人员参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">/// true:覆盖原先的参照范围(dropDownWhere);/// false</param>
        /// <param name="refPopScreenSearchFields">放大镜默认匹配字段</param>
        public static RefComboColumn SetPersonRef(TongGrid grid, string personName, string dropDownWhere, string refWhere, bool overlay, string refPopScreenSearchFields)
        {
            // Grid version with default search fields.
            RefComboColumn refBox = SetArchivesRef(grid, "Person", dropDownWhere, personName, overlay);
            if (refBox != null)
            {
                refBox.ShowComboButton = false;
                refBox.ShowRefButton = true;
                if (overlay)
                {
                    // Overlay path, colon ensured.
                    refBox.RefWhere = TestRefWhere(refWhere);
                }
                else
                {
                    string familyName = "Person";
                    // Non-overlay path through the grid SetRefWhere.
                    refBox = SetRefWhere(grid, refBox, familyName, personName, refWhere);
                }
                // Search fields are set only for an existing column, inside the same null check.
                if (refPopScreenSearchFields != null && refPopScreenSearchFields.Length > 3)
                {
                    (refBox.ControlEditor as RefComboBox).Attributes["refPopScreenSearchFields"] = refPopScreenSearchFields;
                }
            }
            return refBox;
        }

        /// <summary>
        ///  设置单据 单据分录 中的参照范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="personName">人员参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="refWhere">参照范围</param>
        public static RefComboColumn SetPersonRef(TongGrid grid, string personName, string dropDownWhere, string refWhere)
        {
            // Overlay false with an explicit column name.
            return SetPersonRef(grid, personName, dropDownWhere, refWhere, false);
        }

        /// <summary>
        /// 设置人员档案参照和下拉范围 
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboColumn SetPersonRef(TongGrid grid, string dropDownWhere, string refWhere, bool overlay)
        {
            // Column name defaults to "Clerk".
            return SetPersonRef(grid, "Clerk", dropDownWhere, refWhere, overlay);
        }

        /// <summary>
        /// 设置人员档案参照和下拉范围
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="refWhere">参照范围</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboColumn SetPersonRef(TongGrid grid, string dropDownWhere, string refWhere)
        {
            // Column "Clerk" and overlay false.
            return SetPersonRef(grid, "Clerk", dropDownWhere, refWhere, false);
        }
        #endregion
        #region 收发类别单据函数
        /// <summary>
        /// set RdStyle Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="RdStyleName">收发类别 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetRdStyleSolidifyRef(WebVoucher v, string RdStyleName, string SolidifyWhere)
        {
            // Saves the receipt and dispatch style range on the voucher control.
            return SetSolidifyRef(v, "RdStyle", RdStyleName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收发类别的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="RdStyleName"></param>
        /// <returns></returns>
        public static string GetRdStyleSolidifyRef(TongGrid grid, string RdStyleName)
        {
            // Reads the range stored on the grid.
            return GetSolidifyRef(grid, "RdStyle", RdStyleName);
        }

        /// <summary>
        /// 设置收发类别的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="RdStyleName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetRdStyleSolidifyRef(TongGrid grid, string RdStyleName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for RdStyleName.
            return SetSolidifyRef(grid, "RdStyle", RdStyleName, SolidifyWhere);
        }
        /// <summary>
        /// 获取收发类别的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="RdStyleName">收发类别 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetRdStyleSolidifyRef(WebVoucher v, string RdStyleName)
        {
            // Reads the control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "RdStyle", RdStyleName);
        }

        /// <summary>
        /// set RdStyle reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="rdStyleName">收发类别参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetRdStyleRef(WebVoucher v, string rdStyleName, string dropDownWhere, bool overlay)
        {
             // RdStyle has a one-element entry: no auth filter and add permission from its code;
             // typing is then switched off on the returned box.
             RefComboBox refBox =SetArchivesRef(v, "RdStyle", dropDownWhere, rdStyleName, overlay);
            refBox.AllowInput = false;
            return refBox;
        }

        public static RefComboBox SetRdStyleRef(WebVoucher v, string rdStyleName, string dropDownWhere)
        {
            // Overlay false, then input off.
            RefComboBox refBox =  SetArchivesRef(v, "RdStyle", dropDownWhere, rdStyleName, false);
            refBox.AllowInput = false;
            return refBox;
        }
        public static RefComboBox SetRdStyleRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "RdStyle".
            return SetRdStyleRef(v, "RdStyle", dropDownWhere, overlay);
        }

        public static RefComboBox SetRdStyleRef(WebVoucher v, string dropDownWhere)
        {
            // Field "RdStyle" and overlay false.
            return SetRdStyleRef(v, "RdStyle", dropDownWhere, false);
        }

        public static RefComboColumn SetRdStyleRef(TongGrid grid, string rdStyleName, string dropDownWhere, bool overlay)
        {
            // The grid version leaves AllowInput as the core left it.
            return SetArchivesRef(grid, "RdStyle", dropDownWhere, rdStyleName, overlay);
        }

        public static RefComboColumn SetRdStyleRef(TongGrid grid, string rdStyleName, string dropDownWhere)
        {
            // Grid, overlay false.
            return SetArchivesRef(grid, "RdStyle", dropDownWhere, rdStyleName, false);
        }


        public static RefComboColumn SetRdStyleRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "RdStyle".
            return SetRdStyleRef(grid, "RdStyle", dropDownWhere, overlay);
        }

        public static RefComboColumn SetRdStyleRef(TongGrid grid, string dropDownWhere)
        {
            // Column "RdStyle" and overlay false.
            return SetRdStyleRef(grid, "RdStyle", dropDownWhere, false);
        }
        #endregion
        #region 结算方式单据函数
        /// <summary>
        /// set SettleStyle Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="SettleStyleName">结算方式 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetSettleStyleSolidifyRef(WebVoucher v, string SettleStyleName, string SolidifyWhere)
        {
            // Saves the settlement style range on the voucher control.
            return SetSolidifyRef(v, "SettleStyle", SettleStyleName, SolidifyWhere);
        }
        /// <summary>
        /// 获取结算方式的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="SettleStyleName"></param>
        /// <returns></returns>
        public static string GetSettleStyleSolidifyRef(TongGrid grid, string SettleStyleName)
        {
            // Reads the range stored on the grid.
            return GetSolidifyRef(grid, "SettleStyle", SettleStyleName);
        }

        /// <summary>
        /// 设置结算方式的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="SettleStyleName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetSettleStyleSolidifyRef(TongGrid grid, string SettleStyleName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for SettleStyleName.
            return SetSolidifyRef(grid, "SettleStyle", SettleStyleName, SolidifyWhere);
        }
        /// <summary>
        /// 获取结算方式的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="SettleStyleName">结算方式  reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetSettleStyleSolidifyRef(WebVoucher v, string SettleStyleName)
        {
            // Reads the control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "SettleStyle", SettleStyleName);
        }
        /// <summary>
        /// set SettleStyle reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="settleStyleName">结算方式参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetSettleStyleRef(WebVoucher v, string settleStyleName, string dropDownWhere, bool overlay)
        {
            // SettleStyle has only a privilege code, so the drop-down is the caller's filter;
            // typing is switched off afterwards.
            RefComboBox refBox = SetArchivesRef(v, "SettleStyle", dropDownWhere, settleStyleName, overlay);
            refBox.AllowInput = false;
            return refBox;
        }

        public static RefComboBox SetSettleStyleRef(WebVoucher v, string settleStyleName, string dropDownWhere)
        {
            // Overlay false, then input off.
            RefComboBox refBox = SetArchivesRef(v, "SettleStyle", dropDownWhere, settleStyleName, false);
            refBox.AllowInput = false;
            return refBox;
        }
        public static RefComboBox SetSettleStyleRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "SettleStyle".
            return SetSettleStyleRef(v, "SettleStyle", dropDownWhere, overlay);
        }

        public static RefComboBox SetSettleStyleRef(WebVoucher v, string dropDownWhere)
        {
            // Field "SettleStyle" and overlay false.
            return SetSettleStyleRef(v, "SettleStyle", dropDownWhere, false);
        }

        public static RefComboColumn SetSettleStyleRef(TongGrid grid, string settleStyleName, string dropDownWhere, bool overlay)
        {
            // The grid version switches typing off only when the column exists.
            RefComboColumn rcc = SetArchivesRef(grid, "SettleStyle", dropDownWhere, settleStyleName, overlay);
            if (rcc != null)
            { rcc.AllowInput = false; }
            return rcc;
        }

        public static RefComboColumn SetSettleStyleRef(TongGrid grid, string settleStyleName, string dropDownWhere)
        {
            // Grid, overlay false, input off for an existing column.
            RefComboColumn rcc = SetArchivesRef(grid, "SettleStyle", dropDownWhere, settleStyleName, false);
            if (rcc != null)
            { rcc.AllowInput = false; }
            return rcc;
        }

        public static RefComboColumn SetSettleStyleRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "SettleStyle".
            return SetSettleStyleRef(grid, "SettleStyle", dropDownWhere, overlay);
        }

        public static RefComboColumn SetSettleStyleRef(TongGrid grid, string dropDownWhere)
        {
            // Column "SettleStyle" and overlay false.
            return SetSettleStyleRef(grid, "SettleStyle", dropDownWhere, false);
        }
        #endregion
        #region 计量单位单据函数
        /// <summary>
        /// set Unit Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="UnitName">计量单位 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetUnitSolidifyRef(WebVoucher v, string UnitName, string SolidifyWhere)
        {
            // Saves the unit range on the voucher control.
            return SetSolidifyRef(v, "Unit", UnitName, SolidifyWhere);
        }
        /// <summary>
        /// 获取计量单位的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="UnitName"></param>
        /// <returns></returns>
        public static string GetUnitSolidifyRef(TongGrid grid, string UnitName)
        {
            // Reads the unit range stored on the grid.
            return GetSolidifyRef(grid, "Unit", UnitName);
        }

        /// <summary>
        /// 设置计量单位的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="UnitName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetUnitSolidifyRef(TongGrid grid, string UnitName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for UnitName.
            return SetSolidifyRef(grid, "Unit", UnitName, SolidifyWhere);
        }
        /// <summary>
        /// 获取计量单位的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="UnitName">计量单位  reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetUnitSolidifyRef(WebVoucher v, string UnitName)
        {
            // Reads the unit control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Unit", UnitName);
        }
        /// <summary>
        /// set Unit reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="unitName">计量单位参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetUnitRef(WebVoucher v, string unitName, string dropDownWhere, bool overlay)
        {
            // Unit has only a privilege code; the voucher version switches typing off but leaves
            // AllowAdd as the core set it.
            RefComboBox refBox = SetArchivesRef(v, "Unit", dropDownWhere, unitName, overlay);
            refBox.AllowInput = false;
            return refBox;
        }

        public static RefComboBox SetUnitRef(WebVoucher v, string unitName, string dropDownWhere)
        {
            // Overlay false, then input off.
            RefComboBox refBox = SetArchivesRef(v, "Unit", dropDownWhere, unitName, false);
            refBox.AllowInput = false;
            return refBox;
        }

        public static RefComboBox SetUnitRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "Unit".
            return SetUnitRef(v, "Unit", dropDownWhere, overlay);
        }

        public static RefComboBox SetUnitRef(WebVoucher v, string dropDownWhere)
        {
            // Field "Unit" and overlay false.
            return SetUnitRef(v, "Unit", dropDownWhere, false);
        }

        public static RefComboColumn SetUnitRef(TongGrid grid, string unitName, string dropDownWhere, bool overlay)
        {
            // The grid version turns off both adding and typing, overriding the AllowAdd value the
            // privilege check set in the core.
            RefComboColumn refBox = SetArchivesRef(grid, "Unit", dropDownWhere, unitName, overlay);
            if (refBox != null)
            {
                refBox.AllowAdd = false;
                refBox.AllowInput = false;
            }
            return refBox;
        }

        public static RefComboColumn SetUnitRef(TongGrid grid, string unitName, string dropDownWhere)
        {
            // Grid, overlay false, adding and typing off for an existing column.
            RefComboColumn refBox = SetArchivesRef(grid, "Unit", dropDownWhere, unitName, false);
            if (refBox != null)
            {
                refBox.AllowAdd = false;
                refBox.AllowInput = false;
            }
            return refBox;
        }

        public static RefComboColumn SetUnitRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "Unit".
            return SetUnitRef(grid, "Unit", dropDownWhere, overlay);
        }

        public static RefComboColumn SetUnitRef(TongGrid grid, string dropDownWhere)
        {
            // Column "Unit" and overlay false.
            return SetUnitRef(grid, "Unit", dropDownWhere, false);
        }
        #endregion

        #region 项目档案电凭证函数

        /// <summary>
        /// 设置项目档案参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="projectName">栏位名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetProjectRef(WebVoucher v, string projectName, string dropDownWhere)
        {
            // Project has a family name, so the drop-down gets the project auth filter; overlay is
            // always false here.
            return SetArchivesRef(v, "Project", dropDownWhere, projectName, false);
        }

        /// <summary>
        /// 设置项目档案分录参照范围
        /// </summary>
        public static RefComboColumn SetProjectRef(TongGrid grid, string projectName, string dropDownWhere)
        {
            // Grid version, overlay false.
            return SetArchivesRef(grid, "Project", dropDownWhere, projectName, false);
        }
        #endregion
        #region 项目档案批次档案函数

        /// <summary>
        /// 公共设置参照函数
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="inventoryName"></param>
        /// <param name="dropDownWhere"></param>
        /// <param name="refWhere"></param>
        /// <param name="overlay"></param>
        /// <returns></returns>
        public static RefComboColumn SetProjectRef(TongGrid grid, string inventoryName, string dropDownWhere, string refWhere, bool overlay)
        {
            // The inventoryName parameter is the project column's name; the column is set to
            // magnifier mode with single selection.
            RefComboColumn refBox = SetArchivesRef(grid, "Project", dropDownWhere, inventoryName, overlay);
            if (refBox == null)
            {
                return null;
            }
            // Magnifier mode for the column.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: refWhere colon-prefixed if needed.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Project";
                // Non-overlay: grid SetRefWhere merges the project auth filter.
                refBox = SetRefWhere(grid, refBox, familyName, inventoryName, refWhere);
            }
            // Keeps the continuous-select button hidden; the following line marks the editor for
            // single selection.
            refBox.RefContinuumSelectButtonVisible = false;

           
            (refBox.ControlEditor as RefComboBox).Attributes["refMultiMode"] = "false";

            return refBox;
        }

        /// <summary>
        /// 公共设置参照函数
        /// </summary>
        /// <param name="v"></param>
        /// <param name="inventoryName"></param>
        /// <param name="refWhere"></param>
        /// <param name="dropDownWhere"></param>
        /// <param name="overlay"></param>
        /// <returns></returns>
        public static RefComboBox SetProjectRef(WebVoucher v, string inventoryName, string refWhere, string dropDownWhere, bool overlay)
        {
            // Voucher version: the field named inventoryName is configured with the Project page
            // and auth filter.
            RefComboBox refBox = SetArchivesRef(v, "Project", dropDownWhere, inventoryName, overlay);
            if (refBox == null)
            {

                return null;
            }

            // Magnifier mode for the control.
            refBox.ShowComboButton = false;
            refBox.ShowRefButton = true;

            //if overlay is false,voucher.dll write system default dropDownWhere,else set the range you give
            if (overlay)
            {
                // Overlay: caller's refWhere, colon ensured.
                refBox.RefWhere = TestRefWhere(refWhere);
            }
            else
            {
                string familyName = "Project";
                // Non-overlay: auth filter inserted after the colon.
                refBox = SetRefWhere(refBox, familyName, inventoryName, refWhere);
            }

           

            return refBox;
        }
        #endregion
        #region 计量单位组单据函数
        /// <summary>
        /// set UnitGroup Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="UnitGroupName">计量单位组 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetUnitGroupSolidifyRef(WebVoucher v, string UnitGroupName, string SolidifyWhere)
        {
            // Saves the unit group range on the voucher control.
            return SetSolidifyRef(v, "UnitGroup", UnitGroupName, SolidifyWhere);
        }
        /// <summary>
        /// 获取计量单位组的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="UnitGroupName"></param>
        /// <returns></returns>
        public static string GetUnitGroupSolidifyRef(TongGrid grid, string UnitGroupName)
        {
            // Reads the unit group range stored on the grid.
            return GetSolidifyRef(grid, "UnitGroup", UnitGroupName);
        }

        /// <summary>
        /// 设置计量单位组的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="UnitGroupName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetUnitGroupSolidifyRef(TongGrid grid, string UnitGroupName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for UnitGroupName.
            return SetSolidifyRef(grid, "UnitGroup", UnitGroupName, SolidifyWhere);
        }
        /// <summary>
        /// 获取计量单位组的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="UnitGroupName">计量单位组 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetUnitGroupSolidifyRef(WebVoucher v, string UnitGroupName)
        {
            // Reads the control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "UnitGroup", UnitGroupName);
        }

        /// <summary>
        /// set UnitGroup reference range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="unitGroupName">计量单位组参照控件名称</param>
        /// <param name="dropDownWhere">下拉固实范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetUnitGroupRef(WebVoucher v, string unitGroupName, string dropDownWhere, bool overlay)
        {
            // UnitGroup has no auth entry, so its drop-down is never auth-filtered and with
            // overlay false SetArchivesRef always enables adding for it.
            return SetArchivesRef(v, "UnitGroup", dropDownWhere, unitGroupName, overlay);
        }

        public static RefComboBox SetUnitGroupRef(WebVoucher v, string unitGroupName, string dropDownWhere)
        {
            // Overlay false: DropDownWhere equals dropDownWhere and adding is enabled.
            return SetArchivesRef(v, "UnitGroup", dropDownWhere, unitGroupName, false);
        }
        /// <summary>
        /// 设置计量单位组参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetUnitGroupRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "UnitGroup".
            return SetUnitGroupRef(v, "UnitGroup", dropDownWhere, overlay);
        }
        /// <summary>
        /// 设置计量单位组下拉范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="dropDownWhere">下拉范围</param>
        public static RefComboBox SetUnitGroupRef(WebVoucher v, string dropDownWhere)
        {
            // Field "UnitGroup" and overlay false.
            return SetUnitGroupRef(v, "UnitGroup", dropDownWhere, false);
        }

        public static RefComboColumn SetUnitGroupRef(TongGrid grid, string unitGroupName, string dropDownWhere, bool overlay)
        {
            // Grid counterpart; the grid core also takes the allow-add branch for UnitGroup.
            return SetArchivesRef(grid, "UnitGroup", dropDownWhere, unitGroupName, overlay);
        }

        public static RefComboColumn SetUnitGroupRef(TongGrid grid, string unitGroupName, string dropDownWhere)
        {
            // Grid, overlay false.
            return SetArchivesRef(grid, "UnitGroup", dropDownWhere, unitGroupName, false);
        }


        public static RefComboColumn SetUnitGroupRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "UnitGroup".
            return SetUnitGroupRef(grid, "UnitGroup", dropDownWhere, overlay);
        }

        public static RefComboColumn SetUnitGroupRef(TongGrid grid, string dropDownWhere)
        {
            // Column "UnitGroup" and overlay false.
            return SetUnitGroupRef(grid, "UnitGroup", dropDownWhere, false);
        }
        #endregion
        #region 仓库档案单据函数
        /// <summary>
        /// set Warehouse Solidify Range
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="WarehouseName">仓库档案 reference control name</param>
        /// <param name="SolidifyWhere">Solidify Range</param>
        public static RefComboBox SetWarehouseSolidifyRef(WebVoucher v, string WarehouseName, string SolidifyWhere)
        {
            // Saves the warehouse range on the voucher control.
            return SetSolidifyRef(v, "Warehouse", WarehouseName, SolidifyWhere);
        }
        /// <summary>
        /// 获取仓库档案的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="WarehouseName"></param>
        /// <returns></returns>
        public static string GetWarehouseSolidifyRef(TongGrid grid, string WarehouseName)
        {
            // Reads the warehouse range stored on the grid.
            return GetSolidifyRef(grid, "Warehouse", WarehouseName);
        }

        /// <summary>
        /// 设置仓库档案的固实范围
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="WarehouseName"></param>
        /// <param name="SolidifyWhere"></param>
        /// <returns></returns>
        public static RefComboColumn SetWarehouseSolidifyRef(TongGrid grid, string WarehouseName, string SolidifyWhere)
        {
            // Writes the range to the grid attribute for WarehouseName.
            return SetSolidifyRef(grid, "Warehouse", WarehouseName, SolidifyWhere);
        }
        /// <summary>
        /// 获取仓库档案的固实范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="WarehouseName">仓库档案 reference control name</param>
        /// <returns>Solidify Range,if has no range then return null</returns>
        public static string GetWarehouseSolidifyRef(WebVoucher v, string WarehouseName)
        {
            // Reads the warehouse control's SolidifyRefWhere attribute, or null.
            return GetSolidifyRef(v, "Warehouse", WarehouseName);
        }

        /// <summary>
        /// 设置仓库参照范围
        /// </summary>
        /// <param name="v">voucher</param>
        /// <param name="warehouseName">仓库参照控件名称</param>
        /// <param name="dropDownWhere">下拉范围</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        public static RefComboBox SetWarehouseRef(WebVoucher v, string warehouseName, string dropDownWhere, bool overlay)
        {
            // Warehouse has a family name, so with overlay false the drop-down is prefixed by the
            // warehouse auth filter.
            return SetArchivesRef(v, "Warehouse", dropDownWhere, warehouseName, overlay);
        }

        public static RefComboBox SetWarehouseRef(WebVoucher v, string warehouseName, string dropDownWhere)
        {
            // Overlay false: auth filter plus dropDownWhere.
            return SetArchivesRef(v, "Warehouse", dropDownWhere, warehouseName, false);
        }
        public static RefComboBox SetWarehouseRef(WebVoucher v, string dropDownWhere, bool overlay)
        {
            // Field name defaults to "Warehouse".
            return SetWarehouseRef(v, "Warehouse", dropDownWhere, overlay);
        }

        public static RefComboBox SetWarehouseRef(WebVoucher v, string dropDownWhere)
        {
            // Field "Warehouse" and overlay false.
            return SetWarehouseRef(v, "Warehouse", dropDownWhere, false);
        }

        public static RefComboColumn SetWarehouseRef(TongGrid grid, string warehouseName, string dropDownWhere, bool overlay)
        {
            // Grid counterpart using the column named warehouseName.
            return SetArchivesRef(grid, "Warehouse", dropDownWhere, warehouseName, overlay);
        }

        public static RefComboColumn SetWarehouseRef(TongGrid grid, string warehouseName, string dropDownWhere)
        {
            // Grid, overlay false.
            return SetArchivesRef(grid, "Warehouse", dropDownWhere, warehouseName, false);
        }


        public static RefComboColumn SetWarehouseRef(TongGrid grid, string dropDownWhere, bool overlay)
        {
            // Column name defaults to "Warehouse".
            return SetWarehouseRef(grid, "Warehouse", dropDownWhere, overlay);
        }

        public static RefComboColumn SetWarehouseRef(TongGrid grid, string dropDownWhere)
        {
            // Column "Warehouse" and overlay false.
            return SetWarehouseRef(grid, "Warehouse", dropDownWhere, false);
        }
        #endregion
        #region 公有私有utility函数
        /// <summary>
        /// Internal Solidify Ref Set function executes the actual setting logic for the various
        /// archives objects.
        /// </summary>
        /// <param name="v">The voucher control object</param>
        /// <param name="archives">The name of the archives soldify reference control</param>
        /// <param name="archivesName">The specific field name of this archives</param>
        /// <param name="refWhere">solidify reference range</param> 
        private static RefComboBox SetSolidifyRef(WebVoucher v, string archives, string archivesName, string refWhere)
        {
            // Argument checks come first, so a null voucher or an empty field name throws even
            // when the archive name is valid.
            if (v == null)
                throw new ArgumentNullException("v");
            // The parameter name in the exception is built from the archive type, e.g. "BOMName".
            if (string.IsNullOrEmpty(archivesName))
                throw new ArgumentNullException(archives + "Name");

            // FindControl followed by the 'as' cast gives null both when no control has this ID
            // and when the control found is not a RefComboBox.
            RefComboBox refBox = v.FindControl(archivesName) as RefComboBox;
            //reference control is null,just return null.
            if (refBox == null)
            {
                // The missing-control test comes before the archive check, so an unknown archive
                // name only throws when the control exists.
                return null;
            }
            // Names not in archivesHrefTable are rejected with a general Exception.
            if (!archivesHrefTable.ContainsKey(archives))
            {
                throw new Exception(archivesName + "不是正确的档案名称");
            }
            // Only an attribute is written; GetSolidifyRef reads it back, and DropDownWhere and
            // RefWhere are not changed here.
            refBox.Attributes["SolidifyRefWhere"] = refWhere;

            return refBox;
        }

        /// <summary>
        /// 内部公共方法,用于获取参照控件的固实范围
        /// </summary>
        /// <param name="v">单据</param>
        /// <param name="archives">档案类型</param>
        /// <param name="archivesName">档案名称</param>
        private static string GetSolidifyRef(WebVoucher v, string archives, string archivesName)
        {
            // Same argument checks as SetSolidifyRef.
            if (v == null)
                throw new ArgumentNullException("v");
            if (string.IsNullOrEmpty(archivesName))
                throw new ArgumentNullException(archives + "Name");

            // The control is looked up the same way as when the range was stored.
            RefComboBox refBox = v.FindControl(archivesName) as RefComboBox;
            //reference control is null,just return null.
            if (refBox == null)
            {
                // A missing control yields null rather than an exception.
                return null;
            }
            // The archive check mirrors the setter, so the same names are accepted on both sides.
            if (!archivesHrefTable.ContainsKey(archives))
            {
                throw new Exception(archivesName + "不是正确的档案名称");
            }
            // Null when no range was stored for this control.
            return refBox.Attributes["SolidifyRefWhere"];
        }

        /// <summary>
        /// 设置空结点，下拉范围,电子凭证
        /// </summary>
        /// <param name="v">WebVoucher</param>
        /// <param name="dropDownWhere">参照控件的下拉范围</param>
        /// <param name="archivesName">参照控件名称</param>
        public static RefComboBox SetInvBarCodeRef(WebVoucher v, string dropDownWhere, string archivesName)
        {
            // Unlike the archive cores there is no field-name check, no archive lookup and no auth
            // filter; the drop-down filter is set exactly as given.
            if (v == null)
                throw new ArgumentNullException("v");
            // A missing control, or one that is not a RefComboBox, returns null.
            RefComboBox refBox = v.FindControl(archivesName) as RefComboBox;
            if (refBox == null)
            {
                return null;
            }
            // Adding is always off and typing always on for this control.
            refBox.AllowAdd = false;
            refBox.AllowInput = true;
            refBox.DropDownWhere = dropDownWhere;
            return refBox;
        }

        /// <summary>
        /// 设置空结点，下拉范围,分录
        /// </summary>
        /// <param name="grid">grid</param>
        /// <param name="dropDownWhere">参照控件的下拉范围</param>
        /// <param name="archivesName">参照控件名称</param>
        public static RefComboColumn SetInvBarCodeRef(TongGrid grid, string dropDownWhere, string archivesName)
        {
            // Grid counterpart with the same fixed flags.
            if (grid == null)
                throw new ArgumentNullException("grid");

            // ColumnFromName plus the cast gives null for a missing or non-reference column.
            RefComboColumn refBox = grid.ColumnFromName(archivesName) as RefComboColumn;
            if (refBox == null)
            {
                return null;
            }

            // Adding off, typing on, filter set verbatim.
            refBox.AllowAdd = false;
            refBox.AllowInput = true;
            refBox.DropDownWhere = dropDownWhere;
            return refBox;
        }
        /// <summary>
        /// 内部公共方法,用于参照档案控件的处理及设置默认下拉范围
        /// </summary>
        /// <param name="v">单据</param>
        /// <param name="archives">档案类型</param>
        /// <param name="dropDownWhere">参照控件的下拉范围</param>
        /// <param name="archivesName">参照控件名称</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        private static RefComboBox SetArchivesRef(WebVoucher v, string archives, string dropDownWhere, string archivesName, bool overlay)
        {
            // Shared core for the voucher archive helpers; it returns null without side effects
            // when the control is missing and throws for names absent from archivesHrefTable.
            if (v == null)
                throw new ArgumentNullException("v");
            if (string.IsNullOrEmpty(archivesName))
                throw new ArgumentNullException(archives + "Name");

            // The control must be a RefComboBox; other control types give null.
            RefComboBox refBox = v.FindControl(archivesName) as RefComboBox;

            if (refBox == null)
            {
                return null;
            }
            if (!archivesHrefTable.ContainsKey(archives))
            {
                throw new Exception(archivesName + "不是正确的档案名称");
            }

            // Read once per call; on the non-overlay path a true value hides the add button
            // whatever the privilege says.
            bool currentAccountTransfer = GetSystemOption.IsCurrentAccountTransfer();
            // The add page is set on both overlay paths.
            refBox.RefAddPage = archivesHrefTable[archives];
            // The auth string is stored as an attribute on both paths, but only the non-overlay
            // path puts it into DropDownWhere.
            refBox.Attributes["AuthString"] = GetAuthString(archives);
            // Overlay: DropDownWhere is replaced by dropDownWhere, and AllowAdd and RefBussCode
            // are left untouched.
            if (overlay)
            {
                refBox.DropDownWhere = dropDownWhere;
            }
            else
            {
                // Uses the auth string just stored, so it matches what GetAuthString returned
                // above.
                string authString = refBox.Attributes["AuthString"];

                //档案控件参照权限
                if (RefSetHelper.archivesHasAuthTable.ContainsKey(archives))
                {
                    // Element 0 is the privilege code used both for the new-record right and as
                    // RefBussCode.
                    PrivilegeManager pm = new PrivilegeManager(archivesHasAuthTable[archives][0] as string);
                    refBox.RefBussCode = archivesHasAuthTable[archives][0] as string;
                    // && binds tighter than ||, so adding is disabled when the user lacks the
                    // new-record privilege or when the account-transfer flag is set.
                    if (pm != null && pm.HasNewPrivilege == false || currentAccountTransfer)
                    {
                        refBox.AllowAdd = false;
                        refBox.RefAddButtonVisible = false;
                    }
                    else
                    {
                        // Both AllowAdd and the add button are enabled together.
                        refBox.AllowAdd = true;
                        refBox.RefAddButtonVisible = true;
                    }
                }
                else//文本栏位参照加上了档案控件的白名单直接设成允许增加
                {
                    // Archive names with no auth entry, such as UnitGroup, always get the add
                    // button.
                    refBox.AllowAdd = true;
                    refBox.RefAddButtonVisible = true;
                }

                // dropDownWhere must be non-null on this path because it is trimmed; the " and "
                // joiner is added only when both parts are non-blank.
                if (dropDownWhere.Trim().Length > 0 && authString.Trim().Length > 0)
                {
                    dropDownWhere = " and " + dropDownWhere;
                }

                // Example: auth "DepartmentDTO.ID in ('1')" and dropDownWhere "Code like '01%'"
                // give "DepartmentDTO.ID in ('1') and Code like '01%'"; with an empty auth string
                // DropDownWhere is dropDownWhere alone.
                refBox.DropDownWhere = authString + dropDownWhere;
            }
            // Every configured voucher control ends with refMultiMode "false", on both overlay
            // paths.
            refBox.Attributes["refMultiMode"] = "false";
            return refBox;
        }


        /// <summary>
        /// Makes sure a magnifier filter has the prefix:condition shape by adding a leading colon
        /// when refWhere has none; text that already contains a colon is returned unchanged.
        /// </summary>
        private static string TestRefWhere(string refWhere)
        {
            // Null becomes a single space, so the result is ": " rather than an exception.
            if (refWhere == null)
            {
                refWhere = " ";
            }
            // Only the number of pieces matters here; the pieces themselves are not used.
            string[] test = refWhere.Split(new char[] { ':' });
            // Example: "Code='1'" splits into one piece and becomes ":Code='1'"; "X:Code='1'" has
            // two pieces and is kept as it is.
            if (test.Length < 2)
            {
                refWhere = ":" + refWhere;
            }
            return refWhere;
        }

        /// <summary>
        /// 内部公共方法,用于设置参照控件(键:dropDownWhere,useRefWhere:true)的范围
        /// </summary>
        /// <param name="refCB">参照控件</param>
        /// <param name="archives">档案类型</param>
        /// <param name="archivesName">参照控件名称</param>
        /// <param name="refWhere">参照条件</param>
        private static RefComboBox SetRefWhere(RefComboBox refCB, string archives, string archivesName, string refWhere)
        {

            // Recomputes the auth string for the archive and stores it on the control, overwriting
            // the value SetArchivesRef wrote.
            refCB.Attributes["AuthString"] = GetAuthString(archives);

            string Authstr = refCB.Attributes["AuthString"];
            // Null or blank refWhere goes to the else branch, which yields ":" plus the auth
            // string, e.g. just ":" when there is none.
            if (refWhere != null && refWhere.Trim().Length > 0)
            {
                // The text before the first colon is the prefix and the text after it is the
                // condition.
                string[] refWhereArray = refWhere.Split(new char[] { ':' });

                // With a non-blank refWhere an empty auth string is replaced by " 1=1 " so the "
                // and " joiner below always has a left operand.
                if (Authstr.Trim().Length == 0)
                {
                    Authstr = " 1=1 ";
                }

                // No colon: the whole text is the condition and goes after the auth part, e.g.
                // "Code='1'" with no auth gives ": 1=1  and Code='1'"; this case returns without
                // touching the category tree.
                if (refWhereArray.Length < 2)
                {
                    if (refWhereArray[0].Trim().Length > 0)
                    {
                        refCB.RefWhere = ":" + Authstr + " and "+refWhereArray[0];
                    }
                    else
                    {
                        refCB.RefWhere = ":" + Authstr;
                    }
                    return refCB;
                }
                else
                {
                    // With a colon the text before it is kept as the prefix and the auth part is
                    // inserted right after the colon; any text after a second colon is not carried
                    // over.
                    if (refWhereArray[1].Trim().Length > 0)
                    {
                        // Example: "X:Code='1'" with auth "A" gives "X:A and Code='1'".
                        refCB.RefWhere = refWhereArray[0] + ":" + Authstr + " and " + refWhereArray[1];
                    }
                    else
                    {
                        // Example: "X:" with auth "A" gives "X:A".
                        refCB.RefWhere = refWhereArray[0] + ":" + Authstr;
                    }
                }
            }
            else
            {
                // Early return here as well, so only the two-part case below turns the category
                // tree on.
                refCB.RefWhere = ":" + Authstr;
                return refCB;
            }

            // Reached only when refWhere contained a colon.
            refCB.RefCategoryTreeVisible = true;
            return refCB;
        }

        /// <summary>
        /// 内部公共方法,用于设置参照控件的固实范围
        /// </summary>
        /// <param name="grid">分录控件</param>
        /// <param name="archives">档案类型</param>
        /// <param name="archivesName">参照控件名称</param>
        /// <param name="refWhere">固实范围</param>
        private static RefComboColumn SetSolidifyRef(TongGrid grid, string archives, string archivesName, string refWhere)
        {
            // Grid counterpart of the voucher SetSolidifyRef, with the same argument checks.
            if (grid == null)
                throw new ArgumentNullException("grid");
            if (string.IsNullOrEmpty(archivesName))
                throw new ArgumentNullException(archives + "Name");

            // The column must exist and be a RefComboColumn, otherwise null is returned before the
            // archive check.
            RefComboColumn refBox = grid.ColumnFromName(archivesName) as RefComboColumn;

            if (refBox == null)
            {
                return null;
            }
            if (!archivesHrefTable.ContainsKey(archives))
            {
                // Unknown archive names throw once the column is known to exist.
                throw new Exception(archivesName + "不是正确的档案名称");
            }
            if (grid != null)
            {

                // The key includes the column name, e.g. "Solidify_Warehouse", so several
                // reference columns on one grid keep separate ranges.
                grid.Attributes["Solidify_" + archivesName] = refWhere;
            }

            return refBox;
        }
        //根据grid的solidify属性值,获取solidify refwhere
        private static string GetSolidifyRef(TongGrid grid, string archives, string archivesName)
        {
            // Same checks as the grid setter.
            if (grid == null)
                throw new ArgumentNullException("grid");
            if (string.IsNullOrEmpty(archivesName))
                throw new ArgumentNullException(archives + "Name");

            // The column is looked up only to decide between null and the stored value.
            RefComboColumn refBox = grid.ColumnFromName(archivesName) as RefComboColumn;

            if (refBox == null)
            {
                return null;
            }
            if (!archivesHrefTable.ContainsKey(archives))
            {
                // Rejects archive names the setter would also reject.
                throw new Exception(archivesName + "不是正确的档案名称");
            }

            // Null when no range was stored under this column's key.
            return grid.Attributes["Solidify_" + archivesName];
        }

        /// <summary>
        /// 内部公共方法,用于通过档案名称设置并处理单据分录中的参照控件
        /// </summary>
        /// <param name="grid">分录控件</param>
        /// <param name="archives">档案类型</param>
        /// <param name="dropDownWhere">参照控件的下拉范围</param>
        /// <param name="archivesName">参照控件名称</param>
        /// <param name="overlay">
        /// true:覆盖原先的参照范围(dropDownWhere);
        /// false</param>
        /// <returns></returns>
        private static RefComboColumn SetArchivesRef(TongGrid grid, string archives, string dropDownWhere, string archivesName, bool overlay)
        {
            // Shared grid core; it mirrors the voucher one but finds the column with
            // ColumnFromName and keeps the auth string on the grid.
            if (grid == null)
                throw new ArgumentNullException("grid");
            if (string.IsNullOrEmpty(archivesName))
                throw new ArgumentNullException(archives + "Name");

            // A missing or non-reference column gives null before the archive check.
            RefComboColumn refBox = grid.ColumnFromName(archivesName) as RefComboColumn;

            if (refBox == null)
            {
                return null;
            }
            if (!archivesHrefTable.ContainsKey(archives))
            {
                throw new Exception(archivesName + "不是正确的档案名称");
            }

            #region 也需要给分录这种放大镜设置add字段.
            if (refBox != null)
            {
                // The add page is set on both overlay paths.
                refBox.RefAddPage = archivesHrefTable[archives];
                // Stored under "AuthString_" plus the column name; the grid SetRefWhere later
                // overwrites the same key.
                grid.Attributes["AuthString_" + archivesName] = GetAuthString(archives);
            #endregion
                if (overlay)
                {
                    // Overlay: the caller's filter replaces the column's, and add flags stay as
                    // they were.
                    refBox.DropDownWhere = dropDownWhere;
                }
                else
                {
                    // Reads back the auth string stored just above.
                    string authString = grid.Attributes["AuthString_" + archivesName];

                    //档案控件参照权限
                    if (RefSetHelper.archivesHasAuthTable.ContainsKey(archives))
                    {
                        // Element 0 is both the privilege code checked here and the column's
                        // RefBussCode.
                        PrivilegeManager pm = new PrivilegeManager(archivesHasAuthTable[archives][0] as string);
                        refBox.RefBussCode = archivesHasAuthTable[archives][0] as string;
                        // Only the new-record privilege decides here; the account-transfer option
                        // that the voucher core consults is not read in this method.
                        if (pm != null && pm.HasNewPrivilege == false)
                        {
                            refBox.AllowAdd = false;
                            refBox.RefAddButtonVisible = false;
                        }
                        else
                        {
                            refBox.AllowAdd = true;
                            refBox.RefAddButtonVisible = true;
                        }
                    }
                    else//文本栏位参照加上了档案控件的白名单直接设成允许增加
                    {
                        // Archive names without an auth entry always allow adding on the column.
                        refBox.AllowAdd = true;
                        refBox.RefAddButtonVisible = true;
                    }

                    // dropDownWhere must be non-null on this path; " and " is inserted only when
                    // both parts are non-blank.
                    if (dropDownWhere.Trim().Length > 0 && authString.Trim().Length > 0)
                    {
                        dropDownWhere = " and " + dropDownWhere;
                    }

                    // Example: auth "A" and dropDownWhere "B" give "A and B"; empty auth gives
                    // "B".
                    refBox.DropDownWhere = authString + dropDownWhere;
                }
            }
            // Applied on both paths; callers that want the button visible, such as the grid
            // inventory helpers, must set it after this call.
            refBox.RefContinuumSelectButtonVisible = false;
            return refBox;
        }

        //设置grid的参照控件的参照范围
        private static RefComboColumn SetRefWhere(TongGrid grid, RefComboColumn refCB, string archives, string archivesName, string refWhere)
        {
            // Does nothing and returns null for a null column, so callers may pass the core's
            // result straight through.
            if (refCB != null)
            {
                // Recomputes the auth string and stores it on the grid under the column's key.
                grid.Attributes["AuthString_" + archivesName] = GetAuthString(archives);
                string Authstr = grid.Attributes["AuthString_" + archivesName];
                // Null or blank refWhere leads to ":" plus the auth string and an early return.
                if (refWhere != null && refWhere.Trim().Length > 0)
                {
                    // Splits into prefix and condition at the first colon.
                    string[] refWhereArray = refWhere.Split(new char[] { ':' });

                    // An empty auth string becomes " 1=1 " so the joiner has a left operand.
                    if (Authstr.Trim().Length == 0)
                    {
                        Authstr = " 1=1 ";
                    }

                    // No colon: auth part first, then the caller's condition, e.g. "Code='1'"
                    // gives ": 1=1  and Code='1'"; returns early.
                    if (refWhereArray.Length < 2)
                    {
                        if (refWhereArray[0].Trim().Length > 0)
                        {
                            refCB.RefWhere = ":" + Authstr + " and " + refWhereArray[0];
                        }
                        else
                        {
                            refCB.RefWhere = ":" + Authstr;
                        }
                        return refCB;
                    }
                    else
                    {
                        // With a colon, the auth part goes right after it; anything after a second
                        // colon is not carried over.
                        if (refWhereArray[1].Trim().Length > 0)
                        {
                            // Example: "X:Code='1'" with auth "A" gives "X:A and Code='1'".
                            refCB.RefWhere = refWhereArray[0] + ":" + Authstr + " and " + refWhereArray[1];
                        }
                        else
                        {
                            refCB.RefWhere = refWhereArray[0] + ":" + Authstr;
                        }
                    }
                }
                else
                {
                    // Blank refWhere gives ":" plus the auth string.
                    refCB.RefWhere = ":" + Authstr;
                    return refCB;
                }

                // RefBussCode and the category tree are set only in the two-part case, which is
                // the only one that reaches this point.
                if (archivesHasAuthTable.ContainsKey(archives))
                {
                    refCB.RefBussCode = archivesHasAuthTable[archives][0] as string;
                }
                // Hides the continuous-select button, so grid callers that want it must set it
                // afterwards.
                refCB.RefContinuumSelectButtonVisible = false;
                refCB.RefCategoryTreeVisible = true;
            }
            return refCB;
        }

        #endregion

        //自定义档案参照控件根据倒入模版不同定义的值,设置默认的参照值
        /// <summary>
        /// 检查名字是否表示是个自定义项        
        /// </summary>
        private static bool NameContainsUserDefineItem(string name)
        {
            // Matches on two ID prefixes; name must not be null because StartsWith is called on it
            // directly, and StartsWith(string) compares culture-sensitively.
            return name.StartsWith("priuserdefnvc") || name.StartsWith("pubuserdef");
        }

        /// <summary>
        /// 设置自定义档案项的参照控件默认参照值
        /// </summary>
        /// <param name="voucher"></param>
        public static void SetUserDefineItem(WebVoucher voucher)
        {
            // One PrivilegeManager without a code serves all auth-string lookups in both loops
            // below.
            PrivilegeManager pm = new PrivilegeManager();
            // Any exception ends the whole walk and is absorbed by the empty catch, leaving
            // controls not yet reached as they were.
            try
            {
                // Only direct children of the voucher are visited; controls nested deeper are not.
                foreach (Control item in voucher.Controls)
                {
                    // Controls that are not RefTextBox are skipped before the name test, so only
                    // reference text boxes with a user-defined ID prefix are configured.
                    if (item is RefTextBox
                        && NameContainsUserDefineItem(item.ID))
                    {
                        RefTextBox rt = item as RefTextBox;
                        // Every such box first includes stopped records; the cases below set this
                        // back to false for some types.
                        rt.Attributes["refPopDisplayIncludeStop"] = "true";
                        // Dispatches on the DTO the box references; types without a case keep only
                        // the default attribute and the add-button rule.
                        switch ((item as RefTextBox).RefObject)
                        {
                            case "BusiTypeDTO":
                                // Business types get a fixed filter with no auth part and no colon
                                // prefix, and stopped records are excluded.
                                rt.RefWhere = "IsSystem=2 OR IsSystem=0";
                                rt.Attributes["refPopDisplayIncludeStop"] = "false";
                                break;
                            case "PersonDTO":
                                // The auth string is placed after a leading colon, the same
                                // prefix:condition layout that SetRefWhere builds.
                                rt.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.ClerkArchiveID);
                                rt.RefBussCode = "AA1002";
                                break;
                            case "PartnerDTO":
                                rt.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.CustomerArchiveID);
                                // Partners also get the default-address condition after the auth
                                // filter.
                                rt.RefWhere += " and ((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null)) ";
                                rt.RefBussCode = "AA1003";
                                break;
                            case "DepartmentDTO":
                                rt.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.DepartmentArchiveID);
                                rt.RefBussCode = "AA1001";
                                break;
                            case "InventoryDTO":
                                rt.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.InventoryArchiveID);
                                // Inventory also gets the main-unit or single-unit condition, as
                                // in SetInventoryRef.
                                rt.RefWhere += " and ((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))";
                                rt.RefBussCode = "AA1022";
                                break;
                            case "WarehouseDTO":
                                rt.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.WarehourseArchiveID);
                                rt.RefBussCode = "AA1023";
                                break;
                            case "UserDTO":
                                // Users get an auth filter but no RefBussCode.
                                rt.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.MakerArchiveID);
                                break;
                            case "UnitDTO":
                                // Units, currencies, districts and styles only exclude stopped
                                // records and keep their existing filter.
                                rt.Attributes["refPopDisplayIncludeStop"] = "false";
                                break;
                            case "CurrencyDTO":
                                rt.Attributes["refPopDisplayIncludeStop"] = "false";
                                break;
                            case "DistrictDTO":
                                rt.Attributes["refPopDisplayIncludeStop"] = "false";
                                break;
                            case "RdStyleDTO":
                                rt.Attributes["refPopDisplayIncludeStop"] = "false";
                                break;
                        }
                        //添加自定义参照控件默认隐藏增加档案按钮，有权限才允许添加
                        rt.RefAddButtonVisible = HasAddAuth(rt.RefObject);
                    }
                }

                //给分录中的主控件默认隐藏增加档案按钮,有权限才允许添加
                foreach (TongGrid grid in voucher.Grids)
                {
                    // Every column of every grid is examined; null entries are skipped.
                    foreach (TongColumn column in grid.TongColumns)
                    {
                        if (column != null)
                        {
                            // The name test on FieldName runs before the type test, so FieldName
                            // must be non-null for every non-null column.
                            if (NameContainsUserDefineItem(column.FieldName) && column is RefColumn)
                            {
                                RefColumn rc = column as RefColumn;
                                // For columns the add visibility is decided before the switch, for
                                // text boxes after it; the switch does not touch it, so the result
                                // is the same.
                                bool addAuth = HasAddAuth(rc.RefDtoName);
                                rc.RefAddButtonVisible = addAuth;

                                (rc.ControlEditor as WebControl).Attributes["refPopDisplayIncludeStop"] = "true";
                                //给分录控件的参照参照字段使用权限过滤
                                //格式为DtoName.PropertyName in ('',...)
                                //familyName代表档案的类型,如客户(Customer)
                                switch (rc.RefDtoName)
                                {
                                    case "BusiTypeDTO":
                                        // Fixed filter for business types on columns, as for text
                                        // boxes.
                                        rc.RefWhere = "IsSystem=2 OR IsSystem=0";
                                        (rc.ControlEditor as WebControl).Attributes["refPopDisplayIncludeStop"] = "false";
                                        break;
                                    case "PersonDTO":
                                        // Columns use the same colon-prefixed auth layout as the
                                        // text boxes above.
                                        rc.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.ClerkArchiveID);
                                        rc.RefBussCode = "AA1002";
                                        break;
                                    case "PartnerDTO":
                                        rc.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.CustomerArchiveID);
                                        // Default-address condition appended for partner columns.
                                        rc.RefWhere += " and ((PartnerDTO.PartnerAddresDTOs.IsDefaultAddress=1) or (PartnerDTO.PartnerAddresDTOs.IsDefaultAddress is null)) ";
                                        rc.RefBussCode = "AA1003";
                                        break;
                                    case "DepartmentDTO":
                                        rc.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.DepartmentArchiveID);
                                        rc.RefBussCode = "AA1001";
                                        break;
                                    case "InventoryDTO":
                                        rc.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.InventoryArchiveID);
                                        // Main-unit or single-unit condition appended for
                                        // inventory columns.
                                        rc.RefWhere += " and ((InventoryDTO.InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.isSingleUnit=1))";
                                        rc.RefBussCode = "AA1022";
                                        break;
                                    case "WarehouseDTO":
                                        rc.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.WarehourseArchiveID);
                                        rc.RefBussCode = "AA1023";
                                        break;
                                    case "UserDTO":
                                        // Users get only the auth filter.
                                        rc.RefWhere = ":" + pm.GetAuthString(Ufida.T.EAP.Privilege.AuthArchivesEnum.MakerArchiveID);
                                        break;
                                    case "UnitDTO":
                                        (rc.ControlEditor as WebControl).Attributes["refPopDisplayIncludeStop"] = "false";
                                        break;
                                    case "CurrencyDTO":
                                        (rc.ControlEditor as WebControl).Attributes["refPopDisplayIncludeStop"] = "false";
                                        break;
                                    case "DistrictDTO":
                                        (rc.ControlEditor as WebControl).Attributes["refPopDisplayIncludeStop"] = "false";
                                        break;
                                    case "RdStyleDTO":
                                        (rc.ControlEditor as WebControl).Attributes["refPopDisplayIncludeStop"] = "false";
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        //根据dto的名字找到对应的权限号,如果有增加权限，就返回true
        private static bool HasAddAuth(string activeDtoName)
        {
            //判断是否存在session
            Dictionary<string, bool> addAuthTable = TPContext.Current.Session["RefSetHelper_activeAuths"] == null
                ? new Dictionary<string, bool>()
                : TPContext.Current.Session["RefSetHelper_activeAuths"] as Dictionary<string, bool>;

            // authID stays null for DTO names not listed below.
            string authID = null;
            // Maps the DTO name to the privilege code used for the Add check; each code equals the
            // one archivesHasAuthTable holds for the same archive.
            switch (activeDtoName)
            {
                case "InventoryDTO":
                    authID = "AA1022";
                    break;
                case "PartnerDTO":
                    authID = "AA1003";
                    break;
                case "DepartmentDTO":
                    authID = "AA1001";
                    break;
                case "InvLocationDTO":
                    authID = "AA1024";
                    break;
                case "DistrictDTO":
                    authID = "AA1028";
                    break;
                case "ExpenseItemDTO":
                    authID = "AA3002";
                    break;
                case "IncomeDTO":
                    authID = "AA3001";
                    break;
                case "UnitDTO":
                    authID = "AA1021";
                    break;
                case "PersonDTO":
                    authID = "AA1002";
                    break;
                case "CurrencyDTO":
                    authID = "AA3006";
                    break;
                case "BankAccountDTO":
                    authID = "AA3005";
                    break;
                case "WarehouseDTO":
                    authID = "AA1023";
                    break;
                case "SettleStyleDTO":
                    authID = "AA3004";
                    break;
                case "RdStyleDTO":
                    authID = "AA1025";
                    break;
                case "InventoryClassDTO":
                    authID = "AA1081";
                    break;
                case "PartnerClassDTO":
                    authID = "AA1080";
                    break;
                case "BusiTypeDTO":
                    authID = "AA1026";
                    break;
                default:
                    break;
            }

            // Checked after the switch; a null or empty name returns false without touching the
            // cache or calling the service.
            if (string.IsNullOrEmpty(activeDtoName))
            {
                return false;
            }

            //判断有没有此表示的权限
            if (!addAuthTable.ContainsKey(activeDtoName))
            {
                // The service is called only on a cache miss; the answer is then kept for the rest
                // of the session under the DTO name.
                IOperationAuthService operAuthService = ServiceFactory.getService<IOperationAuthService>();

                // Asks whether the current user holds the "Add" operation right for the mapped
                // code.
                bool addAuth = operAuthService.IsHasAuth(TPContext.Current.User.UserID, authID, "Add");
                addAuthTable.Add(activeDtoName, addAuth);
                // The dictionary is written back to the session after each new entry, which also
                // stores it there the first time.
                TPContext.Current.Session["RefSetHelper_activeAuths"] = addAuthTable;
            }

            // A cached value is returned as is, so a change of rights is not seen while the
            // session entry remains.
            return addAuthTable[activeDtoName];
        }
    }
}
