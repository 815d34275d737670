using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the request: the signed-in user and the account's login period.</summary>
    public class BusinessContext
    {
        public static BusinessContext Current { get { return new BusinessContext(); } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }

        public BusinessAccountInfo AccountInfo
        {
            get { return new BusinessAccountInfo { LoginPeriod = new PeriodDTO { CurrentYear = UserInfo.AccountantYear, CurrentPeriod = UserInfo.AccountantMonth } }; }
        }
    }

    public class BusinessAccountInfo
    {
        /// <summary>The period of the login date.</summary>
        public PeriodDTO LoginPeriod { get; set; }
    }
}
