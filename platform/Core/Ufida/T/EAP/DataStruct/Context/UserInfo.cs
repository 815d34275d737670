/*
 * Describes a user and the account data source they work in, as a DTO that also serves as an IUser
 * and as a web request's principal. The full constructors mark the user signed in and fill paired
 * fields with the same values. The parameterless one leaves IsLogin false, and TPContext hands
 * that out for web sessions that nobody has signed in to. DBSessionFactory opens sessions on
 * DataSource and falls back to the system data source when it is empty.
 */
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    /// <summary>The logged-in user and the account (data source) the user works in.</summary>
    [Serializable]
    public partial class UserInfo : Ufida.T.EAP.Domains.DTO, IUser, System.Security.Principal.IPrincipal
    {
        public string ID { get; set; }
        public string DuduPhone { get; set; }
        public UserInfo() { }

        /// <summary>
        /// Fills each pair from one argument: UserName and Name, AccountNum and Account, and year
        /// and period into both the accountant fields and the enabling fields. It then sets IsLogin
        /// true.
        /// </summary>
        public UserInfo(string userName, string password, string dataSource, DateTime loginDate, string accountNum, int year, int period)
        {
            UserName = Name = userName;
            Password = password;
            DataSource = dataSource;
            LoginDate = loginDate;
            AccountNum = Account = accountNum;
            AccountantYear = AccEnableYear = year;
            AccountantMonth = AccEnablePeriod = period;
            IsLogin = true;
        }

        /// <summary>
        /// Same as the seven-argument constructor, then records the card number.
        /// </summary>
        public UserInfo(string userName, string password, string dataSource, DateTime loginDate, string accountNum, int year, int period, string cardNo)
            : this(userName, password, dataSource, loginDate, accountNum, year, period)
        {
            CardNo = cardNo;
        }

        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public string PersonName { get; set; }
        /// <summary>
        /// TPContext.SetUser copies this into the session under "dsName"; an empty value makes
        /// getDBSession use the system data source.
        /// </summary>
        public string DataSource { get; set; }
        public string AccountNum { get; set; }
        public string Account { get; set; }
        public string AccountID { get; set; }
        public string AccountTrueID { get; set; }
        public string SessionID { get; set; }
        public string CardNo { get; set; }
        public string CDKey { get; set; }
        public string ClientType { get; set; }
        public string TenantId { get; set; }
        public string CloudUserId { get; set; }
        public string Mobile { get; set; }
        public string WebClientIP { get; set; }
        public string MachineName { get; set; }
        /// <summary>
        /// The full constructors set this true; an instance made with the parameterless constructor
        /// reads false.
        /// </summary>
        public bool IsLogin { get; set; }
        public bool IsAdmin { get; set; }
        public bool IsAccountAdmin { get; set; }
        public DateTime LoginDate { get; set; }
        public int AccountantYear { get; set; }
        public int AccountantMonth { get; set; }
        public int AccEnableYear { get; set; }
        public int AccEnablePeriod { get; set; }
        public VersionTypeEnum VersionType { get; set; }
        public object PersonId { get; set; }
        public int AccountType { get; set; }
        public bool IsPeriodOver { get; set; }
        public bool IsPeriodOverAccount { get; set; }
        public MarketOrg CurrentMarketOrg { get; set; }

        // A signed-in web request's principal (HttpContext.User, web/Global.asax); explicit, so the user serialises as before.
        System.Security.Principal.IIdentity System.Security.Principal.IPrincipal.Identity { get { return new System.Security.Principal.GenericIdentity(UserName ?? ""); } }

        /// <summary>
        /// Always false, so no role check passes for this principal.
        /// </summary>
        bool System.Security.Principal.IPrincipal.IsInRole(string role) { return false; }
    }
}
