/*
 * Authenticates REST calls by sending each request to one of four paths: issue a token, log out,
 * log in again, or authorize a normal call through an ILogin service. Invoke stores the
 * RestContext in a thread-static field, and the other methods read user, account, client type and
 * token from that context, so Invoke must run first on the same thread. The login-related paths
 * copy the caller's token into two CallContext slots for later code on the call.
 * RestAuthorizationFactory hands out one shared instance, so the context is kept per thread, not
 * per object.
 */
using System;
using System.Text;
using Ufida.T.EAP.Aop;

namespace Ufida.T.EAP.Rest
{
    using System;
    using System.Runtime.Remoting.Messaging;
    using System.Web;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.EAP.Rest;
    using Ufida.T.SM.Login.DTO;
    using Ufida.T.SM.Login.Interface;
    using Ufida.T.SM.Login.UIP;

    public class BaseRestAuthorization : IRestAuthorization
    {
        /// <summary>
        /// The field is static and thread-static, so the single shared instance sees a separate
        /// context on each thread. A reused thread keeps the previous request's value until Invoke
        /// overwrites it.
        /// </summary>
        [ThreadStatic]
        private static RestContext _context;

        public RestContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        private ILogin _loginSrv;

        public BaseRestAuthorization()
        {
            this._loginSrv = ServiceFactory.getService<ILogin>();
        }

        /// <summary>
        /// The four checks run in this order: token request, logout, relogin, then plain
        /// authorization. For version "v1" (an exact, case-sensitive match) only token and relogin
        /// results are wrapped in Tuple&lt;bool,string&gt;, and every other path returns its
        /// method's bare value.
        /// </summary>
        public object Invoke(RestContext context)
        {
            this.Context = context;

            // 如果是V1
            if (Context.Version == "v1")
            {
                // GetToken 
                if (this.Context.CurrentCallInfo.IsGetToken)
                {
                    // 获得当前调用信息

                    string userName = this.Context.CurrentCallInfo.Arguments["UserName"];
                    string password = this.Context.CurrentCallInfo.Arguments["Password"];
                    string accountNumber = this.Context.CurrentCallInfo.Arguments["AccountNumber"];
                    string strLoginDate = this.Context.CurrentCallInfo.Arguments["LoginDate"];

                    // Each raw argument is deserialized as a string into AuthorizationInfo before
                    // GetToken reads it. The non-v1 branch does no such copying, so
                    // AuthorizationInfo must already be filled there.
                    this.Context.AuthorizationInfo.User = RestSerializer.DeSerialize(userName, typeof(string)) as string;
                    this.Context.AuthorizationInfo.Password = RestSerializer.DeSerialize(password, typeof(string)) as string;
                    this.Context.AuthorizationInfo.Account = RestSerializer.DeSerialize(accountNumber, typeof(string)) as string;
                    this.Context.AuthorizationInfo.LoginDate = RestSerializer.DeSerialize(strLoginDate, typeof(string)) as string;

                    
                    var token = this.GetToken();
                    return new System.Tuple<bool, string>(true, token);
                }

                // Logout
                if (this.Context.CurrentCallInfo.IsLogout)
                {
                    return this.Unauthorization();
                }

                //ReLogin
                if (this.Context.CurrentCallInfo.IsRelogin)
                {
                    // Pairs the relogin result with the caller's existing token, not a new one.
                    return new System.Tuple<bool, string>(ReAuthorization(), Context.AuthorizationInfo.AuthorizationContent);
                }

                return this.Authorization();
            }
            else
            {
                if (this.Context.CurrentCallInfo.IsGetToken)
                {
                    return this.GetToken();
                }

                if (this.Context.CurrentCallInfo.IsLogout)
                {
                    return this.Unauthorization();
                }

                if (this.Context.CurrentCallInfo.IsRelogin)
                {
                    return this.ReAuthorization();
                }

                return this.Authorization();
            }
        }

        /// <summary>
        /// Builds a token and asks the login service whether this user, account, client type and
        /// token are already logged in. A simulated login runs only when they are not, and the same
        /// token is returned either way. Local session calls are rejected, as in the other three
        /// public methods.
        /// </summary>
        public virtual string GetToken()
        {
            if (this.Context.BaseInfo.IsLocalSessionCall)
            {
                throw new NotSupportedException();
            }

            var token = this.CreateToken();
            var isLogined = this._loginSrv.IsLogined(this.Context.AuthorizationInfo.User, this.Context.AuthorizationInfo.Password, this.Context.AuthorizationInfo.Account, this.Context.AuthorizationInfo.ClientType, token);
            if (!isLogined)
            {
                this.SimulationLogin(token);
            }
            return token;
        }

        /// <summary>
        /// 重新登录
        /// </summary>
        /// <returns></returns>
        public virtual bool ReAuthorization()
        {
            if (this.Context.BaseInfo.IsLocalSessionCall)
            {
                throw new NotSupportedException();
            }
            // Both keys get the same token, so later code on this call can find the session under
            // either name.
            CallContext.SetData("c_u_i_d", this.Context.AuthorizationInfo.AuthorizationContent);
            CallContext.SetData("SimiloginCuid", this.Context.AuthorizationInfo.AuthorizationContent);
            this._loginSrv.ReLogin(this.Context.AuthorizationInfo.Account,
                  this.Context.AuthorizationInfo.User,
                  this.Context.AuthorizationInfo.AuthorizationContent);
            return true;
        }

