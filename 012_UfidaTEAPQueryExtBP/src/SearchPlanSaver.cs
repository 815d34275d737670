/*
 * Saves query plans (a header row, its search items and its group items) through the
 * SearchPlanInfoBE, SearchPlanItemBE and GroupItemInfoBE helpers. It also turns relative date and
 * period tokens in item defaults and values into concrete values, based on the current user's
 * login date and the period service. The by-name entry points decide whether a plan is updated in
 * place through SaveSearchPlan or rebuilt through SaveAsSearchPlan, which copies locked items and
 * groups from the plan named by the OldPlanId attribute. Every save except OverSaveSearchPlan, and
 * every delete, ends by raising an ISearchServiceEvent callback whose exceptions are swallowed.
 * The by-name methods also call an optional ISearchPlanExtender. The period service, account
 * service and logger are static and shared by all instances.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml;
using Ufida.T.Aop.Core.Util;
using Ufida.T.BAP.Base.SearchPlan;
using Ufida.T.BAP.Base.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.ErrorInfo.Util;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.BP;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Utils;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

namespace Ufida.T.EAP.QueryExt.BP
{
	/// <summary>
	/// Holds no instance state: every method works on the plan objects passed in and on the static
	/// services below, so any instance behaves the same.
	/// </summary>
	public class SearchPlanSaver
	{
		/// <summary>
		/// Period service resolved once in the static constructor. GetFromatDate and both period
		/// overloads use it to map the login date to an accounting period, that period's first and
		/// last day, and the bounds of the year.
		/// </summary>
		private static IPeriodService aserver;

		/// <summary>
		/// Account option service, used only by the period overloads to read an account's
		/// EnablePeriod when a three-part token carries an account key.
		/// </summary>
		private static IAccountOptionService accService;

		/// <summary>
		/// Logger for the failed-hook, missing-default and extender-loading messages written below.
		/// </summary>
		private static readonly ILog log;

		/// <summary>
		/// Resolves the shared services and the logger once, before any member of the class is
		/// first used.
		/// </summary>
		static SearchPlanSaver()
		{
			SearchPlanSaver.aserver = ServiceFactory.getService<IPeriodService>();
			SearchPlanSaver.accService = ServiceFactory.getService<IAccountOptionService>();
			SearchPlanSaver.log = LogManager.GetLogger("SearchPlanSaver");
		}

		public SearchPlanSaver()
		{
		}

		/// <summary>
		/// Stores planInfo as a new plan and fills it from the plan whose ID is held in
		/// Attributes["OldPlanId"]. Locked items and missing groups are carried over from that
		/// source plan, group order gaps are closed, the default flag is applied and
		/// AfterSaveAsPlan is raised. A null planInfo does nothing. The OldPlanId attribute must be
		/// present and non-null, because its ToString is taken before anything is written.
		/// </summary>
		public void SaveAsSearchPlan(SearchPlanInfo planInfo, string Solutionid)
		{
			if (planInfo == null)
			{
				return;
			}
			// itemValue is the source plan's ID. It drives both the item copy and the group copy,
			// and it is handed to the AfterSaveAsPlan event.
			string itemValue = planInfo.Attributes["OldPlanId"].ToString();
			// The header goes in first. planInfo.ID as it stands afterwards becomes the PlanID of
			// every item and group written below.
			SearchPlanInfoBE.SearchPlanInfoInsert(planInfo);
			// Source items are read by the old plan ID but with the new plan's search style. A
			// null result stops the save with an exception after the header is already inserted.
			SearchPlanItemCollection oldSearchPlanItems = SearchPlanItemBE.GetSearchPlanItems(itemValue, true, planInfo.SearchStyle);
			if (oldSearchPlanItems == null)
			{
				throw new Exception("获取方案项为空");
			}
			// With no item collection on planInfo, no items are written at all, neither
			// carried-over ones nor new ones, but the group handling below still runs.
			if (planInfo.SearchPlanItems != null)
			{
				// Source items whose ID also appears in the new plan are written by the second
				// loop instead. Of the rest, only system or filter-read-only items are carried
				// over, so the copy keeps such locked conditions even when the caller left them
				// out.
				foreach (SearchPlanItem oldSearchPlanItem in oldSearchPlanItems)
				{
					if (planInfo.SearchPlanItems.FindById(oldSearchPlanItem.ID) != null)
					{
						continue;
					}
					if (oldSearchPlanItem.SearchItem.IsSystem || oldSearchPlanItem.SearchItem.CtrlInfo.FilterReadOnly)
					{
						oldSearchPlanItem.PlanID = planInfo.ID.ToString();
						// An empty begin value takes both begin and end, values and texts, from
						// the search item's defaults. An item that already has a begin value keeps
						// its own end value as well.
						if (string.IsNullOrEmpty(oldSearchPlanItem.BeginValue))
						{
							oldSearchPlanItem.BeginValue = oldSearchPlanItem.SearchItem.BeginDefault;
							oldSearchPlanItem.BeginText = oldSearchPlanItem.SearchItem.BeginDefaultText;
							oldSearchPlanItem.EndValue = oldSearchPlanItem.SearchItem.EndDefault;
							oldSearchPlanItem.EndText = oldSearchPlanItem.SearchItem.EndDefaultText;
						}
						SearchPlanItemBE.SearchPlanItemInsert(oldSearchPlanItem);
					}
				}
				// Every item the caller supplied is inserted under the new plan, after the
				// carried-over ones.
				foreach (SearchPlanItem searchPlanItem in planInfo.SearchPlanItems)
				{
					searchPlanItem.PlanID = planInfo.ID.ToString();
					SearchPlanItemBE.SearchPlanItemInsert(searchPlanItem);
				}
			}
			// Groups stored for the source plan. They are used to renumber ordering gaps and as a
			// pool of groups to copy.
			GroupItemInfoCollection allGroupInfos = GroupItemInfoBE.GetAllGroupInfoListByPlanId(itemValue.ToString());
			try
			{
				if (allGroupInfos != null)
				{
					// Walks the caller's groups from last to first and closes gaps in
					// GroupOrderNum between neighbours. Example: neighbours at orders 2 and 5,
					// with non-system source groups stored at 3 and 4. Those two move to 4 and 5,
					// intDifference becomes 2, and the later neighbour is set to 3. Walking
					// downward means the change to element i never alters the pair compared next.
					// planInfo.GroupItemInfos has to be set whenever the source has groups, since
					// its Count is read here.
					for (int i = planInfo.GroupItemInfos.Count - 1; i > 0; i--)
					{
						if (planInfo.GroupItemInfos[i].GroupOrderNum - planInfo.GroupItemInfos[i - 1].GroupOrderNum > 1)
						{
							int intDifference = 0;
							foreach (GroupItemInfo itemInfo in allGroupInfos)
							{
								// Only stored groups lying strictly between the two neighbours'
								// orders, and not marked system, are shifted up by one.
								if (itemInfo.GroupOrderNum >= planInfo.GroupItemInfos[i].GroupOrderNum || itemInfo.GroupOrderNum <= planInfo.GroupItemInfos[i - 1].GroupOrderNum || itemInfo.IsSystem)
								{
									continue;
								}
								GroupItemInfo groupItemInfo = itemInfo;
								groupItemInfo.GroupOrderNum = groupItemInfo.GroupOrderNum + 1;
								intDifference++;
							}
							// When no stored group was shifted, the gap is kept, because there is
							// nothing to renumber into it.
							if (intDifference != 0)
							{
								planInfo.GroupItemInfos[i].GroupOrderNum = planInfo.GroupItemInfos[i - 1].GroupOrderNum + 1;
							}
						}
					}
					// Source groups whose ID is absent from the caller's list are copied under the
					// new plan with IsSystem set to true, carrying any order shift made above.
					// GroupItemInfo is a reference type here, since foreach variables of it have
					// their members assigned.
					foreach (GroupItemInfo groupItemInfo1 in allGroupInfos)
					{
						if (planInfo.GroupItemInfos.FindById(groupItemInfo1.ID) != null)
						{
							continue;
						}
						groupItemInfo1.PlanID = planInfo.ID.ToString();
						groupItemInfo1.IsSystem = true;
						GroupItemInfoBE.ItemGroupInfoInsert(groupItemInfo1);
					}
					// The caller's own groups are inserted last, with the orders adjusted by the
					// gap loop.
					if (planInfo.GroupItemInfos != null && planInfo.GroupItemInfos.Count > 0)
					{
						foreach (GroupItemInfo groupItemInfo2 in planInfo.GroupItemInfos)
						{
							groupItemInfo2.PlanID = planInfo.ID.ToString();
							GroupItemInfoBE.ItemGroupInfoInsert(groupItemInfo2);
						}
					}
				}
			}
			catch (Exception exception)
			{
				Exception e = exception;
				throw e;
			}
			// Default marking runs only after all item and group rows are written.
			if (planInfo.IsDefault)
			{
				SearchPlanInfoBE.SetDefaultSearchPlan(planInfo);
			}
			// The AfterSaveAsPlan listeners receive the source ID as well as the new plan. Any
			// exception they throw is swallowed, so the save still counts as complete.
			ISearchServiceEvent service = ServiceFactory.getService<ISearchServiceEvent>();
			try
			{
				// A null Solutionid counts as not empty here and takes the three-argument
				// overload. Only string.Empty selects the two-argument one.
				if (Solutionid != string.Empty)
				{
					service.AfterSaveAsPlan(itemValue.ToString(), planInfo, Solutionid);
				}
				else
				{
					service.AfterSaveAsPlan(itemValue.ToString(), planInfo);
				}
			}
			catch (Exception exception1)
			{
			}
		}

		/// <summary>
		/// Same save-as with no solution ID, so the event goes through its two-argument overload.
		/// </summary>
		public void SaveAsSearchPlan(SearchPlanInfo planInfo)
		{
			this.SaveAsSearchPlan(planInfo, string.Empty);
		}

		/// <summary>
		/// Defaults to full updates of changed items rather than order-only updates.
		/// </summary>
		public void SaveSearchPlan(SearchPlanInfo planInfo)
		{
			this.SaveSearchPlan(planInfo, true);
		}

		/// <summary>
		/// Brings a stored plan in line with planInfo in this order: header update, then an item
		/// insert/update/delete pass against the stored rows, then a group pass, the default flag
		/// and the AfterSavePlan event. isUpdateExistPlanItem chooses between SearchPlanItemUpdate
		/// and SearchPlanItemUpdateForOrder for changed items, and it is also passed to inserts. A
		/// null planInfo does nothing.
		/// </summary>
		public void SaveSearchPlan(SearchPlanInfo planInfo, bool isUpdateExistPlanItem)
		{
			if (planInfo == null)
			{
				return;
			}
			SearchPlanInfoBE.SearchPlanInfoUpdate(planInfo);
			// Stored items are read from the database by the plan's own ID. The comparison is
			// therefore against what was last saved, not against any copy the caller holds.
			SearchPlanItemCollection oldSearchPlanItems = SearchPlanItemBE.GetSearchPlanItems(planInfo.ID.ToString(), true, planInfo.SearchStyle);
			foreach (SearchPlanItem item in planInfo.SearchPlanItems)
			{
				// Outside the Advanced style, an item counts as existing when a stored item has
				// the same search field (SearchItem.ID compared as text). Advanced items are
				// matched by their own plan-item ID instead.
				if (planInfo.SearchStyle != SearchStyle.Advanced)
				{
					SearchPlanItem oldPlanItem = oldSearchPlanItems.FirstOrDefault((SearchPlanItem oldItem) => oldItem.SearchItem.ID.ToString().Equals(item.SearchItem.ID.ToString()));
					if (oldPlanItem == null)
					{
						SearchPlanItemBE.SearchPlanItemInsert(item, isUpdateExistPlanItem);
						continue;
					}
					else if (oldPlanItem.Equals(item))
					{
						// An item equal to its stored counterpart, by SearchPlanItem.Equals, is
						// not written.
						continue;
					}
					else if (isUpdateExistPlanItem)
					{
						SearchPlanItemBE.SearchPlanItemUpdate(item);
						continue;
					}
					else
					{
						// With the flag off, a changed item only gets the order-related update.
						SearchPlanItemBE.SearchPlanItemUpdateForOrder(item);
						continue;
					}
				}
				else
				{
					// Advanced items skip the equality check: every matched item is written,
					// either fully or for order only.
					if (oldSearchPlanItems.FindById(item.ID) == null)
					{
						SearchPlanItemBE.SearchPlanItemInsert(item, isUpdateExistPlanItem);
						continue;
					}
					else if (isUpdateExistPlanItem)
					{
						SearchPlanItemBE.SearchPlanItemUpdate(item);
						continue;
					}
					else
					{
						SearchPlanItemBE.SearchPlanItemUpdateForOrder(item);
						continue;
					}
				}
			}
			// Stored items that planInfo no longer contains are deleted, unless their search item
			// is system or filter-read-only. Matching is by field outside Advanced and by item ID
			// in Advanced, as in the loop above.
			foreach (SearchPlanItem searchPlanItem in oldSearchPlanItems)
			{
				if (planInfo.SearchStyle != SearchStyle.Advanced)
				{
					// The negated All is true when some new item shares this stored item's field,
					// and in that case the stored row is kept.
					if (!planInfo.SearchPlanItems.All((SearchPlanItem i) => i.SearchItem.ID.ToString() != searchPlanItem.SearchItem.ID.ToString()) || searchPlanItem.SearchItem.IsSystem || searchPlanItem.SearchItem.CtrlInfo.FilterReadOnly)
					{
						continue;
					}
					SearchPlanItemBE.SearchPlanItemDelete(searchPlanItem.ID.ToString());
				}
				else if (planInfo.SearchPlanItems.FindById(searchPlanItem.ID) == null && !searchPlanItem.SearchItem.IsSystem && !searchPlanItem.SearchItem.CtrlInfo.FilterReadOnly)
				{
					SearchPlanItemBE.SearchPlanItemDelete(searchPlanItem.ID.ToString());
				}
			}
			// Groups are synced only when planInfo carries at least one. A null or empty list
			// leaves the stored groups untouched instead of deleting them.
			if (planInfo.GroupItemInfos != null && planInfo.GroupItemInfos.Count > 0)
			{
				GroupItemInfoCollection oldGroupInofs = GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(planInfo.ID.ToString(), false);
				foreach (GroupItemInfo groupItemInfo in planInfo.GroupItemInfos)
				{
					// Appending string.Empty turns each ID into text, with a null ID giving an
					// empty string, so IDs are compared as strings.
					GroupItemInfo oldGroupInfo = oldGroupInofs.FirstOrDefault((GroupItemInfo i) => (i.ID + string.Empty).Equals(groupItemInfo.ID + string.Empty));
					if (oldGroupInfo == null)
					{
						GroupItemInfoBE.ItemGroupInfoInsert(groupItemInfo);
					}
					else if (groupItemInfo.Equals(oldGroupInfo))
					{
						continue;
					}
					else
					{
						GroupItemInfoBE.ItemGroupInfoUpdate(groupItemInfo);
					}
				}
				// Stored groups whose ID is not in planInfo are deleted.
				foreach (GroupItemInfo groupItemInfo in oldGroupInofs)
				{
					if (planInfo.GroupItemInfos.FindById(groupItemInfo.ID) != null)
					{
						continue;
					}
					GroupItemInfoBE.ItemGroupInfoDelete(groupItemInfo.ID.ToString());
				}
			}
			// The default flag is written only after items and groups are in place.
			if (planInfo.IsDefault)
			{
				SearchPlanInfoBE.SetDefaultSearchPlan(planInfo);
			}
			// AfterSavePlan listeners run last. Any exception from them is swallowed.
			ISearchServiceEvent service = ServiceFactory.getService<ISearchServiceEvent>();
			try
			{
				service.AfterSavePlan(planInfo);
			}
			catch (Exception exception)
			{
			}
		}

		/// <summary>
		/// Overwrites the plan targetPlanId with the content of srcPlanInfo by deleting and
		/// re-inserting the target's items and groups, with no diff. A null source or an empty
		/// target does nothing. Unlike SaveAsSearchPlan, it raises no event, fills no empty begin
		/// values, closes no order gaps and leaves copied groups' IsSystem flag as stored.
		/// </summary>
		public void OverSaveSearchPlan(SearchPlanInfo srcPlanInfo, string targetPlanId)
		{
			if (srcPlanInfo == null || string.IsNullOrEmpty(targetPlanId))
			{
				return;
			}
			// The source ID is captured before srcPlanInfo.ID is overwritten. Both the item read
			// and the group read of the source depend on this captured value.
			string itemValue = srcPlanInfo.ID.ToString();
			// Source items are read before the target's items are deleted, so they are in hand
			// even when source and target share an ID.
			SearchPlanItemCollection oldSearchPlanItems = SearchPlanItemBE.GetSearchPlanItems(itemValue, true, srcPlanInfo.SearchStyle);
			// Every item row of the target is removed here and rebuilt below.
			SearchPlanItemBE.SearchPlanItemDeleteBySearchPlanID(targetPlanId);
			// From here on, srcPlanInfo stands for the target. The header update writes the
			// source's fields under the target ID, and the caller's object keeps the changed ID
			// afterwards.
			srcPlanInfo.ID = targetPlanId;
			SearchPlanInfoBE.SearchPlanInfoUpdate(srcPlanInfo);
			// As in SaveAsSearchPlan, source items absent from srcPlanInfo are re-added only if
			// they are system or filter-read-only.
			foreach (SearchPlanItem oldSearchPlanItem in oldSearchPlanItems)
			{
				if (srcPlanInfo.SearchPlanItems.FindById(oldSearchPlanItem.ID) != null)
				{
					continue;
				}
				if (oldSearchPlanItem.SearchItem.IsSystem || oldSearchPlanItem.SearchItem.CtrlInfo.FilterReadOnly)
				{
					oldSearchPlanItem.PlanID = targetPlanId;
					SearchPlanItemBE.SearchPlanItemInsert(oldSearchPlanItem);
				}
			}
			foreach (SearchPlanItem searchPlanItem in srcPlanInfo.SearchPlanItems)
			{
				searchPlanItem.PlanID = targetPlanId;
				SearchPlanItemBE.SearchPlanItemInsert(searchPlanItem);
			}
			// Target groups are replaced the same way: delete them all, copy the stored source
			// groups that srcPlanInfo lacks, then insert srcPlanInfo's own groups.
			GroupItemInfoBE.ItemGroupInfoDeleteBySearchPlanID(targetPlanId);
			foreach (GroupItemInfo allGroupInfo in GroupItemInfoBE.GetAllGroupInfoListByPlanId(itemValue.ToString()))
			{
				if (srcPlanInfo.GroupItemInfos.FindById(allGroupInfo.ID) != null)
				{
					continue;
				}
				allGroupInfo.PlanID = targetPlanId;
				GroupItemInfoBE.ItemGroupInfoInsert(allGroupInfo);
			}
			if (srcPlanInfo.GroupItemInfos != null && srcPlanInfo.GroupItemInfos.Count > 0)
			{
				foreach (GroupItemInfo groupItemInfo in srcPlanInfo.GroupItemInfos)
				{
					groupItemInfo.PlanID = targetPlanId;
					GroupItemInfoBE.ItemGroupInfoInsert(groupItemInfo);
				}
			}
			// The default is set under the target ID, since srcPlanInfo now carries it.
			if (srcPlanInfo.IsDefault)
			{
				SearchPlanInfoBE.SetDefaultSearchPlan(srcPlanInfo);
			}
		}

		/// <summary>
		/// Deletes the plan header by ID and drops it as the current plan in SearchContext for its
		/// search name and style. For reference-type searches it also removes the column-set
		/// solutions tied to the plan. It then runs the XML-configured hooks and the
		/// AfterDeletePlan event. A null plan does nothing.
		/// </summary>
		public void DeleteSearchPlan(SearchPlanInfo planInfo)
		{
			if (planInfo == null)
			{
				return;
			}
			SearchPlanInfoBE.SearchPlanInfoDeleteByID(planInfo.ID.ToString());
			// The current-plan entry for this search name and style is cleared from SearchContext
			// right after the header delete.
			SearchContext.ClearCurrentPlan(planInfo.SearchInfo.Name, planInfo.SearchStyle, null);
			// Only reference-type searches have column-set solutions keyed by plan ID removed.
			if (planInfo.SearchInfo.SearchType == SearchType.ReferenceType)
			{
				IColumnSetService service1 = ServiceFactory.getService<IColumnSetService>();
				service1.DeleteColSetSolBySearchPlanId(planInfo.ID.ToString());
			}
			ISearchServiceEvent service = ServiceFactory.getService<ISearchServiceEvent>();
			try
			{
				// A failing configured hook is logged and does not skip the AfterDeletePlan
				// event. A failing AfterDeletePlan is swallowed.
				this.AfterDeleteSearchPland(planInfo.ID.ToString());
			}
			catch (Exception hookException)
			{
				log.Error(@"AfterDeleteSearchPland:" + hookException.Message + @";" + hookException.StackTrace);
			}
			try
			{
				service.AfterDeletePlan(planInfo.ID.ToString());
			}
			catch (Exception exception)
			{
			}
		}

		/// <summary>
		/// For each element under the root operators node of the config file, loads the assembly
		/// named by loadFrom and gets the type named by interfaceName. It resolves a service for
		/// that type and calls the methodName overload taking one string, passing the plan ID.
		/// Entries run in file order, and an exception stops the remaining entries.
		/// DeleteSearchPlan logs that exception and carries on.
		/// </summary>
		public void AfterDeleteSearchPland(string pland)
		{
			XmlDocument xmldoc = new XmlDocument();
			// With no resolver set, XmlDocument does not fetch external DTDs or entities
			// referenced by the file.
			xmldoc.XmlResolver = null;
			// The file lies in the site's Appserver\config folder.
			string configFile = Constants.getAbsolutePath("Appserver\\config\\Eap_AfterSearchDelPland.XML");
			xmldoc.Load(configFile);
			// Takes the root's child nodes, which include comments and text; the loop skips
			// everything that is not an element.
			XmlNodeList nl = xmldoc.SelectSingleNode("/operators").ChildNodes;
			if (nl == null)
			{
				return;
			}
			foreach (XmlNode xn in nl)
			{
				if (xn.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				XmlAttributeCollection xac = xn.Attributes;
				// Absent attributes become empty strings rather than null.
				string codeDllName = xac["loadFrom"] == null ? string.Empty : xac["loadFrom"].Value;
				string interfaceName = xac["interfaceName"] == null ? string.Empty : xac["interfaceName"].Value;
				string methodName = xac["methodName"] == null ? string.Empty : xac["methodName"].Value;
				string parameterMode = xac["parameterMode"] == null ? string.Empty : xac["parameterMode"].Value;
				Type it = Assembly.Load(codeDllName).GetType(interfaceName);
				// Entries whose type has no registered service are skipped silently.
				object so = ServiceFactory.getService(it);
				if (so == null)
				{
					continue;
				}
				Type[] argTypes = new Type[1];
				argTypes[0] = typeof(string);
				// Only an overload with exactly one string parameter is looked up, and the plan ID
				// is its argument.
				MethodInfo calmed = it.GetMethod(methodName, argTypes);
				object[] args = new object[1];
				args[0] = pland;
				calmed.Invoke(so, args);
			}
		}

		/// <summary>
		/// Finds a stored plan with searchPlanInfo's name and overwrites it with searchPlanInfo
		/// through SaveSearchPlan, then calls the configured extender. It returns null when no plan
		/// is found, and otherwise returns the same searchPlanInfo object, now carrying the stored
		/// IDs.
		/// </summary>
		public SearchPlanInfo UpdateSearchPlan_ByName(SearchPlanInfo searchPlanInfo, string searchName, string userId)
		{
			// Public plans are looked up among public plans by name, all others among this user's
			// plans. Both lookups honour the mobile flag and the external type.
			SearchPlanInfo oldSearchPlan = searchPlanInfo.IsPublicPlan ? SearchPlanInfoBE.GetPublicSearchPlanByName(searchPlanInfo.PlanName, searchName, searchPlanInfo.IsMobilePlan, searchPlanInfo.PlanExternalType) : SearchPlanInfoBE.GetUserSearchPlanInfoByName(searchPlanInfo.PlanName, userId, searchName, searchPlanInfo.IsMobilePlan, searchPlanInfo.PlanExternalType);
			// Menu plans are stored under a name wrapped in asterisks (see below). When the plain
			// name finds nothing for a menu plan, the user's plans are searched again for *name*.
			if ((oldSearchPlan == null) && searchPlanInfo.IsMenu)
			{
				oldSearchPlan = SearchPlanInfoBE.GetUserSearchPlanInfoByName(string.Format("*{0}*", searchPlanInfo.PlanName), userId, searchName, searchPlanInfo.IsMobilePlan, searchPlanInfo.PlanExternalType);
			}
			if (oldSearchPlan == null)
			{
				return null;
			}
			// The incoming plan takes over the stored plan's ID and public flag, so SaveSearchPlan
			// below updates that row instead of creating one.
			searchPlanInfo.ID = oldSearchPlan.ID;
			searchPlanInfo.IsPublicPlan = oldSearchPlan.IsPublicPlan;
			// Each item is pointed at the stored plan and, when a stored item has the same search
			// field, takes that item's ID. Unmatched items keep their own ID and are inserted by
			// the save.
			foreach (SearchPlanItem planItem in searchPlanInfo.SearchPlanItems)
			{
				planItem.PlanID = oldSearchPlan.ID.ToString();
				SearchPlanItem oldPlanItem = oldSearchPlan.SearchPlanItems.FirstOrDefault((SearchPlanItem item) => item.SearchItem.ID.ToString() == planItem.SearchItem.ID.ToString());
				if (oldPlanItem == null)
				{
					continue;
				}
				planItem.ID = oldPlanItem.ID;
			}
			// Groups are matched by FieldName instead, and matched ones likewise take the stored
			// group ID.
			foreach (GroupItemInfo groupItemInfo in searchPlanInfo.GroupItemInfos)
			{
				groupItemInfo.PlanID = oldSearchPlan.ID.ToString();
				GroupItemInfo oldGroupInfo = oldSearchPlan.GroupItemInfos.FirstOrDefault((GroupItemInfo item) => item.FieldName == groupItemInfo.FieldName);
				if (oldGroupInfo == null)
				{
					continue;
				}
				groupItemInfo.ID = oldGroupInfo.ID;
			}
			// A RelsaseMenu attribute equal to "true" turns the plan into a visible, non-default
			// menu plan. Any other value, or no attribute, clears the menu and display flags and
			// NoDelete.
			if (searchPlanInfo.Attributes.ContainsKey("RelsaseMenu") && searchPlanInfo.Attributes["RelsaseMenu"].ToString() == "true")
			{
				//处理菜单。

				searchPlanInfo.IsDefault = false;
				searchPlanInfo.IsDisplay = true;
				searchPlanInfo.IsMenu = true;
				// Wraps the name unless it both starts and ends with an asterisk. "Sales" becomes
				// "*Sales*", while "*Sales" becomes "**Sales*".
				if (!searchPlanInfo.PlanName.EndsWith("*") || !searchPlanInfo.PlanName.StartsWith("*"))
				{
					searchPlanInfo.PlanName = "*" + searchPlanInfo.PlanName + "*";
				}
			}
			else
			{
				searchPlanInfo.IsMenu = false;
				searchPlanInfo.IsDisplay = false;
				searchPlanInfo.NoDelete = string.Empty;
			}
			searchPlanInfo.IsSystem = false;
			// The extender is resolved before the save and called after it, only when one is
			// configured for searchName.
			var saveExService = this.GetExPlanServiceObj(searchName);
			// Public plans are stored with an empty UserID.
			searchPlanInfo.UserID = searchPlanInfo.IsPublicPlan ? "" : userId;
			// Runs the one-argument SaveSearchPlan, which fully updates changed items.
			this.SaveSearchPlan(searchPlanInfo);
			if (saveExService != null)
			{
				saveExService.AfterSaveSearchPlan(searchPlanInfo);
			}
			return searchPlanInfo;
		}

		/// <summary>
		/// Saves a user's plan by name. A same-named stored plan is usually deleted, then the plan
		/// is either updated in place or rebuilt through SaveAsSearchPlan from the plan in its
		/// OldPlanId attribute. Returns the same searchPlanInfo object.
		/// </summary>
		public SearchPlanInfo SaveUserPlan_ByName(SearchPlanInfo searchPlanInfo, string searchName, string userId, bool isCopyPlan = false)
		{
			// With isCopyPlan, the existence check also takes the plan's public flag. Both
			// variants look only at ExternalType.PC plans.
			string strOldPlanID = isCopyPlan ? SearchPlanInfoBE.IsExistUserPlan(searchPlanInfo.PlanName, searchName, userId, searchPlanInfo.IsPublicPlan, false, ExternalType.PC) : SearchPlanInfoBE.IsExistUserPlan(searchPlanInfo.PlanName, searchName, userId, false, ExternalType.PC);
			// A same-named stored plan is deleted and strOldPlanID cleared, except for
			// Report-style plans, which keep the found ID and can be updated in place below.
			if (!string.IsNullOrEmpty(strOldPlanID) && searchPlanInfo.SearchStyle != SearchStyle.Report)
			{
				SearchPlanInfo oldPlan = isCopyPlan ? SearchPlanInfoBE.GetSearchPlanInfoByName(searchPlanInfo.PlanName, userId, searchName, searchPlanInfo.IsPublicPlan, false, ExternalType.PC) : SearchPlanInfoBE.GetUserSearchPlanInfoByName(searchPlanInfo.PlanName, userId, searchName, false, ExternalType.PC);
				this.DeleteSearchPlan(oldPlan);
				strOldPlanID = string.Empty;
			}
			// Unless copying, user plans are always saved as private.
			if (!isCopyPlan)
			{
				searchPlanInfo.IsPublicPlan = false;
			}
			if ((searchPlanInfo.Attributes.Keys.Contains("RelsaseMenu") ? searchPlanInfo.Attributes["RelsaseMenu"].ToString() == "true" : false))
			{
				//处理菜单。

				searchPlanInfo.IsDefault = false;
				searchPlanInfo.IsDisplay = true;
				searchPlanInfo.IsMenu = true;
				if (!searchPlanInfo.PlanName.EndsWith("*") || !searchPlanInfo.PlanName.StartsWith("*"))
				{
					searchPlanInfo.PlanName = "*" + searchPlanInfo.PlanName + "*";
				}
			}
			else
			{
				searchPlanInfo.IsMenu = false;
				searchPlanInfo.IsDisplay = false;
				searchPlanInfo.NoDelete = string.Empty;
			}
			searchPlanInfo.IsSystem = false;
			SearchPlanInfo oldPlanInfo = null;
			// For published plans, the plan named by OldPlanId is loaded so that its publish flag
			// can be compared.
			if (searchPlanInfo.IsPublish)
			{
				oldPlanInfo = SearchPlanInfoBE.GetSearchPlanInfoByID(Convert.ToString(searchPlanInfo.Attributes["OldPlanId"]), false);
			}
			var saveExService = this.GetExPlanServiceObj(searchName);
			// An in-place update needs an existing ID and either no old plan found or an unchanged
			// publish flag. Otherwise the plan is rebuilt, for example when no row remains after
			// the delete above or when the publish state changed.
			if (!string.IsNullOrEmpty(strOldPlanID) && (oldPlanInfo == null || searchPlanInfo.IsPublish == oldPlanInfo.IsPublish))
			{
				searchPlanInfo.UserID = ((searchPlanInfo.IsPublicPlan) ? "" : userId);
				this.SaveSearchPlan(searchPlanInfo);
				if (saveExService != null)
				{
					saveExService.AfterSaveSearchPlan(searchPlanInfo);
				}
			}
			else
			{
				//需要重建查询方案
				searchPlanInfo.UserID = ((searchPlanInfo.IsPublicPlan) ? "" : userId);
				// OldPlanId is set to the plan's current ID, so SaveAsSearchPlan copies locked
				// items and groups from that plan.
				if (searchPlanInfo.Attributes.Keys.Any(k => k == @"OldPlanId"))
				{
					searchPlanInfo.Attributes["OldPlanId"] = searchPlanInfo.ID;
				}
				else
				{
					searchPlanInfo.Attributes.Add(@"OldPlanId", searchPlanInfo.ID);
				}
				this.SaveAsSearchPlan(searchPlanInfo);
				if (saveExService != null)
				{
					saveExService.AfterSaveAsSearchPlan(searchPlanInfo);
				}
			}
			return searchPlanInfo;
		}

		/// <summary>
		/// Saves a plan as the published plan for searchName. It forces it private and published,
		/// sets it as default when it was not yet published, and writes it through SaveAsSearchPlan
		/// from the plan in its OldPlanId attribute. Returns the same object.
		/// </summary>
		public SearchPlanInfo SavePublishPlan_ByName(SearchPlanInfo searchPlanInfo, string searchName)
		{
			// An existing published plan of this name is deleted first. The plan actually deleted
			// is fetched by searchName alone.
			string strOldPlanID = SearchPlanInfoBE.IsExistPublishPlan(searchPlanInfo.PlanName, searchName);
			if (!string.IsNullOrEmpty(strOldPlanID))
			{
				SearchPlanInfo oldPlan = SearchPlanInfoBE.GetPublishSearchPlanInfoByName(searchName);
				this.DeleteSearchPlan(oldPlan);
				strOldPlanID = string.Empty;
			}
			if ((searchPlanInfo.Attributes.Keys.Contains("RelsaseMenu") ? searchPlanInfo.Attributes["RelsaseMenu"].ToString() == "true" : false))
			{
				//处理菜单。

				searchPlanInfo.IsDefault = false;
				searchPlanInfo.IsDisplay = true;
				searchPlanInfo.IsMenu = true;
				if (!searchPlanInfo.PlanName.EndsWith("*") || !searchPlanInfo.PlanName.StartsWith("*"))
				{
					searchPlanInfo.PlanName = "*" + searchPlanInfo.PlanName + "*";
				}
			}
			else
			{
				// A non-menu plan that was not yet published becomes the default plan.
				if (!searchPlanInfo.IsPublish)
				{
					searchPlanInfo.IsDefault = true;
				}
				searchPlanInfo.IsMenu = false;
				searchPlanInfo.IsDisplay = false;
				searchPlanInfo.NoDelete = string.Empty;
			}
			searchPlanInfo.IsSystem = false;
			// Published plans are always private and flagged IsPublish.
			searchPlanInfo.IsPublicPlan = false;
			searchPlanInfo.IsPublish = true;
			SearchPlanInfo oldPlanInfo = null;
			// IsPublish was just set to true, so the plan named by OldPlanId is always loaded
			// here; the attribute therefore has to be present.
			if (searchPlanInfo.IsPublish)
			{
				oldPlanInfo = SearchPlanInfoBE.GetSearchPlanInfoByID(Convert.ToString(searchPlanInfo.Attributes["OldPlanId"]), false);
			}
			var saveExService = this.GetExPlanServiceObj(searchName);
			// strOldPlanID is empty at this point in every case, because a found ID was cleared
			// above. The plan therefore goes through SaveAsSearchPlan.
			if (!string.IsNullOrEmpty(strOldPlanID) && (oldPlanInfo == null || searchPlanInfo.IsPublish == oldPlanInfo.IsPublish))
			{
				this.SaveSearchPlan(searchPlanInfo);
				if (saveExService != null)
				{
					saveExService.AfterSaveSearchPlan(searchPlanInfo);
				}
			}
			else
			{
				//需要重建查询方案
				if (searchPlanInfo.Attributes.Keys.Any(k => k == @"OldPlanId"))
				{
					searchPlanInfo.Attributes["OldPlanId"] = searchPlanInfo.ID;
				}
				else
				{
					searchPlanInfo.Attributes.Add(@"OldPlanId", searchPlanInfo.ID);
				}
				this.SaveAsSearchPlan(searchPlanInfo);
				if (saveExService != null)
				{
					saveExService.AfterSaveAsSearchPlan(searchPlanInfo);
				}
			}
			return searchPlanInfo;
		}

		/// <summary>
		/// Replaces relative tokens in a search item's BeginDefault and EndDefault, and their
		/// texts, with concrete values for the current user. Keywords go through
		/// DateTimeGetFixDate, two-part $ tokens through GetFromatDate, and three-part tokens
		/// through the SearchItem overload of period. Items whose title contains "日期" and whose
		/// default does not parse as a date are blanked. A null item does nothing.
		/// </summary>
		public void FormatSearchItem(SearchItem item)
		{
			if (item == null)
			{
				return;
			}
			// Keywords accepted here; FormatedSearchPlandItem accepts a longer list that adds
			// preweek, prequarter, preyear and the last-N-days keywords. The test is IndexOf on
			// this joined string.
			string strExternalArr = "today|yesterday|thisweek|thismonth|premonth|thisquarter|thisyear";
			string strExternalValue;
			DateTime _dt;
			if (item.BeginDefault == null)
			{
				log.Error(string.Format(@"临时日志：查询项{0}中BeginDefault对象为null,行号:{1}", item.FieldTitle, 794));
			}
			// Defaults are split on '$'. "$LoginDate" yields two parts. A three-part value carries
			// an account key in [1] and a keyword in [2], which period() reads. An empty string
			// yields one part. A null default is split and matched as an empty string.
			strExternalValue = item.BeginDefault ?? string.Empty;
			string[] begArr = strExternalValue.Split('$');
			// Example: "thismonth" resolves BeginDefault to the first day of the login month.
			if (strExternalArr.IndexOf(strExternalValue) > -1 && !string.IsNullOrEmpty(strExternalValue))
			{
				item.BeginDefault = this.DateTimeGetFixDate(true, strExternalValue);
				item.BeginDefaultText = this.DateTimeGetFixDate(true, strExternalValue);
			}
			else if (!string.IsNullOrEmpty(strExternalValue) && begArr.Length == 2)
			{
				// Example: "$LoginDate" splits into two parts and becomes the login date,
				// formatted by day.
				item.BeginDefault = this.GetFromatDate(strExternalValue);
				item.BeginDefaultText = this.GetFromatDate(strExternalValue);
			}
			else if (!string.IsNullOrEmpty(strExternalValue) && begArr.Length == 3)
			{
				// A three-part default writes begin and end defaults together.
				period(begArr, item);
			}
			else if (string.IsNullOrEmpty(strExternalValue) && begArr.Length >= 2)
			{
				period(begArr, item);
			}
			else if ((item.FieldTitle.Contains(@"日期")) && !DateTime.TryParse(item.BeginDefault, out _dt))
			{
				item.BeginDefault = string.Empty;
				item.BeginDefaultText = string.Empty;
			}
			if (item.EndDefault == null)
			{
				log.Error(string.Format(@"临时日志：查询项{0}中EndDefault对象为null,行号:{1}", item.FieldTitle, 831));
			}
			// The begin pass runs first because period also writes EndDefault. After a three-part
			// begin default, this pass therefore sees the end value already resolved.
			strExternalValue = item.EndDefault;
			string[] endArr = item.EndDefault.Split('$');
			if (strExternalArr.IndexOf(strExternalValue) > -1 && !string.IsNullOrEmpty(strExternalValue))
			{
				item.EndDefault = this.DateTimeGetFixDate(false, strExternalValue).ToString();
				item.EndDefaultText = this.DateTimeGetFixDate(false, strExternalValue).ToString();
			}
			else if (!string.IsNullOrEmpty(strExternalValue) && endArr.Length == 2)
			{
				item.EndDefault = this.GetFromatDate(strExternalValue).ToString();
				item.EndDefaultText = this.GetFromatDate(strExternalValue).ToString();
			}
			else if ((item.FieldTitle.Contains(@"日期")) && !DateTime.TryParse(item.EndDefault, out _dt))
			{
				item.EndDefault = string.Empty;
				item.EndDefaultText = string.Empty;
			}
		}

		/// <summary>
		/// Resolves relative tokens into each plan item's begin and end values and texts. The
		/// source is the stored value or, for system plans and never-set values, the search item's
		/// default. The plan is changed in place and returned. A null plan returns null, and a null
		/// item collection leaves the plan unchanged.
		/// </summary>
		public SearchPlanInfo FormatedSearchPlandItem(SearchPlanInfo pland)
		{
			SearchPlanInfo sp = pland;
			if (sp == null)
			{
				return sp;
			}
			// Keywords recognised for plan items, tested with Contains on the lowercased default
			// and with IndexOf on the token.
			string strArr = "today|yesterday|thisweek|preweek|thismonth|premonth|thisquarter|prequarter|thisyear|preyear|lastthreedays|lastsevendays|lastfourteendays";
			if (sp.SearchPlanItems != null)
			{
				foreach (var item in sp.SearchPlanItems)
				{
					// begArr splits the item's default and begValueArr the stored value. A null
					// value gives a one-element array, so the value-based $ branches do not apply
					// to it.
					string[] begArr = item.SearchItem.BeginDefault.Split('$');
					string[] begValueArr = item.BeginValue == null ? new string[1] : item.BeginValue.Split('$');
					string strExternalValue = string.Empty;
					// The default is the source when the plan is system and has a default, or when
					// the value was never set. A plain keyword default is copied into BeginValue
					// unchanged; any other default, such as a $ token, becomes the token to
					// resolve. Otherwise the stored value is the token.
					if (((pland.IsSystem && (!string.IsNullOrEmpty(item.SearchItem.BeginDefault))) || (item.BeginValue == null)))
					{
						if (strArr.Contains((item.SearchItem.BeginDefault + string.Empty).ToLower()))
						{
							item.BeginValue = item.SearchItem.BeginDefault;
						}
						else
						{
							strExternalValue = item.SearchItem.BeginDefault;
						}
					}
					else
					{
						strExternalValue = item.BeginValue;
					}
					// Example: the token "thisweek" gives the Monday of the login week as both
					// value and text.
					if (!string.IsNullOrEmpty(strExternalValue) && strArr.IndexOf(strExternalValue) > -1)
					{
						item.BeginValue = this.DateTimeGetFixDate(true, strExternalValue).ToString();
						item.BeginText = this.DateTimeGetFixDate(true, strExternalValue).ToString();
					}
					else if (!string.IsNullOrEmpty(strExternalValue) && begValueArr.Length == 2)
					{
						// Applies when the stored value itself has two $ parts;
						// "$CurrentMonthFirstDay" gives the first day of the login month.
						item.BeginValue = this.GetFromatDate(strExternalValue).ToString();
						item.BeginText = this.GetFromatDate(strExternalValue).ToString();
					}
					else if (!string.IsNullOrEmpty(strExternalValue) && begValueArr.Length == 3)
					{
						// A stored three-part value is resolved with its own parts, and end values
						// are written too.
						period(begValueArr, item);
					}
					else if ((string.IsNullOrEmpty(strExternalValue) && begArr.Length >= 2) && pland.IsSystem)
					{
						period(begArr, item);
					}
					else if ((!string.IsNullOrEmpty(strExternalValue) && (string.IsNullOrEmpty(item.BeginValue) && (begArr.Length >= 2))))
					{
						// Example: default "$LoginDate" with a null value. The token comes from
						// the default and begValueArr has one part, so period runs on the
						// default's parts and begin and end both become the login date. Empty
						// strings left behind are turned back into null.
						period(begArr, item);
						if (item.BeginValue == "")
						{
							item.BeginValue = null;
						}
						if (item.BeginText == "")
						{
							item.BeginText = null;
						}
					}
					else if (item.SearchItem.CtrlInfo.ControlType == ControlType.DateSelectDropDown || item.SearchItem.CtrlInfo.ControlType == ControlType.DateDropDown)
					{
						// Date controls keep a value only if it parses as a date; otherwise value
						// and text are blanked.
						DateTime _dt;
						if (!DateTime.TryParse(item.BeginValue, out _dt))
						{
							item.BeginValue = string.Empty;
							item.BeginText = string.Empty;
						}
					}
					else if (pland.IsSystem || pland.IsPublicPlan)
					{
						// For system and public plans, an empty begin value on an item whose
						// ItemType is not "R" is reset to null. On mobile or non-PC plans this
						// happens only when the item has a default; without one the empty string
						// stays.
						if (string.IsNullOrEmpty(item.BeginValue) && item.ItemType != "R")
						{
							if (!pland.IsMobilePlan || (pland.IsMobilePlan && !string.IsNullOrEmpty(item.SearchItem.BeginDefault)))
							{
								if (pland.PlanExternalType == ExternalType.PC || (pland.PlanExternalType != ExternalType.PC && !string.IsNullOrEmpty(item.SearchItem.BeginDefault)))
								{
									item.BeginValue = null;
									item.BeginText = null;
								}
							}
						}
					}
                    // The end token comes from EndDefault for system plans that have one, or
                    // whenever EndDefault is set and EndValue was never set.
                    if (pland.IsSystem && (!string.IsNullOrEmpty(item.SearchItem.EndDefault)) || (!string.IsNullOrEmpty(item.SearchItem.EndDefault) && (item.EndValue == null)))
                    {
                        strExternalValue = item.SearchItem.EndDefault;
                    }
                    else if (pland.IsSystem && (string.IsNullOrEmpty(item.SearchItem.EndDefault)))
                    {
                        // A system plan with no end default reuses one of these five begin
                        // keywords so the end of the same range is computed; BeginDefault
                        // "thismonth" yields the last day of the login month.
                        if (item.SearchItem.BeginDefault == "thisweek" || item.SearchItem.BeginDefault == "thismonth" || item.SearchItem.BeginDefault == "thisquarter" || item.SearchItem.BeginDefault == "premonth" || item.SearchItem.BeginDefault == "thisyear")
                        {
                            strExternalValue = item.SearchItem.BeginDefault;
                        }
                    }
                    else
					{
						strExternalValue = item.EndValue;
					}
					// endValueArr is split from the stored EndValue, not from the token, so the
					// two-part branch fires only when EndValue itself holds a $ token.
					string[] endValueArr = item.EndValue == null ? new string[1] : item.EndValue.Split('$');
					if (!string.IsNullOrEmpty(strExternalValue) && strArr.IndexOf(strExternalValue) > -1)
					{
						item.EndValue = this.DateTimeGetFixDate(false, strExternalValue).ToString();
						item.EndText = this.DateTimeGetFixDate(false, strExternalValue).ToString();
					}
					else if (!string.IsNullOrEmpty(strExternalValue) && endValueArr.Length == 2)
					{
						item.EndValue = this.GetFromatDate(strExternalValue).ToString();
						item.EndText = this.GetFromatDate(strExternalValue).ToString();
					}
					else if (item.SearchItem.CtrlInfo.ControlType == ControlType.DateSelectDropDown || item.SearchItem.CtrlInfo.ControlType == ControlType.DateDropDown)
					{
						DateTime _dt;
						if (!DateTime.TryParse(item.EndValue, out _dt))
						{
							item.EndValue = string.Empty;
							item.EndText = string.Empty;
						}
					}
					else if (pland.IsSystem && string.IsNullOrEmpty(item.EndValue))
					{
						if (!pland.IsMobilePlan || (pland.IsMobilePlan && !string.IsNullOrEmpty(item.SearchItem.EndDefault)))
						{
							if (pland.PlanExternalType == ExternalType.PC || (pland.PlanExternalType != ExternalType.PC && !string.IsNullOrEmpty(item.SearchItem.EndDefault)))
							{
								item.EndValue = null;
								item.EndText = null;
							}
						}
					}
				}
			}
			return sp;
		}

		/// <summary>
		/// The login date of the current user, or the server's DateTime.Today when there is no
		/// context or the user is not a UserInfo. All keyword ranges are computed from this date.
		/// </summary>
		private DateTime GetToday()
		{
			UserInfo userInfo = null;
			if (TPContext.Current != null)
			{
				userInfo = TPContext.Current.User as UserInfo;
			}
			DateTime dtmServerDateTime = DateTime.Today;
			if (userInfo != null)
			{
				dtmServerDateTime = userInfo.LoginDate;
			}
			return dtmServerDateTime;
		}

		/// <summary>
		/// Maps a keyword to the begin or end date of its range relative to GetToday, with isbegin
		/// picking the bound. Unknown strings are returned unchanged. Most cases format with
		/// TPDateTime's Day style; preweek, prequarter, preyear and the last-N-days cases use the
		/// one-argument TPDateTime.ToString.
		/// </summary>
		private string DateTimeGetFixDate(bool isbegin, string strPeriod)
		{
			DateTime dtmServerDateTime = this.GetToday();
			string result = strPeriod;
			switch (strPeriod)
			{
				case "today":
				{
					result = TPDateTime.ToString(dtmServerDateTime, TPDateTime.ToStringStyle.Day);
					break;
				}
				case "yesterday":
				{
					result = TPDateTime.ToString(dtmServerDateTime.AddDays(-1.0), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "thisweek":
				{
					TimeSpan tsTemp = default(TimeSpan);
					// The begin bound is the Monday of the login week. DayOfWeek counts from
					// Sunday = 0, so Sunday's index of -1 becomes 6 and a Sunday goes back six
					// days; a Wednesday goes back 2.
					int i = (int)dtmServerDateTime.DayOfWeek - 1;
					if (i == -1)
					{
						i = 6;
					}
					tsTemp = new TimeSpan(i, 0, 0, 0);
					if (isbegin)
					{
						result = TPDateTime.ToString(dtmServerDateTime.Subtract(tsTemp), TPDateTime.ToStringStyle.Day);
						break;
					}
					// The end bound is the following Sunday: add 7 - DayOfWeek days, or 0 on a
					// Sunday. A Wednesday adds 4.
					i = (int)dtmServerDateTime.DayOfWeek - 0;
					if (i != 0)
					{
						i = 7 - i;
					}
					tsTemp = new TimeSpan(i, 0, 0, 0);
					result = TPDateTime.ToString(dtmServerDateTime.Add(tsTemp), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "preweek":
				{
					// Sunday counts as weekday 7. Adding 1 - weekday - 7 days reaches the previous
					// week's Monday: a Wednesday goes back 9 days. The end bound is that Monday
					// plus 6.
					int weekday = (Convert.ToInt32(dtmServerDateTime.DayOfWeek) == 0 ? 7 : Convert.ToInt32(dtmServerDateTime.DayOfWeek));
					if (isbegin)
					{
						result = TPDateTime.ToString(dtmServerDateTime.AddDays(Convert.ToInt32(1 - weekday) - 7));
						break;
					}
					DateTime tempwDay = dtmServerDateTime.AddDays(Convert.ToInt32(1 - weekday) - 7);
					result = TPDateTime.ToString(tempwDay.AddDays(6));
					break;
				}
				case "thismonth":
				{
					if (isbegin)
					{
						// Going back Day - 1 days lands on the first of the month.
						result = TPDateTime.ToString(dtmServerDateTime.AddDays(1 - dtmServerDateTime.Day), TPDateTime.ToStringStyle.Day);
						break;
					}
					// Adding a month and then subtracting that date's day gives the last day of
					// the login month. On 31 January, AddMonths(1) clamps to the end of February
					// and subtracting its day returns 31 January.
					DateTime tempDay = dtmServerDateTime.AddMonths(1);
					result = TPDateTime.ToString(tempDay.AddDays(0 - dtmServerDateTime.AddMonths(1).Day), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "premonth":
				{
					if (isbegin)
					{
						// Goes back one month, then to the first of that month: login day 15 in
						// March gives 1 February.
						DateTime tempDay = dtmServerDateTime.AddMonths(-1);
						result = TPDateTime.ToString(tempDay.AddDays(1 - dtmServerDateTime.AddMonths(-1).Day), TPDateTime.ToStringStyle.Day);
						break;
					}
					// Subtracting the login day from the login date gives the last day of the
					// previous month.
					result = TPDateTime.ToString(dtmServerDateTime.AddDays(0 - dtmServerDateTime.Day), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "thisquarter":
				{
					// (Month - 1) % 3 is the offset into the quarter. For month 8 the offset is 1,
					// so the quarter starts in month 7.
					int iTemp = dtmServerDateTime.Month - (dtmServerDateTime.Month - 1) % 3;
					DateTime dtTemp = new DateTime(dtmServerDateTime.Year, iTemp, 1);
					if (isbegin)
					{
						result = TPDateTime.ToString(dtTemp, TPDateTime.ToStringStyle.Day);
						break;
					}
					// The end is three months after the quarter start, minus one day: a quarter
					// starting 1 July ends 30 September.
					DateTime tempTime = dtTemp.AddMonths(3);
					result = TPDateTime.ToString(tempTime.AddDays(-1), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "prequarter":
				{
					if (isbegin)
					{
						// Goes back three months plus the offset into the quarter, then to the
						// first of that month: month 8 goes back 4 months to April 1.
						DateTime tempTime = dtmServerDateTime.AddMonths(-3 - (dtmServerDateTime.Month - 1) % 3);
						result = TPDateTime.ToString(tempTime.AddDays(1 - tempTime.Day));
						break;
					}
					// Goes back to the first month of the current quarter, then to its first day,
					// minus one day: month 8 gives 30 June.
					DateTime tempTime2 = dtmServerDateTime.AddMonths(0 - (dtmServerDateTime.Month - 1) % 3);
					tempTime2 = tempTime2.AddDays(1 - tempTime2.Day);
					result = TPDateTime.ToString(tempTime2.AddDays(-1));
					break;
				}
				case "thisyear":
				{
					DateTime dtTemp = new DateTime(dtmServerDateTime.Year, 1, 1);
					DateTime dtTemp2 = new DateTime(dtmServerDateTime.Year, 12, 31);
					if (isbegin)
					{
						result = TPDateTime.ToString(dtTemp, TPDateTime.ToStringStyle.Day);
						break;
					}
					result = TPDateTime.ToString(dtTemp2, TPDateTime.ToStringStyle.Day);
					break;
				}
				case "preyear":
				{
					if (isbegin)
					{
						// Formatting as "yyyy-01-01" and parsing back gives 1 January of the login
						// year. Begin is one year earlier, and end is the day before, 31 December
						// of the previous year.
						DateTime tempTime = DateTime.Parse(dtmServerDateTime.ToString("yyyy-01-01"));
						result = TPDateTime.ToString(tempTime.AddYears(-1));
						break;
					}
					DateTime tempTime2 = DateTime.Parse(dtmServerDateTime.ToString("yyyy-01-01"));
					result = TPDateTime.ToString(tempTime2.AddDays(-1));
					break;
				}
				case "lastthreedays":
				{
					if (isbegin)
					{
						// The window includes the login day, so three days means going back 2;
						// seven and fourteen days go back 6 and 13 below.
						result = TPDateTime.ToString(dtmServerDateTime.AddDays(-2));
						break;
					}
					result = TPDateTime.ToString(dtmServerDateTime);
					break;
				}
				case "lastsevendays":
				{
					if (isbegin)
					{
						result = TPDateTime.ToString(dtmServerDateTime.AddDays(-6));
						break;
					}
					result = TPDateTime.ToString(dtmServerDateTime);
					break;
				}
				case "lastfourteendays":
				{
					if (isbegin)
					{
						result = TPDateTime.ToString(dtmServerDateTime.AddDays(-13));
					}
					else
					{
						result = TPDateTime.ToString(dtmServerDateTime);
					}
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Resolves a $ token to a day-formatted date or to a "year.period" string, based on the
		/// current user's login date and the period service. Unknown tokens are returned unchanged.
		/// The user is read from TPContext.Current without GetToday's fallback, and a failed cast
		/// is only logged.
		/// </summary>
		private string GetFromatDate(string strPeriod)
		{
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			if (userInfo == null)
			{
				log.Error(string.Format(@"临时日志：用户信息获取失败，行号:{0}", 1110));
			}
			string result = strPeriod;
			switch (strPeriod)
			{
				case "$LoginDate":
				{
					result = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
					break;
				}
				case "$CurrentMonthFirstDay":
				{
					result = TPDateTime.ToString(userInfo.LoginDate.AddDays(1 - userInfo.LoginDate.Day), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "$CurrentMonthLastDay":
				{
					result = TPDateTime.ToString(userInfo.LoginDate.AddMonths(1).AddDays(0 - userInfo.LoginDate.AddMonths(1).Day), TPDateTime.ToStringStyle.Day);
					break;
				}
				case "$CurrentPeriodFirstDay":
				{
					PeriodDTO periodInfo = SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate);
					// When no period covers the login date, the login date itself is used;
					// $CurrentPeriodLastDay below does the same.
					result = (periodInfo == null) ? TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day) : TPDateTime.ToString(periodInfo.DBegin, TPDateTime.ToStringStyle.Day);
					break;
				}
				case "$CurrentPeriodLastDay":
				{
					PeriodDTO periodInfo = SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate);
					result = (periodInfo == null) ? TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day) : TPDateTime.ToString(periodInfo.DEnd, TPDateTime.ToStringStyle.Day);
					break;
				}
				case "$CurrentPeriod":
				{
					PeriodDTO tempPeriod = new PeriodDTO();
					// $CurrentPeriod and $PeriodOfLoginDate both fill a fresh PeriodDTO through
					// the ref overload for the login date, so they give the same result.
					SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate, ref tempPeriod);
					// Periods below 10 get a leading zero: year Y with period 3 gives "Y.03", and
					// period 11 gives "Y.11".
					if (tempPeriod.CurrentPeriod < 10)
					{
						result = tempPeriod.CurrentYear.ToString() + ".0" + tempPeriod.CurrentPeriod.ToString();
						break;
					}
					result = tempPeriod.CurrentYear.ToString() + "." + tempPeriod.CurrentPeriod.ToString();
					break;
				}
				case "$PeriodOfLoginDate":
				{
					PeriodDTO tempPeriod = new PeriodDTO();
					SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate, ref tempPeriod);
					if (tempPeriod.CurrentPeriod < 10)
					{
						result = tempPeriod.CurrentYear.ToString() + ".0" + tempPeriod.CurrentPeriod.ToString();
						break;
					}
					result = tempPeriod.CurrentYear.ToString() + "." + tempPeriod.CurrentPeriod.ToString();
					break;
				}
				case "$FirstUnClosedPeriod":
				{
					// $FirstUnClosedPeriod, $PeriodOfNoTerminal and $LastBussinessPeriod all
					// resolve through GetFirstNoTerminalProcessedPeriod. $LastClosedPeriod uses
					// GetLatestTerminalProcessedPeriod instead.
					PeriodDTO tempPeriod = SearchPlanSaver.aserver.GetFirstNoTerminalProcessedPeriod();
					if (tempPeriod.CurrentPeriod < 10)
					{
						result = tempPeriod.CurrentYear.ToString() + ".0" + tempPeriod.CurrentPeriod.ToString();
						break;
					}
					result = tempPeriod.CurrentYear.ToString() + "." + tempPeriod.CurrentPeriod.ToString();
					break;
				}
				case "$PeriodOfNoTerminal":
				{
					PeriodDTO tempPeriod = SearchPlanSaver.aserver.GetFirstNoTerminalProcessedPeriod();
					if (tempPeriod.CurrentPeriod < 10)
					{
						result = tempPeriod.CurrentYear.ToString() + ".0" + tempPeriod.CurrentPeriod.ToString();
						break;
					}
					result = tempPeriod.CurrentYear.ToString() + "." + tempPeriod.CurrentPeriod.ToString();
					break;
				}
				case "$LastClosedPeriod":
				{
					PeriodDTO tempPeriod = SearchPlanSaver.aserver.GetLatestTerminalProcessedPeriod();
					if (tempPeriod.CurrentPeriod < 10)
					{
						result = tempPeriod.CurrentYear.ToString() + ".0" + tempPeriod.CurrentPeriod.ToString();
						break;
					}
					result = tempPeriod.CurrentYear.ToString() + "." + tempPeriod.CurrentPeriod.ToString();
					break;
				}
				case "$LastBussinessPeriod":
				{
					PeriodDTO tempPeriod = SearchPlanSaver.aserver.GetFirstNoTerminalProcessedPeriod();
					if (tempPeriod.CurrentPeriod < 10)
					{
						result = tempPeriod.CurrentYear.ToString() + ".0" + tempPeriod.CurrentPeriod.ToString();
						break;
					}
					result = tempPeriod.CurrentYear.ToString() + "." + tempPeriod.CurrentPeriod.ToString();
					break;
				}
				case "$CurrentYearFirstDay":
				{
					result = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 1, 1), TPDateTime.ToStringStyle.Day);
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Writes a resolved range into a plan item's begin and end values and texts. Three-part
		/// input is keyed by its third part: CurrentPeriod, CurrentPeriodFirstDay or
		/// CurrentAccountYearFirstDay. Two-part input is keyed by the item's
		/// SearchItem.BeginDefault, not by the array. Any other length or an unknown key leaves the
		/// item as it was.
		/// </summary>
		private void period(string[] SearchItemValuesArr, SearchPlanItem item)
		{
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			if (SearchItemValuesArr.Length == 3)
			{
				// Begin and end both get the same "year.period" string, so the range covers
				// exactly one period.
				if (SearchItemValuesArr[2] == "CurrentPeriod")
				{
					PeriodDTO periodDTO = new PeriodDTO();
					// With an account key in the second part, the account's EnablePeriod is used
					// when that period begins on or after the login date. Otherwise, or when the
					// account has no EnablePeriod, the period of the login date is used.
					if (!string.IsNullOrEmpty(SearchItemValuesArr[1]))
					{
						AccInformationDTO accInfo = SearchPlanSaver.accService.GetAccountInfo(SearchItemValuesArr[1]);
						if (accInfo.EnablePeriod == null)
						{
							log.Error(string.Format(@"Temp Log:查询方案项{0}启用期间EnablePeriod对象为null.", item.ID));
						}
						periodDTO = ((accInfo.EnablePeriod == null) ? SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate) : ((!(accInfo.EnablePeriod.BeginDate >= userInfo.LoginDate)) ? SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate) : accInfo.EnablePeriod));
					}
					else
					{
						periodDTO = SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate);
					}
					if (periodDTO.CurrentPeriod < 10)
					{
						item.BeginValue = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
						item.BeginText = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
						item.EndValue = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
						item.EndText = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
					}
					else
					{
						item.BeginValue = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
						item.BeginText = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
						item.EndValue = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
						item.EndText = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
					}
				}
				else if (SearchItemValuesArr[2] == "CurrentPeriodFirstDay")
				{
					// The range runs from the first to the last day of the login date's period;
					// GetPeriodInfo is called again for each assignment.
					item.BeginValue = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DBegin, TPDateTime.ToStringStyle.Day);
					item.BeginText = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DBegin, TPDateTime.ToStringStyle.Day);
					item.EndValue = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DEnd, TPDateTime.ToStringStyle.Day);
					item.EndText = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DEnd, TPDateTime.ToStringStyle.Day);
				}
				else if (SearchItemValuesArr[2] == "CurrentAccountYearFirstDay")
				{
					// The range runs from the first day of the login year's first period to
					// GetYearMaxDate for that year.
					item.BeginValue = TPDateTime.ToString(SearchPlanSaver.aserver.GetFirstPeriodInfo(userInfo.LoginDate.Year).DBegin, TPDateTime.ToStringStyle.Day);
					item.BeginText = TPDateTime.ToString(SearchPlanSaver.aserver.GetFirstPeriodInfo(userInfo.LoginDate.Year).DBegin, TPDateTime.ToStringStyle.Day);
					item.EndValue = TPDateTime.ToString(SearchPlanSaver.aserver.GetYearMaxDate(userInfo.LoginDate.Year), TPDateTime.ToStringStyle.Day);
					item.EndText = TPDateTime.ToString(SearchPlanSaver.aserver.GetYearMaxDate(userInfo.LoginDate.Year), TPDateTime.ToStringStyle.Day);
				}
			}
			else if (SearchItemValuesArr.Length == 2)
			{
				PeriodDTO tempPeriodDTO;
				// The switch reads the item's default, so the two-part array only selects this
				// branch.
				switch (item.SearchItem.BeginDefault)
				{
					case "$PeriodOfNoTerminal":
						tempPeriodDTO = SearchPlanSaver.aserver.GetFirstNoTerminalProcessedPeriod();
						if (tempPeriodDTO.CurrentPeriod < 10)
						{
							item.BeginValue = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndValue = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
						}
						else
						{
							item.BeginValue = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndValue = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
						}
						break;
					case "$PeriodOfLoginDate":
						tempPeriodDTO = SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate);
						if (tempPeriodDTO.CurrentPeriod < 10)
						{
							item.BeginValue = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndValue = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
						}
						else
						{
							item.BeginValue = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndValue = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
						}
						break;
					// $CurrentMonthFirstDay covers the whole login month: login day 15 in a 30-day
					// month gives the 1st through the 30th.
					case "$CurrentMonthFirstDay":
						item.BeginValue = TPDateTime.ToString(userInfo.LoginDate.AddDays(1 - userInfo.LoginDate.Day), TPDateTime.ToStringStyle.Day);
						item.BeginText = TPDateTime.ToString(userInfo.LoginDate.AddDays(1 - userInfo.LoginDate.Day), TPDateTime.ToStringStyle.Day);
						item.EndValue = TPDateTime.ToString(userInfo.LoginDate.AddMonths(1).AddDays(0 - userInfo.LoginDate.AddMonths(1).Day), TPDateTime.ToStringStyle.Day);
						item.EndText = TPDateTime.ToString(userInfo.LoginDate.AddMonths(1).AddDays(0 - userInfo.LoginDate.AddMonths(1).Day), TPDateTime.ToStringStyle.Day);
						break;
					// $CurrentYearFirstDay covers the calendar year of the login date, 1 January
					// to 31 December.
					case "$CurrentYearFirstDay":
						item.BeginValue = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 1, 1), TPDateTime.ToStringStyle.Day);
						item.BeginText = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 1, 1), TPDateTime.ToStringStyle.Day);
						item.EndValue = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 12, 31), TPDateTime.ToStringStyle.Day);
						item.EndText = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 12, 31), TPDateTime.ToStringStyle.Day);
						break;
					// $LoginDate gives a one-day range on the login date.
					case "$LoginDate":
						item.BeginValue = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						item.BeginText = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						item.EndValue = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						item.EndText = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						break;
				}
			}
		}

		/// <summary>
		/// Performs the same resolution as the plan-item overload but writes into the search item's
		/// defaults and default texts; FormatSearchItem calls it. A missing UserInfo or a null
		/// BeginDefault is only logged.
		/// </summary>
		private void period(string[] SearchItemValuesArr, SearchItem item)
		{
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			if (userInfo == null)
			{
				log.Error(string.Format(@"临时日志：用户信息获取失败，行号:{0}", 1370));
			}
			if (SearchItemValuesArr.Length == 3)
			{
				if (SearchItemValuesArr[2] == "CurrentPeriod")
				{
					PeriodDTO periodDTO = new PeriodDTO();
					if (item.BeginDefault == null)
					{
						log.Error(string.Format(@"临时日志：查询项{0}中周期对象period对象为null,行号:{1}", item.FieldTitle, 1389));
					}
					if (!string.IsNullOrEmpty(SearchItemValuesArr[1]))
					{
						AccInformationDTO accInfo = SearchPlanSaver.accService.GetAccountInfo(SearchItemValuesArr[1]);
						if (accInfo.EnablePeriod == null)
						{
							log.Error(string.Format(@"Temp Log:查询项{0}启用期间EnablePeriod对象为null.", item.FieldTitle));
						}
						periodDTO = ((accInfo.EnablePeriod == null) ? SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate) : ((!(accInfo.EnablePeriod.BeginDate >= userInfo.LoginDate)) ? SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate) : accInfo.EnablePeriod));
					}
					else
					{
						periodDTO = SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate);
					}
					if (periodDTO.CurrentPeriod < 10)
					{
						item.BeginDefault = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
						item.BeginDefaultText = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
						item.EndDefault = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
						item.EndDefaultText = periodDTO.CurrentYear.ToString() + ".0" + periodDTO.CurrentPeriod.ToString();
					}
					else
					{
						item.BeginDefault = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
						item.BeginDefaultText = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
						item.EndDefault = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
						item.EndDefaultText = periodDTO.CurrentYear.ToString() + "." + periodDTO.CurrentPeriod.ToString();
					}
				}
				else if (SearchItemValuesArr[2] == "CurrentPeriodFirstDay")
				{
					item.BeginDefault = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DBegin, TPDateTime.ToStringStyle.Day);
					item.BeginDefaultText = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DBegin, TPDateTime.ToStringStyle.Day);
					item.EndDefault = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DEnd, TPDateTime.ToStringStyle.Day);
					item.EndDefaultText = TPDateTime.ToString(SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate).DEnd, TPDateTime.ToStringStyle.Day);
				}
				else if (SearchItemValuesArr[2] == "CurrentAccountYearFirstDay")
				{
					item.BeginDefault = TPDateTime.ToString(SearchPlanSaver.aserver.GetFirstPeriodInfo(userInfo.LoginDate.Year).DBegin, TPDateTime.ToStringStyle.Day);
					item.BeginDefaultText = TPDateTime.ToString(SearchPlanSaver.aserver.GetFirstPeriodInfo(userInfo.LoginDate.Year).DBegin, TPDateTime.ToStringStyle.Day);
					item.EndDefault = TPDateTime.ToString(SearchPlanSaver.aserver.GetYearMaxDate(userInfo.LoginDate.Year), TPDateTime.ToStringStyle.Day);
					item.EndDefaultText = TPDateTime.ToString(SearchPlanSaver.aserver.GetYearMaxDate(userInfo.LoginDate.Year), TPDateTime.ToStringStyle.Day);
				}
			}
			else if (SearchItemValuesArr.Length == 2)
			{
				PeriodDTO tempPeriodDTO;
				// As in the other overload, the key is the item's own BeginDefault, which
				// FormatSearchItem has not yet changed when it calls this.
				switch (item.BeginDefault)
				{
					case "$PeriodOfNoTerminal":
						tempPeriodDTO = SearchPlanSaver.aserver.GetFirstNoTerminalProcessedPeriod();
						if (tempPeriodDTO.CurrentPeriod < 10)
						{
							item.BeginDefault = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginDefaultText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefault = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefaultText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
						}
						else
						{
							item.BeginDefault = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginDefaultText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefault = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefaultText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
						}
						break;
					case "$PeriodOfLoginDate":
						tempPeriodDTO = SearchPlanSaver.aserver.GetPeriodInfo(userInfo.LoginDate);
						if (tempPeriodDTO.CurrentPeriod < 10)
						{
							item.BeginDefault = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginDefaultText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefault = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefaultText = tempPeriodDTO.CurrentYear.ToString() + ".0" + tempPeriodDTO.CurrentPeriod.ToString();
						}
						else
						{
							item.BeginDefault = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.BeginDefaultText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefault = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
							item.EndDefaultText = tempPeriodDTO.CurrentYear.ToString() + "." + tempPeriodDTO.CurrentPeriod.ToString();
						}
						break;
					case "$CurrentMonthFirstDay":
						item.BeginDefault = TPDateTime.ToString(userInfo.LoginDate.AddDays(1 - userInfo.LoginDate.Day), TPDateTime.ToStringStyle.Day);
						item.BeginDefaultText = TPDateTime.ToString(userInfo.LoginDate.AddDays(1 - userInfo.LoginDate.Day), TPDateTime.ToStringStyle.Day);
						item.EndDefault = TPDateTime.ToString(userInfo.LoginDate.AddMonths(1).AddDays(0 - userInfo.LoginDate.AddMonths(1).Day), TPDateTime.ToStringStyle.Day);
						item.EndDefaultText = TPDateTime.ToString(userInfo.LoginDate.AddMonths(1).AddDays(0 - userInfo.LoginDate.AddMonths(1).Day), TPDateTime.ToStringStyle.Day);
						break;
					case "$CurrentYearFirstDay":
						item.BeginDefault = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 1, 1), TPDateTime.ToStringStyle.Day);
						item.BeginDefaultText = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 1, 1), TPDateTime.ToStringStyle.Day);
						item.EndDefault = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 12, 31), TPDateTime.ToStringStyle.Day);
						item.EndDefaultText = TPDateTime.ToString(new DateTime(userInfo.LoginDate.Year, 12, 31), TPDateTime.ToStringStyle.Day);
						break;
					case "$LoginDate":
						item.BeginDefault = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						item.BeginDefaultText = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						item.EndDefault = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						item.EndDefaultText = TPDateTime.ToString(userInfo.LoginDate, TPDateTime.ToStringStyle.Day);
						break;
				}
			}
		}

		/// <summary>
		/// Returns the ISearchPlanExtender configured for searchName. It returns null when there is
		/// no config service, the entry is empty, the loaded object is not an extender, or loading
		/// throws, which is logged as a warning, so saving continues without the extension.
		/// </summary>
		private ISearchPlanExtender GetExPlanServiceObj(string searchName)
		{
			ISearchExtCfg cfgService = ServiceFactory.getService<ISearchExtCfg>();
			ISearchPlanExtender rstService = null;
			try
			{
				if (cfgService != null)
				{
					String injectionUrl = cfgService.GetSearchExtCfg(searchName);
					if (!string.IsNullOrEmpty(injectionUrl))
					{
						// The object is loaded from the website's bin folder: "AppServer" in the
						// base path is replaced, ignoring case, by "WebSite\bin".
						String injectionFile = System.Text.RegularExpressions.Regex.Replace(Constants.BaseFilePath, "AppServer", @"WebSite\bin", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

						log.Warn(string.Format(@"Loader.LoadObjectByType(injectionUrl={0},filepath={1})", injectionUrl, injectionFile));
						rstService = Loader.LoadObjectByType(injectionUrl, injectionFile) as ISearchPlanExtender;
					}
				}
			}
			catch (Exception e)
			{
				log.Warn(@"保存查询方案扩展实现异常为:" + e.Message + @";调用堆栈为:" + e.StackTrace);
			}
			return rstService;
		}

        /// <summary>
        /// Applies the same menu, system and UserID handling as UpdateSearchPlan_ByName. Here the
        /// caller supplies the stored plan, newSearchPlan keeps its own IDs, and the save compares
        /// against oldSearchPlan in memory through SaveSearchPlan(old, new). Returns newSearchPlan.
        /// </summary>
        public SearchPlanInfo UpdateSearchPlan( SearchPlanInfo oldSearchPlan,SearchPlanInfo newSearchPlan, string searchName, string userId)
        {
            if ((newSearchPlan.Attributes.Keys.Contains("RelsaseMenu") ? newSearchPlan.Attributes["RelsaseMenu"].ToString() == "true" : false))
            {
                //处理菜单。

                newSearchPlan.IsDefault = false;
                newSearchPlan.IsDisplay = true;
                newSearchPlan.IsMenu = true;
                if (!newSearchPlan.PlanName.EndsWith("*") || !newSearchPlan.PlanName.StartsWith("*"))
                {
                    newSearchPlan.PlanName = "*" + newSearchPlan.PlanName + "*";
                }
            }
            else
            {
                newSearchPlan.IsMenu = false;
                newSearchPlan.IsDisplay = false;
                newSearchPlan.NoDelete = string.Empty;
            }
            newSearchPlan.IsSystem = false;
            newSearchPlan.UserID = newSearchPlan.IsPublicPlan ? "" : userId;
            var saveExService = this.GetExPlanServiceObj(searchName);
            
            this.SaveSearchPlan(oldSearchPlan, newSearchPlan);
            if (saveExService != null)
            {
                saveExService.AfterSaveSearchPlan(newSearchPlan);
            }
            return newSearchPlan;
        }

        /// <summary>
        /// Compares newSearchPlan with the caller-supplied oldSearchPlan instead of reading stored
        /// rows. Items are matched by plan-item ID in every style and inserted with the
        /// one-argument insert; changed ones get a full update. Deletion and group rules match the
        /// single-plan SaveSearchPlan. A null new plan does nothing, and oldSearchPlan must not be
        /// null.
        /// </summary>
        public void SaveSearchPlan(SearchPlanInfo oldSearchPlan, SearchPlanInfo newSearchPlan)
        {
            if (newSearchPlan == null)
            {
                return;
            }
            // The header is written only when the two plans are not equal by
            // SearchPlanInfo.Equals.
            if(!oldSearchPlan.Equals(newSearchPlan))
            {
                SearchPlanInfoBE.SearchPlanInfoUpdate(newSearchPlan);
            }
            SearchPlanItemCollection oldSearchPlanItems = oldSearchPlan.SearchPlanItems;
            SearchPlanItemCollection newSearchPlanItems = newSearchPlan.SearchPlanItems;
            foreach (SearchPlanItem item in newSearchPlanItems)
            {
                
                    // The ID comparison is done on string forms.
                    SearchPlanItem oldPlanItem = oldSearchPlanItems.FirstOrDefault((SearchPlanItem oldItem) => oldItem.ID.ToString().Equals(item.ID.ToString()));
                    if (oldPlanItem == null)
                    {
                        SearchPlanItemBE.SearchPlanItemInsert(item);
                        continue;
                    }
                    else if (oldPlanItem.Equals(item))
                    {
                        continue;
                    }
                    else 
                    {
                        SearchPlanItemBE.SearchPlanItemUpdate(item);
                        continue;
                    }
                
            }
            foreach (SearchPlanItem searchPlanItem in oldSearchPlanItems)
            {
                    // The negated All is true when the new plan still holds this item's ID. Such
                    // items, and system or filter-read-only ones, are kept.
                    if (!newSearchPlanItems.All((SearchPlanItem i) => i.ID.ToString() != searchPlanItem.ID.ToString()) || searchPlanItem.SearchItem.IsSystem || searchPlanItem.SearchItem.CtrlInfo.FilterReadOnly)
                    {
                        continue;
                    }
                    SearchPlanItemBE.SearchPlanItemDelete(searchPlanItem.ID.ToString());
            }
            // Groups come from oldSearchPlan rather than the database, and they are synced only
            // when the new plan carries at least one.
            if (newSearchPlan.GroupItemInfos != null && newSearchPlan.GroupItemInfos.Count > 0)
            {
                GroupItemInfoCollection oldGroupInofs = oldSearchPlan.GroupItemInfos;
                foreach (GroupItemInfo groupItemInfo in newSearchPlan.GroupItemInfos)
                {
                    GroupItemInfo oldGroupInfo = oldGroupInofs.FirstOrDefault((GroupItemInfo i) => i.ID.ToString().Equals(groupItemInfo.ID.ToString()));
                    if (oldGroupInfo == null)
                    {
                        GroupItemInfoBE.ItemGroupInfoInsert(groupItemInfo);
                    }
                    else if (groupItemInfo.Equals(oldGroupInfo))
                    {
                        continue;
                    }
                    else
                    {
                        GroupItemInfoBE.ItemGroupInfoUpdate(groupItemInfo);
                    }
                }
                foreach (GroupItemInfo groupItemInfo in oldGroupInofs)
                {
                    if (newSearchPlan.GroupItemInfos.FindById(groupItemInfo.ID) != null)
                    {
                        continue;
                    }
                    GroupItemInfoBE.ItemGroupInfoDelete(groupItemInfo.ID.ToString());
                }
            }
            // Only a change to default is written; a plan that was already default is not set
            // again.
            if (newSearchPlan.IsDefault&&!oldSearchPlan.IsDefault)
            {
                SearchPlanInfoBE.SetDefaultSearchPlan(newSearchPlan);
            }
            // AfterSavePlan listeners run last, and any exception they throw is swallowed.
            ISearchServiceEvent service = ServiceFactory.getService<ISearchServiceEvent>();
            try
            {
                service.AfterSavePlan(newSearchPlan);
            }
            catch
            {
            }
        }
    }
}
