/*
 * Marks database failures; PlatformException also stores the message as its ErrorCode.
 */
using System;

namespace Ufida.T.EAP.ErrorInfo
{
    /// <summary>数据库连接或执行出错</summary>
    [Serializable]
    public class DatabaseException : PlatformException
    {
        public DatabaseException(string message) : base(message) { }
    }
}
