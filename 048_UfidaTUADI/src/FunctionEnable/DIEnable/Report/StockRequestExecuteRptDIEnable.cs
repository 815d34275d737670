/*
 * Decides whether the backVoucherState search condition of DI_StockRequestExecuteRpt is offered,
 * based on which voucher types need audit and which module is switched on.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.Base;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    public class StockRequestExecuteRptDIEnable : AbstractDIFunctionEnableForReport
    {
        public override void SearchOperator(AbstractOperator o)
        {
            IVoucherTypeService service = ServiceFactory.getService<IVoucherTypeService>();
            // All five audit flags are queried up front, before any branch; each branch combines a
            // different subset of them.
            bool b1 = service.IsNeedAudit("PU02");
            bool b2 = service.IsNeedAudit("DI20");
            bool b3 = service.IsNeedAudit("ST1024");
            bool b4 = service.IsNeedAudit("ST1031");
            bool b5 = service.IsNeedAudit("ST1004");
            List<string> propertyNames = new List<string>();
            propertyNames.Add("DI_StockRequestExecuteRpt: backVoucherState");
            //开启分销管理
            if (MetaDataProcessor.GetProperty(string.Empty, "Distribution") == "1"
                && MetaDataProcessor.GetAccVisible(string.Empty, "Distribution"))
            {
                // Distribution is tested first, so when both Distribution and PS are on and
                // visible, this branch wins and all five flags count.
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(propertyNames, b1 || b2 || b3 || b4 || b5);
            }            
            //开启了专卖
            else if (MetaDataProcessor.GetProperty(string.Empty, "PS") == "1"
                && MetaDataProcessor.GetAccVisible(string.Empty, "PS"))
            {
                // Example: PS on, Distribution off, and only DI20 needs audit; b2 is ignored here,
                // so the condition is hidden.
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(propertyNames, b1 || b3 || b4 || b5);
            }
            else
            {
                // With neither module on, only b3, b4 and b5 decide.
                MetaDataProcessor.SetFindConditionVisibilityByFieldName(propertyNames, b3 || b4 || b5);
            }
        }

    }
}