        public virtual bool Authorization()
        {
            if (this.Context.BaseInfo.IsLocalSessionCall)
            {
                throw new NotSupportedException();
            }
            // The password is passed empty, so the check rests on the token plus user, account and
            // client type. A miss throws EXSM0003 before any CallContext data is set.
            var isLogined = this._loginSrv.IsLogined(this.Context.AuthorizationInfo.User, "", this.Context.AuthorizationInfo.Account, this.Context.AuthorizationInfo.ClientType, this.Context.AuthorizationInfo.AuthorizationContent);
            if (!isLogined)
            {
                throw new ResxRestException("EXSM0003", "Rest");
            }
            CallContext.SetData("c_u_i_d", this.Context.AuthorizationInfo.AuthorizationContent);
            CallContext.SetData("SimiloginCuid", this.Context.AuthorizationInfo.AuthorizationContent);

            return true;
        }

        public virtual bool Unauthorization()
        {
            if (this.Context.BaseInfo.IsLocalSessionCall)
            {
                throw new NotSupportedException();
            }

            CallContext.SetData("c_u_i_d", this.Context.AuthorizationInfo.AuthorizationContent);
            CallContext.SetData("SimiloginCuid", this.Context.AuthorizationInfo.AuthorizationContent);

            var loginMgr = new LoginManager();
            loginMgr.UnRegister(this.Context.AuthorizationInfo.AuthorizationContent, this.Context.AuthorizationInfo.ClientType);
            return true;
        }

        /// <summary>
        /// Joins session id, user, account, client type, caller IP and login date with colons, then
        /// Base64-encodes the UTF-8 bytes. Colons inside the IP become '#', so an IPv6 "::1"
        /// appears as "##1" and adds no fields. The date is LoginDate when given, otherwise today,
        /// written as a culture-dependent short date string.
        /// </summary>
        private string CreateToken()
        {
            var str = string.Format("{0}:{1}:{2}:{3}:{4}:{5}",
                                    this.Context.HttpContext.Session.SessionID, this.Context.AuthorizationInfo.User,
                                    this.Context.AuthorizationInfo.Account, this.Context.AuthorizationInfo.ClientType,
                                    this.Context.BaseInfo.FromIP.Replace(":", "#"),
                                    string.IsNullOrEmpty(this.Context.AuthorizationInfo.LoginDate) ? DateTime.Now.ToShortDateString() : DateTime.Parse(this.Context.AuthorizationInfo.LoginDate).ToShortDateString());
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
        }

        /// <summary>
        /// Turns login-service exceptions into REST exceptions. Catch clauses are tried top to
        /// bottom, so the specific handlers must stay above LoginException. FirstLoginException is
        /// swallowed, so GetToken still returns the token.
        /// </summary>
        private void SimulationLogin(string token)
        {
            try
            {
                this._loginSrv.SimulationLoginByAccNum(this.Context.AuthorizationInfo.User, this.Context.AuthorizationInfo.Password, this.Context.AuthorizationInfo.Account, this.Context.AuthorizationInfo.ClientType, token,
                                                      string.IsNullOrEmpty(this.Context.AuthorizationInfo.LoginDate) ? DateTime.Now : DateTime.Parse(this.Context.AuthorizationInfo.LoginDate));
            }
            catch (MutexException ex)
            {
                // The resource text is filled with the conflicting user name, site and function
                // name taken from the mutex message.
                var message = string.Format(ResourceHelper.GetResourceValue("Login", "Login1040"), ex.MutexMsg.UserName, ex.MutexMsg.Site, ex.MutexMsg.FunctionName);
                throw new RestException("Login1040", message, ex);
            }
            catch (FirstLoginException)
            {
            }
            catch (LoginedException ex)
            {
                // The error key is "Login" plus the numeric ErrorType, so ErrorType 3 gives
                // "Login3". The generated token goes into Data under "token".
                throw new ResxRestException("EXSM0004", "Login" + (int)ex.ErrorType, "Login", ex)
                {
                    Data ={
                        {"token",token}
                    }
                };
            }
            catch (LoginException ex)
            {
                var exception = new ResxRestException("Login" + (int)ex.ErrorType, "Login" + (int)ex.ErrorType, "Login", ex);
                throw exception;
            }

        }

    }

    /// <summary>
    /// Caches one BaseRestAuthorization for all callers. A call reaching the lock creates the
    /// instance, and calls after the field is set return it from the null check.
    /// </summary>
    public class RestAuthorizationFactory
    {
        private static IRestAuthorization _defaultRestAuthoriztion;
        private static object _obj = new object();

        public static IRestAuthorization GetDefaultRestAuthorization()
        {
            if (_defaultRestAuthoriztion != null) return _defaultRestAuthoriztion;
            lock (_obj)
            {
                _defaultRestAuthoriztion = new BaseRestAuthorization();
                return _defaultRestAuthoriztion;
            }
        }

    }
}
