/*
 * Adjusts the replenishment (RRA) feature to the account's options. SetRRAControlName picks four
 * display texts from resources, depending on whether PS is enabled, whether SA process merge is on
 * and whether the new-retail or BC retail option is active. It writes those texts into column
 * titles, a menu name and tooltips through one batch of SQL updates. SetRRAMenuVisibility shows or
 * hides RRA menus, privileges, buttons, columns and search fields, and sets AA_BusiType codes 73
 * and 74 to isSystem 2 or 1. Both static methods read the current context and write through
 * MetaDataProcessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using System.Resources;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Util;

namespace Ufida.T.UA.DI
{
    public class RRAFunctionEnableHelper
    {
        /// <summary>
        /// Menu code that SetRRAMenuVisibility shows and hides together with the other RRA menus.
        /// </summary>
        private const string RRACONFIGDI_MENUCODE = "DI2001";
        public static void SetRRAControlName()
        {
            var functionIsEnablePS = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            var functionIsEnable = Ufida.T.SCM.Base.SCMOption.IsFunctionEnableREorNewRE() || Ufida.T.SCM.Base.SCMOption.IsOpenBCRetailStatus();
            var replaceText = new StringBuilder();
            // Placeholder {0} receives localRRAName, {1} storeRRAName, {2} localRRAReportName and
            // {3} storeRRAName1, following the argument order of the string.Format call at the
            // end.
            replaceText.AppendLine(" update [eap_edittablecolumn] set Title ='{0}'\r\n                            where TableID in (select ID from eap_EditTable where Name='RRAStoreCustomerTable')\r\n                            and FieldName='RequestQuantity' ;");
            replaceText.AppendLine(" update [eap_EditTableColumn] set Title ='{1}' where \r\n                                    TableID in (select ID from eap_EditTable where Name='RRAInventoryTable' and DtoName='RRAInventoryDTO')\r\n                                    and Name='RequestTotalQuantity'; ");
            // {2} is used four times: for menu DI1001, its menu-tree entry and the
            // StoreReplenishmentRule column title in two edit tables.
            replaceText.AppendLine(" UPDATE EAP_MENU SET NAME='{2}' WHERE CODE='DI1001'");
            replaceText.AppendLine(" update [eap_edittablecolumn] set Title ='{2}' where \r\n                                    TableID in (select ID from eap_EditTable where Name='ReplenishmentRuleSetting_Store' and DtoName='RRARuleSet_StoreDTO') \r\n                                    and FieldName='StoreReplenishmentRule'");
            replaceText.AppendLine(" update [eap_edittablecolumn] set Title ='{2}' where\r\n                                    TableID in (select ID from eap_EditTable where Name='RRAInventoryTable' and DtoName='RRAInventoryDTO')\r\n                                    and FieldName='StoreReplenishmentRule'");
            replaceText.AppendLine(" UPDATE EAP_MenuTreeRelation SET Name = '{2}' WHERE MenuCode='DI1001' ");
            // {3} sets the SelectVoucher tooltip for DI1015 in both EAP_BusOperation and
            // EAP_BusOperation_User.
            replaceText.AppendLine(" UPDATE EAP_BusOperation SET ToolTip='{3}'  WHERE Code='DI1015' AND OperationName='SelectVoucher' ");
            replaceText.AppendLine(" UPDATE EAP_BusOperation_User SET ToolTip='{3}'  WHERE Code='DI1015' AND OperationName='SelectVoucher' ");

            // GetResourceValue is an instance method, so this static method creates a helper
            // object to call it.
            var rraFunctionEnableHelper = new RRAFunctionEnableHelper();
            // The defaults are the texts for keys 101010, 101012, 101005 and 101014; the branches
            // below replace some of them.
            string localRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101010");
            string storeRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101012");
            string localRRAReportName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101005");
            string storeRRAName1 = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101014");
            // Key choice: PS off gives 101011, 101013, 101008 and 101015. PS on with SA process
            // merge and the retail option gives 101011, 101013, 101009 and 101015, and without the
            // option keeps the defaults. PS on without merge keeps the defaults, except that the
            // report name switches to 101008 when the retail option is off.
            if (!functionIsEnablePS)
            {
                localRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101011");
                storeRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101013");
                localRRAReportName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101008");
                storeRRAName1 = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101015");
            }
            else if (BusinessContext.Current.AccountInfo.HasSAProcessMerge)
            {
                if (functionIsEnable)
                {
                    localRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101011");
                    storeRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101013");
                    localRRAReportName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101009");
                    storeRRAName1 = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101015");
                }
            }
            else
            {
                if (functionIsEnable)
                {
                    localRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101010");
                    storeRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101012");
                    localRRAReportName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101005");
                }
                else
                {
                    localRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101010");
                    storeRRAName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101012");
                    localRRAReportName = rraFunctionEnableHelper.GetResourceValue("DR", "DI_RRA_101008");
                }
            }
            // Each text has its single quotes doubled before formatting so it fits inside the
            // quoted SQL literals; a null text is formatted as an empty string.
            MetaDataProcessor.SetOptionOperatorSql(string.Format(replaceText.ToString(), EscapeSqlText(localRRAName), EscapeSqlText(storeRRAName), EscapeSqlText(localRRAReportName), EscapeSqlText(storeRRAName1)));
        }

        public static void SetRRAMenuVisibility()
        {
            bool SmartReplenish = MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish") == "1";
            bool SVRAdvanced = BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            bool SVRAdvancedFunction = SCM.Base.SCMOption.IsFunctionEnableREorNewRE() || SCM.Base.SCMOption.IsOpenBCRetailStatus();
            bool useIt = false;

            var isStd = MetaDataProcessor.GetProperty("SM", "IsStd") == "1";
            var isPro = MetaDataProcessor.GetProperty("SM", "IsPro") == "1";

            // useIt becomes true only when the APP/App_lanmeria_SmartReplenish property is "1" and
            // the account is either Std or Pro.
            if (SmartReplenish && (isPro || isStd))
            {
                useIt = true;
            }

            // These four calls share the useIt flag. Menus, privileges, the SelectInventoryByRRA
            // toolbar button on DI15 and its function permission are therefore shown or hidden
            // together.
            MetaDataProcessor.SetMenuVisibility(new List<string> { RRACONFIGDI_MENUCODE, "DIM20", "di1001", "di1003", "di1010", "di1015" }, useIt);
            MetaDataProcessor.ControlPrivilegeVisibilityByCode(new List<string> { "di1001", "di1003", "di1010", "di1015" }, useIt);
            MetaDataProcessor.SetToolBarButtonVisibility(new List<string>() { "DI15:2:SelectInventoryByRRA;" }, useIt);
            MetaDataProcessor.SetFunPopedomVisibilityByName(new SetFunPopedomVisibilityByNamePara().setMenuCode("DI15").SetFieldNames(new string[] { "SelectInventoryByRRA" }), useIt);

            #region 补库优先级设置
            // The priority column, the store search condition and the store name list field follow
            // SmartReplenish alone, without the Std/Pro check.
            MetaDataProcessor.SetEditableTableColumnVisibilityByID(new List<string> { "ReplenishmentPriorityLevelTable;Customer:Customer_Code" }, SmartReplenish);
            #endregion
            #region 补库单查询条件，显示补库单的门店名称

            MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string> { "DI_RRASearch:{Voucher}.customer.Code" }, SmartReplenish);
            MetaDataProcessor.SetListFieldVisibility(new List<string> { "DI_RRASelectHeader:Customer.Name" }, SmartReplenish);

            // The calls in this block run after the ones above and override them, so moving them
            // earlier would undo the hiding.
            if (SmartReplenish)
            {
                // Without PS, the store name field and the search condition are hidden again, even
                // though SmartReplenish just showed them.
                if (!SVRAdvanced)
                {
                    MetaDataProcessor.SetListFieldVisibility(new List<string> { "DI_RRASelectHeader:Customer.Name" }, false);
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string> { "DI_RRASearch:{Voucher}.customer.Code" }, false);
                }
                else
                { //专属
                    if (BusinessContext.Current.AccountInfo.HasSAProcessMerge)
                    {
                        // With the new-retail or BC retail option, only di1003 is hidden.
                        // Otherwise every RRA menu and privilege, the toolbar button and its
                        // permission are hidden, overriding the useIt calls above.
                        if (SVRAdvancedFunction)
                        { //新零售
                            MetaDataProcessor.SetMenuVisibility(new List<string> { "di1003" }, false);
                            MetaDataProcessor.ControlPrivilegeVisibilityByCode(new List<string> { "di1003" }, false);
                        }
                        else
                        { //乐高
                         //补货
                            MetaDataProcessor.SetMenuVisibility(new List<string> { RRACONFIGDI_MENUCODE, "DIM20", "di1001", "di1003", "di1010", "di1015" }, false);
                            MetaDataProcessor.ControlPrivilegeVisibilityByCode(new List<string> { "di1001", "di1003", "di1010", "di1015" }, false);
                            MetaDataProcessor.SetToolBarButtonVisibility(new List<string>() { "DI15:2:SelectInventoryByRRA;" }, false);
                            MetaDataProcessor.SetFunPopedomVisibilityByName(new SetFunPopedomVisibilityByNamePara().setMenuCode("DI15").SetFieldNames(new string[] { "SelectInventoryByRRA" }), false);
                        }
                        //补库优先级
                        MetaDataProcessor.SetEditableTableColumnVisibilityByID(new List<string> { "ReplenishmentPriorityLevelTable;Customer:Customer_Code" }, false);
                        //补库单查询条件
                        MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string> { "DI_RRASearch:{Voucher}.customer.Code" }, false);
                        MetaDataProcessor.SetListFieldVisibility(new List<string> { "DI_RRASelectHeader:Customer.Name" }, false);
                    }
                }

            }
            // From here useIt no longer includes the Std/Pro check, so the business type settings
            // depend on SmartReplenish only.
            useIt = SmartReplenish;
            #endregion
            #region 上下限模板
            // With SA process merge, code 73 gets isSystem 2 when SmartReplenish is on and 1
            // otherwise, while 74 is set to 1 in either case. Without merge, 73 and 74 both get 2
            // or 1 together.
            if (BusinessContext.Current.AccountInfo.HasSAProcessMerge)
            {
                MetaDataProcessor.SetOptionOperatorSql(string.Format("update AA_BusiType set isSystem={0} where code in('73')", useIt ? "2" : "1")); //上下限模板直接选启用阀值模板
                MetaDataProcessor.SetOptionOperatorSql(string.Format("update AA_BusiType set isSystem={0} where code in('74')", "1")); //阀值模板由启用阀值模板设置决定使用
            }
            else
            {
                MetaDataProcessor.SetOptionOperatorSql(string.Format("update AA_BusiType set isSystem={0} where code in('73','74')", useIt ? "2" : "1"));
            }
            #endregion
        }

        /// <summary>
        /// 根据资源文件名称和资源文件中的值获得资源值，优先读取二开同名的资源文件。
        /// </summary>
        /// <param name="strResourceFilePreName"></param>
        /// <param name="strResourceKey"></param>
        /// <returns></returns>
        private string GetResourceValue(string strResourceFilePreName, string strResourceKey)
        {

            // Reads ResourceHelper first and falls back to the global BAP resource text only when
            // that result is null, empty or whitespace. The fallback result is returned as is,
            // even if it is also blank.
            string name = ResourceHelper.GetResourceValue(strResourceFilePreName, strResourceKey);
            if (string.IsNullOrWhiteSpace(name))
            {
                name = BapResourceHelper.GetGlobalResourceText(strResourceFilePreName, strResourceKey);
            }
            return name;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // Doubling the quotes turns it's into it''s, which SQL reads back as it's; null is
            // passed through unchanged.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
