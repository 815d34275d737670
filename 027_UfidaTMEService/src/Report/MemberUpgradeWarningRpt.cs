/*
 * Builds the query for a report of members close to an upgrade, and sends report requests to
 * report classes by name. GetReportSql takes the framework's SQL pieces and pulls up to three
 * numeric thresholds out of the filter text. It puts those thresholds into the join text in place
 * of the stored upgrade-setting columns. It then assembles SELECT, join, a fixed member-state
 * filter, the remaining filter, member and row-permission conditions and the ordering. Row
 * permission comes from a permission service per archive, looked up by a fixed ID for each archive
 * name. MEReportFactory creates a new report object for each call and runs it.
 */
using System;
using System.Text;
using Ufida.T.EAP.Aop.Imp;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication;
using System.Collections.Generic;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.ME.DTO;
using Ufida.T.DR.Base;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.ME.BP;

namespace Ufida.T.ME.Service.Report
{
    /// <summary>
    /// 会员即将升级提醒
    /// </summary>
    public class MemberUpgradeWarningRpt : DetailReportTemplateBase
    {
        private const string reportName = "ME_MemberUpgradeWarningRpt";

        /// <summary>
        /// Ignores its argument and returns a fixed column list, aliasing member fields, the old
        /// and new member type names and the upgrade-setting amounts.
        /// </summary>
        private string TrimReportSqlSelect(string selectSql)
        {
            selectSql = @"
            MemberDTO.id AS ID,
            MemberDTO.code AS Member_Code,
            MemberDTO.cardcode AS Member_CardCode,
            OldMemberType.name AS OldMemberType_Name,
            NewMemberType.name AS NewMemberType_Name,
            MemberDTO.totalamount AS TotalAmount,
            MemberUpgradeSettingDTO.upgradecondition AS ME_MemberUpgradeWarn_UpgradeCondition,
            MemberUpgradeSettingDTO.LowestTotalConsumAmount AS ME_MemberUpgradeWarn_LowestTotalConsumAmount,
            MemberDTO.mobilephone AS Member_MemberPhone,
            MemberDTO.name AS Member_Name,
            MemberDTO.balanceintegral AS Member_BalanceIntegral,
            MemberUpgradeSettingDTO.LowestStorageAmount AS ME_MemberUpgradeWarn_TotalAmount";

            return selectSql;
        }

        /// <summary>
        /// The filter is processed first because the thresholds it yields decide what the join text
        /// becomes; each starts at 0, so an absent filter leaves the stored settings in effect.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {            
            decimal totalIntegral = 0;
            decimal totalAmount = 0;
            decimal totalStorageAmount = 0;
            //取得单据查询条件
            string sqlWhere = TrimReportSqlWhere(sqlResult.WhereSql,out totalIntegral,out totalAmount,out totalStorageAmount);

            return BuildeMemberUpgradeWarningSqlString(sqlResult, sqlWhere, totalIntegral, totalAmount, totalStorageAmount);
        }

        /// <summary>
        /// Each recognised condition is parsed into its out value and replaced in the clause by
        /// 1=1, so the AND chain stays valid SQL while the threshold no longer filters rows
        /// directly. The StorageAmount key fills totalAmount and the TotalConsumAmount key fills
        /// totalStorageAmount.
        /// </summary>
        private string TrimReportSqlWhere(string whereSql,out decimal totalIntegral,out decimal totalAmount,out decimal  totalStorageAmount)
        {

            string totalIntegralKey = "MemberUpgradeLowestIntegral";
            string totalAmountKey = "MemberUpgradeLowestStorageAmount";
            string totalKey = "MemberUpgradeLowestTotalConsumAmount";
            totalIntegral = 0;
            totalAmount = 0;
            totalStorageAmount = 0;

            // Removes only a leading lowercase "where" keyword;
            // the split below is on the exact-case "And", so a lowercase "and" keeps two
            // conditions in one group.
            whereSql = System.Text.RegularExpressions.Regex.Replace(whereSql, @"^\s*where", "");
            // Replacing And with a pipe and splitting gives one group per condition; a pipe
            // already inside a value would split that value too.
            var whereGroup = whereSql.Replace("And", "|").Split('|');
            // Index 0, the text before the first And, is not examined, so a key there keeps its
            // condition and its out value stays 0.
            for (int i = 1; i < whereGroup.Length; i++)
            {
                string itemWhere = whereGroup[i];
                if (itemWhere.Contains(totalIntegralKey))
                {
                    // Example: (MemberUpgradeLowestIntegral='500') loses its parentheses, splits
                    // on = to '500', and the quotes are trimmed to 500. Trim strips only end
                    // quotes, so a space before the opening quote leaves it in place, the parse
                    // fails and TryParse sets 0. A group with no = throws
                    // IndexOutOfRangeException.
                    decimal.TryParse(itemWhere.Trim().Replace("(", "").Replace(")", "").Split('=')[1].Trim('\''), out totalIntegral);
                    // Cuts from the key up to, but not including, the next ) in the whole clause
                    // and replaces every occurrence of that text with 1=1, so
                    // (MemberUpgradeLowestIntegral='500') becomes (1=1). With no ) after the key,
                    // IndexOf gives -1 and Substring throws.
                    whereSql = whereSql.Replace(whereSql.Substring(whereSql.IndexOf(totalIntegralKey), whereSql.Substring(whereSql.IndexOf(totalIntegralKey)).IndexOf(")")), "1=1");                    
                }
                else if(itemWhere.Contains(totalAmountKey))
                {
                    // Same parsing as the integral branch; this value later replaces the
                    // LowestStorageAmount column in the join.
                    decimal.TryParse(itemWhere.Trim().Replace("(", "").Replace(")", "").Split('=')[1].Trim('\''), out totalAmount);
                    whereSql = whereSql.Replace(whereSql.Substring(whereSql.IndexOf(totalAmountKey), whereSql.Substring(whereSql.IndexOf(totalAmountKey)).IndexOf(")")), "1=1");                    
                }
                else if(itemWhere.Contains(totalKey))
                {
                    // Same parsing again; this value later replaces the LowestTotalConsumAmount
                    // column in the join.
                    decimal.TryParse(itemWhere.Trim().Replace("(", "").Replace(")", "").Split('=')[1].Trim('\''), out totalStorageAmount);
                    whereSql = whereSql.Replace(whereSql.Substring(whereSql.IndexOf(totalKey), whereSql.Substring(whereSql.IndexOf(totalKey)).IndexOf(")")), "1=1");                    
                }
            }            
            return whereSql;
        }

