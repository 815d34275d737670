using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    /// <summary>
    /// 要货批发销售分析表(StockSalesAnalysisRpt)
    /// </summary>
    public class StockSalesAnalysisRptREEnable : AbstractREFunctionEnableForReport
    {
    }
}
