/*
 * Middleware contracts invoked with a context object while an account option is read or set.
 */
using Ufida.T.SM.DTO;

namespace Ufida.T.BAP.Base.AccountOption
{
    /// <summary>选项页取一项选项时的中间件：填视图的 Tag、数据源、可用</summary>
    public interface IGetAccMiddleware
    {
        void Invork(GetAccMiddlewareContext ctx);
    }

    public interface IGetOrSetAccMiddleware<T>
    {
        void Invork(T ctx);
    }
}
