/*
 * Builds and drives a reference combo box used as a search filter, set up from the plan item's
 * control info (PlanItem.SearchItem.CtrlInfo). BuildControl picks a list-style or grid-style
 * drop-down and makes sure a matching drop-down panel control sits on the page form. It fills
 * sort, column and match-mode settings from the static DropDownColumnSetCache, loading the cache
 * through the column service when it is null or empty. For grids it also removes columns the
 * current user is not authorized to see. SetControlValue turns "$" presets into a "year.NN" period
 * string and otherwise matches enum items by the configured value type, while GetControlValue
 * picks Id, Code or Text by value type and strips the text "undefined".
 */
using System;
using System.Collections.Generic;


using AjaxPro;

using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.SearchControl;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.DataStruct.RefSet.RefSetAuth;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.guid;
using Ufida.T.BusinessProfile.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.DataStruct.DataCache;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 下拉引用组件
    /// </summary>
    public class FilterRefComboBox : FilterControl
    {
        /// <summary>
        /// Static, so one instance is shared by all filters; it supplies drop-down column, sort and
        /// search-field settings when the cache holds none.
        /// </summary>
        private static IColumnSetService columnService = ServiceFactory.getService<IColumnSetService>();

        /// <summary>
        /// 业务组件spring服务类。（根据名称匹配取网格列字段，是否需要过滤按钮）
        /// </summary>
        private static IBusinessAdpterService businessAdpterService = ServiceFactory.getService<IBusinessAdpterService>();

        /// <summary>
        /// Order matters: basic properties and RefShowField first, then enum data (which can switch
        /// off AutoLoadData), then the data source, then the drop-down style. The style branch
        /// reads RefObject and EnumName, so those must already be set.
        /// </summary>
        protected override WebControl BuildControl()
        {
            RefComboBox refCombox = new RefComboBox();
            string dropDownFields;

            // 设置最大长度
            SearchPlanItem p = this.PlanItem;
            if (p.SearchItem.CtrlInfo.MaxLength.HasValue)
            {
                refCombox.TextBox.MaxLength = p.SearchItem.CtrlInfo.MaxLength.Value;
            }

            refCombox.Attributes.Add("class", "vch-" + p.SearchItem.CtrlInfo.ControlType.ToString());

            (refCombox as EditControl).AllowEdit = p.SearchItem.CtrlInfo.AllowEdit;
            refCombox.AllowAdd = p.SearchItem.CtrlInfo.AllowAdd;
            refCombox.AllowEditColumn = false;
            refCombox.RefAddButtonVisible = p.SearchItem.CtrlInfo.AllowAdd;
            refCombox.RefCategoryTreeVisible = p.SearchItem.CtrlInfo.RefCategoryTree;
            refCombox.ShowEmptyRow = p.SearchItem.CtrlInfo.ShowEmptyRow;
            refCombox.RefContinuumSelectButtonVisible = p.SearchItem.CtrlInfo.RefContinuumSelect;
            refCombox.RefWhere = p.SearchItem.CtrlInfo.RefWhere;
            refCombox.DropDownWhere = p.SearchItem.CtrlInfo.DropDownWhere;
            refCombox.AutoLoadData = true;
            // Show-field rules: empty gives "Name"; "Code+Name" in any letter case gives Name plus
            // ShowCode; anything else is passed through as written.
            dropDownFields = p.SearchItem.CtrlInfo.RefShowField;
            if (string.IsNullOrEmpty(dropDownFields))
            {
                refCombox.RefShowField = "Name";
            }
            else
            {
                if (string.Equals(dropDownFields, "Code+Name", StringComparison.OrdinalIgnoreCase))
                {
                    refCombox.ShowCode = true;
                    refCombox.RefShowField = "Name";
                }
                else
                {
                    refCombox.RefShowField = dropDownFields;
                }
            }
            // For an enum item the combo gets its items up front from the enum service, so the
            // list can be shown without querying the reference data.
            if (p.SearchItem.CtrlInfo.EnumName != string.Empty)
            {
                EnumObj lEnum = new EnumObj();
                lEnum = AjaxEnumService.getEnum(p.SearchItem.CtrlInfo.EnumName);
                refCombox.EnumItems = lEnum.Items;
                refCombox.EnumName = p.SearchItem.CtrlInfo.EnumName;

                // An enum with no DropDownWhere shows its fixed item list and does not auto-load
                // data; with a DropDownWhere, auto-loading stays on.
                if (refCombox.DropDownWhere == string.Empty)   // 枚举，不自动匹配数据
                {
                    refCombox.AutoLoadData = false;
                }
            }
            refCombox.RefObject = p.SearchItem.CtrlInfo.DtoName;
            refCombox.RefDataSource = p.SearchItem.CtrlInfo.RefDataSource;
            refCombox.RefPage = p.SearchItem.CtrlInfo.RefPage;
            refCombox.RefAddPage = p.SearchItem.CtrlInfo.RefAddPage;
            refCombox.Attributes["refAddPage"] = p.SearchItem.CtrlInfo.RefAddPage;
            // These attributes are written as the strings "true"/"false". refPopDisplayIncludeStop
            // is the inverse of HideIncludeStop.
            refCombox.Attributes["refMultiMode"] = p.SearchItem.CtrlInfo.RefMultiMode ? "true" : "false"; 
            refCombox.Attributes["refPopDisplayIncludeStop"] = p.SearchItem.CtrlInfo.HideIncludeStop ? "false" : "true"; 
            // The MultiSelect attribute is written only when the value is 1, so it then reads "1";
            // otherwise it is absent.
            if (p.SearchItem.CtrlInfo.MultiSelect == 1)
                refCombox.Attributes["MultiSelect"] = p.SearchItem.CtrlInfo.MultiSelect.ToString();

            // This overrides the "Name" default set above. A between-range item backed by a
            // RefDataSource, with no show field configured, displays Code instead.
            if (!String.IsNullOrEmpty(refCombox.RefDataSource) && p.SearchItem.IsBetween && string.IsNullOrEmpty(dropDownFields))
            {
                refCombox.RefShowField = "Code";
            }
            refCombox.ShowRefButton = p.SearchItem.CtrlInfo.ShowRefButton;
            refCombox.ShowComboButton = p.SearchItem.CtrlInfo.ShowComboButton;

            // This has to come after ShowRefButton is assigned from the settings, because it
            // forces the button off for the "SearchCheckBox" enum whatever was configured.
            if (p.SearchItem.CtrlInfo.EnumName == "SearchCheckBox")
                refCombox.ShowRefButton = false;//是否显示是/否时不显示选择框

            // 下拉样式和面板 
            if (string.IsNullOrEmpty(p.SearchItem.CtrlInfo.DropDownStyle) ||
                p.SearchItem.CtrlInfo.DropDownStyle.ToLower() == "dropdownlist" ||
                p.SearchItem.CtrlInfo.EnumName != string.Empty)
            {
                // The list style is chosen when DropDownStyle is empty, is "dropdownlist" in any
                // letter case, or when EnumName is anything other than the empty string. An enum
                // therefore gets a list even if a grid style is configured.
                refCombox.DropDownStyle = EnumDropDownStyle.DropDownList;
                if (string.IsNullOrEmpty(p.SearchItem.CtrlInfo.DropDownPanelID))
                {
                    p.SearchItem.CtrlInfo.DropDownPanelID = "DropDownComboList";
                }

                // Several filters on a page share one panel. If a control with the panel ID
                // already exists on the form, the combo is pointed at its ClientID. Otherwise a
                // new panel with ID "DropDownComboList" is added to the form, and the ID stays as
                // the server ID.
                if (this.Page != null && this.Page.Form != null)
                {
                    // 若已经定义过DropDownComboList，则更新关联的DropDownPanelID。
                    DropDownComboList lCombox = this.Page.Form.FindControl(p.SearchItem.CtrlInfo.DropDownPanelID) as DropDownComboList;
                    if (lCombox != null)
                    {
                        // CtrlInfo is changed in place, so the plan item itself keeps the resolved
                        // ClientID after this call.
                        p.SearchItem.CtrlInfo.DropDownPanelID = lCombox.ClientID;
                    }
                    else
                    {// 若没有生成，则在div中生成并赋予基本属性
                        Control div = this.Page.Form;
                        lCombox = new DropDownComboList();
                        lCombox.ID = "DropDownComboList";
                        if (div != null)
                        {
                            div.Controls.Add(lCombox);
                        }
                    }
                }
                // Assigned after the lookup above, so the combo gets the ClientID when an existing
                // panel was found.
                refCombox.DropDownPanelID = p.SearchItem.CtrlInfo.DropDownPanelID;//为了运行时可以动态设置
                // Cache keys are "DropDownGrid_" + RefObject in lower case, e.g. RefObject
                // "Product" gives "dropdowngrid_product". A null or empty cache is reloaded from
                // the service and stored back; an empty result is fetched again on the next build.
                Dictionary<string, string> refSortFields = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefSortFields;
                if (refSortFields == null || refSortFields.Count == 0)
                {
                    refSortFields = columnService.GetAllDropDownGridColumnSort();
                    Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefSortFields = refSortFields;
                }
                if (refSortFields != null && refSortFields.ContainsKey(("DropDownGrid_" + refCombox.RefObject).ToLower()))
                {
                    refCombox.Attributes.Add("RefSortField", refSortFields[("DropDownGrid_" + refCombox.RefObject).ToLower()]);
                }
            }
            else
            {
                // Grid style mirrors the list branch, with default panel ID "DropDownGrid", and
                // adds column, search-field and match-mode settings.
                refCombox.DropDownStyle = EnumDropDownStyle.DropDownGrid;
                if (string.IsNullOrEmpty(p.SearchItem.CtrlInfo.DropDownPanelID))
                {
                    p.SearchItem.CtrlInfo.DropDownPanelID = "DropDownGrid";
                }

                if (this.Page != null && this.Page.Form != null)
                {
                    // 若已经定义过DropDownGrid，则更新关联的DropDownPanelID。
                    DropDownGrid lGrid = this.Page.Form.FindControl(p.SearchItem.CtrlInfo.DropDownPanelID) as DropDownGrid;
                    if (lGrid != null)
                    {
                        p.SearchItem.CtrlInfo.DropDownPanelID = lGrid.ClientID;
                    }
                    else
                    {// 若没有生成，则在div中生成并赋予基本属性
                        lGrid = new DropDownGrid();
                        lGrid.ID = "DropDownGrid";
                        Control div = this.Page.Form;
                        if (div != null)
                        {
                            div.Controls.Add(lGrid);
                        }
                    }
                }
                refCombox.DropDownPanelID = p.SearchItem.CtrlInfo.DropDownPanelID;

                // Starting column list from the search service. It is replaced further down when
                // the column cache has an entry for this object and no enum is set.
                refCombox.RefDropDownFields = SearchService.GetRefDropDownFields(p.SearchItem.CtrlInfo.DtoName);
                // This lookup passes the key without lower-casing, unlike the cache dictionary
                // lookups below.
                refCombox.RefSearchField = columnService.GetSearchFields("DropDownGrid_" + refCombox.RefObject);
                Dictionary<string, string> refDropDownColumns = null;
                Dictionary<string, string> refDropDownMatchModes = null;
                // Sort fields are only read from the cache here and are not reloaded when empty;
                // only the column cache is refreshed in this branch.
                Dictionary<string, string> refSortFields = null;
                refDropDownColumns = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownColumns;
                refDropDownMatchModes = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownMatchModes;
                refSortFields = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefSortFields;
                if (refDropDownColumns == null || refDropDownColumns.Count == 0)
                {
                    refDropDownColumns = columnService.GetDropDownGridAllColumns();
                    Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownColumns = refDropDownColumns;
                }
                // Column filtering by authorization applies only to non-enum grids whose object
                // has a cached column entry.
                if (refCombox.EnumName == string.Empty || refCombox.EnumName == null)
                {
                    if (refDropDownColumns != null && refDropDownColumns.ContainsKey(("DropDownGrid_" + refCombox.RefObject).ToLower()))
                    {
                        string notAuthfield = string.Empty;
                        // Unauthorized fields are fetched only when the object maps to a menu
                        // code. With no menu code, the cached columns are used unfiltered.
                        string menuCode = RefSetAuthHelper.GetMenuCodeByName(refCombox.RefObject);
                        if (!string.IsNullOrWhiteSpace(menuCode))
                        {
                            notAuthfield = businessAdpterService.GetNotAuthFieldString(TPContext.Current.User.UserID, menuCode);
                        }
                        string newFields = refDropDownColumns[("DropDownGrid_" + refCombox.RefObject).ToLower()];
                        // Worked case: unauthorized "Price,Cost" becomes "price,cost,". Columns
                        // "Code:100,Inv.Price:80,Inv.Name:80" are checked by their last dotted
                        // segment ("code,", "price,", "name,"). "Inv.Price:80" is dropped, and the
                        // result is "Code:100,Inv_Name:80".
                        if (!string.IsNullOrWhiteSpace(notAuthfield) && !string.IsNullOrWhiteSpace(newFields))
                        {
                            notAuthfield = notAuthfield.ToLower() + ",";
                            string[] arrField = newFields.Split(',');
                            string strNewFields = string.Empty;
                            string snNewField = string.Empty;
                            int index = 0;
                            foreach (var item in arrField)
                            {
                                // Appending string.Empty treats a null entry like an empty one, so
                                // gaps from repeated commas are skipped.
                                if (item + string.Empty != string.Empty)
                                {
                                    // Only the part before ':' is the field name. It is
                                    // lower-cased and given a trailing comma to match the format
                                    // of notAuthfield.
                                    snNewField = item.Split(':')[0].ToLower() + ",";    //把列数据转化.xx.的形式
                                    if (snNewField.Split('.').Length > 0)
                                    {
                                        // Keeps the segment after the last dot, so "inv.price,"
                                        // becomes "price,".
                                        index = snNewField.Split('.').Length - 1;
                                        snNewField = snNewField.Split('.')[index].ToString();
                                    }
                                    // A leading comma is put on both sides so only a whole name
                                    // matches; "price," is not found inside "saleprice,".
                                    if (("," + notAuthfield).IndexOf("," + snNewField) == -1)
                                    {
                                        // Kept columns with a dotted path have every '.' replaced
                                        // by '_' in the whole entry, width part included.
                                        if (item.IndexOf('.') > -1)
                                        {
                                            strNewFields = strNewFields + item.Replace(".", "_") + ",";
                                        }
                                        else
                                        {
                                            strNewFields = strNewFields + item + ",";
                                        }
                                    }
                                }
                            }
                            // Removes the trailing comma. If every column was unauthorized the
                            // string stays empty, and RefDropDownFields becomes empty.
                            if (strNewFields.Length > 1)
                                strNewFields = strNewFields.Substring(0, strNewFields.Length - 1);
                            newFields = strNewFields;
                        }
                        refCombox.RefDropDownFields = newFields;
                    }
                }
                // The match mode from the cache is passed to the client as the
                // dropDownGridMatchMode attribute when one exists for this object.
                if (refDropDownMatchModes != null && refDropDownMatchModes.ContainsKey(("DropDownGrid_" + refCombox.RefObject).ToLower()))
                {
                    refCombox.Attributes.Add("dropDownGridMatchMode", refDropDownMatchModes[("DropDownGrid_" + refCombox.RefObject).ToLower()]);
                }
                if (refSortFields != null && refSortFields.ContainsKey(("DropDownGrid_" + refCombox.RefObject).ToLower()))
                {
                    refCombox.Attributes.Add("RefSortField", refSortFields[("DropDownGrid_" + refCombox.RefObject).ToLower()]);
                }
            }
            // The plan item's own RefSortField is only a fallback, used when neither branch set
            // one from the cache.
            if (string.IsNullOrWhiteSpace(refCombox.Attributes["RefSortField"]) && !string.IsNullOrWhiteSpace(p.SearchItem.CtrlInfo.RefSortField))
            {
                refCombox.Attributes.Add("RefSortField", p.SearchItem.CtrlInfo.RefSortField);
            }
            return refCombox;
        }

        /// <summary>
        /// Enabling is expressed as the inverse of ReadOnly. Other control types are ignored.
        /// </summary>
        protected override void SetControlEnabled(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, bool value)
        {
            if (CheckControlType<RefComboBox>(searchCtrl))
            {
                (searchCtrl as RefComboBox).ReadOnly = !value;
            }
        }

        /// <summary>
        /// 清空控件的值
        /// </summary>
        protected override void ClearControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl)
        {
            // Value, Text and Code are all cleared, because GetControlValue may read any of them
            // depending on ValueType.
            if (CheckControlType<RefComboBox>(searchCtrl))
            {
                (searchCtrl as RefComboBox).Value = string.Empty;
                (searchCtrl as RefComboBox).Text = string.Empty;
                (searchCtrl as RefComboBox).Code = string.Empty;
            }
        }

        /// <summary>
        /// 设置控件的值
        /// </summary>
        protected override void SetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, string text, string value)
        {
            // A wrong control type or an empty value returns early and leaves whatever the control
            // already holds.
            if (!CheckControlType<RefComboBox>(searchCtrl))
            {
                return;
            }
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            RefComboBox refComboBox = (searchCtrl as RefComboBox);
            SearchPlanItem p = this.PlanItem;
            //预置值
            if (value.IndexOf("$") == 0)
            {
                // Values starting with "$" are presets, resolved by GetActivityPeriod to a period.
                // Year Y with IID 3 is formatted as "Y.03", and IID 12 as "Y.12".
                if (refComboBox.EnumName == "OperationPeriod")
                {
                    PeriodDTO dto = FilterControlUtility.GetActivityPeriod(value) as PeriodDTO;
                    // If the preset resolves to no period, nothing is assigned and the control
                    // keeps its earlier value.
                    if (dto != null)
                    {
                        string periodValue = dto.ICurrentYear.ToString() + "." + dto.IID.ToString().PadLeft(2, '0');
                        bool isExist = false;
                        // The period string is looked for among the enum item names, ignoring
                        // case. Either way Value, Text and Code all get the same "year.NN" string.
                        foreach (EnumItem item in refComboBox.EnumItems)
                        {
                            if (item.Name.Equals(periodValue, StringComparison.CurrentCultureIgnoreCase))
                            {
                                isExist = true;
                                refComboBox.Value = periodValue;
                                refComboBox.Text = periodValue;
                                refComboBox.Code = periodValue;
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            refComboBox.Value = periodValue;
                            refComboBox.Text = periodValue;
                            refComboBox.Code = periodValue;
                            return;
                        }
                    }
                }
                else
                {
                    PeriodDTO dto = FilterControlUtility.GetActivityPeriod(value) as PeriodDTO;
                    if (dto != null)
                    {
                        refComboBox.Value = dto.ICurrentYear.ToString() + "." + dto.IID.ToString().PadLeft(2, '0');
                        refComboBox.Text = refComboBox.Value;
                        refComboBox.Code = refComboBox.Value;
                        return;
                    }
                }
            }
            else
            {
                // Non-preset values are matched against the enum items by ValueType. A match
                // supplies the item's Id, Name and Code instead of the raw strings.
                EnumItem item = getEnumItem(value, p.SearchItem.CtrlInfo.ValueType, refComboBox.EnumItems);
                if (item != null)
                {
                    refComboBox.Value = item.Id;
                    refComboBox.Text = item.Name;
                    refComboBox.Code = item.Code;
                    return;
                }

                //自动匹配时，所取的显示值或值为非枚举，则需直接赋值
                refComboBox.Value = value;
                // Code mirrors Value so that a later read with ValueType "code" still returns the
                // value.
                refComboBox.Text = text;

                //枚举项不一定具有编码，获取参数不一定是编码，所以需要将编码赋值
                refComboBox.Code = refComboBox.Value;
            }
        }

        /// <summary>
        /// Compares with case ignored, using the current culture. An empty or missing ValueType, or
        /// an unknown one, compares by Name. An item whose chosen property is null does not
        /// match.
        /// </summary>
        private EnumItem getEnumItem(string value, string valueType, IList<EnumItem> eItems)
        {
            // A null or empty list yields null, which makes SetControlValue store the raw value.
            if (eItems == null || eItems.Count == 0)
            {
                return null;
            }
            string currentType = "text";
            if (!string.IsNullOrEmpty(valueType))
            {
                currentType = valueType.ToLower();
            }
            foreach (EnumItem item in eItems)
            {
                string itemValueByType = item.Name;//设计器上的默认值
                // ValueType is lower-cased first, so "Code" compares item.Code and "ID" compares
                // item.Id. Any other value falls back to Name.
                switch (currentType)
                {
                    case "text":
                        itemValueByType = item.Name;
                        break;
                    case "code":
                        itemValueByType = item.Code;
                        break;
                    case "id":
                        itemValueByType = item.Id;
                        break;
                    default:
                        itemValueByType = item.Name;
                        break;
                }
                if (itemValueByType != null && itemValueByType.Equals(value, StringComparison.CurrentCultureIgnoreCase))
                    return item;
            }
            return null;
        }

        protected override void GetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, out string text, out string value)
        {
            // Both outputs start empty, so a control of the wrong type reads as no selection.
            text = string.Empty;
            value = string.Empty;
            if (!CheckControlType<RefComboBox>(searchCtrl))
            {
                return;
            }
            RefComboBox refComboBox = (searchCtrl as RefComboBox);
            SearchPlanItem p = this.PlanItem;
            // Concatenating string.Empty guards against a null Value. Every occurrence of the text
            // "undefined" is then removed.
            if (refComboBox.Value + string.Empty != string.Empty)
            {
                value = refComboBox.Value.Replace("undefined", string.Empty);
            }

            //预置值在设置值的时候已经处理过了
            EnumItem item = null;
            // For enum items the value is looked up through the enum service. A returned item with
            // a null Id counts as not found, and the value stays as read.
            if (!string.IsNullOrEmpty(p.SearchItem.CtrlInfo.EnumName) && !string.IsNullOrEmpty(value))
            {
                item = AjaxEnumService.getEnumItem(value);
                if (item.Id == null)
                {
                    item = null;
                }
            }
            // With an enum match, ValueType "code" returns the item's Code. ValueType "id" returns
            // its Id, or the control's Text when the Id is empty.
            if (item != null && string.Equals(p.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
            {
                value = item.Code;
            }
            else if (item != null && string.Equals(p.SearchItem.CtrlInfo.ValueType, "id", StringComparison.OrdinalIgnoreCase))
            {
                value = item.Id;
                if (string.IsNullOrEmpty(value))
                {
                    value = refComboBox.Text.Replace("undefined", string.Empty);
                }
            }
            // For non-enum items with ValueType "code", the control's Code is preferred and Value
            // is the fallback when Code is empty.
            if (string.IsNullOrEmpty(p.SearchItem.CtrlInfo.EnumName) && string.Equals(p.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
            {
                //当DropDownGrid需要传值code时，接口默认传回来的Value为Id。所以工具箱传入的refShowField为Code.Name时，Code需要赋值
                //由于对工具箱设置刷新历史数据会有很大影响，故缓兼容方案。
                if (!string.IsNullOrEmpty(refComboBox.Code))
                {
                    value = refComboBox.Code.Replace("undefined", string.Empty);
                }
                else
                {
                    value = refComboBox.Value.Replace("undefined", string.Empty);
                }
            }
            else if (string.Equals(p.SearchItem.CtrlInfo.ValueType, "text", StringComparison.OrdinalIgnoreCase))
            {
                value = refComboBox.Text.Replace("undefined", string.Empty);
            }
            // The text output is always the displayed text with "undefined" removed, whatever
            // ValueType is.
            text = refComboBox.Text.Replace("undefined", string.Empty);
        }
    }
}