        private string BuildeMemberUpgradeWarningSqlString(ReportSqlResult sqlResult, string sqlWhere, decimal totalIntegral = 0, decimal totalAmount = 0, decimal totalStorageAmount = 0)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("SELECT {0} ", sqlResult.SelectSql);
            var joinSql = sqlResult.JoinSql;

            // Only positive thresholds are substituted, by exact case-sensitive text match; 0 from
            // an absent or unparsable filter keeps the join comparing against the stored column.
            // Example: totalIntegral 500 turns every MemberUpgradeSettingDTO.upgradecondition in
            // the join into the literal 500.
            if (totalIntegral > 0)
            {
                joinSql = joinSql.Replace("MemberUpgradeSettingDTO.upgradecondition", totalIntegral.ToString());
            }
            if(totalAmount > 0)
            {
                joinSql = joinSql.Replace("MemberUpgradeSettingDTO.LowestStorageAmount", totalAmount.ToString());
            }
            if(totalStorageAmount > 0)
            {
                joinSql = joinSql.Replace("MemberUpgradeSettingDTO.LowestTotalConsumAmount", totalStorageAmount.ToString());
            }
            // The join text is passed as a composite format string, so any curly brace in it is
            // read as a format item.
            sb.AppendFormat(joinSql);            
            // The cleaned filter follows AND, so it has to be a complete condition; the 1=1
            // replacements keep it one.
            sb.AppendFormat(" WHERE MemberDTO.memberstate = '{0}' AND {1}", "1636", sqlWhere);            

            // The returned text is appended as is, with no separator added here.
            sb.Append(CommonFunctionHelper.GetMemberDTOAuth());
            // GetAuthSql falls back to 1=1, so this AND always has a right-hand side.
            sb.Append(" AND " + GetAuthSql());

