/*
 * Defines the enums the search DTOs share, a list type DTOCollection<T> that finds a DTO by its
 * ID, and SearchInfo, a search header filled from a data row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum SearchType { ListType, ReportType, ReferenceType, Filter }

    public enum SearchStyle { None, Condition, Report, Advanced, MoreField, MoreFields, MultiPlan, AdvanceSearch, DateNoProject, Workflow, EXTEND_CAT, QueryDefault, Voucher, QuickQuery, Normal, Simple, CommonSearch, First }

    public enum ExternalType { PC, Mobile }

    public enum ItemLayoutStyle { Horizion, Vertival, Flow }

    public enum PrefixCheckCtrlStyle { None, CheckBox, RadioButton }

    public enum ControlType
    {
        Common, TextBox, NumTextBox, DateTextBox, DateDropDown, DateSelectDropDown, DateSelectTextBox, DateHelp, TimeTextBox,
        RefTextBox, RefComboBox, MultiRefTextBox, ComboBox, TextComboBox, CheckBox, CheckBoxList, RadioBoxList, FilterLabel,
        MultiComboboxTextbox, MultiVoucherTypeComboboxTextbox
    }

    /// <summary>A list of DTOs found by their ID.</summary>
    [Serializable]
    public class DTOCollection<T> : List<T> where T : Domains.DTO
    {
        public T FindById(object id)
        {
            // IDs are compared by ToString, so an int 5 matches a string "5". A null id, or an
            // item with a null ID, never matches, and the first match wins.
            return this.FirstOrDefault(d => d.ID != null && id != null && d.ID.ToString() == id.ToString());
        }
    }

    /// <summary>查询条件信息 (EAP_SearchInfo_Ext)</summary>
    [Serializable]
    public class SearchInfo : Domains.DTO
    {
        public string Title { get; set; }
        public SearchType SearchType { get; set; }

        /// <summary>
        /// The row must have Id, Code, Name, Title and SearchType columns, or a missing column
        /// throws. A DB null in Code, Name or Title becomes an empty string.
        /// </summary>
        public void SetDataRow(DataRow dr)
        {
            ID = dr["Id"];
            Code = dr["Code"].ToString();
            Name = dr["Name"].ToString();
            Title = dr["Title"].ToString();
            // The stored int is cast without a range check, so 1 gives ReportType and 9 gives an
            // undefined value. A DB null in this column throws.
            SearchType = (SearchType)Convert.ToInt32(dr["SearchType"]);
        }
    }
}
