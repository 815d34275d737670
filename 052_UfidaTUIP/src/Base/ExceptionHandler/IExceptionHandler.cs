/*
 * Contract for error handlers: Handle renders the error into a container object, and GetMessage
 * returns its plain text.
 */
using System.Web.UI;

namespace Ufida.T.UIP.Base.ExceptionHandler
{
    public interface IExceptionHandler
    {
        void Handle(object container);
        string GetMessage();
    }
}
