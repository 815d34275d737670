/*
 * Configures the stock request voucher DI15 for retail and the StdIERP setting. Store columns,
 * voucher properties and find conditions go straight to MetaDataProcessor, shown when retail is
 * enabled and hidden otherwise. Menu, privilege, designer and print codes are added to the
 * BaseOperator only when StdIERP is "1". Operate, also gated on StdIERP, enables or disables the
 * DI15 voucher type from the account option value and sets auditing and print-setting visibility
 * to the opposite.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SCM.Base;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Voucher
{
   class StockRequestREEnable : IDIFunctionEnable
   {
        #region IDIFunctionEnable 成员
       /// <summary>
       /// This field and isEnableRE are field initializers, read once when the instance is created.
       /// Later changes to the property or retail options are therefore not seen by the hooks of
       /// the same instance.
       /// </summary>
       string StdIERP = MetaDataProcessor.GetProperty("SM", "StdIERP");

       /// <summary>
       /// DalreVik also counts as retail here, unlike the checks in the other classes.
       /// </summary>
       bool isEnableRE = SCMOption.IsFunctionEnableREorNewRE() || SCMOption.IsOpenBCRetailStatus() || SCMOption.DalreVik;

        public void ToolBarOperator(AbstractOperator o)
        {
            //增货：门店差异要货单制单按钮显示。1表示智能补货启用。
            if (MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish") == "1")
            {
                ((BaseOperator)o).ToolBarButtonVisibility.Add("DI15:2:SelectInventoryByRRA;");
            }
        }

        /// <summary>
        /// Passes isEnableRE as the show flag, so this one call shows the store code and name
        /// columns of the four list views when retail is on and hides them when it is off.
        /// </summary>
        public void ColumnOperator(AbstractOperator o)
        {
            MetaDataProcessor.SetListFieldVisibility(new List<String>()
            {
                "DI_StockRequestWaitingSendBiz:StockRequest.Store.Code;StockRequest.Store.Name;",
                "StockRequest:Store.Code;Store.Name;",

				"StockRequestRelation:StockRequest.Store.Name;",
				"StockRequestList:StockRequest.Store.Code;StockRequest.Store.Name;"
            }, isEnableRE);
        }

        /// <summary>
        /// Adds four ST menu codes only when StdIERP is "1"; otherwise adds nothing.
        /// </summary>
        public void MenuOperator(AbstractOperator o)
        {
            if (StdIERP == "1")
            {
                ((BaseOperator)o).MenuCode.Add("ST1030");
                ((BaseOperator)o).MenuCode.Add("ST4025");
                ((BaseOperator)o).MenuCode.Add("ST6034");
                ((BaseOperator)o).MenuCode.Add("ST7018");
            }
        }

        /// <summary>
        /// Adds the voucher's own code DI15 plus related DI and print codes; PRTOperator adds the
        /// same two PRT codes again.
        /// </summary>
        public void VoucherOperator(AbstractOperator o)
        {
            if (StdIERP == "1")
            {
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add(VoucherTypeCode);
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("DI3501");
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("DI3510");
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("DI3530");
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("DI15");
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("PRT1095");
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("PRT2048");
            }
        }

        public void VoucherDetailsOperator(AbstractOperator o)
        {
            // The Store_Code and Store properties of StockRequestVoucher follow isEnableRE.
            MetaDataProcessor.SetVoucherPropertyVisibility(new List<string>()
            {
                "StockRequestVoucher:Store_Code;Store;",
            }, isEnableRE);
        }

        public void VoucherDesignerOperator(AbstractOperator o)
        {
            if (StdIERP == "1")
            {
                #region 增货单据
                ((BaseOperator)o).VoucherTypeVisibility.Add(VoucherTypeCode);
                ((BaseOperator)o).VoucherNamesInVoucherDesignPage.Add(VoucherName);
                #endregion
            }
        }

        public void SearchOperator(AbstractOperator o)
        {
            // The expire-warning view is matched by its idstore field rather than by Store.ID.
            MetaDataProcessor.SetFindConditionVisibilityByFieldName(new List<string>()
            {
                "StockRequestListSearch:StockRequest.Store.ID",
                "StockRequestExpireWarning:StockRequest.idstore",
            }, isEnableRE);
        }

        public void PRTOperator(AbstractOperator o)
        {
            if (StdIERP == "1")
            {
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("PRT1095");
                ((BaseOperator)o).PrivilegeVisibilityByCode.Add("PRT2048");
            }
        }
        /// <summary>
        /// Ignores dataStatus; nothing happens unless StdIERP is "1".
        /// </summary>
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            if (StdIERP == "1")
            {
                #region 增货单据
                // Only DI15 is listed, here and in the audit parameter below.
                SetVoucherTypeEnableByCodePara para = new SetVoucherTypeEnableByCodePara();
                para.SetEnumItems(new string[] 
                {
                    VoucherTypeCode
                });
                // isEnable is true only for value "0". For example, value "1" gives isEnable
                // false, so DI15 is disabled while its auditing and print settings become visible;
                // value "0" enables DI15 and hides both.
                bool isEnable = accountInfoDTO.Value == "0";
                SetVoucherAudingVisibleByCodePara audingPara = new SetVoucherAudingVisibleByCodePara();
                audingPara.SetCodes(new string[] { VoucherTypeCode });
                MetaDataProcessor.SetVoucherTypeEnableByCode(para, isEnable);
                MetaDataProcessor.SetVoucherAudingVisibleByCode(audingPara, !isEnable);
                PrintSettingVisibilityByNamePara printPara = new PrintSettingVisibilityByNamePara();
                printPara.setNames(new string[] { VoucherName });
                MetaDataProcessor.SetPrintSettingVisibilityByName(printPara, !isEnable);
                #endregion
            }
        }
        #endregion


        /// <summary>
        /// Read by VoucherOperator, VoucherDesignerOperator and Operate; VoucherName below names
        /// the voucher for the designer and the print settings.
        /// </summary>
        public string VoucherTypeCode
        {
            get { return "DI15"; }
        }


        public string VoucherName
        {
            get { return "StockRequestVoucher"; }
        }
    }
}
