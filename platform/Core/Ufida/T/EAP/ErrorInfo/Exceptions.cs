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

        /// <summary>The values shown in the code's text ({0}, {1} ...).</summary>
        public System.Collections.Generic.List<string> Variables { get; set; }

        /// <summary>The field the error is about (the page marks it).</summary>
        public string UserFieldName { get; set; }

        /// <summary>The icon the client shows with the message.</summary>
        public ErrorIcon ErrorIcon { get; set; }
    }

    /// <summary>A business rule refused the operation; the code names a resource text that the variables fill (not a PlatformException,
    /// nor are the permission, memory and mutex errors: 052's handler factory tests PlatformException before them).</summary>
    [Serializable]
    public class BusinessException : Exception
    {
        public BusinessException() { }

        /// <summary>The errors gathered in one check (each shown on its own line).</summary>
        public System.Collections.Generic.List<BusinessException> BusinessExceptions { get; set; }

        public BusinessException(string errorCode) : this(errorCode, new object[0]) { }

        public BusinessException(string errorCode, params object[] variables)
            : base(Text(errorCode, variables))
        {
            ErrorCode = errorCode;
            Variables = variables == null ? null : variables.Select(v => Convert.ToString(v)).ToList();
        }

        /// <summary>The message of the error code, filled with its variables.</summary>
        public string GetResourceValue() { return Message; }

        public string ErrorCode { get; set; }

        public string OperatingValue { get; set; }

        public string DetailMessage { get; set; }

        public System.Collections.Generic.List<string> Variables { get; set; }

        public string UserFieldName { get; set; }

        public ErrorIcon ErrorIcon { get; set; }

        private static string Text(string errorCode, object[] variables)
        {
            string text = ResourceHelper.GetResourceValue("ErrorInfo", errorCode);
            if (variables == null || variables.Length == 0) return text;
            return text.Contains("{0}") ? string.Format(text, variables) : text + ": " + string.Join(", ", variables.Select(v => Convert.ToString(v)));
        }
    }

    public enum ErrorIcon { Error, Warning, Information, Question }

    /// <summary>The session has no logged-in user, or it timed out (not a PlatformException: the pages' handlers tell the two apart).</summary>
    [Serializable]
    public class SessionException : Exception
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

    /// <summary>The record was changed by another user since it was read.</summary>
    [Serializable]
    public class IntercurrentException : PlatformException
    {
        public IntercurrentException(string message) : base(message) { }
    }

    /// <summary>The user lacks the right for the operation.</summary>
    [Serializable]
    public class PermissionException : Exception
    {
        public PermissionException(string message) : base(message) { }
    }

    /// <summary>The server's free memory is below the limit.</summary>
    [Serializable]
    public class MemoryCheckException : Exception
    {
        public MemoryCheckException(string message) : base(message) { }
    }

    /// <summary>A function is in use and excludes the one asked for.</summary>
    [Serializable]
    public class MutexException : Exception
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
        /// <summary>The message shown: its description.</summary>
        public static implicit operator string(MutexMsgInfo info) { return info == null ? null : info.Description; }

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
