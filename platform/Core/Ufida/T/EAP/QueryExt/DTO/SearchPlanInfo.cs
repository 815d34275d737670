/*
 * Models a saved search plan. SearchPlanInfo holds the plan settings, its items and its grouping
 * items, and can write its item values as XML. SearchPlanItem ties a SearchItem to the values
 * chosen for it. SearchPlanItemCollection finds items by their SearchItem's field name.
 * SearchPlanDTO is a lighter view made from a plan by implicit conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>查询方案 (EAP_SearchPlanInfo_Ext)</summary>
    [Serializable]
    public class SearchPlanInfo : Ufida.T.EAP.VoucherExt.Interface.SearchPlan
    {
        public string PlanName { get; set; }
        public string SearchName { get; set; }
        public SearchInfo SearchInfo { get; set; }
        public SearchStyle SearchStyle { get; set; }
        public bool IsDefault { get; set; }
        public bool IsSystem { get; set; }
        public string UserID { get; set; }
        public int MaxItemCount { get; set; }
        public bool IsDirectSearch { get; set; }
        public bool IsPublicPlan { get; set; }
        public ItemLayoutStyle LayoutStyle { get; set; }
        public int LayoutColumnCount { get; set; }
        public string NoDelete { get; set; }
        public bool IsPublish { get; set; }
        public bool IsMenu { get; set; }
        public bool IsDisplay { get; set; }
        public bool IsMobilePlan { get; set; }
        public bool IsMBPublish { get; set; }
        public ExternalType PlanExternalType { get; set; }
        public bool IsExternalPublish { get; set; }
        /// <summary>
        /// The plan's Attributes start empty and are not written by GetXmlData.
        /// </summary>
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
        /// <summary>
        /// Overrides the base SearchPlan property and starts with an empty collection, so
        /// GetXmlData can enumerate a new plan. A plan whose items were set to null makes
        /// GetXmlData throw.
        /// </summary>
        public override SearchPlanItemCollection SearchPlanItems { get; set; } = new SearchPlanItemCollection();
        public GroupItemInfoCollection GroupItemInfos { get; set; } = new GroupItemInfoCollection();
        public string Expression { get; set; }
        public bool IsShowExpression { get; set; }
        public bool IsSimpleSearch { get; set; }

        /// <summary>The plan and its items' values as XML.</summary>
        public string GetXmlData()
        {
            // Builds a SearchPlan element with ID and PlanName attributes, and one Item per plan
            // item with FieldName, BeginValue and EndValue. Any null becomes an empty string, and
            // the texts and other settings are left out. For example, ID 7 and plan A with item
            // Code from 1 to 9 give SearchPlan ID="7" PlanName="A" holding Item FieldName="Code"
            // BeginValue="1" EndValue="9".
            return new System.Xml.Linq.XElement("SearchPlan", new System.Xml.Linq.XAttribute("ID", ID ?? string.Empty), new System.Xml.Linq.XAttribute("PlanName", PlanName ?? string.Empty),
                SearchPlanItems.Select(i => new System.Xml.Linq.XElement("Item", new System.Xml.Linq.XAttribute("FieldName", i.SearchItem == null ? string.Empty : i.SearchItem.FieldName ?? string.Empty),
                    new System.Xml.Linq.XAttribute("BeginValue", i.BeginValue ?? string.Empty), new System.Xml.Linq.XAttribute("EndValue", i.EndValue ?? string.Empty)))).ToString();
        }
    }

    /// <summary>查询方案项 (EAP_SearchPlanItem_Ext)</summary>
    [Serializable]
    public class SearchPlanItem : Domains.DTO
    {
        public string PlanID { get; set; }
        public SearchItem SearchItem { get; set; }
        public int OrderNum { get; set; }
        public string BeginValue { get; set; }
        public string EndValue { get; set; }
        public string BeginText { get; set; }
        public string EndText { get; set; }
        public bool IsControlDataPermission { get; set; }
        public bool IsControlFieldPermission { get; set; }
        public bool Selected { get; set; }
        public string CompareSign { get; set; }
        public string ItemType { get; set; }
        public string MatchMode { get; set; }
        public bool IsSimpleSearchItem { get; set; }
        public string RealValue { get; set; }
        /// <summary>
        /// Each item gets its own empty Attributes dictionary.
        /// </summary>
        public Dictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();
    }

    [Serializable]
    public class SearchPlanItemCollection : DTOCollection<SearchPlanItem>
    {
        /// <summary>The item of that field (null when the plan has none).</summary>
        public SearchPlanItem FindByFieldName(string fieldName) { return this[fieldName]; }

        /// <summary>
        /// List.Find returns the first item whose SearchItem has exactly that FieldName, and items
        /// without a SearchItem are skipped.
        /// </summary>
        public SearchPlanItem this[string fieldName] { get { return Find(i => i.SearchItem != null && i.SearchItem.FieldName == fieldName); } }
    }

    /// <summary>查询方案 as some pages read it: the items of a SearchPlanInfo.</summary>
    [Serializable]
    public class SearchPlanDTO
    {
        /// <summary>
        /// Starts empty. When made from a plan, it shares the plan's collection object, so changes
        /// made through either one show in both.
        /// </summary>
        public SearchPlanItemCollection SearchPlanItems { get; set; } = new SearchPlanItemCollection();

        /// <summary>
        /// A null plan converts to null, not to an empty SearchPlanDTO.
        /// </summary>
        public static implicit operator SearchPlanDTO(SearchPlanInfo plan) { return plan == null ? null : new SearchPlanDTO { SearchPlanItems = plan.SearchPlanItems }; }
    }
}
