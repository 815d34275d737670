/*
 * Registers audit-related display settings for voucher type PR0503 and keeps its Audit/Unaudit
 * menu visibility in step with the voucher type. The constructor appends entries to the
 * collections of the processor passed in, not to its own. Each entry starts with PR0503 and uses
 * colons and semicolons as separators. Operate runs the base logic first and then acts only when
 * the voucher type is PR0503.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Base.AuditProcess.Interface;
using Ufida.T.BAP.BusinessApplication.AuditProcess;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.UA.PR.SM.AuditProcessor
{
    public class PRAuditProcessorForWholeCashBack : AbstractAuditProcessor
    {
        public PRAuditProcessorForWholeCashBack(AbstractAuditProcessor o)
        {
            //单据设置属性联动审核相关信息：将单据设置中“单据属性”中的审核人、审核日期、单据状态，核心详情界面相关字段变灰
            o.VouchersAndPropertyByVisibility.Add("PR0503:WholeCashBack:Auditor;AuditedDate;VoucherState");
            //设置单据列表中列的可见性
            o.ColumnSetSolutionsAndColumnByVisibity.Add("PR0503:PR_WholeCashBack_VoucherList:SalesPromotion.Auditor;SalesPromotion.AuditedDate");
            //工具栏审核/弃审的可见性
            o.ToolBarButtonByVisibility.Add("PR0503:" + "4903" + ";" + "4904");
            //过滤条件中审核人、审核日期的可见性
            o.FilterConditionVisibilityByFieldName.Add("PR0503:PR_WholeCashBack_VoucherList:SalesPromotion.Auditor;SalesPromotion.AuditedDate");
            //过滤条件的设置
            o.FilterConditionHaveAuditByFieldName.Add("PR0503:PR_WholeCashBack_VoucherList:SalesPromotion.Voucherstate.Code:Code in ('00','01','02')");
            // The audited filter lists '00', '01' and '02'. The not-audited filter leaves out
            // '00'.
            o.FilterConditionHaveNotAuditByFieldName.Add("PR0503:PR_WholeCashBack_VoucherList:SalesPromotion.Voucherstate.Code:Code in ('01','02')");
        }
        //操作单据时，审核时设置审核相关字段、工具按钮的可见性
        public override void Operate(VoucherTypeDTO voucherTypeDto, DataStatus dataStatus)
        {
            base.Operate(voucherTypeDto, dataStatus);
            // This literal must match the PR0503 prefix of the constructor entries. Other voucher
            // types stop after the base call.
            if (voucherTypeDto.Code != "PR0503")
            {
                return;
            }
            //单据设置中审核/弃审菜单可见性(保存时单据设置中的值已经保存到数据库中了，所以这边只在审核时调用即可)
            List<string> fieldNames = new List<string>()
            {
                "Audit", "Unaudit"
            };
            // The menu code comes from voucherTypeDto.Code, which the check above guarantees is
            // PR0503.
            var para = new SetFunPopedomVisibilityByNamePara().setMenuCode(voucherTypeDto.Code).SetFieldNames(fieldNames.ToArray());
            // IsNeedAudit becomes the visibility flag for both the Audit and Unaudit menu fields.
            MetaDataProcessor.SetFunPopedomVisibilityByName(para, voucherTypeDto.IsNeedAudit);
        }
    }
}