            // Appended directly, so any spacing before ORDER BY has to come from the framework's
            // text.
            sb.Append(sqlResult.OrderBySql);
            return sb.ToString();
        }

        private string GetAuthSql()
        {
            string memberTableName = "MemberDTO";
            List<string> result = new List<string>();
            string personAuthSql = GetRowAuthByArchiveName("PersonDTO");
            // A null means no restriction for that archive, so no condition is added; members with
            // no linked person or partner always pass.
            if (personAuthSql != null)
            {
                result.Add(" (" + memberTableName + ".idperson is null or " + memberTableName + ".idperson in (" + personAuthSql + "))");
            }
            string partnerAuthSql = GetRowAuthByArchiveName("PartnerDTO");
            if (partnerAuthSql != null)
            {
                result.Add(" (" + memberTableName + ".idpartner is null or " + memberTableName + ".idpartner in (" + partnerAuthSql + "))");
            }
            // Two conditions are joined with AND; with none, 1=1 keeps the caller's AND valid.
            string authResult = string.Join(" AND ", result.ToArray());
            return string.IsNullOrEmpty(authResult) ? "1=1" : authResult;
        }

        private static string GetRowAuthByArchiveName(string archivesName)
        {
            string currentUserID = BusinessContext.Current.UserInfo.UserID;
            // A name with no mapping gives an empty ID, which is still sent to the service.
            string[] archivesIDs = new string[1] { GetArchiveID(archivesName) };

            IHoldRowAuthService service = ServiceFactory.getService<IHoldRowAuthService>();
            IList<string> archivesIsAllAuth = service.GetArchivesIsAllAuth(archivesIDs);
            Dictionary<string, string> archiveDictionary = new Dictionary<string, string>();
            // Each entry is split on colons into key and value; an entry without a colon throws
            // IndexOutOfRangeException, and a repeated key makes Dictionary.Add throw.
            foreach (string item in archivesIsAllAuth)
            {
                var kvp = item.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                archiveDictionary.Add(kvp[0], kvp[1]);
            }
            //档案有全权限，不过滤行权限
            if (archiveDictionary.ContainsKey(archivesIDs[0]))
            {
                return null;
            }

            // Only reached when the archive's ID is not among the returned keys; the service then
            // builds the row filter for the current user.
            return service.GetRowAuthSqlByName(currentUserID, archivesName);
        }

        /// <summary>
        /// Compares case-insensitively against fixed names and returns the ID string assigned to
        /// each; any other name gives an empty string. GetAuthSql here uses only PersonDTO and
        /// PartnerDTO.
        /// </summary>
        private static string GetArchiveID(string BaseInfoName)
        {
            if (BaseInfoName.Equals("PartnerDTO", StringComparison.OrdinalIgnoreCase))//往来单位
            {
                return "75";
            }
            else if (BaseInfoName.Equals("DepartmentDTO", StringComparison.OrdinalIgnoreCase))//部门
            {
                return "240";
            }
            else if (BaseInfoName.Equals("PersonDTO", StringComparison.OrdinalIgnoreCase))//职员
            {
                return "96";
            }
            else if (BaseInfoName.Equals("InventoryDTO", StringComparison.OrdinalIgnoreCase))//存货
            {
                return "241";
            }
            else if (BaseInfoName.Equals("UserDTO", StringComparison.OrdinalIgnoreCase))//用户
            {
                return "551";
            }
            else if (BaseInfoName.Equals("WarehouseDTO", StringComparison.OrdinalIgnoreCase))//仓库
            {
                return "78";
            }
            else if (BaseInfoName.Equals("ProjectDTO", StringComparison.OrdinalIgnoreCase))//项目
            {
                return "251";
            }
            return string.Empty;
        }
    }

    public class MEReportFactory : IReportQuery
    {
        /// <summary>
        /// Declares read-uncommitted isolation for the call, so the reports may read rows from
        /// transactions not yet committed.
        /// </summary>
        [ServiceMethod(IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted)]
        public ReportQueryResult Execute(ReportQueryContext queryContext)
        {
            // Matching is case-sensitive; each name creates a fresh report object, and a name not
            // listed throws NotImplementedException.
            switch (queryContext.ReportName)
            {
                case "ME_RetailNoRecordDetailRpt":
                    return new RetailNoRecordDetailRpt().Execute(queryContext);
                case "ME_MemberUseSumRpt":
                    return new MemberUseSumRpt().Execute(queryContext);
                case "ME_MemberProfitAnalysisRpt":
                    return new MemberProfitAnalysisRpt().Execute(queryContext);
                case "ME_MemberIntegralTraceRpt":
                    return new MemberIntegralTraceRpt().Execute(queryContext);
                case "ME_IntegralForGiftDetailRpt":
                    return new IntegralForGiftDetailRpt().Execute(queryContext);
                case "ME_MemberRetailDetailRpt":
                    return new MemberRetailDetailRpt().Execute(queryContext);
                case "ME_RetailIntegralDetailRpt":
                    return new RetailIntegralDetailRpt().Execute(queryContext);
                case "ME_IntegralSteadCashDetailRpt":
                    return new IntegralSteadCashDetailRpt().Execute(queryContext);
                case "ME_IntegralChangeSumRpt":
                    return new IntegralChangeSumRpt().Execute(queryContext);
                case "ME_MemberStorageSumRpt":
                    return new MemberStorageSumRpt().Execute(queryContext);
                case "ME_MemberStorageDetailRpt":
                    return new MemberStorageDetailRpt().Execute(queryContext);
                case "ME_IntegralForStorageDetailRpt":
                    return new IntegralForStorageDetailRpt().Execute(queryContext);
                case "ME_MemberStorageChangeSumRpt":
                    return new MemberStorageChangeSumRpt().Execute(queryContext);
                case "ME_IntegralModifyDetailRpt":
                    return new IntegralModifyDetailRpt().Execute(queryContext);
                case "ME_MemberStorageStatsRpt":
                    return new MemberStorageStatsRpt().Execute(queryContext);
                case "ME_MemberBirthdayWarningRpt":
                    return new MemberBirthdayWarningRpt().Execute(queryContext);
                case "ME_MemberUpgradeWarningRpt":
                    return new MemberUpgradeWarningRpt().Execute(queryContext);
                case "ME_StoredValueOfProjectDetailsRpt":
                    return new StoredValueOfProjectDetailsRpt().Execute(queryContext);
                case "ME_ProjectStorageCheckAccountSumRpt":
                    return new ProjectStorageCheckAccountSumRpt().Execute(queryContext);
                default:
                    throw new NotImplementedException();
            }
        }
    }
}
