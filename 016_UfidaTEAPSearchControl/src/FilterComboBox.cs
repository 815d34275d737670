/*
 * Presents a search-plan field as a RefComboBox that keeps a value, a display text and a code side
 * by side. BuildControl copies the field's CtrlInfo settings onto the box, loads enum items when
 * an enum name is configured, and picks a list or grid drop-down panel. SetControlValue fills
 * value, text and code from a saved condition, handling period defaults and multi-select enum
 * text. GetControlValue turns the box back into a query value chosen by CtrlInfo.ValueType (code,
 * id or text), quoting multiple entries with ToQuotedList. All value methods ignore a control that
 * is not a RefComboBox.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.UFModel;
using Ufida.T.EAP.UFModel.Sql;
using Ufida.T.EAP.WebComponent.Tools;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Exceptions;
using Ufida.T.SM.UIP.Interface;
using Ufida.T.EAP.BusinessAdpter.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterComboBox : FilterControl
    {
        protected override WebControl BuildControl()
        {
            #region 加载新控件
            RefComboBox refCombo = new RefComboBox();

            SearchPlanItem item = this.PlanItem;
            // An unset MaxLength gives 0, no limit.
            refCombo.TextBox.MaxLength = item.SearchItem.CtrlInfo.MaxLength.GetValueOrDefault();
            refCombo.Attributes.Add("class", ("vch-" + item.SearchItem.CtrlInfo.ControlType.ToString()));
            refCombo.AllowEdit = item.SearchItem.CtrlInfo.AllowEdit;
            refCombo.AllowAdd = item.SearchItem.CtrlInfo.AllowAdd;
            refCombo.RefAddButtonVisible = item.SearchItem.CtrlInfo.AllowAdd;
            refCombo.RefCategoryTreeVisible = item.SearchItem.CtrlInfo.RefCategoryTree;
            //添加:系统参数设置中是否启用档案连续增加
            refCombo.ShowEmptyRow = item.SearchItem.CtrlInfo.ShowEmptyRow;
            refCombo.RefContinuumSelectButtonVisible = item.SearchItem.CtrlInfo.RefContinuumSelect;
            refCombo.RefWhere = item.SearchItem.CtrlInfo.RefWhere;
            //端支离 下拉查询条件
            refCombo.DropDownWhere = item.SearchItem.CtrlInfo.DropDownWhere;
            refCombo.AutoLoadData = true;
            #region 根据枚举类别获取枚举项信息，绑定给下拉列表
            // With an enum name, the items are fetched here from the enum service and attached to
            // the box; if no drop-down filter is set, automatic data loading is also turned off.
            if (item.SearchItem.CtrlInfo.EnumName != string.Empty)
            {
                EnumObj en = new EnumObj();
                //做端离开发，WCF换成AjaxService
                en = AjaxEnumService.getEnum(item.SearchItem.CtrlInfo.EnumName);

                refCombo.EnumItems = en.Items;

                refCombo.EnumName = item.SearchItem.CtrlInfo.EnumName;

                if (refCombo.DropDownWhere == string.Empty)
                {
                    refCombo.AutoLoadData = false;
                }
            }
            #endregion


            refCombo.RefObject = item.SearchItem.CtrlInfo.DtoName;
            refCombo.RefDataSource = item.SearchItem.CtrlInfo.RefDataSource;
            //检查引用需求上线的参照信息
            refCombo.RefPage = item.SearchItem.CtrlInfo.RefPage;
            refCombo.RefAddPage = item.SearchItem.CtrlInfo.RefAddPage;

            refCombo.Attributes["refAddPage"] = item.SearchItem.CtrlInfo.RefAddPage;
            // Both flags are written as "true"/"false" strings; refPopDisplayIncludeStop is the
            // inverse of HideIncludeStop, so hiding stopped entries writes "false".
            refCombo.Attributes["refMultiMode"] = item.SearchItem.CtrlInfo.RefMultiMode == true ? "true" : "false";
            refCombo.Attributes["refPopDisplayIncludeStop"] = item.SearchItem.CtrlInfo.HideIncludeStop == true ? "false" : "true";

            // The MultiSelect attribute is written only when the setting is 1; SetControlValue
            // later reads this attribute as "1" to choose its multi-value parsing.
            if (item.SearchItem.CtrlInfo.MultiSelect == 1)
            {
                refCombo.Attributes["MultiSelect"] = item.SearchItem.CtrlInfo.MultiSelect.ToString();
            }

            //检查引用需求上线的参照信息
            if (!string.IsNullOrEmpty(refCombo.RefDataSource) && item.SearchItem.IsBetween)
            {
                refCombo.Attributes.Add("displayField", "Code");
            }

            refCombo.ShowRefButton = item.SearchItem.CtrlInfo.ShowRefButton;

            //设置参照框是否显示选择按钮
            refCombo.ShowComboButton = item.SearchItem.CtrlInfo.ShowComboButton;

            // 枚举复选框
            if (item.SearchItem.CtrlInfo.EnumName == "SearchCheckBox")
            {
                // This runs after ShowRefButton was copied from CtrlInfo, so the SearchCheckBox
                // enum hides the reference button whatever CtrlInfo says.
                refCombo.ShowRefButton = false;
            }
            // The list style is used when no style is configured, when the style is "dropdownlist"
            // in any letter case, or when an enum name is set; any other case gets a grid.
            if (string.IsNullOrEmpty(item.SearchItem.CtrlInfo.DropDownStyle) ||
                item.SearchItem.CtrlInfo.DropDownStyle.ToLower() == "dropdownlist" || item.SearchItem.CtrlInfo.EnumName != string.Empty)
            {
                refCombo.DropDownStyle = EnumDropDownStyle.DropDownList;
                // A missing panel ID defaults to the shared list control's ID, and a matching
                // control on the page form replaces it with its ClientID. The result is written
                // back into the plan item's CtrlInfo, so it stays there for later reads of that
                // item.
                if (string.IsNullOrEmpty(item.SearchItem.CtrlInfo.DropDownPanelID))
                {
                    item.SearchItem.CtrlInfo.DropDownPanelID = "DropDownComboList";
                }

                if (this.Page != null && this.Page.Form != null)
                {
                    DropDownComboList comboList = this.Page.Form.FindControl(item.SearchItem.CtrlInfo.DropDownPanelID) as DropDownComboList;
                    if (comboList != null)
                    {
                        item.SearchItem.CtrlInfo.DropDownPanelID = comboList.ClientID;
                    }
                }

                refCombo.DropDownPanelID = item.SearchItem.CtrlInfo.DropDownPanelID;
            }
            else
            {
                refCombo.DropDownStyle = EnumDropDownStyle.DropDownGrid;
                // Same defaulting and ClientID lookup as the list branch, here against a
                // DropDownGrid.
                if (string.IsNullOrEmpty(item.SearchItem.CtrlInfo.DropDownPanelID))
                {
                    item.SearchItem.CtrlInfo.DropDownPanelID = "DropDownGrid";
                }
                if (this.Page != null && this.Page.Form != null)
                {
                    DropDownGrid grid = this.Page.Form.FindControl(item.SearchItem.CtrlInfo.DropDownPanelID) as DropDownGrid;
                    if (grid != null)
                    {
                        item.SearchItem.CtrlInfo.DropDownPanelID = grid.ClientID;
                    }
                }
                refCombo.DropDownPanelID = item.SearchItem.CtrlInfo.DropDownPanelID;
            }
            #endregion
            return refCombo;

        }

        //设置是否允许编辑
        //当查询条件为“等于”，且OpEqual为假时，不允许编辑
        protected override void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            // The enabled flag is inverted into ReadOnly, so disabling the box makes it read-only
            // rather than changing its Enabled state.
            if (CheckControlType<RefComboBox>(searchCtrl))
            {
                (searchCtrl as RefComboBox).ReadOnly = !value;
            }

        }


        protected override void ClearControlValue(WebControl searchCtrl)
        {
            if (CheckControlType<RefComboBox>(searchCtrl))
            {
                (searchCtrl as RefComboBox).Value = string.Empty;
                (searchCtrl as RefComboBox).Text = string.Empty;
                (searchCtrl as RefComboBox).Code = string.Empty;
            }
        }

        //设置值
        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (!CheckControlType<RefComboBox>(searchCtrl))
            {
                return;
            }
            RefComboBox refCombo = searchCtrl as RefComboBox;

            // 时间枚举解析
            if (PlanItem.SearchItem.BeginDefault.IndexOf("$") == 0)
            {
                PeriodDTO dateTime = FilterControlUtility.GetActivityPeriod(value) as PeriodDTO;
                if (dateTime != null)
                {
                    refCombo.Value = dateTime.DBegin.Year.ToString() + "." + dateTime.DBegin.Month.ToString().PadLeft(2, '0');
                    refCombo.Text = refCombo.Value;
                    refCombo.Code = refCombo.Value;
                }
            }
            else
            {
                refCombo.Text = text;
                if (refCombo.Attributes.Count > 0 && refCombo.Attributes["MultiSelect"] == "1")
                {
                    //对文本进行拆分
                    //通过枚举码 获取枚举明细项
                    string strValue = value.TrimStart(new char[] { '\'' }).TrimEnd(new char[] { '\'' }).Replace("','", ";").Replace("''", "'");//对值进行格式处理
                    refCombo.Value = strValue;

                    // Enum items are indexed from name to code, keeping the first code when a name
                    // repeats.
                    Dictionary<string, string> dic = new Dictionary<string, string>();

                    if (refCombo.EnumItems != null && refCombo.EnumItems.Count > 0)
                    {
                        foreach (EnumItem enumItem in refCombo.EnumItems)
                        {
                            if (!dic.ContainsKey(enumItem.Name))
                                dic.Add(enumItem.Name, enumItem.Code);
                        }
                    }

                    //对文本进行拆分
                    string strText = text.TrimStart(new char[] { '\'' }).TrimEnd(new char[] { '\'' }).Replace("','", ";"); ;

                    // Text is split on both ";" and ",", and each display name is mapped to its
                    // enum code; names not in the dictionary add no code.
                    string[] names = strText.Split(new char[] { ';', ',' });

                    StringBuilder output = new StringBuilder();

                    string splitchar = string.Empty;

                    // The separator written back is "," if the text has any comma, otherwise ";".
                    // Example: text 'Open','Closed' becomes Open;Closed and, with codes 1 and 2,
                    // the code is "1;2".
                    if (strText.Contains(","))
                    {
                        splitchar = ",";
                    }
                    else if (strText.Contains(";"))
                    {
                        splitchar = ";";
                    }

                    //循环以，或者；为分隔符的code数组中的每一项，匹配拼接code
                    foreach (string name in names)
                    {
                        if (output.Length > 0)
                        {
                            output.Append(splitchar);
                        }

                        if (dic.ContainsKey(name))
                        {
                            output.Append(dic[name]);
                        }
                    }

                    refCombo.Code = output.ToString();
                }
                else
                {
                    // Single-select boxes keep the raw value as both value and code.
                    refCombo.Value = value;
                    refCombo.Code = value;
                }
            }
        }

        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (!CheckControlType<RefComboBox>(searchCtrl))
            {
                return;
            }
            RefComboBox refCombo = searchCtrl as RefComboBox;

            SearchPlanItem item = PlanItem;

            // Concatenating string.Empty treats a null Value as empty; the literal "undefined" is
            // stripped from every part read back.
            if (refCombo.Value + string.Empty != string.Empty)
            { //解决.net解析JSON返回值为undefined的情况
                value = (refCombo.Value.Replace("undefined", string.Empty));
            }
            //如果设置了TEnumCode属性，那么取Code值作为查询值
            if (!string.IsNullOrEmpty(item.SearchItem.CtrlInfo.EnumName) && string.Equals(item.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Contains(";"))
                    {
                        // Several ";"-separated names are each looked up; a name whose lookup
                        // throws is dropped, and the rest are quoted, e.g. A;B gives
                        // 'codeA','codeB'.
                        string[] names = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                        List<string> codes = new List<string>();

                        foreach (string name in names)
                        {
                            try
                            {
                                codes.Add(AjaxEnumService.getEnumItem(name).Code);
                            }
                            catch
                            {
                                //忽略不存在的项
                            }
                        }

                        value = ToQuotedList(codes);
                    }
                    else
                    {
                        // A single name is looked up without a try block, so a failing lookup
                        // propagates to the caller.
                        value = AjaxEnumService.getEnumItem(value).Code;
                    }
                    
                }
            }
            // Same as the code branch, but each enum item contributes its Id.
            if (!string.IsNullOrEmpty(item.SearchItem.CtrlInfo.EnumName) && string.Equals(item.SearchItem.CtrlInfo.ValueType, "id", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (value.Contains(";"))
                    {
                        string[] names = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                        List<string> codes = new List<string>();

                        foreach (string name in names)
                        {
                            try
                            {
                                codes.Add(AjaxEnumService.getEnumItem(name).Id);
                            }
                            catch
                            {
                                //忽略不存在的项
                            }
                        }

                        value = ToQuotedList(codes);
                    }
                    else
                    {
                        value = AjaxEnumService.getEnumItem(value).Id;
                    }

                }
            }
            //如果没有设置枚举码，那么取会单据码Code作为查询值
            if (string.IsNullOrEmpty(item.SearchItem.CtrlInfo.EnumName) && string.Equals(item.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
            {
                // Without an enum the box's Code holds the selected codes; several ";"-separated
                // codes become a quoted list.
                value = refCombo.Code.Replace("undefined", string.Empty);

                if (value.Contains(";"))
                {
                    value = ToQuotedList(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            //如果指定使用Text为查询值
            if (string.Equals(item.SearchItem.CtrlInfo.ValueType, "text", StringComparison.OrdinalIgnoreCase))
            {
                // Text mode uses the displayed text instead, also quoting several ";"-separated
                // entries.
                value = refCombo.Text.Replace("undefined", string.Empty);
                if (value.Contains(";"))
                {
                    value = ToQuotedList(value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                }
            }
            // The returned text is always the display text, whichever value type was used.
            text = refCombo.Text.Replace("undefined", string.Empty);
        }

        /// <summary>
        /// Doubles each single quote and wraps the items as 'a','b': for x and o'k it returns
        /// 'x','o''k', a null item becomes '', and an empty sequence gives ''.
        /// </summary>
        private static string ToQuotedList(IEnumerable<string> items)
        {
            List<string> quoted = new List<string>();
            foreach (string s in items)
            {
                quoted.Add((s ?? string.Empty).Replace("'", "''"));
            }
            return "'" + string.Join("','", quoted.ToArray()) + "'";
        }
    }
}
