/*
 * Registers audit-related display settings for voucher type PR0502 and keeps its Audit/Unaudit
 * menu visibility in step with the voucher type. The constructor appends entries to the
 * collections of the processor passed in, not to its own. Each entry starts with PR0502 and uses
 * colons and semicolons as separators. Operate runs the base logic first and then acts only when
 * the voucher type is PR0502.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.UA.PR.SM.AuditProcessor
{
    /// <summary>
    /// The class is declared internal, so only code in the same assembly can construct it.
    /// </summary>
    internal class PRAuditProcessorForSingleCashBack : AbstractAuditProcessor
    {
        public PRAuditProcessorForSingleCashBack(AbstractAuditProcessor o)
        {
            //单据设置属性联动审核相关信息：将单据设置中“单据属性”中的审核人、审核日期、单据状态，核心详情界面相关字段变灰
            o.VouchersAndPropertyByVisibility.Add("PR0502:SingleCashBack:Auditor;AuditedDate;VoucherState");
            //设置单据列表中列的可见性
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR0502:PR_SingleCashBack_VoucherList:SalesPromotion.Auditor;SalesPromotion.AuditedDate");
            //工具栏审核/弃审的可见性
            o.ToolBarButtonByVisibility.Add("PR0502:" + "4879" + ";" + "4880");
            //过滤条件中审核人、审核日期的可见性
            o.FilterConditionVisibilityByFieldName.Add("PR0502:PR_SingleCashBack_VoucherList:SalesPromotion.Auditor;SalesPromotion.AuditedDate");
            //过滤条件的设置
            o.FilterConditionHaveAuditByFieldName.Add("PR0502:PR_SingleCashBack_VoucherList:SalesPromotion.Voucherstate.Code:Code in ('00','01','02')");
            // The not-audited filter keeps state codes '01' and '02'. It differs from the audited
            // filter only in leaving out '00'.
            o.FilterConditionHaveNotAuditByFieldName.Add("PR0502:PR_SingleCashBack_VoucherList:SalesPromotion.Voucherstate.Code:Code in ('01','02')");
        }
        //操作单据时，审核时设置审核相关字段、工具按钮的可见性
        public override void Operate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            base.Operate(voucherTypeDto, dataStatus);
            // This literal must match the PR0502 prefix on every constructor entry. Other voucher
            // types get only the base behaviour.
            if (voucherTypeDto.Code != "PR0502")
            {
                return;
            }
            //单据设置中审核/弃审菜单可见性(保存时单据设置中的值已经保存到数据库中了，所以这边只在审核时调用即可)
            List<string> fieldNames = new List<string>()
            {
                "Audit", "Unaudit"
            };
            var para = new SetFunPopedomVisibilityByNamePara().setMenuCode(voucherTypeDto.Code).SetFieldNames(fieldNames.ToArray());
            // Both the Audit and Unaudit menu fields take the voucher type's IsNeedAudit value as
            // their visibility.
            MetaDataProcessor.SetFunPopedomVisibilityByName(para, voucherTypeDto.IsNeedAudit);
        }
    }
}
