using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base.PeriodSetting.Interface
{
    /// <summary>期间设置的校验：期间里有业务数据时 false</summary>
    public interface IPeriodValidator
    {
        bool Validate(PeriodDTO accountingPeriodDTO);
    }
}
