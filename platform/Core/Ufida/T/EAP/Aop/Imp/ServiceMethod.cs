/*
 * An attribute giving a service method's transaction isolation level, ReadCommitted unless it is
 * set.
 */
using System.Transactions;

namespace Ufida.T.EAP.Aop.Imp
{
    /// <summary>服务方法的事务设置</summary>
    public class ServiceMethod : System.Attribute
    {
        public IsolationLevel IsolationLevel { get; set; } = IsolationLevel.ReadCommitted;
    }
}
