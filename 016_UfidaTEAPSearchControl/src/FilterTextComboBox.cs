/*
 * Filter built on an editable combo box. The SQL condition and length limit for the drop-down come
 * from the search item's control info, and the base hooks map to ReadOnly and to separate Text and
 * Value. Unlike the plain text box, display text and stored value are kept apart, and reads trim
 * both.
 */
namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 普通的文本编辑下拉框控件
    /// </summary>
    public class FilterTextComboBox : FilterControl
    {
        protected override Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl BuildControl()
        {
            // DropDownWhere is used when it is non-empty. Null or empty falls back to RefWhere.
            Ufida.T.EAP.WebControls.TextComboBox cmb = new Ufida.T.EAP.WebControls.TextComboBox
                                                           {
                                                               RefSql =
                                                                   string.IsNullOrEmpty(
                                                                       PlanItem.SearchItem.CtrlInfo.DropDownWhere)
                                                                       ? PlanItem.SearchItem.CtrlInfo.RefWhere
                                                                       : PlanItem.SearchItem.CtrlInfo.DropDownWhere
                                                           };
            // The maxLength attribute is written only when a limit is configured, so no limit
            // means no attribute at all.
            if (PlanItem.SearchItem.CtrlInfo.MaxLength.HasValue)
                cmb.Attributes.Add("maxLength",
                                   PlanItem.SearchItem.CtrlInfo.MaxLength.Value.ToString());
            // multiSelect is written as the string form of the setting.
            cmb.Attributes.Add("multiSelect", this.planItem.SearchItem.CtrlInfo.MultiSelect.ToString());
            return cmb;
        }

        protected override void SetControlEnabled(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, bool value)
        {
            // Enabled false makes the box read-only instead of disabling it.
            if (CheckControlType<Ufida.T.EAP.WebControls.TextComboBox>(searchCtrl))
            {
                (searchCtrl as Ufida.T.EAP.WebControls.TextComboBox).ReadOnly = !value;
            }
        }

        protected override void SetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, string text, string value)
        {
            // Value is assigned before Text, and both are taken from the caller untrimmed.
            if (CheckControlType<Ufida.T.EAP.WebControls.TextComboBox>(searchCtrl))
            {
                (searchCtrl as Ufida.T.EAP.WebControls.TextComboBox).Value = value;
                (searchCtrl as Ufida.T.EAP.WebControls.TextComboBox).Text = text;
            }
        }

        protected override void GetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (CheckControlType<Ufida.T.EAP.WebControls.TextComboBox>(searchCtrl))
            {
                var currCtrl = searchCtrl as Ufida.T.EAP.WebControls.TextComboBox;
                // Surrounding spaces are trimmed from both parts on read, so '  A01 ' comes back
                // as 'A01'.
                value = currCtrl.Value.Trim();
                text = currCtrl.Text.Trim();
            }
        }

        protected override void ClearControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl)
        {
            this.SetControlValue(searchCtrl, string.Empty, string.Empty);
        }
    }
}
