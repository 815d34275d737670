/*
 * Delivers cache-clear messages inside one process. CacheSyncService.Publish hands the list
 * straight to CacheSyncSubscriber, which finds handler classes by reflection on first use and
 * calls each one's Process method. The found handlers stay in a static list, shared by all
 * callers, for the life of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.RedisTool.Interface;

namespace Ufida.T.EAP.RedisTool.Interface
{
    /// <summary>集群缓存同步：发布缓存清除消息</summary>
    public interface ICacheSyncService
    {
        void Publish(List<MsgBody> msgs);
    }
}

namespace Ufida.T.EAP.RedisTool
{
    /// <summary>发布消息。只有一个节点（分布式开关关闭），消息直接交给本进程的订阅者。</summary>
    public class CacheSyncService : ICacheSyncService
    {
        public void Publish(List<MsgBody> msgs)
        {
            CacheSyncSubscriber.OnMessage(msgs);
        }
    }

    /// <summary>
    /// 缓存同步订阅者：把收到的消息交给程序集中的消息处理类（有公有方法 Process(List&lt;MsgBody&gt;) 的类）
    /// </summary>
    public static class CacheSyncSubscriber
    {
        private static readonly ILog log = LogManager.GetLogger("CacheSyncSubscriber");
        private static List<MethodInfo> handlers;

        public static void OnMessage(List<MsgBody> msgs)
        {
            if (handlers == null)
            {
                // A handler is a concrete class with a public parameterless constructor and a
                // public instance method Process taking List<MsgBody>; the scan runs only while
                // handlers is still null.
                handlers = ServiceFactory.ProgramTypes()
                    .Where(t => t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                    .Select(t => t.GetMethod("Process", new[] { typeof(List<MsgBody>) }))
                    .Where(m => m != null && !m.IsStatic).ToList();
            }
            foreach (MethodInfo m in handlers)
            {
                try
                {
                    // A fresh instance is made for every handler on every message, so handlers
                    // carry no state from one call to the next.
                    m.Invoke(Activator.CreateInstance(m.DeclaringType), new object[] { msgs });
                }
                catch (Exception ex)
                {
                    // Invoke wraps a handler's exception in TargetInvocationException, so the
                    // inner exception is the one logged; one failing handler does not stop the
                    // rest.
                    log.Error(m.DeclaringType.FullName + ".Process", ex.InnerException ?? ex);
                }
            }
        }
    }
}
