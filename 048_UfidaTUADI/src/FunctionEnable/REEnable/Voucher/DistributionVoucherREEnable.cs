/*
 * Configures distribution vouchers for the store option. Each operator hook fills lists on the
 * BaseOperator it receives with store column, voucher property and search condition specs.
 * MenuOperator hands over SQL that moves menu entry DI3540, its tree, portal privilege and
 * work-plan entry between the DI and RE trees. Operate reads the store's active user-defined field
 * names and builds per-screen field lists from them. It sends these to MetaDataProcessor as shown
 * when the account option value is "1", and as hidden otherwise. Every non-empty hook casts its
 * AbstractOperator to BaseOperator, so it must be given one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.VCache;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher
{
    /// <summary>
    /// 配货单按照发货门店的用户自定义档案过滤可见性
    /// </summary>
    class DistributionVoucherREEnable : IDIFunctionEnable
    {
        #region IDIFunctionEnable 成员

        public void ToolBarOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// Only appends to the operator's list, each entry being view:path;path. For example,
        /// DistributionList gets both the Distribution.Store.* and Store.* name and code paths.
        /// </summary>
        public void ColumnOperator(AbstractOperator o)
        {
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionRelation:Distribution.Store.Name;");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionRelation:Store.Name;");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionList:Distribution.Store.Name;Distribution.Store.Code");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionList:Store.Name;Store.Code");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DI_DistributionWairingOutBiz:Distribution.Store.Name;Distribution.Store.Code");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionVoucher:Distribution.Store.Code;Distribution.Store.Name;");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionVoucher:Store.Code;Store.Name;");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("DistributionVoucherDetail:Store.Code;Store.Name;");
            ((BaseOperator)o).ColumnSetSolutionsAndColumnByVisibity.Add("UnAuditVoucher:StoreName");
        }

        /// <summary>
        /// Chooses one of three placements for menu DI3540 from two flags: distribution enabled;
        /// otherwise retail enabled (RE, new RE or BC retail status); otherwise neither. Every
        /// statement is passed through SetOptionOperatorSql rather than run directly.
        /// </summary>
        public void MenuOperator(AbstractOperator o)
        {
            //菜单设置的更改
            string str_SmartReplenish = MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish");
            bool isDistribution = BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
            bool isEnableRE = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus();
            // {0} is the new actor id and {1} the one it replaces, so only DI3540 rows currently
            // owned by {1} are changed.
            string SQL_Privilege = " update eap_holdfunctionauth set idactor ='{0}' where  menucode in ('DI3540')  and idactor ='{1}'";          //替换门户权限的SQL 显示-不显示

            // {0} is the parent menu, {1} the inID prefix, {2} the visibility flag and {3} the
            // second parent. With "DI_DI35", the inID of DI3540 becomes "DI_DI35_DI3540".
            string SQL_Visibility = "update EAP_Menu set SupMenuID = '{0}',inID = '{1}_' + Code,Visibility = '{2}',SupMenuID2='{3}' where Code in ('DI3540')";//菜单条目，显示，隐藏
            string SQL_FastPickErp = "update eap_menutreerelation set TreeID = '{0}' where MenuCode in ('DI3540')"; //一级菜单的树。
            // Distribution takes precedence over retail: the entry sits under DI35/DI40 with tree
            // 55, and privileges move from actor 13 to 14.
            if (isDistribution)
            {
                o.SetOptionOperatorSql(String.Format(SQL_Visibility, "DI35", "DI_DI35", "1", "DI40"));
                o.SetOptionOperatorSql(String.Format(SQL_FastPickErp, "55"));
                o.SetOptionOperatorSql(String.Format(SQL_Privilege, "14", "13"));

            }
            else if (!isDistribution && isEnableRE)
            {
                // Retail only: the entry goes under RE45/RE65 with tree 13, and privileges move
                // from actor 14 back to 13, the reverse of the distribution branch.
                o.SetOptionOperatorSql(String.Format(SQL_Visibility, "RE45", "RE_RE45", "1", "RE65"));
                o.SetOptionOperatorSql(String.Format(SQL_FastPickErp, "13"));
                o.SetOptionOperatorSql(String.Format(SQL_Privilege, "13", "14"));
            }
            else 
            {
                // Neither option: the entry is hidden (Visibility 0) under RE45 with tree 55, and
                // the privilege owner is left as it is.
                o.SetOptionOperatorSql(String.Format(SQL_Visibility, "RE45", "RE_RE45", "0", "RE65"));//RE
                o.SetOptionOperatorSql(String.Format(SQL_FastPickErp, "55"));//RE
            }
            //新版工作台预置
            var workPlanService = ServiceFactory.getService<IWorkPlanForm>();
            // The work-plan entry is flagged as system whenever either option is on.
            if (isDistribution || isEnableRE)
            {
                workPlanService.SetIsSystem("DI3540", true);
            }
            else
            {
                workPlanService.SetIsSystem("DI3540", false);
            }
            StringBuilder sbWorkPlan = new StringBuilder();
            // The two conditions exclude each other, so at most one pair of updates is added.
            // Retail-only reparents the report-center row to RE45 and moves the default solution
            // from DI to RE; distribution does the reverse toward DI35.
            if (!isDistribution && isEnableRE)
            {
                sbWorkPlan.AppendLine(" UPDATE [rt_reportcenter] SET idparent = (select top 1 id from RT_ReportCenter where code='RE45') WHERE CODE='DI3540'");
                sbWorkPlan.AppendLine(" UPDATE [Eap_WorkPlanForm_Default] SET SolutionName = 'RE' WHERE CODE in ('DI3540') and SolutionName = 'DI' ");
            }
            if (isDistribution)
            {
                sbWorkPlan.AppendLine(" UPDATE [rt_reportcenter] SET idparent = (select top 1 id from RT_ReportCenter where code='DI35') WHERE CODE IN ('DI3540')");
                sbWorkPlan.AppendLine(" UPDATE [Eap_WorkPlanForm_Default] SET SolutionName = 'DI' WHERE CODE in ('DI3540') and SolutionName = 'RE' ");
            }
            // When neither option is on, the builder is empty and an empty string is passed.
            o.SetOptionOperatorSql(sbWorkPlan.ToString());
        }

        /// <summary>
        /// The spec is the voucher name, a colon and the property list.
        /// </summary>
        public void VoucherOperator(AbstractOperator o)
        {
            ((BaseOperator)o).VouchersAndPropertyByVisibility.Add("DistributionVoucher:Store;Store_Code;");
        }

        public void VoucherDetailsOperator(AbstractOperator o)
        {
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// Adds store ID find conditions for the distribution list search and the
        /// DI_SelectDistributionVoucher1 selection view.
        /// </summary>
        public void SearchOperator(AbstractOperator o)
        {
            ((BaseOperator)o).FilterConditionVisibilityByFieldName.Add("DistributionListSearch:DistributionDetailDTO.Store.ID;");
            ((BaseOperator)o).FilterConditionVisibilityByFieldName.Add("DI_SelectDistributionVoucher1:DistributionDetailDTO.Store.ID");
        }

        public void PRTOperator(AbstractOperator o)
        {
        }

        /// <summary>
        /// Unlike the report classes, this runs for every data status. Only one set of lists gets
        /// filled, so in each show/hide pair of MetaDataProcessor calls below, one call receives an
        /// empty list.
        /// </summary>
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            List<string> findCondEnumRefWhere = new List<string>();

            List<string> findCondVisibilityByFieldName = new List<string>();
            List<string> distVisibilityByFieldName = new List<string>();
            List<string> voucherVisibilityByFieldName = new List<string>();
            List<string> detailsVisibilityByFieldName = new List<string>();

            List<string> findCondVisibilityByFieldName1 = new List<string>();
            List<string> distVisibilityByFieldName1 = new List<string>();
            List<string> voucherVisibilityByFieldName1 = new List<string>();
            List<string> detailsVisibilityByFieldName1 = new List<string>();


            //根据用户自定义档案启用情况设置可见性
            string userDefineActiveState = string.Empty;
            // A null or empty result leaves every list empty, so all the Set calls below get empty
            // lists.
            userDefineActiveState = ServiceFactory.getService<IStore>().GetUserDefineActiveState();

            if (!string.IsNullOrEmpty(userDefineActiveState))
            {
                StringBuilder distributionListSearchBuilder = new StringBuilder();//选单-列表查询
                StringBuilder distributionVoucherBuilder = new StringBuilder();//配货单-发货仓库
                StringBuilder voucherPropertyBuilder = new StringBuilder();
                // Each name goes into three prefixed forms. For "a,b" these are
                // "Distribution.Store.a;Distribution.Store.b;", "Store.a;Store.b;" and
                // "Store_a;Store_b;".
                foreach (string userDefineFieldName in userDefineActiveState.Split(','))
                {
                    distributionListSearchBuilder.Append("Distribution.Store.").Append(userDefineFieldName).Append(";");
                    distributionVoucherBuilder.Append("Store.").Append(userDefineFieldName).Append(";");
                    voucherPropertyBuilder.Append("Store_").Append(userDefineFieldName).Append(";");
                }
                // Each iteration appends at least a prefix, so this holds whenever the state
                // string was non-empty.
                if (distributionListSearchBuilder.Length > 0)
                {              
                    // Value "1" fills the lists that are shown below; any other value fills the
                    // suffix-1 lists that are hidden.
                    if (accountInfoDTO.Value == "1")
                    {
                        findCondVisibilityByFieldName.Add("DistributionListSearch:" + distributionListSearchBuilder.ToString());
                        findCondVisibilityByFieldName.Add("DI_SelectDistributionVoucher1:" + distributionListSearchBuilder.ToString());
                        //基础档案列表界面属性可见性设置
                        distVisibilityByFieldName.Add("DistributionVoucher:" + distributionVoucherBuilder.ToString());
                        // The list screen and the waiting-out screen take the Distribution.Store.
                        // paths, while the DistributionVoucher entry uses the Store. paths.
                        distVisibilityByFieldName.Add("DistributionList:" + distributionListSearchBuilder.ToString());
                        distVisibilityByFieldName.Add("DI_DistributionWairingOutBiz:" + distributionListSearchBuilder.ToString());
                        //单据卡片列表界面属性可见性设置
                        voucherVisibilityByFieldName.Add("DistributionVoucher:" + voucherPropertyBuilder.ToString());
                    }
                    else
                    {
                        findCondVisibilityByFieldName1.Add("DistributionListSearch:" + distributionListSearchBuilder.ToString());
                        findCondVisibilityByFieldName1.Add("DI_SelectDistributionVoucher1:" + distributionListSearchBuilder.ToString());
                        //基础档案列表界面属性可见性设置
                        distVisibilityByFieldName1.Add("DistributionVoucher:" + distributionVoucherBuilder.ToString());
                        distVisibilityByFieldName1.Add("DistributionList:" + distributionListSearchBuilder.ToString());
                        distVisibilityByFieldName1.Add("DI_DistributionWairingOutBiz:" + distributionListSearchBuilder.ToString());
                        //单据卡片列表界面属性可见性设置
                        voucherVisibilityByFieldName1.Add("DistributionVoucher:" + voucherPropertyBuilder.ToString());
                    }

                    
                 }
            }

            //可设置查询条件列表的枚举项
            MetaDataProcessor.SetFindConditionEnumRefWhereByFieldName(findCondEnumRefWhere);

            //可设置列表界面属性可见性
            MetaDataProcessor.SetListFieldVisibility(distVisibilityByFieldName, true);
            // Each pair sends the shown list with true, then the hidden list with false.
            MetaDataProcessor.SetListFieldVisibility(distVisibilityByFieldName1, false);
            //可设置查询条件设置中的字段可见性
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(findCondVisibilityByFieldName, true);
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(findCondVisibilityByFieldName1, false);
            //可设置单据卡片列表界面属性可见性
            MetaDataProcessor.SetVoucherPropertyVisibility(voucherVisibilityByFieldName, true);
            MetaDataProcessor.SetVoucherPropertyVisibility(voucherVisibilityByFieldName1, false);
            //可设置表体列表界面属性可见性
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(detailsVisibilityByFieldName, true);
            MetaDataProcessor.SetVoucherDetailsPropertyVisibility(detailsVisibilityByFieldName1, false);
        }
        #endregion
    }
}
