/*
 * Helpers for report smart search: a fixed table of report keyword settings, copying a search
 * definition under a new name, deleting a search with its dependent records, and sorting a
 * semicolon-separated account list. Copying and deleting go through ISearchService and
 * ISearchToolService obtained from ServiceFactory. After the copy, two extension tables are
 * updated directly through a DBSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.TUFO.FormReport.FormulaEngine;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.TUFO.FormReport.BE
{
    public class SearchHelper
    {
        /// <summary>
        /// Each keyword name is single-quoted and the string begins with a comma. It lists every
        /// key of KeyWordsSettings except KeyYear and KeyMonth.
        /// </summary>
        public const string KeyWordsControlString = ",'KeyDeptName','auxAccDepartment','auxAccPerson','auxAccCustomer','partnerClass','auxAccInventory','inventoryClass','auxAccProject','projectClass','KeyProof','KeyAccount','KeyAccountType'";
        /// <summary>
        /// {key,(根据部门按钮类型,,条件名，过滤表名,括号处理标记)}
        /// </summary>
        public static Dictionary<string, Tuple<string, string, string, string, string>> KeyWordsSettings = new Dictionary<string, Tuple<string, string, string, string, string>>
        {
            {"KeyYear",Tuple.Create(string.Empty,string.Empty,"KeyYear","year","0")},
            {"KeyMonth",Tuple.Create(string.Empty,string.Empty,"KeyMonth","month","0")},
            {"KeyDeptName",Tuple.Create(string.Empty,string.Empty,"KeyDeptName","depart","0")},
            {"KeyProof",Tuple.Create(string.Empty,string.Empty,"KeyProof",string.Empty,"0")},
            {"KeyAccount",Tuple.Create(string.Empty,string.Empty,"KeyAccount","KeyAccount","0")},
            {"auxAccDepartment",Tuple.Create("AA_Department","aa1","Name","auxAccDepartment","0")},
            {"auxAccPerson",Tuple.Create("AA_Person","aa2","Name","auxAccPerson","0")},
            {"auxAccCustomer",Tuple.Create("AA_Partner","aa3","Name","auxAccCustomer","0")},
            {"partnerClass",Tuple.Create("AA_PartnerClass","aa4","Name","partnerClass","0")},
            {"auxAccInventory",Tuple.Create("AA_Inventory","aa5","Name","auxAccInventory","0")},
            {"inventoryClass",Tuple.Create("AA_InventoryClass","aa6","Name","inventoryClass","0")},
            {"auxAccProject",Tuple.Create("AA_Project","aa7","Name","auxAccProject","0")},
            {"projectClass",Tuple.Create("AA_ProjectClass","aa8","Name","projectClass","0")},
            { "KeyAccountType", Tuple.Create(string.Empty, string.Empty, "KeyAccountType", "KeyAccountType","0") },
        };
        /// <summary>
        /// 智能搜索：复制一套搜索
        /// </summary>
        /// <param name="oldSearchName">旧的搜索名称</param>
        /// <param name="newSearchName">新的搜索名称</param>
        public void CopySearchInfo(string oldSearchName, string newSearchName)
        {
            ISearchService iSearchService = ServiceFactory.getService<ISearchService>();
            // If a search with the new code already exists, nothing is copied or updated, so a
            // repeated call leaves the existing search as it is.
            if (iSearchService.GetSearchInfoByCode(newSearchName) != null)
            {
                return;
            }
            iSearchService.CopySearchInfo(oldSearchName, newSearchName);
            // Doubles single quotes so the name fits inside the '...' literals below, and turns a
            // null name into an empty string.
            string safeSearchName = (newSearchName ?? string.Empty).Replace("'", "''");
            DBSession dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // The new name is both the value written and the filter, so rows whose name equals the
            // new name get it as their code. The plan table is updated the same way through
            // SearchName and PlanName.
            dbSession.executeNonQuery(string.Format("update EAP_SearchInfo_Ext set code='{0}' where name='{0}'", safeSearchName));
            dbSession.executeNonQuery(string.Format("update EAP_SearchPlanInfo_Ext set PlanName='{0}' where SearchName='{0}'", safeSearchName));
        }

        /// <summary>
        /// 删除搜索以及相关信息
        /// </summary>
        /// <param name="searchId">搜索ID</param>
        public void DeleteAllSearchInfo(string searchId)
        {
            // A null or empty ID returns before any service is called.
            if (String.IsNullOrEmpty(searchId))
            {
                return;
            }
            ISearchToolService iSearchService = ServiceFactory.getService<ISearchToolService>();
            // Dependent records are removed first: item groups, plan items, plans, item controls
            // and items. The search itself is deleted last, so its dependants are gone before it.
            iSearchService.ItemGroupInfoDeleteBySearchID(searchId);
            iSearchService.SearchPlanitemDeleteBySearchId(searchId);
            iSearchService.SearchPlanInfoDeleteBySearchID(searchId);
            iSearchService.SearchItemCtrlInfodeleteBySearchID(searchId);
            iSearchService.SearchItemDeleteBySearchID(searchId);
            iSearchService.SearchDeleteByID(searchId);
        }

        /// <summary>
        /// 排序科目id字符串 num;1;day排序
        /// </summary>
        /// <param name="accounts">科目id字符串</param>
        /// <returns>排序后的字符串</returns>
        public static string sortAccountString(string accounts)
        {
            // Null or empty input is returned unchanged.
            if (String.IsNullOrEmpty(accounts)) return accounts;
            var arr = accounts.Split(new[] { ';' });
            // A single ID with a trailing semicolon, such as "12;", is returned as is. Sorting it
            // would move the empty piece to the front and give ";12".
            if (arr.Length == 2 && String.IsNullOrEmpty(arr[1])) return accounts;
            // Array.Sort compares the pieces as strings with the current culture, not as numbers,
            // so "10;9;2" becomes "10;2;9".
            Array.Sort(arr);
            return String.Join(";", arr);
        }
    }

}
