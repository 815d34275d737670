/*
 * After user-defined items change, appends a caption suffix to the DistributionList column-set
 * columns that show the store's used priuserdef fields, in both the shared and the per-user column
 * tables. Operate passes the list to setStorePriuserdefName. That method gathers field suffixes,
 * builds a quoted IN list through GetFreeItem and hands one two-statement SQL batch to
 * MetaDataProcessor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Base.SMInterface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.DI.DefineItem
{
    public class StoreUserDefineItemOperator : IAfterUDIModifyingOperator
    {
        public void Operate(IList<UserDefineItemInfo> list)
        {
            setStorePriuserdefName(list);
        }
        private void setStorePriuserdefName(IList<UserDefineItemInfo> list)
        {
            List<string> priusderdefList = new List<string>();
            foreach (UserDefineItemInfo info in list)
            {
                // Items not in use, or whose name does not start with priuserdef, are ignored.
                // Substring(10) drops that ten-letter prefix, so priuserdef3 yields 3.
                if (info.beUsed && info.FieldName.IndexOf("priuserdef") == 0)
                {
                    priusderdefList.Add(info.FieldName.Substring(10));
                }
            }
            if (priusderdefList.Count == 0)
                return;

            // The suffix is appended only to captions that do not already end with it, so
            // processing the same field again keeps a single suffix.
            string columnUpdateSqlTemplate = @" update Eap_ColumnSet set  caption=caption+'{0}'
                                      from Eap_ColumnSet where SolutionID in 
                                      (select ID from eap_ColumnSetSolution where name='{1}') and
                                      Field in ({2}) and caption not like '%{0}' ";
            string userColumnUpdateSqlTemplate = @" update Eap_ColumnSet_User set  caption=caption+'{0}'
                                      from Eap_ColumnSet_User where SolutionID in 
                                      (select ID from eap_ColumnSetSolution where name='{1}') and
                                      Field in ({2}) and caption not like '%{0}' ";
            string columnInFields = GetFreeItem( "Distribution.Store.priuserdef",priusderdefList);
            {
                string headVoucherCode = "(表头)";
                // One string.Format fills the {0} suffix, the {1} solution name and the {2} field
                // list in both templates at once.
                MetaDataProcessor.SetOptionOperatorSql(string.Format(columnUpdateSqlTemplate + userColumnUpdateSqlTemplate, headVoucherCode, "DistributionList", columnInFields));

            }
        }

        private string GetFreeItem(string freePreFix, List<string> list)
        {
            string fieldNames = string.Empty;
            foreach (string fieldName in list)
            {
                // Single quotes are doubled before concatenation. For example, 3 and 7 give
                // 'Distribution.Store.priuserdef3','Distribution.Store.priuserdef7', followed by
                // the fixed last item, which keeps the list free of a trailing comma.
                fieldNames += "'" + freePreFix + fieldName.Replace("'", "''") + "',";
            }
            fieldNames += "'keyZfive5'";
            return fieldNames;
        }
    }
}
