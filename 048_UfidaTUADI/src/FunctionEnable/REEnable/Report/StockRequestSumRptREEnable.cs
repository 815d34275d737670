using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    /// <summary>
    /// 要货申请汇总表(StockRequestSumRpt)
    /// </summary>
    public class StockRequestSumRptREEnable : AbstractREFunctionEnableForReport
    {
    }
}
