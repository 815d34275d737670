/*
 * Binds a multi-select reference filter to MultiRefTextBox, whose Value is a list of DTOs and
 * whose TextBox shows the chosen names. BuildControl configures the reference lookup from the
 * search item's control info and asks the shared column-set service for display and search fields.
 * GetControlValue turns the selected DTOs into a comma-separated list of quoted strings, picking
 * Code, Name or ID according to ValueType. SetControlValue parses such a string back into
 * placeholder DTOs and pairs them with texts split on semicolons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterMultiRefTextBox : FilterControl
    {
        /// <summary>
        /// Resolved once when the type is first used, and shared by every instance.
        /// </summary>
        private static IColumnSetService columnService = Ufida.T.EAP.Aop.ServiceFactory.getService<IColumnSetService>();
        #region  增加自定义控件
        /// <summary>
        /// 增加自定义控件
        /// </summary>
        /// <returns></returns>
        protected override WebControl BuildControl()
        {
            MultiRefTextBox filterCtrl = new MultiRefTextBox();
            // An unset MaxLength gives 0, no limit.
            filterCtrl.TextBox.MaxLength = PlanItem.SearchItem.CtrlInfo.MaxLength.GetValueOrDefault();
            filterCtrl.Attributes.Add("class", "vch-" + PlanItem.SearchItem.CtrlInfo.ControlType.ToString());
            filterCtrl.RefPage = PlanItem.SearchItem.CtrlInfo.RefPage;
            filterCtrl.RefObject = PlanItem.SearchItem.CtrlInfo.DtoName;
            filterCtrl.RefDataSource = PlanItem.SearchItem.CtrlInfo.RefDataSource;
            filterCtrl.RefCategoryTreeVisible = PlanItem.SearchItem.CtrlInfo.RefCategoryTree;
            filterCtrl.RefContinuumSelectButtonVisible =
                PlanItem.SearchItem.CtrlInfo.RefContinuumSelect;
            // RefMaxCount is fixed at 500 rather than taken from the control info.
            filterCtrl.RefMaxCount = 500;
            filterCtrl.RefWhere = PlanItem.SearchItem.CtrlInfo.RefWhere;
            filterCtrl.DropDownWhere = planItem.SearchItem.CtrlInfo.DropDownWhere;
            // The attribute is the inverse of HideIncludeStop: a hidden option gives "false".
            filterCtrl.Attributes["refPopDisplayIncludeStop"] = PlanItem.SearchItem.CtrlInfo.HideIncludeStop ? "false" : "true";
            filterCtrl.RefAddButtonVisible = PlanItem.SearchItem.CtrlInfo.AllowAdd;
            // Builds the column-layout key. The enum data source "Eap_EnumItemDTO" is used as is,
            // and any other source uses "DropDownGrid_" plus the DTO name, e.g. "DropDownGrid_X"
            // for DtoName "X". The search fields below use the same key.
            filterCtrl.RefDropDownFields = columnService.GetDisplayFields(filterCtrl.RefDataSource == "Eap_EnumItemDTO" ? filterCtrl.RefDataSource : ("DropDownGrid_" + filterCtrl.RefObject));
            filterCtrl.RefSearchField = columnService.GetSearchFields(filterCtrl.RefDataSource == "Eap_EnumItemDTO" ? filterCtrl.RefDataSource : ("DropDownGrid_" + filterCtrl.RefObject));
            // The show field defaults to "Name" when none is configured.
            if (!string.IsNullOrEmpty(planItem.SearchItem.CtrlInfo.RefShowField))
            {
                filterCtrl.RefShowField = planItem.SearchItem.CtrlInfo.RefShowField;
            }
            else
            {
                filterCtrl.RefShowField = "Name";
            }

            return filterCtrl;
        }
        #endregion

        #region 增加自定义控件
        /// <summary>
        /// 设置控件是否可用
        /// </summary>
        /// <param name="searchCtrl"></param>
        /// <param name="value"></param>
        protected override void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            if (CheckControlType<MultiRefTextBox>(searchCtrl))
            {
                ((MultiRefTextBox)searchCtrl).ReadOnly = !value;
            }
        }
        /// <summary>
        /// 内容清除
        /// </summary>
        protected override void ClearControlValue(WebControl searchCtrl)
        {
            if (CheckControlType<MultiRefTextBox>(searchCtrl))
            {
                (searchCtrl as MultiRefTextBox).Value = null;
                (searchCtrl as MultiRefTextBox).TextBox.Text = string.Empty;
            }
        }

        #endregion

        #region  增加自定义控件
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <returns></returns>
        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (!CheckControlType<MultiRefTextBox>(searchCtrl))
                return;
            // An empty value leaves the control unchanged, text included.
            if (string.IsNullOrEmpty(value))
                return;
            MultiRefTextBox multiRefTextBoxCtrl = searchCtrl as MultiRefTextBox;
            string splitString = string.Empty;
            // Quoted values, as written by GetControlValue, are split on "','": "'a','b'" gives
            // "'a" and "b'", whose outer quotes are trimmed below. Unquoted values split on plain
            // commas.
            if (value.StartsWith("'") && value.EndsWith("'"))
            {
                splitString = @"','";
            }
            else
            {
                splitString = ",";
            }
            var values = value.Split(new string[] { splitString }, StringSplitOptions.RemoveEmptyEntries);
            var texts = new string[] { };
            // Texts are separated by semicolons; with no text the array stays empty.
            if (!string.IsNullOrEmpty(text))
                texts = text.Split(';');
            IList ids = new List<DTO>();
            for (int i = 0; values != null && i < values.Length; i++)
            {
                // The loop stops at index texts.Length - 1. Text "A;B;" splits into three parts
                // and admits values 0 and 1. With no text the bound is -1, so every value is read.
                if (i == texts.Length - 1)
                {
                    break;
                }
                if (!string.IsNullOrEmpty(values[i]))
                {
                    string tmpV = values[i];
                    tmpV = tmpV.TrimStart('\'');
                    tmpV = tmpV.TrimEnd('\'');
                    // Doubled quotes, as escaped by GetControlValue, become single quotes again.
                    tmpV = tmpV.Replace("''", "'");

                    DTO idd = new DTO();
                    // Names are paired with values by position.
                    if (texts != null && texts.Length - 1 >= i)
                    {
                        idd.Name = texts[i];
                    }
                    // For free-item enum entries held as text, the item becomes the name and the
                    // whole raw value string becomes the code.
                    if (multiRefTextBoxCtrl.RefDataSource == "Eap_EnumItemDTO" &&
                        string.Equals(PlanItem.SearchItem.CtrlInfo.ValueType, "text", StringComparison.OrdinalIgnoreCase) &&
                        PlanItem.SearchItem.CtrlInfo.EnumName.IndexOf("Freeitem") != -1)
                    {
                        idd.ID = DateTime.Now.Ticks * -1;
                        idd.Name = tmpV;
                        idd.Code = value;
                    }
                    else
                    {
                        // A negated tick count gives a negative placeholder id. ValueType then
                        // decides which field carries the parsed item: "code" fills Code, "text"
                        // fills Name, and anything else replaces the ID with the string.
                        idd.ID = DateTime.Now.Ticks * -1;
                        if (string.Equals(PlanItem.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
                        {
                            idd.Code = tmpV;
                        }
                        else if (string.Equals(PlanItem.SearchItem.CtrlInfo.ValueType, "text", StringComparison.OrdinalIgnoreCase))
                        {
                            idd.Name = tmpV;
                        }
                        else
                        {
                            idd.ID = tmpV;
                        }
                    }
                    ids.Add(idd);
                }
            }
            multiRefTextBoxCtrl.Value = ids;
            // The text box keeps the raw semicolon-separated text.
            multiRefTextBoxCtrl.TextBox.Text = text;
        }
        #endregion

        #region 增加自定义控件
        /// <summary>
        /// 获取控件的值
        /// </summary>
        /// <returns></returns>
        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (!CheckControlType<MultiRefTextBox>(searchCtrl))
                return;

            MultiRefTextBox multiRefTextBoxCtrl = searchCtrl as MultiRefTextBox;
            IList ids;
            // A failure while reading Value counts as no selection.
            try
            {
                ids = multiRefTextBoxCtrl.Value;
            }
            catch
            {
                ids = null;
            }
            // An empty text box also counts as empty, even when DTOs are present.
            if (ids == null || multiRefTextBoxCtrl.TextBox.Text == string.Empty)
            {
                value = string.Empty;
                text = string.Empty;
                return;
            }
            text = multiRefTextBoxCtrl.TextBox.Text;
            value = string.Empty;
            if (text != string.Empty)
            {
                string tmpValue = string.Empty;
                for (int i = 0; ids != null && i < ids.Count; i++)
                {
                    string tmp = string.Empty;
                    // A null entry leaves tmp empty, and the entry is skipped below.
                    if ((DTO)ids[i] != null)
                    {
                        if (string.Equals(PlanItem.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
                        {
                            tmp = ((DTO)ids[i]).Code.ToString();
                        }
                        else if (string.Equals(PlanItem.SearchItem.CtrlInfo.ValueType, "text", StringComparison.OrdinalIgnoreCase))
                        {
                            tmp = ((DTO)ids[i]).Name.ToString();
                        }
                        else
                        {
                            tmp = ((DTO)ids[i]).ID.ToString();
                        }
                    }
                    // Quotes inside a field are doubled, and then the field is wrapped in quotes.
                    // Codes A and O'B become "'A','O''B'" once the trailing comma is trimmed.
                    tmp = tmp.Replace("'", "''");
                    //先添加首尾的单引号，用于兼容in查询
                    if (!string.IsNullOrEmpty(tmp))
                    {
                        tmpValue += "'" + tmp + "',";
                    }
                }
                value = tmpValue.TrimEnd(',');
            }
        }
        #endregion
    }
}
