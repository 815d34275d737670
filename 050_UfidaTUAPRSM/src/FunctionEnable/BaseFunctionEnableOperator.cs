/*
 * Switches promotion report metadata between a retail form and a plain form for the promotion
 * benefit analysis, promotion detail and promotion use-rank reports. The metadata covers
 * filter-condition and summary-group visibility, column and group titles, and carried-item flags.
 * Most classes derive from PRREBaseOperator, and its inherited isReEnable and isNewReEnable flags
 * pick the branch; the Std IERP operator reads the Retail and NewRetail function switches itself
 * from the current account info. Several constructors put 'Report:Field' visibility keys into the
 * AbstractOperator passed in, not into the new instance. Visibility goes through
 * MetaDataProcessor, and SQL is built as text with single quotes doubled; it is either run on a
 * DBSession and also handed to SetOptionOperatorSql, or only handed to SetOptionOperatorSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// Retail-scenario operator for PR_PromotionBenefitAnalysisRpt: the constructor fills the given
    /// operator's visibility lists, and Operate rewrites the shop guide and retail amount titles to
    /// match the inherited retail flags.
    /// </summary>
    public class PRNewREOperatorForPromotionBenefitAnalysisRpt : PRREBaseOperator
    {
        /// <summary>
        /// Adds the store group, the store and store code columns, and the store, shop guide and
        /// retail code filters to the collections of o, not of this instance, so the caller's
        /// operator carries them. These keys have no trailing ';', unlike the keys passed to
        /// MetaDataProcessor in Operate.
        /// </summary>
        public PRNewREOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
        {
            //店员维度可见性
            o.ReportGroupVisibility.Add("PR_PromotionBenefitAnalysisRpt:IDStore");

            //店铺字段、店铺编码字段可见性
            o.ReportPropertyVisibility.Add("PR_PromotionBenefitAnalysisRpt:Store");
            o.ReportPropertyVisibility.Add("PR_PromotionBenefitAnalysisRpt:StoreCode");

            //过滤条件可见性
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:Store.ID");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:ShopGuide.ID");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:Retail.Code");
        }

        /// <summary>
        /// When either retail flag is set, shows the promotion property filter and summary group
        /// and loads the ShopGuide01/ShopGuide04/RetailAmount01 titles; otherwise it hides both and
        /// loads ShopGuide02/ShopGuide06/RetailAmount02. The titles then go into four UPDATE
        /// statements that run as one batch on a new DBSession and are also passed to
        /// SetOptionOperatorSql.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            List<string> groupVisibilityItems = new List<string>();
            // The group key uses an underscore (SalesPromotionDTO_promotionproperty) while the
            // filter key below uses a dot; both take the 'Report:Field;' form that the use-rank
            // operator's SetReportGroupVisibility parses.
            groupVisibilityItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO_promotionproperty;");
            string OriginalTitle = string.Empty;
            string RTSql = string.Empty;
            List<string> groupVisibilityDisableItems = new List<string>();
            groupVisibilityDisableItems.Clear();
            groupVisibilityDisableItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO.promotionproperty;");
            string DisableTitle = string.Empty;
            string shopGuide = string.Empty;
            string shopGuideCode = string.Empty;
            string retailAmount = string.Empty;
            // Subquery for every report solution built on the PR_PromotionBenefitAnalysisRpt
            // template; the column title updates below only touch columns of these solutions.
            string reportSql = " " +
                               " select r.id from eap_reportsolution r left join eap_reporttemplate t on r.ideap_reporttemplate=t.id where t.name='PR_PromotionBenefitAnalysisRpt' ";
            // Subquery for the IDShopGuide summary-group rows of the
            // PR_PromotionBenefitAnalysisRpt search plans with SearchStyle 2; the group title
            // update targets only these rows.
            string groupSql = @" " +
                              @" select g.Id from EAP_SearchPlanItemGroupInfo_Ext g left join EAP_SearchPlanInfo_Ext p on g.PlanId=p.Id where p.SearchName='PR_PromotionBenefitAnalysisRpt' and p.SearchStyle=2 and FieldName='IDShopGuide' ";
            // isReEnable and isNewReEnable are inherited from PRREBaseOperator; either one being
            // true selects the retail titles and shows the promotion property metadata.
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(groupVisibilityDisableItems, true);
                MetaDataProcessor.SetReportGroupVisibility(groupVisibilityItems, true);
                // Titles come from resources, first under PR and then under the global DR text, so
                // the wording follows the current language resources.
                OriginalTitle = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide01");
                shopGuideCode = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide04");
                retailAmount = GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount01");
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(groupVisibilityDisableItems, false);
                MetaDataProcessor.SetReportGroupVisibility(groupVisibilityItems, false);
                OriginalTitle = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide02");
                shopGuideCode = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide06");
                retailAmount = GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount02");
            }
            // Titles are spliced into SQL string literals, so a null lookup becomes empty and each
            // quote is doubled; for example Guide's becomes Guide''s and stays inside one literal.
            OriginalTitle = (OriginalTitle ?? string.Empty).Replace("'", "''");
            shopGuideCode = (shopGuideCode ?? string.Empty).Replace("'", "''");
            retailAmount = (retailAmount ?? string.Empty).Replace("'", "''");
            // The shop guide column title reuses the group title, so the IDShopGuide group and the
            // ShopGuide and ShopGuideInfo columns end up with the same text.
            DisableTitle = OriginalTitle;
            RTSql = "  update [EAP_SearchPlanItemGroupInfo_Ext] set GroupTitle='" + OriginalTitle + "' WHERE [Id] in(" + groupSql + ")  ";
            string isRESql = "  update eap_reporttablecol set title='" + DisableTitle + "',OriginalTitle='" + DisableTitle + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('ShopGuide','ShopGuideInfo')  ";
            shopGuide = "  update eap_reporttablecol set title='" + shopGuideCode + "',OriginalTitle='" + shopGuideCode + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('ShopGuideCode')  ";
            // retailAmount changes meaning here: the right side still reads the escaped title, and
            // afterwards the variable holds the RetailAmount UPDATE statement.
            retailAmount = "  update eap_reporttablecol set title='" + retailAmount + "',OriginalTitle='" + retailAmount + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('RetailAmount')  ";
            if (!string.IsNullOrEmpty(RTSql) && !string.IsNullOrEmpty(isRESql) && !string.IsNullOrEmpty(shopGuide))
            {
                // The four statements run as one concatenated batch, and the session is closed in
                // finally even when executeNonQuery throws; in that case the exception leaves the
                // method before SetOptionOperatorSql is reached.
                DBSession dbSession = DBSessionFactory.getDBSession();
                try
                {
                    dbSession.executeNonQuery(RTSql + isRESql + shopGuide + retailAmount);
                }
                finally
                {
                    dbSession.close();
                }
                // The same batch text is handed to SetOptionOperatorSql only after it has run
                // successfully here.
                SetOptionOperatorSql(RTSql + isRESql + shopGuide + retailAmount);
            }
        }

        /// <summary>
        /// Looks the key up in the PR resources and falls back to the global DR resource text when
        /// the first lookup gives null, empty or whitespace. The result may still be null, which
        /// Operate turns into an empty string before building SQL.
        /// </summary>
        private string GetResourceValue(string strResourceKey)
        {
            string str = Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue("PR", strResourceKey);
            if (string.IsNullOrWhiteSpace(str))
            {
                str = Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("DR", strResourceKey);
            }
            return str;
        }
    }

    /// <summary>
    /// Same metadata and title switching as PRNewREOperatorForPromotionBenefitAnalysisRpt, step for
    /// step, so an edit to either class has to be made in both to keep the two scenarios alike.
    /// </summary>
    public class PRREOperatorForPromotionBenefitAnalysisRpt : PRREBaseOperator
    {
        /// <summary>
        /// Registers on o the same store group, store column and store, shop guide and retail code
        /// filter keys as the NewRE operator.
        /// </summary>
        public PRREOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
        {
            //店员维度可见性
            o.ReportGroupVisibility.Add("PR_PromotionBenefitAnalysisRpt:IDStore");

            //店铺字段、店铺编码字段可见性
            o.ReportPropertyVisibility.Add("PR_PromotionBenefitAnalysisRpt:Store");
            o.ReportPropertyVisibility.Add("PR_PromotionBenefitAnalysisRpt:StoreCode");

            //过滤条件可见性
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:Store.ID");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:ShopGuide.ID");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:Retail.Code");
        }

        /// <summary>
        /// Same branch, resource keys and four-statement batch as the NewRE operator's Operate,
        /// chosen by the inherited isReEnable and isNewReEnable flags.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            List<string> groupVisibilityItems = new List<string>();
            groupVisibilityItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO_promotionproperty;");
            string OriginalTitle = string.Empty;
            string RTSql = string.Empty;
            List<string> groupVisibilityDisableItems = new List<string>();
            groupVisibilityDisableItems.Clear();
            groupVisibilityDisableItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO.promotionproperty;");
            string DisableTitle = string.Empty;
            string shopGuide = string.Empty;
            string shopGuideCode = string.Empty;
            string retailAmount = string.Empty;
            string reportSql = " " +
                               " select r.id from eap_reportsolution r left join eap_reporttemplate t on r.ideap_reporttemplate=t.id where t.name='PR_PromotionBenefitAnalysisRpt' ";
            string groupSql = @" " +
                              @" select g.Id from EAP_SearchPlanItemGroupInfo_Ext g left join EAP_SearchPlanInfo_Ext p on g.PlanId=p.Id where p.SearchName='PR_PromotionBenefitAnalysisRpt' and p.SearchStyle=2 and FieldName='IDShopGuide' ";
            // Either inherited flag selects the retail form; only when both are false are the
            // promotion property filter and group hidden and the 02/06 titles used.
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(groupVisibilityDisableItems, true);
                MetaDataProcessor.SetReportGroupVisibility(groupVisibilityItems, true);
                OriginalTitle = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide01");
                shopGuideCode = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide04");
                retailAmount = GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount01");
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(groupVisibilityDisableItems, false);
                MetaDataProcessor.SetReportGroupVisibility(groupVisibilityItems, false);
                OriginalTitle = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide02");
                shopGuideCode = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide06");
                retailAmount = GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount02");
            }
            // Null lookups become empty and quotes are doubled because the titles are concatenated
            // straight into SQL literals.
            OriginalTitle = (OriginalTitle ?? string.Empty).Replace("'", "''");
            shopGuideCode = (shopGuideCode ?? string.Empty).Replace("'", "''");
            retailAmount = (retailAmount ?? string.Empty).Replace("'", "''");
            DisableTitle = OriginalTitle;
            RTSql = "  update [EAP_SearchPlanItemGroupInfo_Ext] set GroupTitle='" + OriginalTitle + "' WHERE [Id] in(" + groupSql + ")  ";
            string isRESql = "  update eap_reporttablecol set title='" + DisableTitle + "',OriginalTitle='" + DisableTitle + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('ShopGuide','ShopGuideInfo')  ";
            shopGuide = "  update eap_reporttablecol set title='" + shopGuideCode + "',OriginalTitle='" + shopGuideCode + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('ShopGuideCode')  ";
            // From here retailAmount holds the RetailAmount column UPDATE, built from the escaped
            // title it held a line earlier.
            retailAmount = "  update eap_reporttablecol set title='" + retailAmount + "',OriginalTitle='" + retailAmount + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('RetailAmount')  ";
            if (!string.IsNullOrEmpty(RTSql) && !string.IsNullOrEmpty(isRESql) && !string.IsNullOrEmpty(shopGuide))
            {
                // The batch runs in one executeNonQuery; finally closes the session even on
                // failure, and SetOptionOperatorSql is called only after a successful run.
                DBSession dbSession = DBSessionFactory.getDBSession();
                try
                {
                    dbSession.executeNonQuery(RTSql + isRESql + shopGuide + retailAmount);
                }
                finally
                {
                    dbSession.close();
                }
                SetOptionOperatorSql(RTSql + isRESql + shopGuide + retailAmount);
            }
        }

        /// <summary>
        /// Looks up PR first and falls back to the global DR text on a null, empty or whitespace
        /// result.
        /// </summary>
        private string GetResourceValue(string strResourceKey)
        {
            string str = Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue("PR", strResourceKey);
            if (string.IsNullOrWhiteSpace(str))
            {
                str = Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("DR", strResourceKey);
            }
            return str;
        }
    }

    /// <summary>
    /// Standard IERP variant of the benefit analysis switch. It derives from AbstractOperator
    /// directly, so it has no inherited retail flags, and its constructor registers nothing on o.
    /// </summary>
    public class PRStdIERPEnableOperatorForPromotionBenefitAnalysisRpt : AbstractOperator
    {
        public PRStdIERPEnableOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
        {}

        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // Retail state is read when Operate runs, from the 'Retail' and 'NewRetail' function
            // switches of the current BusinessContext account, and the two are combined below into
            // issREEnable.
            bool isReEnable = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("Retail");
            bool isNewReEnable = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("NewRetail");
            bool issREEnable = (isReEnable || isNewReEnable);
            List<string> groupVisibilityItems = new List<string>();
            groupVisibilityItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO_promotionproperty;");
            string OriginalTitle = string.Empty;
            string RTSql = string.Empty;
            List<string> groupVisibilityDisableItems = new List<string>();
            groupVisibilityDisableItems.Add("PR_PromotionBenefitAnalysisRpt:SalesPromotionDTO.promotionproperty;");
            string DisableTitle = string.Empty;
            string shopGuide = string.Empty;
            string shopGuideCode = string.Empty;
            string retailAmount = string.Empty;
            string reportSql = " " +
                               " select r.id from eap_reportsolution r left join eap_reporttemplate t on r.ideap_reporttemplate=t.id where t.name='PR_PromotionBenefitAnalysisRpt' ";
            string groupSql = @" " +
                              @" select g.Id from EAP_SearchPlanItemGroupInfo_Ext g left join EAP_SearchPlanInfo_Ext p on g.PlanId=p.Id where p.SearchName='PR_PromotionBenefitAnalysisRpt' and p.SearchStyle=2 and FieldName='IDShopGuide' ";
            // From here the steps match the PRREBaseOperator versions, with issREEnable in place
            // of the two inherited flags.
            if (issREEnable)
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(groupVisibilityDisableItems, true);
                MetaDataProcessor.SetReportGroupVisibility(groupVisibilityItems, true);
                OriginalTitle = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide01");
                shopGuideCode = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide04");
                retailAmount = GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount01");
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(groupVisibilityDisableItems, false);
                MetaDataProcessor.SetReportGroupVisibility(groupVisibilityItems, false);
                OriginalTitle = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide02");
                shopGuideCode = GetResourceValue("PR_BenefitAnalysisRpt_ShopGuide06");
                retailAmount = GetResourceValue("PR_BenefitAnalysisRpt_RetailAmount02");
            }
            // Titles are made non-null and their quotes are doubled before they are spliced into
            // the UPDATE literals.
            OriginalTitle = (OriginalTitle ?? string.Empty).Replace("'", "''");
            shopGuideCode = (shopGuideCode ?? string.Empty).Replace("'", "''");
            retailAmount = (retailAmount ?? string.Empty).Replace("'", "''");
            DisableTitle = OriginalTitle;
            RTSql = "  update [EAP_SearchPlanItemGroupInfo_Ext] set GroupTitle='" + OriginalTitle + "' WHERE [Id] in(" + groupSql + ")  ";
            string isRESql = "  update eap_reporttablecol set title='" + DisableTitle + "',OriginalTitle='" + DisableTitle + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('ShopGuide','ShopGuideInfo')  ";
            shopGuide = "  update eap_reporttablecol set title='" + shopGuideCode + "',OriginalTitle='" + shopGuideCode + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('ShopGuideCode')  ";
            retailAmount = "  update eap_reporttablecol set title='" + retailAmount + "',OriginalTitle='" + retailAmount + "' where ideap_reportsolution in (" + reportSql + ") and fieldName in('RetailAmount')  ";
            if (!string.IsNullOrEmpty(RTSql) && !string.IsNullOrEmpty(isRESql) && !string.IsNullOrEmpty(shopGuide))
            {
                // One batch runs on a new DBSession, which is closed in finally;
                // SetOptionOperatorSql receives the same text only if execution did not throw.
                DBSession dbSession = DBSessionFactory.getDBSession();
                try
                {
                    dbSession.executeNonQuery(RTSql + isRESql + shopGuide +retailAmount);
                }
                finally
                {
                    dbSession.close();
                }
                SetOptionOperatorSql(RTSql + isRESql + shopGuide +retailAmount);
            }
        }

        /// <summary>
        /// Same PR-then-DR resource fallback as the PRREBaseOperator variants; it may return null.
        /// </summary>
        private string GetResourceValue(string strResourceKey)
        {
            string str = Ufida.T.EAP.ErrorInfo.ResourceHelper.GetResourceValue("PR", strResourceKey);
            if (string.IsNullOrWhiteSpace(str))
            {
                str = Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("DR", strResourceKey);
            }
            return str;
        }
    }

    /// <summary>
    /// POS促销参与时间报表
    /// </summary>
    public class PRPSOperatorForPromotionDetailRpt : AbstractOperator
    {
        public PRPSOperatorForPromotionDetailRpt(AbstractOperator o)
        {
        }

        /// <summary>
        /// Before the base AbstractOperator step, sets the promotion customer code and customer
        /// class filters of PR_PromotionDetailRpt to visible, so they stay shown after a scenario
        /// upgrade. There is no branch here that hides them.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            //场景升级的情况下，保存之前的过滤条件显示状态
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() { 
                "PR_PromotionDetailRpt:SalesPromotionDTO.PromotionCustomer.Code;"
                ,"PR_PromotionDetailRpt:SalesPromotion.Customers.CustomerClass.ID;"
            }, true);
            // The shared AbstractOperator step runs only after the customer filter visibility has
            // been requested.
            base.Operate(accountInfoDTO, dataStatus);
        }
    }

    /// <summary>
    /// POS促销参与时间报表
    /// </summary>
    public class PRNewREOperatorForPromotionDetailRpt : PRREBaseOperator
    {
        /// <summary>
        /// Registers nothing on o; all of this report's changes happen in Operate.
        /// </summary>
        public PRNewREOperatorForPromotionDetailRpt(AbstractOperator o)
        {
        }

        /// <summary>
        /// Toggles three sets of PR_PromotionDetailRpt metadata with the inherited retail flags,
        /// then queues a statement for carried item '511' through MetaDataProcessor. Unlike the
        /// benefit analysis operators, it runs no SQL itself.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            //过滤条件可见性
            //场景升级的情况下，保存之前的过滤条件显示状态
            List<string> filterCondition = new List<string>();
            // The promotion begin time, weekly time and store filters are shown only when either
            // retail flag is set.
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO.begintime;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO.Week;");
            filterCondition.Add("PR_PromotionDetailRpt:Store.idstore;");
            if (isReEnable || isNewReEnable)
            {
                //启用
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, true);
            }
            else
            {
                //禁用
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, false);
            }
            bool isPSEnable = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");

            //PS促销名称查看对应过滤条件可见性
            filterCondition.Clear();
            // The list was cleared just above, so only the promotion property filter is toggled
            // here and the earlier keys are not sent again.
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO.promotionproperty;");
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, true);
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, false);
            }

            //促销日期、每周促销时间可见性修改
            filterCondition.Clear();
            // Underscore keys name report columns (date range and the seven weekday flags), so
            // they go to SetReportPropertyVisibility instead of the filter setter. The cleared
            // list keeps the dot-style filter keys out of that call.
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_begintime;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_endtime;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_ismonday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_istuesday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_iswednesday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_isthursday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_isfriday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_issaturday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_issunday;");
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetReportPropertyVisibility(filterCondition, true);
            }
            else
            {
                MetaDataProcessor.SetReportPropertyVisibility(filterCondition, false);
            }

            // 涉及数据库操作需要调用保存方法

            //sql语句
            string sql = string.Empty;
            //是否显示客户
            if (isReEnable || isNewReEnable)
            {
                // Carried item '511' gets IsSystem 0 in the retail scenario and 1 otherwise, the
                // same 0 when visible, 1 when hidden mapping that the use-rank operator's
                // SetReportGroupVisibility writes.
                sql = "update Eap_ReportCarriedItem set IsSystem =0 where id='511'";
            }
            else
            {
                sql = "update Eap_ReportCarriedItem set IsSystem =1 where id='511'";
            }

            // The statement is only queued through MetaDataProcessor, and one is queued on both
            // branches.
            MetaDataProcessor.SetOptionOperatorSql(sql);
        }

    }

    /// <summary>
    /// POS促销参与时间报表
    /// </summary>
    public class PRREOperatorForPromotionDetailRpt : PRREBaseOperator
    {
        public PRREOperatorForPromotionDetailRpt(AbstractOperator o)
        {
        }

        /// <summary>
        /// Same three visibility steps and carried item '511' statement as
        /// PRNewREOperatorForPromotionDetailRpt, chosen by the inherited retail flags.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            //过滤条件可见性
            //场景升级的情况下，保存之前的过滤条件显示状态
            List<string> filterCondition = new List<string>();
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO.begintime;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO.Week;");
            filterCondition.Add("PR_PromotionDetailRpt:Store.idstore;");
            // Either inherited flag shows the begin time, week and store filters; with both false
            // they are hidden.
            if (isReEnable || isNewReEnable)
            {
                //启用
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, true);
            }
            else
            {
                //禁用
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, false);
            }
            bool isPSEnable = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");

            //PS促销名称查看对应过滤条件可见性
            filterCondition.Clear();
            // Reuses the cleared list, so only the promotion property filter follows the retail
            // flags in this call.
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO.promotionproperty;");
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, true);
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, false);
            }

            //促销日期、每周促销时间可见性修改
            filterCondition.Clear();
            // Column keys with underscores go to SetReportPropertyVisibility; clearing the list
            // first keeps the dot-style filter keys out.
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_begintime;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_endtime;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_ismonday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_istuesday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_iswednesday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_isthursday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_isfriday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_issaturday;");
            filterCondition.Add("PR_PromotionDetailRpt:SalesPromotionDTO_issunday;");
            if (isReEnable || isNewReEnable)
            {
                MetaDataProcessor.SetReportPropertyVisibility(filterCondition, true);
            }
            else
            {
                MetaDataProcessor.SetReportPropertyVisibility(filterCondition, false);
            }

            // 涉及数据库操作需要调用保存方法

            //sql语句
            string sql = string.Empty;
            //是否显示客户
            if (isReEnable || isNewReEnable)
            {
                // IsSystem 0 for carried item '511' in the retail scenario, 1 otherwise.
                sql = "update Eap_ReportCarriedItem set IsSystem =0 where id='511'";
            }
            else
            {
                sql = "update Eap_ReportCarriedItem set IsSystem =1 where id='511'";
            }

            MetaDataProcessor.SetOptionOperatorSql(sql);
        }
    }

    /// <summary>
    /// PS场景-POS促销使用频率报表
    /// </summary>
    public class PRPSOperatorForPromotionUseRankRpt : AbstractOperator
    {
        public PRPSOperatorForPromotionUseRankRpt(AbstractOperator o)
        {}

        /// <summary>
        /// Operate is empty and does not call base.Operate, so in the PS scenario this operator
        /// changes nothing on PR_PromotionUseRankRpt.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }
    }

    public class PRNewREOperatorForPromotionUseRankRpt : PRREBaseOperator
    {
        /// <summary>
        /// Registers on o the promotion date range and weekday columns and the store, begin time
        /// and week filters of PR_PromotionUseRankRpt. These keys have no trailing ';'.
        /// </summary>
        public PRNewREOperatorForPromotionUseRankRpt(AbstractOperator o)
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

        /// <summary>
        /// Toggles the promotion property filter through MetaDataProcessor and the promotion
        /// property summary group through this class's own SetReportGroupVisibility. Then, unless
        /// dataStatus is AccountEnabled, it queues the IsSystem statement for carried item '516'.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDto, DataStatus dataStatus)
        {
            Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.IsFunctionEnable("PS");
            List<string> groupVisibilityItems = new List<string>();
            groupVisibilityItems.Add("PR_PromotionUseRankRpt:SalesPromotionDTO_promotionproperty;");

            //场景升级的情况下，保存之前的过滤条件显示状态
            List<string> filterCondition = new List<string>();
            filterCondition.Clear();
            filterCondition.Add("PR_PromotionUseRankRpt:SalesPromotionDTO.promotionproperty;");
            if (isReEnable || isNewReEnable)
            {

                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, true);
                // The unqualified call binds to the private SetReportGroupVisibility below, which
                // writes isSystem by SQL instead of going through MetaDataProcessor.
                SetReportGroupVisibility(groupVisibilityItems, true);
            }
            else
            {
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(filterCondition, false);
                SetReportGroupVisibility(groupVisibilityItems, false);
            }
            // During AccountEnabled no carried item '516' statement is queued; every other status
            // queues one.
            if (dataStatus != DataStatus.AccountEnabled)
            {
                string sql = string.Empty;
                //是否显示客户
                if (isReEnable || isNewReEnable)
                {
                    // IsSystem 0 in the retail scenario and 1 otherwise, matching the mapping
                    // SetReportGroupVisibility uses.
                    sql = "update Eap_ReportCarriedItem set IsSystem =0 where id='516'";
                }
                else
                {
                    sql = "update Eap_ReportCarriedItem set IsSystem =1 where id='516'";
                }

                MetaDataProcessor.SetOptionOperatorSql(sql);
            }
        }

        /// <summary>
        /// 设置汇总可以显示状态
        /// </summary>
        /// <param name="list"></param>
        /// <param name="isVisible"></param>
        private void SetReportGroupVisibility(List<string> list, bool isVisible)
        {
            // A null list returns before anything is queued; an empty list still reaches the end
            // and queues an empty string.
            if (list == null)
            {
                return;
            }

            // isSystem is written as the inverse of isVisible: '0' when visible, '1' when hidden.
            string visible = "0";
            if (!isVisible)
            {
                visible = "1";
            }
            StringBuilder sqlsb = new StringBuilder();

            for (int i = 0; i < list.Count; i++)
            {
                // Each entry may hold several 'SearchName:FieldName' pairs separated by ';'. For
                // example, 'PR_PromotionUseRankRpt:SalesPromotionDTO_promotionproperty;' splits
                // into that pair and an empty trailing segment.
                string[] metaData = list[i].Split(';');
                if (metaData == null || metaData.Length == 0)
                {
                    continue;
                }

                // An entry whose first segment is empty, such as ';' alone, is skipped as a whole.
                if (string.IsNullOrEmpty(metaData[0]))
                {
                    continue;
                }

                for (int j = 0; j < metaData.Length; j++)
                {
                    string[] cur = metaData[j].Split(':');
                    // Segments that do not split into exactly two parts are skipped. The empty
                    // trailing segment from the example splits into one part and produces no
                    // statement, and a segment with two colons is dropped too.
                    if (cur == null || cur.Length != 2)
                    {
                        continue;
                    }

                    // Updates every summary-group row with this FieldName in every search plan
                    // named cur[0], with no SearchStyle filter; both values have their quotes
                    // doubled because they are spliced into literals. For the example, this
                    // targets SearchName 'PR_PromotionUseRankRpt' and FieldName
                    // 'SalesPromotionDTO_promotionproperty'.
                    string sql = @"update EAP_SearchPlanItemGroupInfo_Ext set"
                        + " isSystem= '" + visible + "' "
                        + "where PlanId in (select [ID] from EAP_SearchPlanInfo_Ext where SearchName='" + cur[0].Replace("'", "''") + @"')  "
                        + " and FieldName = '" + cur[1].Replace("'", "''") + "' ;";
                    sqlsb.AppendLine(sql);
                }
            }
            // All statements are queued as one line-separated, ';'-terminated batch in a single
            // SetOptionOperatorSql call.
            MetaDataProcessor.SetOptionOperatorSql(sqlsb.ToString());

        }
    }
}
