/*
 * Helps a search page find controls, build timestamped resource URLs, link stylesheets once, and
 * rebuild a SearchPlanInfo from posted search state. Both GetSearchPlan overloads first call
 * GetSearchPlan4ClientData, which loads the plan from ISearchService and merges each posted item
 * value into a stored or new plan item. They then copy the plan flags and expression, rebuild the
 * group items from stored records plus posted values, and append any posted attributes. The
 * overload with isGroupChanged also reports whether a posted grouping flag differs from what the
 * service returned. GetDateFieldGroupStyle turns each posted group style into the enum.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.EAP.SearchControl
{
    public static class Utility
    {
        /// <summary>
        /// Searches outward from initialNamingContainer: at each level FindControl is tried first,
        /// then the container's own ID, and then the search moves up to that container's
        /// NamingContainer. It returns null when uniqueID is null or when the chain runs out with
        /// no match.
        /// </summary>
        public static Control SearchControlByID(string uniqueID, Control initialNamingContainer)
        {
            if (uniqueID == null) return null;

            Control testControl = initialNamingContainer;
            Control resultControl = null;

            while (testControl != null)
            {
                resultControl = testControl.FindControl(uniqueID);
                if (resultControl != null)
                {
                    return resultControl;
                }
                // Covers the case where the ID names the current container itself rather than a
                // control that FindControl returned from it.
                if (testControl.ID == uniqueID)
                {
                    return testControl;
                }

                testControl = testControl.NamingContainer;
            }

            return resultControl;
        }

        /// <summary>
        /// Timestamp text from the client constants, which getHtcJSurl appends as the t query
        /// value.
        /// </summary>
        public static string TS
        {
            get
            {
                return Aop.Client.ClientConstants.GetTS();
            }
        }

        /// <summary>
        /// Builds an application-relative URL under /v/s/; for example, application path /app and
        /// ResName search.js give /app/v/s/search.js?t= followed by TS.
        /// </summary>
        public static string getHtcJSurl(string ResName)
        {
            string appName = System.Web.HttpContext.Current.Request.ApplicationPath;
            // At the site root the application path is just /, which would otherwise produce a URL
            // starting with //v/s/.
            if (appName == "/")
                appName = String.Empty;
            return appName + "/v/s/" + ResName + "?t=" + TS;
        }

        public static void RegisterClientCSS(Page Page, string cssName, string cssUrl)
        {
            // An empty script block registered under this key serves only as a per-page flag.
            // Repeated calls with the same cssName add just one link, and a later call with the
            // same name but a different cssUrl is ignored.
            string cssFlag = cssName + "_CSSRegisted";
            if (Page.ClientScript.IsClientScriptBlockRegistered(typeof(SearchPlanControl), cssFlag))
            {
                return;
            }

            Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlLink link = new Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlLink();
            link.Attributes.Add("type", "text/css");
            link.Attributes.Add("rel", "stylesheet");
            link.Attributes.Add("href", cssUrl);
            // Requires the page to expose a Header that the link can be added to.
            Page.Header.Controls.Add(link);

            Page.ClientScript.RegisterClientScriptBlock(typeof(SearchPlanControl), cssFlag, string.Empty, false);
        }

        public static void RegisterClientScriptResource(Page page, Type type, string resName)
        {
        }

        /// <summary>
        /// Loads the plan by planId, then builds one plan item per posted value, in posted order.
        /// Each item is taken from the stored records when one exists, or created otherwise, and
        /// the posted values are then written over it.
        /// </summary>
        public static SearchPlanInfo GetSearchPlan4ClientData(string planId, IList<SearchItemValue> clientData)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            
            SearchPlanInfo info = searchService.GetSearchPlanInfoByIDWithoutItems(planId);
            foreach (SearchItemValue itemValue in clientData)
            {
                SearchPlanItem item;

                // A non-empty ID selects a saved plan item directly; otherwise the item is looked
                // up by plan and itemID.
                if (!string.IsNullOrEmpty(itemValue.ID.ToString()))
                {
                    item = searchService.GetSearchPlanItemByID(itemValue.ID.ToString());
                }
                else
                {
                    item = searchService.GetSearchPlanItemBySearchItemId(planId, itemValue.itemID);
                }

                // With no saved item, a new one is built from the search item definition. Its
                // OrderNum is one more than the count already in info.SearchPlanItems, so it gets
                // 3 when two items are already there.
                if (item == null)
                {
                    item = new SearchPlanItem();
                    item.ID = itemValue.ID;
                    item.PlanID = planId;
                    item.SearchItem = searchService.GetSearchItemByID(itemValue.itemID);
                    item.OrderNum = info.SearchPlanItems.Count + 1;
                }

                // Null posted values are stored as empty strings, so the item never carries null
                // begin or end values, texts or compare sign.
                item.BeginValue = itemValue.B == null ? string.Empty : itemValue.B;
                item.EndValue = itemValue.E == null ? string.Empty : itemValue.E;
                item.BeginText = itemValue.BT == null ? string.Empty : itemValue.BT;
                item.EndText = itemValue.ET == null ? string.Empty : itemValue.ET;
                item.CompareSign = itemValue.CS == null ? string.Empty : itemValue.CS;
                // RealValue is overwritten only by a non-empty R, so otherwise the item keeps its
                // stored RealValue; Selected, by contrast, is always taken from S.
                if (!string.IsNullOrEmpty(itemValue.R))
                {
                    item.RealValue = itemValue.R;
                }
                item.Selected = itemValue.S;

                info.SearchPlanItems.Add(item);
            }

            return info;
        }

        /// <summary>
        /// Builds the full plan for a query from the posted client data: items via
        /// GetSearchPlan4ClientData, then flags, expression, group items and attributes.
        /// </summary>
        public static SearchPlanInfo GetSearchPlan(SearchClientData clientData)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            SearchPlanInfo info = GetSearchPlan4ClientData(clientData.PlanId, clientData.SearchItemValues);
            //绑定方案的“直接查询”属性
            info.IsDirectSearch = clientData.IsDirectSearch;
            info.IsShowExpression = clientData.IsShowExpression;
            info.Expression = clientData.Expression;
            //将客户端传回的分组投影数据，添加到查询方案中去供查询服务使用
            if (clientData.GroupItemInfos != null)
            {
                info.GroupItemInfos = new GroupItemInfoCollection();
                foreach (GroupItemValue grpItemValue in clientData.GroupItemInfos)
                {
                    GroupItemInfo grpItemInfo = searchService.GetGroupItemInfoByFieldName(clientData.PlanId, grpItemValue.F);
                    if (grpItemInfo == null)
                    {
                        // Only plan, column, field name and type are set here; IsSystem is
                        // overwritten below from the posted IS in every case.
                        grpItemInfo = new GroupItemInfo();
                        grpItemInfo.PlanID = clientData.PlanId;
                        grpItemInfo.IsSystem = false;
                        grpItemInfo.ColumnName = grpItemValue.CN;
                        grpItemInfo.FieldName = grpItemValue.F;
                        grpItemInfo.GrpFieldType = GroupedFieldType.General;
                    }
                    grpItemInfo.IsGroup = grpItemValue.G;
                    grpItemInfo.IsSum = grpItemValue.S;
                    grpItemInfo.IsHorizontalLayout = grpItemValue.H;
                    // DS is lower-cased before matching, so it must not be null.
                    grpItemInfo.DateFieldGrpStyle = GetDateFieldGroupStyle(grpItemValue.DS.ToLower());
                    grpItemInfo.BeginGroupLevel = grpItemValue.BL;
                    grpItemInfo.EndGroupLevel = grpItemValue.EL;
                    grpItemInfo.RowGroup = grpItemValue.RG;
                    grpItemInfo.ColumnGroup = grpItemValue.CG;
                    grpItemInfo.IsSystem = grpItemValue.IS;
                    grpItemInfo.GroupOrderNum = grpItemValue.ON;
                    grpItemInfo.IsStaticGroup = grpItemValue.SG;
                    grpItemInfo.ID = grpItemValue.ID;
                    grpItemInfo.MaxGroupLevel = grpItemValue.ML;
                    grpItemInfo.GroupTitle = grpItemValue.GT;
                    info.GroupItemInfos.Add(grpItemInfo);
                }
            }
            // 无分组时， info.GroupItemInfos为空0，会报GroupBy语句错误
            else
            {
                info.GroupItemInfos = searchService.GetPlanItemGroupInfoList(clientData.PlanId);
            }

            // Posted attributes are added onto whatever Attributes the plan already holds.
            if (clientData.Attrs != null)
            {
                foreach (string key in clientData.Attrs.Keys)
                {
                    info.Attributes.Add(key, clientData.Attrs[key]);
                }
            }
            return info;
        }

        /// <summary>
        /// Same as the other overload, but also reports through isGroupChanged whether the posted
        /// grouping differs from the stored grouping.
        /// </summary>
        public static SearchPlanInfo GetSearchPlan(SearchClientData clientData, out bool isGroupChanged)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            SearchPlanInfo info = GetSearchPlan4ClientData(clientData.PlanId, clientData.SearchItemValues);
            //绑定方案的“直接查询”属性
            info.IsDirectSearch = clientData.IsDirectSearch;
            info.IsShowExpression = clientData.IsShowExpression;
            info.Expression = clientData.Expression;
            //将客户端传回的分组投影数据，添加到查询方案中去供查询服务使用
            isGroupChanged = false;
            if (clientData.GroupItemInfos != null)
            {
                info.GroupItemInfos = new GroupItemInfoCollection();
                foreach (GroupItemValue grpItemValue in clientData.GroupItemInfos)
                {
                    GroupItemInfo grpItemInfo = searchService.GetGroupItemInfoByFieldName(clientData.PlanId, grpItemValue.F);
                    if (grpItemInfo == null)
                    {
                        grpItemInfo = new GroupItemInfo();
                        grpItemInfo.PlanID = clientData.PlanId;
                        grpItemInfo.IsSystem = false;
                        grpItemInfo.ColumnName = grpItemValue.CN;
                        grpItemInfo.FieldName = grpItemValue.F;
                        grpItemInfo.GrpFieldType = GroupedFieldType.General;
                        // A group item with no stored record counts as a change only when it is
                        // posted as grouped.
                        if (!isGroupChanged)
                            isGroupChanged = grpItemValue.G;
                    }
                    else
                    {
                        if(!isGroupChanged)
                        {
                            // This check must run before IsGroup is overwritten below; if the
                            // assignment came first, every stored item would look unchanged. For
                            // example, a stored IsGroup of false with a posted G of true sets the
                            // flag.
                            if(grpItemValue.G == grpItemInfo.IsGroup)
                            {
                                isGroupChanged = false;
                            }
                            else
                                isGroupChanged = true;
                        }
                    }
                    grpItemInfo.IsGroup = grpItemValue.G;
                    grpItemInfo.IsSum = grpItemValue.S;
                    grpItemInfo.IsHorizontalLayout = grpItemValue.H;
                    grpItemInfo.DateFieldGrpStyle = GetDateFieldGroupStyle(grpItemValue.DS.ToLower());
                    grpItemInfo.BeginGroupLevel = grpItemValue.BL;
                    grpItemInfo.EndGroupLevel = grpItemValue.EL;
                    grpItemInfo.RowGroup = grpItemValue.RG;
                    grpItemInfo.ColumnGroup = grpItemValue.CG;
                    grpItemInfo.IsSystem = grpItemValue.IS;
                    grpItemInfo.GroupOrderNum = grpItemValue.ON;
                    grpItemInfo.IsStaticGroup = grpItemValue.SG;
                    grpItemInfo.ID = grpItemValue.ID;
                    grpItemInfo.MaxGroupLevel = grpItemValue.ML;
                    grpItemInfo.GroupTitle = grpItemValue.GT;
                    info.GroupItemInfos.Add(grpItemInfo);
                }
            }
            // 无分组时， info.GroupItemInfos为空0，会报GroupBy语句错误
            else
            {
                // A null posted list leaves isGroupChanged false.
                info.GroupItemInfos = searchService.GetPlanItemGroupInfoList(clientData.PlanId);
            }

            if (clientData.Attrs != null)
            {
                foreach (string key in clientData.Attrs.Keys)
                {
                    info.Attributes.Add(key, clientData.Attrs[key]);
                }
            }
            return info;
        }

        /// <summary>
        /// English keywords match as case-insensitive prefixes and the Chinese labels only as whole
        /// strings; empty or unrecognised text falls back to Day. For example, monthly gives Month
        /// and onehours gives OneHours.
        /// </summary>
        private static DateFieldGroupStyle GetDateFieldGroupStyle(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DateFieldGroupStyle.Day;
            }

            if (value.StartsWith("year", StringComparison.CurrentCultureIgnoreCase) || value.Equals("年", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Year;
            }

            if (value.StartsWith("quarter", StringComparison.CurrentCultureIgnoreCase) || value.Equals("季", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Quarter;
            }

            if (value.StartsWith("month", StringComparison.CurrentCultureIgnoreCase) || value.Equals("月", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Month;
            }

            if (value.StartsWith("week", StringComparison.CurrentCultureIgnoreCase) || value.Equals("周", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Week;
            }

            if (value.StartsWith("day", StringComparison.CurrentCultureIgnoreCase) || value.Equals("天", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.Day;
            }

            // The mixed-case keywords still match the lower-cased input because the comparison
            // ignores case.
            if (value.StartsWith("OneHours", StringComparison.CurrentCultureIgnoreCase) || value.Equals("一小时", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.OneHours;
            }

            if (value.StartsWith("TwoHours", StringComparison.CurrentCultureIgnoreCase) || value.Equals("二小时", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.TwoHours;
            }

            if (value.StartsWith("ThreeHours", StringComparison.CurrentCultureIgnoreCase) || value.Equals("三小时", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.ThreeHours;
            }

            // The literal text null, not a null reference, selects GroupNull; a null or empty
            // value has already returned Day above.
            if (value.StartsWith("null", StringComparison.CurrentCultureIgnoreCase) || value.Equals("无", StringComparison.CurrentCultureIgnoreCase))
            {
                return DateFieldGroupStyle.GroupNull;
            }

            return DateFieldGroupStyle.Day;
        }
    }
}
