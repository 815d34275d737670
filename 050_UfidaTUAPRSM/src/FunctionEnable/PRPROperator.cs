/*
 * Switches the promotion feature on or off for an account. The constructor registers the promotion
 * menus, a menu-tree node, design-page vouchers, voucher types and report privileges with the base
 * operator's lists. It then builds the extension-operator list through UaUtil.SMUtil and clears
 * the current data source's privilege cache. Operate reads the Retail, NewRetail and PS options,
 * sets voucher coding, auditing and report flags, and queues menu SQL through
 * SetOptionOperatorSql. It then runs the base operation and every extension operator in turn, and
 * clears the privilege cache again.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.RT.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.PR.SM.FunctionEnable
{
    /// <summary>
    /// Codes registered in the constructor are added once per instance; Operate may append more
    /// privilege codes to the same base list.
    /// </summary>
    public class PRPROperator: AbstractOperator
    {
        #region Fields

        /// <summary>
        /// Extension operators returned by UaUtil.SMUtil for this class's full name; Operate casts
        /// each to AbstractOperator and runs it after the base operation, in list order.
        /// </summary>
        public IList<object> list;

        #endregion
    
        #region c'tor

        /// <summary>
        /// default c'tor.
        /// </summary>
        public PRPROperator()
        {
            #region 菜单默认不可见
            //菜单默认不可见
            base.MenuCode.Add("PR");

            //菜单默认不可见
            base.MenuCode.Add("PR0501");//商品买赠促销
            // The same eight codes PR0501 to PR0508 are registered again as voucher types below
            // and are the ones Operate places under menu PR03.
            base.MenuCode.Add("PR0502");//商品换购促销
            base.MenuCode.Add("PR0503");//商品折扣促销
            base.MenuCode.Add("PR0504");
            base.MenuCode.Add("PR0505");//指定条件买赠促销
            base.MenuCode.Add("PR0506");//指定条件换购促销
            base.MenuCode.Add("PR0507");//指定条件折扣促销
            base.MenuCode.Add("PR0508");//指定条件返现促销
            // PR4001, PR4005 and PR4010 also appear in PrivilegeVisibilityByCode below and in the
            // report SetIsSystemByCode calls in Operate.
            base.MenuCode.Add("PR4001");
            base.MenuCode.Add("PR4005");
            base.MenuCode.Add("PR4010");
            #endregion
            #region 菜单默认不可见
            // This menu-tree entry is registered by ID, not by code like the menus above.
            base.MenuTreeVisibilityByID.Add("45");

            #endregion

            #region 设置单据权限不可见

            // Only three voucher names are registered here, while Operate toggles a separate list
            // of eight report IDs through SetVoucherVisibilityInVoucherDesignPage.
            base.VoucherNamesInVoucherDesignPage.Add("SaleSingleCashBack");
            base.VoucherNamesInVoucherDesignPage.Add("SaleSingleFullGift");
            base.VoucherNamesInVoucherDesignPage.Add("SaleTrussFullGift");

            #endregion

            #region VoucherType

            //单据类型默认不可见
            base.VoucherTypeVisibility.Add("PR0501");
            base.VoucherTypeVisibility.Add("PR0502");
            base.VoucherTypeVisibility.Add("PR0503");
            base.VoucherTypeVisibility.Add("PR0504");
            base.VoucherTypeVisibility.Add("PR0505");
            base.VoucherTypeVisibility.Add("PR0506");
            base.VoucherTypeVisibility.Add("PR0507");
            base.VoucherTypeVisibility.Add("PR0508"); 
            
            #endregion

            #region 权限不可见
            // Operate adds PR01 and PR0501 to PR0508 to this same list when Retail or NewRetail is
            // on.
            base.PrivilegeVisibilityByCode.Add("PR4001");
            base.PrivilegeVisibilityByCode.Add("PR4005");
            base.PrivilegeVisibilityByCode.Add("PR4010");



            #endregion

            #region extend smOperator

            // Called after every list above is filled, so SMUtil receives an instance whose codes
            // are already registered.
            list = UaUtil.SMUtil(this.GetType().FullName, this);

            #endregion

            //清除权限缓存
            IUser user = TPContext.Current.User;
            // With no user in context only the cache clear is skipped; the lists and extension
            // operators are already set up.
            if (user == null)
                return;
            // Clears only the cache for the current user's data source.
            ServiceFactory.getService<IPrivilegeCacheService>().ClearPrivilegeCache(user.DataSource);

            
        }

        #endregion

        #region override methods

        /// <summary>
        /// Order matters: flags and SQL are set first, then base.Operate, then each extension
        /// operator, then the cache clear, so extensions run after this operator's own changes.
        /// </summary>
        public override void Operate(AccInformationDTO accountInfoDTO, Ufida.T.BAP.Base.SM.Interface.DataStatus dataStatus)
        {
            //VoucherTypeService
            IVoucherTypeService servicevoucher = ServiceFactory.getService<IVoucherTypeService>();
            //报表目录
            IReportCenterService serviceReport = ServiceFactory.getService<IReportCenterService>();
            //执行开关
            IAccountOptionService serviceOption = ServiceFactory.getService<IAccountOptionService>();
            // Retail or NewRetail decides whether vouchers PR0501 to PR0508 are shown; PS decides
            // the work-plan flags for PR0509 to PR0511.
            AccInformationDTO RetailDTO = serviceOption.GetAccountInfo("SM", "Retail");
            AccInformationDTO NewRetailDTO = serviceOption.GetAccountInfo("SM", "NewRetail");
            AccInformationDTO PSDTO = serviceOption.GetAccountInfo("SM", "PS");
            // Report IDs for SetVoucherVisibilityInVoucherDesignPage; the same eight IDs are
            // listed in PRREBaseOperator.SetVisibleListForRetailBase.
            List<string> listReportId = new List<string>();
            listReportId.Add("SingleCashBack");
            listReportId.Add("SingleDiscount");
            listReportId.Add("SingleFullGift");
            listReportId.Add("TrussFullCashBack");
            listReportId.Add("TrussFullGift");
            listReportId.Add("WholeCashBack");
            listReportId.Add("WholeFullGift");
            listReportId.Add("WholeFullSingleDiscount");
            IUser user;
            // Option value "1" enables promotions; any other value, including null, takes the
            // disabling branch.
            if (accountInfoDTO.Value == "1")
            {
      
                servicevoucher.SetVoucherCodingVisibleByCode("PR", true);
                serviceReport.SetIsSystemByCode("PR", true);
                serviceReport.SetIsSystemByCode("PR40", true);
                serviceReport.SetIsSystemByCode("PR4001", true);
                serviceReport.SetIsSystemByCode("PR4005", true);
                serviceReport.SetIsSystemByCode("PR4010", true);
                string sqlPRisVisible = string.Empty;
                string sqlSetPRGradeAndMenuItemid = string.Empty;
                // Example: Retail "0" and NewRetail "1" takes this branch, showing PR0501 to
                // PR0511 and menu PR03; both "0" shows only PR0509 to PR0511 and hides PR03.
                if (RetailDTO.Value == "1"
                    || NewRetailDTO.Value == "1")
                {
                    // These privilege codes go into the base list each time this branch runs,
                    // before base.Operate is called below.
                    PrivilegeVisibilityByCode.Add("PR01");
                    PrivilegeVisibilityByCode.Add("PR0501");
                    PrivilegeVisibilityByCode.Add("PR0502");
                    PrivilegeVisibilityByCode.Add("PR0503");
                    PrivilegeVisibilityByCode.Add("PR0504");
                    PrivilegeVisibilityByCode.Add("PR0505");
                    PrivilegeVisibilityByCode.Add("PR0506");
                    PrivilegeVisibilityByCode.Add("PR0507");
                    PrivilegeVisibilityByCode.Add("PR0508");
                    MetaDataProcessor.SetVoucherVisibilityInVoucherDesignPage(listReportId, true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0501", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0502", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0503", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0504", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0505", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0506", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0507", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0508", true);
                    // PR0509 to PR0511 are made visible here and in the else branch, so they are
                    // shown whenever the option is on, whatever the retail options.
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

                    sqlPRisVisible = "update EAP_Menu set Visibility=1 where Code in ('PR03')";
                    // Places PR0501 to PR0508 under PR03 at grade 3 with EndGrade=1; the else
                    // branch issues the same statement, so only PR03's visibility depends on
                    // retail.
                    sqlSetPRGradeAndMenuItemid = "update EAP_Menu set Grade=3,SupMenuID='PR03',EndGrade=1 where Code in('PR0501','PR0502','PR0503','PR0504','PR0505','PR0506','PR0507','PR0508')";

                }
                else
                {
                    // Without Retail or NewRetail, the PR0501 to PR0508 coding and auditing flags
                    // are left as they were; only the design-page vouchers are hidden.
                    MetaDataProcessor.SetVoucherVisibilityInVoucherDesignPage(listReportId, false);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0509", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0510", true);
                    servicevoucher.SetVoucherCodingVisibleByCode("PR0511", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0509", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0510", true);
                    servicevoucher.SetVoucherAudingVisibleByCode("PR0511", true);
                    sqlPRisVisible = "update EAP_Menu set Visibility=0 where Code in ('PR03')";
                    sqlSetPRGradeAndMenuItemid = "update EAP_Menu set Grade=3,SupMenuID='PR03',EndGrade=1 where Code in('PR0501','PR0502','PR0503','PR0504','PR0505','PR0506','PR0507','PR0508')";//PR03
                }
                // Handed to the base class in this order: PR03 visibility first, then the
                // reparenting.
                base.SetOptionOperatorSql(sqlPRisVisible);
                base.SetOptionOperatorSql(sqlSetPRGradeAndMenuItemid);
                // PR05 is set visible both here and in the disabling branch.
                base.SetOptionOperatorSql("update EAP_Menu set Visibility=1 where Code in ('PR05')");
                IWorkPlanForm form = ServiceFactory.getService<IWorkPlanForm>();
                // PS "1" marks the three work-plan forms as system; any other value clears the
                // flag.
                if (PSDTO.Value == "1")
                {
                    form.SetIsSystem("PR0509", true);
                    form.SetIsSystem("PR0510", true);
                    form.SetIsSystem("PR0511", true);
                }
                else
                {
                    form.SetIsSystem("PR0509", false);
                    form.SetIsSystem("PR0510", false);
                    form.SetIsSystem("PR0511", false);
                }

            }
            else
            {
                // Turning the option off hides coding and auditing for PR0501 to PR0511, the PR
                // voucher coding root and the PR reports, but leaves PR03 and the work-plan forms
                // untouched.
                MetaDataProcessor.SetVoucherVisibilityInVoucherDesignPage(listReportId, false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0501", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0502", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0503", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0504", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0505", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0506", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0507", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0508", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0509", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0510", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR0511", false);

                servicevoucher.SetVoucherAudingVisibleByCode("PR0501", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0502", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0503", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0504", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0505", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0506", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0507", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0508", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0509", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0510", false);
                servicevoucher.SetVoucherAudingVisibleByCode("PR0511", false);
                servicevoucher.SetVoucherCodingVisibleByCode("PR", false);
                serviceReport.SetIsSystemByCode("PR", false);
                serviceReport.SetIsSystemByCode("PR40", false);
                serviceReport.SetIsSystemByCode("PR4001", false);
                serviceReport.SetIsSystemByCode("PR4005", false);
                serviceReport.SetIsSystemByCode("PR4010", false);
                base.SetOptionOperatorSql("update EAP_Menu set Visibility=1 where Code in ('PR05')");
            }


            base.Operate(accountInfoDTO, dataStatus);
            foreach (object op in list)
            {
                // Unlike PRNewREOperator, no retail flags are copied to the extension operators
                // before they run.
                AbstractOperator operater = op as AbstractOperator;

                operater.Operate(accountInfoDTO, dataStatus);
            }
            //清除权限缓存
            user = TPContext.Current.User;
            if (user == null)
                return;
            // Cleared last, after every extension operator has run.
            ServiceFactory.getService<IPrivilegeCacheService>().ClearPrivilegeCache(user.DataSource);
        }
        #endregion
    }
}
