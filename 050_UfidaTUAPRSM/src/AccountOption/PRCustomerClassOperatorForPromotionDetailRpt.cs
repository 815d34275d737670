/*
 * Sets up customer-class handling for the PR_PromotionDetailRpt report on the operator passed in.
 * It adds a report group, a report property and two filter fields. It also registers an enum-item
 * parameter for item "2106". Then it picks one of two SQL updates for the RefWhere of the
 * customer-code search item and hands it to the same operator.
 */
using System.Text;

using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.SM;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRCustomerClassOperatorForPromotionDetailRpt : AbstractOperator
    {
        public PRCustomerClassOperatorForPromotionDetailRpt(AbstractOperator o)
        {
            // Each entry follows the form report name, colon, field; the two filter entries use
            // the full field paths of the report DTO.
            o.ReportGroupVisibility.Add("PR_PromotionDetailRpt:IDCustomerClass");
            o.ReportPropertyVisibility.Add("PR_PromotionDetailRpt:CustomerClass");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionDetailRpt:PromotionCustomer.idCustomerClass;");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionDetailRpt:SalesPromotionDTO.PromotionCustomer_PartnerClassDTO;");
            // A fresh parameter object lists the single enum id "2106" and is added to the passed
            // operator, not to this instance.
            var paraEnum = new SetEnumItemVisibleByIDPara();
            paraEnum.SetEnumItems(new string[] { "2106" });
            o.EnumItemVisibleByIDParaList.Add(paraEnum);

            StringBuilder stb = new StringBuilder();
            // The account state is read once, when the operator is constructed, so the chosen
            // statement reflects the partner-classified flag at that moment.
            if (BusinessContext.Current.AccountInfo.HasPartnerClassified)
            {
                stb.AppendLine(" update EAP_SearchItemCtrlInfo_Ext ");
                stb.AppendLine(" set ");
                stb.AppendLine("    RefWhere = 'key@Key_PR_Report_PR_PromotionDetailRpt_SalesPromotionDTO_PromotionCustomer_Code_RefWhere'");
                // The subquery selects only the search items of PR_PromotionDetailRpt whose
                // FieldName is SalesPromotionDTO.PromotionCustomer.Code. Both branches use the
                // same subquery; the \r\n and \t escapes only add whitespace to the SQL.
                stb.AppendLine(" where [ItemId] in (SELECT SearchItem.id FROM EAP_SearchItem_Ext SearchItem\r\n                                                                          JOIN dbo.EAP_SearchInfo_Ext SearchInfo\r\n\t\t                                                                    ON SearchInfo.ID = SearchItem.SearchId\r\n\t\t                                                                   AND SearchInfo.Name='PR_PromotionDetailRpt'\r\n\t\t                                                                   AND SearchItem.FieldName='SalesPromotionDTO.PromotionCustomer.Code') ");
            }
            else
            {
                stb.AppendLine(" update EAP_SearchItemCtrlInfo_Ext ");
                stb.AppendLine(" set ");
                // This branch differs from the one above only in the resource key, which ends in
                // "RefWhere2".
                stb.AppendLine("    RefWhere = 'key@Key_PR_Report_PR_PromotionDetailRpt_SalesPromotionDTO_PromotionCustomer_Code_RefWhere2'");
                stb.AppendLine(" where [ItemId] in (SELECT SearchItem.id FROM EAP_SearchItem_Ext SearchItem\r\n                                                                          JOIN dbo.EAP_SearchInfo_Ext SearchInfo\r\n\t\t                                                                    ON SearchInfo.ID = SearchItem.SearchId\r\n\t\t                                                                   AND SearchInfo.Name='PR_PromotionDetailRpt'\r\n\t\t                                                                   AND SearchItem.FieldName='SalesPromotionDTO.PromotionCustomer.Code') ");
            }

            // Exactly one of the two UPDATE statements is passed on, so a call never contains
            // both.
            o.SetOptionOperatorSql(stb.ToString());
        }

    }
}
