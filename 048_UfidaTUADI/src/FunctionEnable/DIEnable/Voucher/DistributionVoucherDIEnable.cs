/*
 * Handles function-enable hooks for the DI20 voucher named DistributionVoucher, and only
 * MenuOperator has real logic. From the Distribution and retail switches it moves menu DI3540
 * under the DI or RE menu tree and moves its hold-function authority between two actor ids. It
 * also marks the DI3540 work-plan form as system or not and re-parents its report-center entry.
 * The other hooks either forward to AbstractDIFunctionEnable or are empty, and all SQL goes to the
 * operator through SetOptionOperatorSql.
 */
namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Voucher
{
    using Ufida.T.BAP.BusinessApplication.AccountOption;
    using Ufida.T.BAP.Base;

    using Ufida.T.EAP.DataStruct;
    using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
    using Ufida.T.SM.VoucherSetting.Interface;
    using Ufida.T.SCM.Base;
    using Ufida.T.EAP.Portal.Interface;
    using Ufida.T.EAP.Aop;
    using System.Text;
    using Ufida.T.BAP.Base.SM.Interface;

    /// <summary>
    /// 分销管理单_DI
    /// </summary>
    /// 
    public class DistributionVoucherDIEnable : AbstractDIFunctionEnable
    {

        public override void ToolBarOperator(AbstractOperator o)
        {
            base.ToolBarOperator(o);
        }

        public override void ColumnOperator(AbstractOperator o)
        {
            base.ColumnOperator(o);
        }

        public override void MenuOperator(AbstractOperator o)
        {
            bool bDIEbale = BusinessContext.Current.AccountInfo.IsFunctionEnable("Distribution");
            bool bREEnable = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus();
            // {0} is the new idactor and {1} the current one, so the DI branch turns '13' rows
            // into '14' and the retail branch turns them back.
            string strHoldFunctionSql=" update eap_holdfunctionauth set idactor ='{0}' where  menucode in ('DI3540')  and idactor ='{1}'";
            //菜单任务上报
            string strReportSql = "update EAP_Menu set SupMenuID = '{0}',inID = '{1}_'+'{0}_' + Code,Visibility = '{2}',SupMenuID2='{3}' where Code in ('DI3540')";

            //菜单树关系
            string strReportTreeSql = "update eap_menutreerelation set TreeID = '{0}' where MenuCode in ('DI3540')";

            if (bDIEbale)
            {
                // Example: with Distribution on, DI3540 gets SupMenuID 'DI35', inID
                // 'DI_DI35_DI3540', Visibility '1' and SupMenuID2 'DI40'.
                o.SetOptionOperatorSql(string.Format(strReportSql, "DI35", "DI", "1", "DI40"));

                o.SetOptionOperatorSql(string.Format(strReportTreeSql, "55"));
                o.SetOptionOperatorSql(string.Format(strHoldFunctionSql,"14","13"));
               
            }
            else if (!bDIEbale && bREEnable)
            {
                // This branch is reached only with Distribution off, so retail mode places the
                // same menu under RE45 and tree 13.
                o.SetOptionOperatorSql(string.Format(strReportSql,"RE45","RE","1","RE65"));
                o.SetOptionOperatorSql(string.Format(strReportTreeSql, "13"));
                o.SetOptionOperatorSql(string.Format(strHoldFunctionSql, "13", "14"));
            }
            else
            {
                // With neither switch on, the menu stays under RE45 but is hidden, and no
                // hold-function row is moved.
                o.SetOptionOperatorSql(string.Format(strReportSql, "RE45", "RE", "0", "RE65"));
                o.SetOptionOperatorSql(string.Format(strReportTreeSql, "55"));
            }

            //任务上报
            IWorkPlanForm service = ServiceFactory.getService<IWorkPlanForm>();
            // The DI3540 work-plan form is system-flagged whenever either switch is on, whichever
            // menu branch ran.
            if (bDIEbale || bREEnable)
            {
                service.SetIsSystem("DI3540", true);
            }
            else
            {
                service.SetIsSystem("DI3540", false);
            }

            // The two blocks below never run together, because one needs Distribution off and the
            // other needs it on; with both switches off the builder stays empty.
            StringBuilder strSql = new StringBuilder();
            //（必须判断的逻辑）NetPOS专属版本才更改单据树结构
            if (!bDIEbale && bREEnable)
            {
                strSql.AppendLine(" UPDATE [rt_reportcenter] SET idparent = (select top 1 id from RT_ReportCenter where code='RE45') WHERE CODE='DI3540'");
                strSql.AppendLine(" UPDATE [Eap_WorkPlanForm_Default] SET SolutionName = 'RE' WHERE CODE in ('DI3540') and SolutionName = 'DI' ");
            }
            //解决从NetPOS专属版本起用后，再次起用网络分销管理的bug
            if (bDIEbale)
            {
                strSql.AppendLine(" UPDATE [rt_reportcenter] SET idparent = (select top 1 id from RT_ReportCenter where code='DI35') WHERE CODE IN ('DI3540')");
                strSql.AppendLine(" UPDATE [Eap_WorkPlanForm_Default] SET SolutionName = 'DI' WHERE CODE in ('DI3540') and SolutionName = 'RE' ");
            }
            o.SetOptionOperatorSql(strSql.ToString());
        }

        /// <summary>
        /// This hook is empty and does not call base, so base voucher handling is skipped;
        /// VoucherDesignerOperator and Operate do the same.
        /// </summary>
        public override void VoucherOperator(AbstractOperator o)
        {
        }

        public override void VoucherDetailsOperator(AbstractOperator o)
        {
            base.VoucherDetailsOperator(o);
        }

        public override void VoucherDesignerOperator(AbstractOperator o)
        {
        }

        public override void SearchOperator(AbstractOperator o)
        {
            base.SearchOperator(o);
        }

        public override void PRTOperator(AbstractOperator o)
        {
            base.PRTOperator(o);
        }

        public override void Operate(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
        }

        public override string VoucherTypeCode
        {
            get
            {
                return "DI20";
            }
        }

        public override string VoucherName
        {
            get
            {
                return "DistributionVoucher";
            }
        }
    }
}
