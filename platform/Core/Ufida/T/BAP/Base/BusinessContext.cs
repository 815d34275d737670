using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the call: the current user and the account's settings.</summary>
    public class BusinessContext
    {
        public static BusinessContext Current { get { return new BusinessContext(); } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }

        /// <summary>The account's settings the BPs read: the quantity precision (option UA QuantityPrecision) and the login period.</summary>
        public AccountStruct AccountInfo
        {
            get
            {
                int precision;
                int.TryParse(ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "QuantityPrecision").Value, out precision);
                return new AccountStruct
                {
                    QuantityPrecision = precision,
                    LoginPeriod = new PeriodDTO { CurrentYear = UserInfo.AccountantYear, CurrentPeriod = UserInfo.AccountantMonth }
                };
            }
        }
    }
}
