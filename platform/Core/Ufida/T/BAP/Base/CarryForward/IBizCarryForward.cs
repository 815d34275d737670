/*
 * Contracts for year-end carry forward, plus the dispatcher that drives them. Run puts the source,
 * target and carrying period into the user session, validates every IBizCarryForward plugin before
 * any of them changes data, then sets state and carries forward for each one in turn. It collects
 * each plugin's out state and finally calls those plugins that also implement
 * IRegulateAfterCarryForward.
 */
using Ufida.T.EAP.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base.CarryForward
{
    /// <summary>结转新年度的业务处理：Validate 通过后 SetCarryForwardState，再 CarryForward 到目标账套</summary>
    public interface IBizCarryForward
    {
        bool Validate(DBInfo accoutDBInfo, PeriodDTO periodDTO);
        void SetCarryForwardState(DBInfo accoutDBInfo, PeriodDTO periodDTO);
        void CarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO, out string state);
    }

    /// <summary>一种单据的结转</summary>
    public interface IVoucherCarryForward
    {
        void SetState();
        void CarryForward();
    }

    /// <summary>结转之后的调整</summary>
    public interface IRegulateAfterCarryForward
    {
        void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO);
    }
}

namespace Ufida.T.BAP.Base.CarryForward
{
    using System.Linq;
    using Ufida.T.BAP.BusinessApplication.Runtime;
    using Ufida.T.EAP.Aop.Session;

    /// <summary>结转新年度：每个业务结转 Validate（不通过即停），SetCarryForwardState，CarryForward，再做结转后的调整；返回各业务的状态</summary>
    public static class CarryForwardDispatcher
    {
        public static System.Collections.Generic.List<string> Run(DBInfo src, PeriodDTO carryingPeriod, DBInfo target, PeriodDTO comingPeriod)
        {
            UserSession session = SessionManager.getSession();
            // These keys are set before any plugin runs, so code that reads them during Validate
            // or CarryForward sees this run's accounts and period; the coming period is not
            // stored.
            session["CarryForward_SrcAccountDBInfo"] = src; session["CarryForward_TargerAccountDBInfo"] = target; session["CarryForward_CarryingPeriodDTO"] = carryingPeriod;
            var all = Plugins.Of<IBizCarryForward>();
            // The first failing plugin stops the run, and its class name becomes the message;
            // because this pass finishes before any CarryForward, a rejection leaves no plugin's
            // carry forward done.
            foreach (IBizCarryForward p in all)
                if (!p.Validate(src, carryingPeriod)) throw new Ufida.T.EAP.ErrorInfo.BusinessException(p.GetType().Name);
            var states = new System.Collections.Generic.List<string>();
            foreach (IBizCarryForward p in all)
            {
                string state;
                p.SetCarryForwardState(src, carryingPeriod);
                p.CarryForward(src, carryingPeriod, target, comingPeriod, out state);
                // The result has one entry per plugin, in plugin order.
                states.Add(state);
            }
            // Only plugins from the same list that also implement IRegulateAfterCarryForward run
            // here, after every carry forward has finished.
            foreach (IRegulateAfterCarryForward p in all.OfType<IRegulateAfterCarryForward>()) p.RegulateAfterCarryForward(src, carryingPeriod, target, comingPeriod);
            return states;
        }
    }
}
