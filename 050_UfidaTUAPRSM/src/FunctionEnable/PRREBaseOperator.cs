/*
 * Base for operators whose behaviour depends on whether Retail or NewRetail is on. The constructor
 * builds the extension-operator list and reads both flags straight from EAP_AccInformation.
 * SetVisibleListForRetailBase combines those flags with the Promotion option to show or hide
 * promotion voucher coding and auditing, design-page vouchers, menus, privileges, message-center
 * flags and toolbar buttons. PRNewREOperator calls it before base.Operate and copies its flags to
 * its child operators.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.BillFormula;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    public class PRREBaseOperator : AbstractOperator
    {
        #region fields
        /// <summary>
        /// Extension operators from UaUtil.SMUtil for the runtime type's full name, so a subclass
        /// gets the list registered under its own name.
        /// </summary>
        public IList<object> list;
        /// <summary>
        /// True when an EAP_AccInformation row named Retail has Value 1; public so a caller can
        /// overwrite it before running the operator.
        /// </summary>
        public bool isReEnable;
        /// <summary>
        /// Same test as isReEnable for the NewRetail row.
        /// </summary>
        public bool isNewReEnable;

        #endregion

        #region  ctor
        public PRREBaseOperator()
        {
            // Runs before the flags are read, so the instance passed to SMUtil still has both
            // flags false.
            list = UaUtil.SMUtil(this.GetType().FullName, this);
            DBSession dbSession = DBSessionFactory.getDBSession();
            DataTable dt = dbSession.findDataTable(" select 1 from EAP_AccInformation where name = 'Retail' and Value = 1");
            // A null table or zero rows leaves the flag false; any matching row sets it.
            if (dt != null && dt.Rows.Count > 0)
            {
                isReEnable = true;
            }
            else
            {
                isReEnable = false;
            }
            DataTable dt1 = dbSession.findDataTable(" select 1 from EAP_AccInformation where name = 'NewRetail' and Value = 1");
            if (dt1 != null && dt1.Rows.Count > 0)
            {
                isNewReEnable = true;
            }
            else
            {
                isNewReEnable = false;
            }
        }
        #endregion

        #region  methods
        /// <summary>
        ///  释放大普通、单品版的 控制系列单据类型版本（该代码复用 PROperator） 
        /// </summary>
        public virtual void SetVisibleListForRetailBase()
        {
            //VoucherTypeService
            IVoucherTypeService servicevoucher = ServiceFactory.getService<IVoucherTypeService>();
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO PromotionDTO = service.GetAccountInfo("SM", "Promotion");
            AccInformationDTO PSDTO = service.GetAccountInfo("SM", "PS");
            List<string> listReportId = new List<string>();
            listReportId.Add("SingleCashBack");
            listReportId.Add("SingleDiscount");
            listReportId.Add("SingleFullGift");
            listReportId.Add("TrussFullCashBack");
            listReportId.Add("TrussFullGift");
            listReportId.Add("WholeCashBack");
            listReportId.Add("WholeFullGift");
            listReportId.Add("WholeFullSingleDiscount");
            string sqlPRisVisible = string.Empty;
            string sqlSetPRGradeAndMenuItemid = string.Empty;
            // Voucher, design-page and menu changes happen only when the Promotion option is "1";
            // privileges, message-center flags and buttons below are set in every case.
            if (PromotionDTO.Value == "1")
            {
                if (isReEnable || isNewReEnable)
                {
                    MetaDataProcessor.SetVoucherVisibilityInVoucherDesignPage(listReportId, true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0501", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0502", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0503", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0504", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0505", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0506", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0507", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0508", true);
                    // PR0509 to PR0511 are only switched on here; the else branch leaves their
                    // flags as they were.
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0509", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0510", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0511", true);

                    servicevoucher.SetVoucherAudingVisibleByCode("PR0501", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0502", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0503", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0504", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0505", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0506", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0507", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0508", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0509", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0510", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0511", true);
                    // Same two menu statements as PRPROperator.Operate: PR03 shown or hidden, and
                    // PR0501 to PR0508 placed under it at grade 3.
                    sqlPRisVisible = "update EAP_Menu set Visibility=1 where Code in ('PR03')";
                    sqlSetPRGradeAndMenuItemid = "update EAP_Menu set Grade=3,SupMenuID='PR03',EndGrade=1  where Code in('PR0501','PR0502','PR0503','PR0504','PR0505','PR0506','PR0507','PR0508')";
                }
                else
                {
                    MetaDataProcessor.SetVoucherVisibilityInVoucherDesignPage(listReportId, false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0501", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0502", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0503", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0504", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0505", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0506", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0507", false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0508", false);

                    servicevoucher.SetVoucherAudingVisibleByCode("PR0501", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0502", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0503", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0504", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0505", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0506", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0507", false);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0508", false);
                    sqlPRisVisible = "update EAP_Menu set Visibility=0 where Code in ('PR03')";
                    sqlSetPRGradeAndMenuItemid = "update EAP_Menu set Grade=3,SupMenuID='PR03',EndGrade=1 where Code in('PR0501','PR0502','PR0503','PR0504','PR0505','PR0506','PR0507','PR0508')";
                }
                // Queued only in the Promotion case; otherwise both strings stay empty and nothing
                // is queued.
                base.SetOptionOperatorSql(sqlPRisVisible);
                base.SetOptionOperatorSql(sqlSetPRGradeAndMenuItemid);
            }
            //权限
            bool isPRPriVisAllowed = false;
            if (isReEnable||isNewReEnable)
            {
                isPRPriVisAllowed = true;
            }
            // Example: Retail off and NewRetail on gives true, so all eight privilege codes are
            // shown.
            MetaDataProcessor.ControlPrivilegeVisibilityByCode(new List<string> { "PR0501", "PR0502", "PR0503", "PR0504", "PR0505", "PR0506", "PR0507", "PR0508" }, isPRPriVisAllowed);           
             
            
            //Set IsMessageCenterVisible  0 in other situations where it should not dispaly in basic data org set.
            string sqlVoucherTypeVisible = @" UPDATE [SM_VoucherType] SET isMessageCenterVisible={0} WHERE  CODE IN ('PR0501','PR0502','PR0503','PR0504','PR0505','PR0506','PR0507','PR0508') ";
            if (isReEnable || isNewReEnable)
            {
                // Fills the {0} placeholder, giving SET isMessageCenterVisible=1 when either
                // retail flag is set and 0 otherwise.
                sqlVoucherTypeVisible = string.Format(sqlVoucherTypeVisible, 1);
            }
            else
            {
                sqlVoucherTypeVisible = string.Format(sqlVoucherTypeVisible, 0);
            }
            base.SetOptionOperatorSql(sqlVoucherTypeVisible);

            //Menu-BtnGroup-Button           
            //PR5200不处理：控制按钮显隐，也要控制除了【手动收回赠品】的权限，【手动收回赠品】权限不受控制在SM2010中处理。
            List<string> btnIdlist = new List<string>();
            btnIdlist.Add("5201");
            btnIdlist.Add("5202");
            btnIdlist.Add("5203");
            btnIdlist.Add("5248");
            btnIdlist.Add("5249");
            // Buttons 5201, 5202, 5203, 5248 and 5249 follow the same retail test as the
            // privileges.
            MetaDataProcessor.SetToolBarButtonVisibilityByID(btnIdlist, isReEnable || isNewReEnable);


        }
        #endregion
    }
}
