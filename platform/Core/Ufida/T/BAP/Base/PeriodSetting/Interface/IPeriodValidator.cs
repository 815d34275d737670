/*
 * Validator contract for accounting periods, plus a dispatcher that asks each plugin in turn.
 */
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base.PeriodSetting.Interface
{
    /// <summary>期间设置的校验：期间里有业务数据时 false</summary>
    public interface IPeriodValidator
    {
        bool Validate(PeriodDTO accountingPeriodDTO);
    }

    /// <summary>期间设置：每个期间校验都通过时为 true</summary>
    public static class PeriodValidatorDispatcher
    {
        public static bool Validate(PeriodDTO accountingPeriodDTO)
        {
            // Stops at the first false, so later validators are not called; with no plugins the
            // result is true.
            foreach (IPeriodValidator v in Ufida.T.BAP.BusinessApplication.Runtime.Plugins.Of<IPeriodValidator>())
                if (!v.Validate(accountingPeriodDTO)) return false;
            return true;
        }
    }
}
