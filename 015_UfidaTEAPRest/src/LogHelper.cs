/*
 * Turns an exception into text with the default rest serializer and logs it as an error through
 * the logger named REST. Both exception overloads end in the string overload.
 */
using System;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// Rest日志帮助类
    /// </summary>
    internal class LogHelper
    {
        private static ILog _logger = LogManager.GetLogger("REST");

        /// <summary>
        /// Overloads are resolved at compile time, so this one is picked only when the argument's
        /// static type is RestException. A RestException held as Exception takes the general
        /// overload, and Code and Data are then not logged.
        /// </summary>
        public static void Error(RestException ex)
        {
            var content = new
            {
                Code = ex.Code,
                Message = ex.Message,
                Detail = ex.Data,
                exDetail = ex.StackTrace
            };
            string message = RestSerializerFactory.GetDefaultRestSerializer().Serialize(content);
            Error(message);
        }

        public static void Error(Exception ex)
        {
            var content = new
            {
                Message = ex.Message,
                StackTrace = ex.StackTrace
            };
            string message = RestSerializerFactory.GetDefaultRestSerializer().Serialize(content);
            Error(message);
        }

        public static void Error(string message)
        {
            _logger.Error(message);
        }
    }
}
