/*
 * Switches the reference document type of the SaleVoucherCode search item in
 * PR_PromotionBenefitAnalysisRpt when this account option changes. Operate turns the option value
 * into one SQL UPDATE and sets it on this operator. The constructor ignores its argument.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRSAAccountAccountOperatorForPromotionBenefitAnalysisRpt : AbstractOperator
    {
        public PRSAAccountAccountOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
        { }

        /// <summary>
        /// 销售单据设置
        /// “销售单据设置”选项变为“否”，报表销售单号字段选择的参照单据类型显示销售发货单
        /// “销售单据设置”选项变为“是”，报表销售单号字段选择的参照单据类型显示销售发票
        /// </summary>
        /// <param name="accountInfoDTO"></param>
        /// <param name="dataStatus"></param>
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            string sqlStr = string.Empty;
            // Only the exact string "0" selects SaleDeliveryDTO. Any other value, including "1" or
            // null, selects SaleInvoiceDTO. A null accountInfoDTO throws before either branch
            // runs.
            if (accountInfoDTO.Value == "0")
            {
                sqlStr = @" update EAP_SearchItemCtrlInfo_Ext set DtoName='SaleDeliveryDTO',RefDataSource='SaleDeliveryDTO' 
                from EAP_SearchItemCtrlInfo_Ext c ,EAP_SearchItem_Ext i,EAP_SearchInfo_Ext si 
                where c.ItemId=i.id and i.FieldName ='SaleVoucherCode' and i.SearchId=si.ID and si.Name='PR_PromotionBenefitAnalysisRpt' ";
            }
            else
            {
                sqlStr = @" update EAP_SearchItemCtrlInfo_Ext set DtoName='SaleInvoiceDTO',RefDataSource='SaleInvoiceDTO' 
                from EAP_SearchItemCtrlInfo_Ext c ,EAP_SearchItem_Ext i,EAP_SearchInfo_Ext si 
                where c.ItemId=i.id and i.FieldName ='SaleVoucherCode' and i.SearchId=si.ID and si.Name='PR_PromotionBenefitAnalysisRpt' ";
            }
            // Both branches assign a non-empty statement. base.Operate is not called here, so the
            // only work done is this SetOptionOperatorSql call.
            if (!string.IsNullOrEmpty(sqlStr))
            {
                this.SetOptionOperatorSql(sqlStr);
            }
        }
    }
}
