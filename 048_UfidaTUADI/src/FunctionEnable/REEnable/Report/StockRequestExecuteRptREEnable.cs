using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.DI.FunctionEnable.REEnable.Report
{
    /// <summary>
    /// 要货申请执行情况表(StockRequestExecuteRpt)
    /// </summary>
    public class StockRequestExecuteRptREEnable : AbstractREFunctionEnableForReport
    {
    }
}
