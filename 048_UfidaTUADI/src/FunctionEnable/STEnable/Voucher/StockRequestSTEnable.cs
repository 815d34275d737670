/*
 * Turns the stock request voucher (type code DI15) on or off and adapts the screens around it. The
 * operator hooks add a conditional toolbar button, four menu codes, privilege codes and the
 * voucher designer entry to a BaseOperator. Operate uses the option value to set audit, print,
 * coding, portal message and message center visibility, then rewrites a mobile app's placement by
 * SQL. The two properties feed the same code and name into several of these calls.
 */
using System;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using System.Collections.Generic;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA.DI.FunctionEnable.STEnable.Voucher {
    internal class StockRequestSTEnable : IDIFunctionEnable {
        public string VoucherTypeCode { get { return "DI15"; } }
        public string VoucherName { get { return "StockRequestVoucher"; } }
        /// <summary>
        /// The button entry is added only when the APP smart replenishment option reads "1"; any
        /// other value leaves the toolbar unchanged. Every hook here expects o to be a
        /// BaseOperator, because the as-cast gives null for other types and the member access then
        /// throws a NullReferenceException.
        /// </summary>
        public void ToolBarOperator(AbstractOperator o) {
            if (MetaDataProcessor.GetProperty("APP", "App_lanmeria_SmartReplenish") == "1") {
                (o as BaseOperator).ToolBarButtonVisibility.Add("DI15:2:SelectInventoryByRRA;");
            }
        }
        public void ColumnOperator(AbstractOperator o) { }
        public void MenuOperator(AbstractOperator o) {
            //要货申请单查询
            (o as BaseOperator).MenuCode.Add("ST1030");
            //要货履行查询分析
            (o as BaseOperator).MenuCode.Add("ST4025");
            //库存积压分析
            (o as BaseOperator).MenuCode.Add("ST6034");
            //缺货待配分析
            (o as BaseOperator).MenuCode.Add("ST7018");
        }
        /// <summary>
        /// Registers the voucher's own type code with related DI privilege codes and the two PRT
        /// codes, which PRTOperator also adds.
        /// </summary>
        public void VoucherOperator(AbstractOperator o) {
                               
            (o as BaseOperator).PrivilegeVisibilityByCode.Add(this.VoucherTypeCode);
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("DI3501");
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("DI3510");
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("DI3530");
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("DI15");

            (o as BaseOperator).PrivilegeVisibilityByCode.Add("PRT1095");
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("PRT2048");
        }
        public void VoucherDetailsOperator(AbstractOperator o) { }
        /// <summary>
        /// The designer needs both the type code and the voucher name, which come from the two
        /// properties above.
        /// </summary>
        public void VoucherDesignerOperator(AbstractOperator o) {
            (o as BaseOperator).VoucherTypeVisibility.Add(this.VoucherTypeCode);
            (o as BaseOperator).VoucherNamesInVoucherDesignPage.Add(this.VoucherName);
        }
        public void SearchOperator(AbstractOperator o) { }
        public void PRTOperator(AbstractOperator o) {
           
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("PRT1095");
            (o as BaseOperator).PrivilegeVisibilityByCode.Add("PRT2048");
            
        }
        /// <summary>
        ///  单据属性设置 
        /// </summary>
        /// <param name="accountInfoDTO">账套选项</param>
        /// <param name="dataStatus"></param>
        public void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus) {

            #region 启用/禁用要货申请单单据
            // 启用/禁用要货申请单
            new SetVoucherTypeEnableByCodePara().SetEnumItems(this.VoucherTypeCode);
            #endregion

            #region 录入界面是否展示审核按钮
            // needAudit is true only for option "1". The same value drives the audit button, print
            // settings, coding visibility and portal messages below.
            bool needAudit = accountInfoDTO.Value == "1";
            SetVoucherAudingVisibleByCodePara visiblePara = new SetVoucherAudingVisibleByCodePara();
            visiblePara.SetCodes(this.VoucherTypeCode);
            MetaDataProcessor.SetVoucherAudingVisibleByCode(visiblePara, needAudit);
            #endregion

            #region 打印总开关
            PrintSettingVisibilityByNamePara printSettingPara = new PrintSettingVisibilityByNamePara();
            printSettingPara.setNames(this.VoucherName);
            MetaDataProcessor.SetPrintSettingVisibilityByName(printSettingPara, needAudit);
            #endregion
            //是否需要进行编码
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            voucherTypeService.SetVoucherCodingVisibleByCode(this.VoucherTypeCode, needAudit);

            #region 门户消息是否展示
            List<string> messageTypes = new List<string>();
            messageTypes.Add("ShipmentsTodo");
            messageTypes.Add("GoodsExpirAlarm");
            MetaDataProcessor.SetPortalMessageTypeVisibility(messageTypes, needAudit);
            string setIsMessageCenterVisible =
                   @" update [SM_VoucherType] set isMessageCenterVisible={0} where code= 'DI15' and DtoName='StockRequestDTO' and VoucherName='StockRequestVoucher'";
            // StdIERP is checked only after the earlier calls have used needAudit, so it affects
            // just the message center flag. For example, option "1" with StdIERP "1" shows the
            // audit button but writes isMessageCenterVisible=0.
            string accountVersion = MetaDataProcessor.GetProperty("SM", "StdIERP");
            if ("1".Equals(accountVersion)) {
                needAudit = false;
            }
            // The format slot receives "1" or "0", and the update touches only the DI15 row with
            // the StockRequestDTO and StockRequestVoucher names.
            MetaDataProcessor.SetOptionOperatorSql(string.Format(setIsMessageCenterVisible, needAudit ? "1" : "0"));

            //手机-移动协同订货作为要货申请单在特殊模块上的是否显示的设定 

            var isPop = MetaDataProcessor.GetProperty("SM", "IsPop");
            bool IsPop = (isPop == "1");
            // The default statement, used when IsPop is "1", moves the mobile ordering app to
            // apptype -1 and treeid -9999. Only the exact string "1" counts, so any other value
            // takes the branch below.
            string sql = "UPDATE  EAP_MBApps SET apptype = -1 ,treeid = -9999 WHERE appCode = 'tplusrequirement' AND appid = '30278'";
            // Otherwise the app is set to apptype 8 and attached to a menu tree node found by its
            // title under parent 62.
            if (!IsPop) {
                //root..业务处理
                sql = " UPDATE  EAP_MBApps SET apptype = 8 ,treeid = (SELECT top 1 ID FROM Eap_MenuTree WHERE Title = '移动要货' AND parentID = 62)\r\n                                          WHERE appCode = 'tplusrequirement' AND appid = '30278'";
            }
            // Unlike the message center update, this statement does not depend on the option
            // value.
            MetaDataProcessor.SetOptionOperatorSql(sql);

            #endregion


        }
    }
}
