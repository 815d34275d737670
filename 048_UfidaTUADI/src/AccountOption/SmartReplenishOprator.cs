/*
 * Shows or hides the smart-replenishment features across menus, reports, vouchers, lists,
 * toolbars, print settings and portal messages. These changes are driven by the APP property
 * App_lanmeria_SmartReplenish rather than by the value carried in the DTO. The work runs after
 * base.Operate, and only when dataStatus is not Validate. Second-unit fields also require the UA
 * property HaveUsedMultiUnit to be "1". The method ends by clearing the privilege cache for the
 * current user's data source.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.UA.DI.AccountOption
{
    public class SmartReplenishOprator : AbstractOperator
    {
        public SmartReplenishOprator() : base() { }
        public override void Operate(SM.AccountInfo.DTO.AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            base.Operate(accountInfoDTO, dataStatus);
            // On Validate only the base checks run and no metadata is changed.
            if (dataStatus != DataStatus.Validate)
            {
                string workFlowValue = MetaDataProcessor.GetProperty("SA", "SAWorkflow");
                var planService = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Portal.Interface.IWorkPlanForm>();

                // Only the exact string "1" counts as open; the option's own accountInfoDTO.Value
                // is not consulted here.
                bool isOpen = MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish") == "1";
                MetaDataProcessor.SetMenuVisibility(new List<string>() { "DIM" }, isOpen);
                MetaDataProcessor.ControlMenuTreeVisibilityByID(new List<string>(){"70"},isOpen);
                //报表字段
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() {
                    "DI_StockRequestDetailRpt:StockRequestDetailDTO_totaldistributionquantity",
                    "DI_StockRequestSumRpt:StockRequestDetailDTO_totaldistributionbasequantity"
                }, isOpen);
                // Example: with the feature open and HaveUsedMultiUnit "0", the base-unit
                // distribution quantity fields show, while their second-unit counterparts stay
                // hidden.
                string multiUnit = MetaDataProcessor.GetProperty("UA", "HaveUsedMultiUnit");
                MetaDataProcessor.SetReportPropertyVisibility(new List<string>() {
                    "DI_StockRequestDetailRpt:StockRequestDetailDTO_totaldistributionquantity2",
                    "DI_StockRequestSumRpt:StockRequestDetailDTO_totaldistributionsubquantity"
                }, isOpen && multiUnit == "1");
                //报表查询条件
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() {
                    "DI_StockRequestExecuteRpt:IsDistribution"
                }, isOpen);
                //单据属性
                MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<string>() {
                    "StockRequestVoucher:StockRequestDetails:TotalDistributionQuantity",
                    "StockRequestVoucher:StockRequestDetails_Sum:TotalDistributionQuantity"
                }, isOpen);
                MetaDataProcessor.SetVoucherDetailsPropertyVisibility(new List<string>() {
                    "StockRequestVoucher:StockRequestDetails:TotalDistributionQuantity2",
                    "StockRequestVoucher:StockRequestDetails_Sum:TotalDistributionQuantity2"
                }, isOpen && multiUnit == "1");
                //单据工具栏按钮
                MetaDataProcessor.SetToolBarButtonVisibility(new List<string>() {
                    "DI15:2:ToDistributionVoucher;",
                    "DI15:2:AssociateDistributionVoucher;"
                }, isOpen);
                //单据列表
                MetaDataProcessor.SetListFieldVisibility(new List<string>() {
                    "StockRequestList:TotalDistributionQuantity",
                    "StockRequestDetail:TotalDistributionQuantity",
                    "StockRequestDetailList:TotalDistributionQuantity"
                }, isOpen);
                MetaDataProcessor.SetListFieldVisibility(new List<string>() {
                    "StockRequestList:TotalDistributionQuantity2",
                    "StockRequestDetail:TotalDistributionQuantity2",
                    "StockRequestDetailList:TotalDistributionQuantity2"
                }, isOpen && multiUnit == "1");


                //单据类型选择
                SetVoucherTypeEnableByCodePara setVST = new SetVoucherTypeEnableByCodePara();
                setVST.SetEnumItems(new String[] { "DIM", "DI20" });
                //修改单据
                SetVoucherAudingVisibleByCodePara setVA = new SetVoucherAudingVisibleByCodePara();
                setVA.SetCodes(new String[] { "DI20" }); 
                //设置门店配送单 单据的可见性..    1、单据类型的可选性 2、制单按钮 3、单据设计页面..
                MetaDataProcessor.SetVoucherVisibilityInVoucherDesignPage(new List<string>() { "DistributionVoucher" }, isOpen);
                // Unlike the neighbouring calls, this one receives !isOpen, so DIM and DI20 get
                // the opposite flag to the visibility settings.
                MetaDataProcessor.SetVoucherTypeEnableByCode(setVST, !isOpen);
                MetaDataProcessor.SetVoucherAudingVisibleByCode(setVA, isOpen);

                PrintSettingVisibilityByNamePara psvnp = new PrintSettingVisibilityByNamePara();
                psvnp.setNames(new String[] { "DistributionVoucher" });
                MetaDataProcessor.SetPrintSettingVisibilityByName(psvnp, isOpen);


                //设置配送单的角色、报表可见性..
                MetaDataProcessor.ControlPrivilegeVisibilityByCode(new List<string>() { "PRT2047", "DI20", "DI3505", "DI3520", "DI3515" }, isOpen);

                //修改门店配送单
                MetaDataProcessor.SetVoucherCodingVisibleByCode("DIM", isOpen);
                MetaDataProcessor.SetVoucherCodingVisibleByCode("DI20", isOpen);
                // This only ever hides the customer-code search condition; when the condition is
                // false, nothing here makes it visible again.
                if (isOpen && workFlowValue == "0")
                {
                    MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>() {
                        "DistributionListSearch:Distribution.Customer.Code"
                    }, false);
                }
                //门店配送单在催办中是否显示..
                MetaDataProcessor.SetPortalMessageTypeVisibility(new List<string>() { "WarehouseoutTodo" }, isOpen);

                // IsSystem takes the inverse of isOpen: turning the feature on marks these four
                // work-plan entries as not system, and turning it off marks them as system.
                planService.SetIsSystem("DI20", !isOpen);
                planService.SetIsSystem("DI3505", !isOpen);
                planService.SetIsSystem("DI3520", !isOpen);
                planService.SetIsSystem("DI3515", !isOpen);

                // The same inverse rule applies to five report-center codes, including DI3507 and
                // DI3535, which the work-plan calls above do not touch.
                ReportCenterIsSystemByCodePara rii = new ReportCenterIsSystemByCodePara();
                rii.setCodes(new String[] { "DI3505", "DI3520", "DI3515", "DI3507", "DI3535" });
                MetaDataProcessor.SetReportCenterIsSystemByCode(rii, !isOpen);

                // These two calls take no flag and run on every non-Validate pass, whatever isOpen
                // is.
                RRAFunctionEnableHelper.SetRRAMenuVisibility();
                RRAFunctionEnableHelper.SetRRAControlName();

                IUser user = TPContext.Current.User;
                // Without a current user the method stops here; all the metadata changes above
                // have already been applied, and only the cache clearing is skipped.
                if (user == null) return;
                var service = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>();
                // Clears cached privileges for the user's data source after the privilege
                // visibility changes above.
                service.ClearPrivilegeCache(user.DataSource);
            }
        }

    }
}
