/*
 * Retitles the shop-guide and retail-amount fields of the PR_PromotionBenefitAnalysisRpt report.
 * It also shows or hides the report's promotion-property group and find condition, depending on
 * whether Retail is enabled or the NewRetail option is "1". Titles come from PR resources with a
 * global fallback and are quote-escaped before going into four UPDATE statements. The batch runs
 * at once on a new DB session and is also handed to SetOptionOperatorSql.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.RT.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Portal.Interface;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// The constructor's operator argument is neither stored nor used.
    /// </summary>
    public class PRPSOperatorForPromotionBenefitAnalysisRpt : AbstractOperator
    {
        #region ctor

        /// <summary>
        /// default c'tor.
        /// </summary>
        public PRPSOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
        {}
        #endregion

        #region override methods

        public override void Operate(AccInformationDTO accountInfoDTO, BAP.Base.SM.Interface.DataStatus dataStatus)
        {
            // Retail is read from the business context, while NewRetail comes from the account
            // option service; either one being on selects the retail titles.
            bool retailTypeVisibilityForPrRptOriginal = BusinessContext.Current.AccountInfo.IsFunctionEnable("Retail");
            IAccountOptionService serviceAccountOption = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO newRetailDTOForPrRptOriginal = serviceAccountOption.GetAccountInfo("SM", "NewRetail");

            #region 替换报表中原来字段名称为“导购员”的字段名称。

            IList<string> reportNameItems = new List<string>();
            // Report-group entries use an underscore between DTO and property, while the
            // find-condition entry below uses a dot; each string ends with a semicolon.
            reportNameItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO_promotionproperty;");
            string resourceKeyForGroupName = string.Empty;
            string sqlResetGroup2Title = string.Empty;

            IList<string> findConditionNameItems = new List<string>();
            findConditionNameItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO.promotionproperty;");
            string sqlResetGroup3Title = string.Empty;
            string resourceKeyForColumvTitle = string.Empty;
            string sqlResetColumnTitleForCode = string.Empty;
            string resourceKeyForColum_RetailAmount = string.Empty;
            string sqlResetColumnTitleForRetailAmount = string.Empty;

            // Subquery for report solutions built on this template; the WHERE on t.name drops rows
            // the left join would leave unmatched.
            string sqlPrRptID = @"  select r.id from eap_reportsolution r left join eap_reporttemplate t on r.ideap_reporttemplate=t.id where t.name='PR_PromotionBenefitAnalysisRpt' ";
            // Subquery for the search-plan group bound to field IDShopGuide in this report's plan
            // with SearchStyle 2.
            string sqlGroupKeyID = @"  select g.Id from EAP_SearchPlanItemGroupInfo_Ext g left join EAP_SearchPlanInfo_Ext p on g.PlanId=p.Id where p.SearchName='PR_PromotionBenefitAnalysisRpt' and p.SearchStyle=2 and FieldName='IDShopGuide' ";

            if (retailTypeVisibilityForPrRptOriginal || newRetailDTOForPrRptOriginal.Value == "1")
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(findConditionNameItems, true);
                MetaDataProcessor.SetReportGroupVisibility(reportNameItems, true);
                
                // Retail case uses ShopGuide01, ShopGuide04 and RetailAmount01; the other case
                // uses ShopGuide02, ShopGuide06 and RetailAmount02.
                resourceKeyForGroupName = this.GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide01");
                resourceKeyForColumvTitle = this.GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide04");
                resourceKeyForColum_RetailAmount = this.GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount01");
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(findConditionNameItems, false);
                MetaDataProcessor.SetReportGroupVisibility(reportNameItems, false);
                
                resourceKeyForGroupName = this.GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide02");
                resourceKeyForColumvTitle = this.GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide06");
                resourceKeyForColum_RetailAmount = this.GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount02");
            }
            // Doubles single quotes, so a title such as A'B becomes A''B inside the SQL literal;
            // null stays null and concatenates as empty text.
            resourceKeyForGroupName = EscapeSqlText(resourceKeyForGroupName);
            resourceKeyForColumvTitle = EscapeSqlText(resourceKeyForColumvTitle);
            resourceKeyForColum_RetailAmount = EscapeSqlText(resourceKeyForColum_RetailAmount);
            string resourceValueForGroupName = resourceKeyForGroupName ;
            sqlResetGroup2Title = "  update [EAP_SearchPlanItemGroupInfo_Ext] set GroupTitle='" + resourceKeyForGroupName + @"' WHERE [Id] in(" + sqlGroupKeyID + ")  ";


            string resourceValueColumnTitleForCode = resourceKeyForColumvTitle;
            // The ShopGuide and ShopGuideInfo columns take the group title text, not the column
            // title; only ShopGuideCode gets the column title below.
            sqlResetColumnTitleForCode =
                "  update eap_reporttablecol set title='" + resourceValueForGroupName + @"',OriginalTitle='" + resourceValueForGroupName + @"' where ideap_reportsolution in (" +
                sqlPrRptID + @") and fieldName in('ShopGuide','ShopGuideInfo')  ";

            sqlResetGroup3Title = "  update eap_reporttablecol set title='" + resourceValueColumnTitleForCode + @"',OriginalTitle='" + resourceValueColumnTitleForCode + @"' where ideap_reportsolution in (" + sqlPrRptID + @") and fieldName in('ShopGuideCode')  ";

            sqlResetColumnTitleForRetailAmount = "  update eap_reporttablecol set title='" + resourceKeyForColum_RetailAmount + @"',OriginalTitle='" + resourceKeyForColum_RetailAmount + @"' where ideap_reportsolution in (" + sqlPrRptID + @") and fieldName in('RetailAmount')  ";

            // Each of the three strings starts with a non-empty literal, so this block runs on
            // every call.
            if (!string.IsNullOrEmpty(sqlResetGroup2Title) && !string.IsNullOrEmpty(sqlResetColumnTitleForCode) && !string.IsNullOrEmpty(sqlResetGroup3Title))
            {
                DBSession session = DBSessionFactory.getDBSession();
                try
                {
                    // All four statements go in one call; the leading and trailing spaces keep
                    // them apart.
                    session.executeNonQuery(sqlResetGroup2Title + sqlResetColumnTitleForCode + sqlResetGroup3Title + sqlResetColumnTitleForRetailAmount);
                }
                finally
                {
                    // The session is closed even if the batch throws.
                    session.close();
                }
                // Reached only after the direct execution succeeded, since an exception above
                // skips it.
                base.SetOptionOperatorSql(sqlResetGroup2Title + sqlResetColumnTitleForCode + sqlResetGroup3Title + sqlResetColumnTitleForRetailAmount);

            }
            #endregion
        }

        #endregion
        /// <summary>
        /// Looks the key up in the PR resources and, when the result is null, empty or whitespace,
        /// falls back to the global DR resource text.
        /// </summary>
        private string GetResourceValue(string strResourceKey)
        {
            string result = ResourceHelper.GetResourceValue("PR", strResourceKey);
            if (string.IsNullOrWhiteSpace(result))
            {
                result = BapResourceHelper.GetGlobalResourceText("DR", strResourceKey);
            }
            return result;
        }

        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
