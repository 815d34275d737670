/*
 * Adjusts customer and partner list metadata after user-defined items change. It first refreshes
 * the visibility of the priuserdef fields through PartnerHelp, then appends a caption suffix to
 * the matching DistributionList columns. setPartnerPriuserdefName keeps only the used items named
 * priuserdef..., and GetFreeItem turns their numbers into a quoted SQL IN list. The finished
 * update goes to MetaDataProcessor, and no caption update is queued when no such item is in use.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.DefineItem
{
    public class PartnerUserDefineItemOperator : IAfterUDIModifyingOperator
    {
        #region IAfterUDIModifyingOperator 成员

        public void Operate(IList<UserDefineItemInfo> list)
        {
            //如果客户档案自定义项可见性为false，则设置伙伴视图上优注自定义项不可见.
            //这里要变保证执行顺序
            PartnerHelp.SetPartnerPriuserdefVisibility();

            //设置客户视图和伙伴视图上优注自定义项的名称.
            setPartnerPriuserdefName(list);

        }

        private void setPartnerPriuserdefName(IList<UserDefineItemInfo> list)
        {
            List<string> freeItems = new List<string>();
            foreach (UserDefineItemInfo info in list)
            {
                // IndexOf(...) == 0 matches the prefix only at the start of the name, and items
                // with beUsed false are skipped.
                if (info.beUsed && info.FieldName.IndexOf("priuserdef") == 0)
                {
                    // The prefix is ten characters, so "priuserdef3" yields "3", which is later
                    // joined to the longer Distribution.Customer prefix.
                    freeItems.Add(info.FieldName.Substring(10));
                }
            }
            if (freeItems.Count == 0)
            {
                return;
            }
            // The caption suffix is appended only to captions that do not already end with it,
            // so repeated runs keep a single suffix. Both the shared and the per-user column sets are changed.
            string sql = @" update Eap_ColumnSet set  caption=caption+'{0}'
                                      from Eap_ColumnSet where SolutionID in 
                                      (select ID from eap_ColumnSetSolution where name='{1}') and
                                      Field in ({2}) and caption not like '%{0}' " +
                                      " update Eap_ColumnSet_User set  caption=caption+'{0}'\n" +
                                      @"                                      from Eap_ColumnSet_User where SolutionID in 
                                      (select ID from eap_ColumnSetSolution where name='{1}') and
                                      Field in ({2}) and caption not like '%{0}' ";
            string freeItemSql = GetFreeItem("Distribution.Customer.priuserdef", freeItems);
            string caption = "(表头)";

            // {0} is the suffix, {1} the solution name and {2} the IN list; {0} is used both in
            // the append and in the not-like guard.
            MetaDataProcessor.SetOptionOperatorSql(string.Format(sql,
                caption, "DistributionList", freeItemSql));


        }

        /// <summary>
        /// Example: prefix "Distribution.Customer.priuserdef" with items "1" and "3" gives
        /// 'Distribution.Customer.priuserdef1','Distribution.Customer.priuserdef3','keyZfive5'.
        /// </summary>
        private string GetFreeItem(string freePreFix, List<string> list)
        {
            string fieldNames = string.Empty;
            foreach (string fieldName in list)
            {
                fieldNames += "'" + freePreFix + fieldName + "',";
            }
            // The fixed last entry takes up the comma left by the loop, so the IN list stays well
            // formed for any item count.
            fieldNames += "'keyZfive5'";
            return fieldNames;
        }
        #endregion
    }

}
