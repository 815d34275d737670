/*
 * Shows or hides the sales and stock quantity and amount columns of the DI_RunShopAnalysisRpt
 * report according to an account option value.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Base.SM.Interface;

namespace Ufida.T.UA.DI.FunctionEnable.DIEnable.Report
{
    /// <summary>
    /// 门店巡检统计报表_DI
    /// </summary>
    public class RunShopAnalysisRptDIEnable : AbstractDIFunctionEnableForReport
    {
        public override void Operate(AccInformationDTO accountInfoDTO, DataStatus dataStatus)
        {
            // When the option cannot be set, the report metadata is left as it is.
            if (dataStatus == DataStatus.UnSetAble)
            {
                return;
            }
            else
            {
                // Each list entry names the report before the colon and its columns after it,
                // separated by semicolons; the columns become visible only when the value equals
                // StringDefine.String1.
                if (accountInfoDTO.Value == StringDefine.String1)
                {
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopAnalysisRpt:RunShopRecordDTO_saleQuantity;RunShopRecordDTO_stockQuantity;RunShopRecordDTO_stockAmount;RunShopRecordDTO_saleAmount" }, true);                    
                }
                else
                {
                    MetaDataProcessor.SetReportPropertyVisibility(new List<string>() { "DI_RunShopAnalysisRpt:RunShopRecordDTO_saleQuantity;RunShopRecordDTO_stockQuantity;RunShopRecordDTO_stockAmount;RunShopRecordDTO_saleAmount" }, false);
                }
            }
        }
    }
}
