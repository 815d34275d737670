/*
 * A thread-safe first-in, first-out queue of byte arrays: every method locks the same queue
 * object, so producers calling Put and consumers polling Get can run on different threads.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.NetJoin.BE
{
    /// <summary>
    /// 存储数据队列
    /// </summary>
    public class DataPiple
    {
        /// <summary>
        /// 队列数据
        /// </summary>
        private Queue<byte[]> dataPiple = new Queue<byte[]>(1000);
        /// <summary>
        /// 向dataPiple添加数据
        /// </summary>
        public void Put(byte[] data)
        {
            lock (dataPiple)
            {
                // Empty arrays are dropped rather than queued; a null array throws here, inside
                // the lock.
                if (data.Length != 0)
                {
                    dataPiple.Enqueue(data);
                }
            }
        }
        /// <summary>
        /// 从dataPiple获取数据
        /// </summary>
        public byte[] Get()
        {
            lock (dataPiple)
            {
                // Never blocks: an empty queue yields null, so callers poll and must check the
                // result for null.
                if (dataPiple.Count > 0)
                {
                    return dataPiple.Dequeue();
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// 返回dataPiple的大小
        /// </summary>
        public int count()
        {
            lock (dataPiple)
            {
                return dataPiple.Count;
            }
        }
        /// <summary>
        /// 清空dataPiple
        /// </summary>
        public void DisPose()
        {
            lock (dataPiple)
            {
                // Only empties the queue; the instance stays usable afterwards.
                dataPiple.Clear();
            }
        }
    }
}
