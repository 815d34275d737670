/*
 * Defines login error codes and the exceptions for failed logins. LoginException carries an
 * optional LoginErrorType. LoginedException always sets it to Logined, while FirstLoginException
 * and the message-only constructor leave it at 0, which matches no named member.
 */
using System;

namespace Ufida.T.SM.Login.DTO
{
    /// <summary>
    /// 登录错误类型，资源键为"Login"+值
    /// </summary>
    public enum LoginErrorType
    {
        /// <summary>
        /// Codes start at 1001, so the default 0 is told apart from every real error.
        /// </summary>
        UserNotExist = 1001,
        PasswordError = 1002,
        Logined = 1003
    }

    /// <summary>
    /// 登录失败
    /// </summary>
    public class LoginException : Exception
    {
        public LoginException(string message)
            : base(message)
        {
        }

        public LoginException(LoginErrorType errorType, string message)
            : base(message)
        {
            this.ErrorType = errorType;
        }

        /// <summary>
        /// The setter lets a caller attach a code after building a message-only exception.
        /// </summary>
        public LoginErrorType ErrorType { get; set; }
    }

    /// <summary>
    /// 用户已在别处登录
    /// </summary>
    public class LoginedException : LoginException
    {
        public LoginedException(string message)
            : base(LoginErrorType.Logined, message)
        {
        }
    }

    /// <summary>
    /// 首次登录
    /// </summary>
    public class FirstLoginException : LoginException
    {
        public FirstLoginException(string message)
            : base(message)
        {
        }
    }
}
