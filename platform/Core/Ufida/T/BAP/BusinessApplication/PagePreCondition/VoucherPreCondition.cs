using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Runtime;

namespace Ufida.T.BAP.BusinessApplication.PagePreCondition
{
    /// <summary>打开单据页前的检查：不满足时抛异常</summary>
    public abstract class VoucherPreCondition
    {
        public virtual void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
        }
    }

    /// <summary>打开报表页前的检查：不满足时抛异常</summary>
    public abstract class ReportPreCondition : VoucherPreCondition
    {
    }

    /// <summary>打开页面（菜单编码 code）前：每个页面前置检查 Validate（程序里的全部，按类名）</summary>
    public static class PreConditionDispatcher
    {
        public static void Validate(string url, string code, string[] functionCodes, params object[] pars)
        {
            foreach (VoucherPreCondition p in Plugins.Of<VoucherPreCondition>()) p.Validate(url, code, functionCodes, pars);
        }
    }
}
