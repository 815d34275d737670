using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    /// <summary>
    /// 要货申请明细表(StockRequestDetailRpt)
    /// </summary>
    public class StockRequestDetailRptREEnable : AbstractREFunctionEnableForReport
    {
    }
}
