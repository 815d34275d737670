/*
 * Sends a voucher's terminate or cancel-terminate event to processor plugins chosen by class name.
 * By default each processor only logs its type name, the voucher name and the id.
 */
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Runtime;
using Ufida.T.EAP.Logging;

namespace Ufida.T.BAP.BusinessApplication.TerminalProcess
{
    /// <summary>单据中止后的处理（类名以 For + 单据名结尾）：中止状态由平台按单据元数据写，这里记日志</summary>
    public abstract class AbstractProcessor
    {
        public virtual void Process(string voucherName, object voucherId)
        {
            LogManager.GetLogger("TerminalProcess").Info(GetType().Name + " " + voucherName + " " + voucherId);
        }
    }

    /// <summary>取消中止后的处理</summary>
    public abstract class AbstractUnProcessor : AbstractProcessor
    {
    }

    /// <summary>中止（terminate）或取消中止一张单据：类名以 For + voucherName 结尾的处理 Process；返回处理的个数</summary>
    public static class TerminalProcessDispatcher
    {
        public static int Process(string voucherName, object voucherId, bool terminate)
        {
            // This parses as (p is AbstractUnProcessor) != terminate, so terminate = true picks
            // plain processors and false picks un-processors. Example: voucherName "SaleOrder"
            // matches a class named XForSaleOrder; the match is case-sensitive.
            var all = Plugins.Of<AbstractProcessor>().Where(p => p is AbstractUnProcessor != terminate && p.GetType().Name.EndsWith("For" + voucherName)).ToList();
            foreach (AbstractProcessor p in all) p.Process(voucherName, voucherId);
            return all.Count;
        }
    }
}
