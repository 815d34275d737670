using System;
using Ufida.T.EAP.Aop;
using Ufida.T.PW.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.WA.BP;

namespace Ufida.T.PW.BP
{
    /// <summary>计件工资选项: the module starts with its option's (PieceWage) enable period; none: as WAOption, the login year.</summary>
    public class PWOption : IPWOption
    {
        public DateTime GetSystemBeginDateTime()
        {
            PeriodDTO period = ServiceFactory.getService<IFunctionEnable>().GetAccountInfo("SM", "PieceWage").EnablePeriod;
            return period != null ? period.BeginDate : new WAOption().GetSystemBeginDateTime();
        }
    }
}
