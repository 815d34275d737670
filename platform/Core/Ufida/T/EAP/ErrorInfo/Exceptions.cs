using System;
using System.Linq;

namespace Ufida.T.EAP.ErrorInfo
{
    /// <summary>The platform's error: a code (a resource key) or a message, with the values shown in it.</summary>
    [Serializable]
    public class PlatformException : Exception
    {
        public PlatformException() { }

        public PlatformException(string message) : base(message) { ErrorCode = message; }

        public PlatformException(string message, Exception inner) : base(message, inner) { ErrorCode = message; }

        public PlatformException(string message, string errorCode, Exception inner) : base(message, inner) { ErrorCode = errorCode; }

        public string ErrorCode { get; set; }

        public string OperatingValue { get; set; }

        public string DetailMessage { get; set; }
    }

    /// <summary>A business rule refused the operation; the code names a resource text that the variables fill.</summary>
    [Serializable]
    public class BusinessException : PlatformException
    {
        public BusinessException() { }

        /// <summary>The icon the client shows with the message.</summary>
        public ErrorIcon ErrorIcon { get; set; }

        public BusinessException(string errorCode) : this(errorCode, new object[0]) { }

        public BusinessException(string errorCode, params object[] variables)
            : base(Text(errorCode, variables), errorCode, null)
        {
            Variables = variables == null ? null : variables.Select(v => Convert.ToString(v)).ToList();
        }

        public System.Collections.Generic.List<string> Variables { get; set; }

        /// <summary>The message of the error code, filled with its variables.</summary>
        public string GetResourceValue() { return Message; }

        private static string Text(string errorCode, object[] variables)
        {
            string text = ResourceHelper.GetResourceValue("ErrorInfo", errorCode);
            if (variables == null || variables.Length == 0) return text;
            return text.Contains("{0}") ? string.Format(text, variables) : text + ": " + string.Join(", ", variables.Select(v => Convert.ToString(v)));
        }
    }

    public enum ErrorIcon { Error, Warning, Information, Question }

    /// <summary>The session has no logged-in user, or it timed out.</summary>
    [Serializable]
    public class SessionException : PlatformException
    {
        public SessionException() : base("会话超时，请重新登录") { }

        public SessionException(string message) : base(message) { }
    }

    [Serializable]
    public class ServiceException : PlatformException
    {
        public ServiceException(string message) : base(message) { }

        public ServiceException(string message, Exception inner) : base(message, inner) { }
    }

    /// <summary>A function is in use and excludes the one asked for.</summary>
    [Serializable]
    public class MutexException : PlatformException
    {
        public MutexException(MutexMsgInfo info) : base(info == null ? "Mutex" : info.Description)
        {
            MutexMessage = info;
        }

        public MutexMsgInfo MutexMessage { get; set; }

        public MutexMsgInfo MutexMsg { get { return MutexMessage; } }
    }

    /// <summary>Who holds the function that excludes the one asked for.</summary>
    [Serializable]
    public class MutexMsgInfo
    {
        public int MutexType { get; set; }
        public string FunctionTag { get; set; }
        public string FunctionName { get; set; }
        public string RegFunctionTag { get; set; }
        public string RegFunctionName { get; set; }
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string Site { get; set; }
        public string ClientType { get; set; }
        public string Description { get; set; }
    }
}
