/*
 * Report context with no members beyond ContextBase's account data and items.
 */
namespace Ufida.T.UIP.Base.Context
{
    public class ReportContext : ContextBase
    {
    }
}
