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

    /// <summary>结转之后的调整</summary>
    public interface IRegulateAfterCarryForward
    {
        void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO);
    }
}
