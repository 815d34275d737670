/*
 * Keeps named locks in one process-wide dictionary that maps a resource name to a holder message,
 * and every operation locks that dictionary. IsLocked writes message only when the resource is
 * held and leaves it untouched otherwise. ReleaseLock on a name that is not held does nothing.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.Interface
{
    /// <summary>
    /// 粒度锁服务：按资源名加锁，锁内容记录持有者
    /// </summary>
    public interface IGranuleLockService
    {
        bool IsLocked(string sourceName, ref string message);
        void AddLock(string sourceName, string message);
        void ReleaseLock(string sourceName);
    }

    /// <summary>
    /// 粒度锁服务：本机内存中的锁表（一个节点运行）
    /// </summary>
    public class GranuleLockService : IGranuleLockService
    {
        private static readonly Dictionary<string, string> locks = new Dictionary<string, string>();

        public bool IsLocked(string sourceName, ref string message)
        {
            lock (locks)
            {
                string held;
                if (!locks.TryGetValue(sourceName, out held))
                {
                    return false;
                }
                message = held;
                return true;
            }
        }

        public void AddLock(string sourceName, string message)
        {
            lock (locks)
            {
                // Indexer assignment replaces the previous holder's message instead of throwing,
                // so the lock is not refused when the name is already held.
                locks[sourceName] = message;
            }
        }

        public void ReleaseLock(string sourceName)
        {
            lock (locks)
            {
                locks.Remove(sourceName);
            }
        }
    }
}
