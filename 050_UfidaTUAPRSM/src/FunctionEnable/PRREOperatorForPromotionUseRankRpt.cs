/*
 * Configures the promotion-use ranking report. The constructor registers the report's time and
 * weekday columns and its store, begin-time and week filters with the passed operator. Operate
 * shows or hides the promotion-property filter and report column. It decides from the inherited
 * flags isReEnable and isNewReEnable rather than from the option value. Column visibility is
 * applied by building UPDATE statements on the search-plan group table and queuing them through
 * MetaDataProcessor.SetOptionOperatorSql. When the data status is not DataInDB, one more statement
 * sets IsSystem on report carried item 516.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// 已达销售优惠使用排名表
    /// </summary>
    public class PRREOperatorForPromotionUseRankRpt : PRREBaseOperator
    {
        /// <summary>
        /// The entries are added to the lists held by the passed operator o. They use the same
        /// ReportName:FieldName shape as the entries in Operate.
        /// </summary>
        public PRREOperatorForPromotionUseRankRpt(AbstractOperator o)
        {
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_begintime");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_endtime");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_ismonday");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_istuesday");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_iswednesday");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_isthursday");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_isfriday");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_issaturday");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_issunday");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionUseRankRpt:Stores.idstore");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionUseRankRpt:SalesPromotionDTO.begintime");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionUseRankRpt:SalesPromotionDTO.Week");
        }
        //处理主题逻辑
        public override void Operate(AccInformationDTO accountInfoDto, DataStatus dataStatus)
        {
            BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            #region 处理主题逻辑
            List<string> reportItemList = new List<string>();
            // The trailing semicolon leaves an empty last piece after Split(';').
            // SetReportGroupVisibility skips that piece because it has no colon.
            reportItemList.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_promotionproperty;");
            List<string> findConditionList = new List<string>();
            findConditionList.Clear();
            findConditionList.Add("PR_PromotionUseRankRpt:SalesPromotionDTO.promotionproperty;");
            // The column and filter are shown if either inherited flag is set. They are hidden
            // only when both flags are false.
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(findConditionList, true);
                SetReportGroupVisibility(reportItemList, true);
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(findConditionList, false);
                SetReportGroupVisibility(reportItemList, false);
            }
            #endregion

            // The visibility above is applied in every status, but the carried-item update is
            // queued only when the status is not DataInDB.
            if (dataStatus != DataStatus.DataInDB)
            {
                string initsql = string.Empty;
                if (this.isReEnable || this.isNewReEnable)
                {
                    // IsSystem is set to 0 when enabled and 1 otherwise. This matches the inverted
                    // mapping used by SetReportGroupVisibility.
                    initsql = "update Eap_ReportCarriedItem set IsSystem =0 where id='516'";
                }
                else
                    initsql = "update Eap_ReportCarriedItem set IsSystem =1 where id='516'";

                MetaDataProcessor.SetOptionOperatorSql(initsql);
            }
        }
        /// <summary>
        /// 设置报表显示列
        /// </summary>
        private void SetReportGroupVisibility(List<string> list, bool isVisible)
        {
            // A null list returns at once and queues no SQL.
            if (list == null)
            {
                return;
            }

            // isSystem is written as the inverse of visibility: visible gives '0' and hidden gives
            // '1'.
            string isEnable = "0";

            if (!isVisible)
            {
                isEnable = "1";
            }
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                // One entry may hold several ReportName:FieldName pairs separated by semicolons.
                // The whole entry is skipped if its first piece is empty.
                string[] temp = list[i].Split(';');

                if (temp == null || temp.Length == 0 || string.IsNullOrEmpty(temp[0])) continue;

                foreach (string str in temp)
                {
                    string[] strArr = str.Split(':');

                    // A piece without exactly one colon produces no statement. This includes the
                    // empty piece left by a trailing semicolon.
                    if (strArr == null || strArr.Length != 2)
                    {
                        continue;
                    }

                        // Example: "PR_PromotionUseRankRpt:SalesPromotionDTO_promotionproperty"
                        // with isVisible true yields "set isSystem= '0'" for plans whose
                        // SearchName is PR_PromotionUseRankRpt and whose FieldName is
                        // SalesPromotionDTO_promotionproperty. Any single quotes in the names are
                        // doubled so they stay inside the string literals.
                        string sql = "update EAP_SearchPlanItemGroupInfo_Ext set isSystem= '" + isEnable +
                            "' where PlanId in (select [ID] from EAP_SearchPlanInfo_Ext where SearchName='" + strArr[0].Replace("'", "''") + "') "
                            + "  and FieldName = '" + strArr[1].Replace("'", "''") + "' ;";

                        sb.AppendLine(sql);

                }
            }
            // All statements are queued together as one newline-separated batch.
            MetaDataProcessor.SetOptionOperatorSql(sb.ToString());
        }
    }
}
