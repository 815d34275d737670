<<<<<<< HEAD
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the request: the signed-in user and the account's login period.</summary>
    public class BusinessContext
    {
        public static BusinessContext Current
        {
            get { return new BusinessContext { UserInfo = TPContext.Current.User }; }
        }

        public UserInfo UserInfo { get; private set; }

        public BusinessAccountInfo AccountInfo
        {
            get { return new BusinessAccountInfo { LoginPeriod = new PeriodDTO { CurrentYear = UserInfo.AccountantYear, CurrentPeriod = UserInfo.AccountantMonth } }; }
        }
    }

    public class BusinessAccountInfo
    {
        /// <summary>The period of the login date.</summary>
        public PeriodDTO LoginPeriod { get; set; }
=======
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.BAP.Base
{
    /// <summary>The business context of the call: the current user.</summary>
    public class BusinessContext
    {
        public static BusinessContext Current { get { return new BusinessContext(); } }

        public UserInfo UserInfo { get { return TPContext.Current.User; } }

        /// <summary>The account's settings the BPs read: the quantity precision (option UA QuantityPrecision).</summary>
        public AccountStruct AccountInfo
        {
            get
            {
                int precision;
                int.TryParse(ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("UA", "QuantityPrecision").Value, out precision);
                return new AccountStruct { QuantityPrecision = precision };
            }
        }
>>>>>>> main
    }
}
