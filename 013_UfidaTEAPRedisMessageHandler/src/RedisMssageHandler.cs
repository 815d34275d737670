/*
 * Clears cached data in response to a batch of cache-invalidation messages, using the shared
 * template table to turn each message into concrete cache names. Each message is matched to
 * template rows by table name, name and rule id, and each row's cachekey is filled with the
 * message's parameter values. The rule id then chooses whether to remove single records, whole
 * caches, non-ORM caches, everything, or caches by prefix. Each message runs in its own try/catch,
 * and the whole run is written as one log entry at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.RedisMessage.Handler;
using Ufida.T.EAP.VCache;

namespace Ufida.T.EAP.RedisMessage.Handler
{
    /// <summary>
    /// 用来处理redis消息后的自定义操作
    /// </summary>
    public class RedisMssageHandler
    {
        private static Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger("RedisMessageHandler");

        /// <summary>
        /// May be null while the template loader is still retrying; Process then clears nothing and
        /// only logs why.
        /// </summary>
        private static DataTable Templates
        {
            get
            {
                return MaintainRedisCacheTemplate.Templates;
            }
        }

        /// <summary>
        /// 定制缓存清除策略
        /// </summary>
        /// <param name="msgs"></param>
        public void Process(List<MsgBody> msgs)
        {
            StringBuilder sb = new StringBuilder();
            bool hasError = false;
            sb.AppendFormat("订阅缓存清除过程开始，时间:{0};", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")).AppendLine();
            if (Templates != null && msgs != null && msgs.Count > 0)
            {
                //---做出监控，每处理一个msg都进行异常捕获，如遇到异常，记入日志以便事后查找问题并跳过执行下一个消息
                foreach (var msg in msgs)
                {
                    try
                    {
                        string tablename = msg.MsgType;
                        // If TemplateParamValues is null, string.Join below throws, and the
                        // message is recorded as failed.
                        string[] paras = msg.TemplateParamValues;
                        int handleType = msg.RuleID;

                        sb.AppendFormat("msgid:{0}; ", msg.ID)
                            .AppendFormat("selectSql:tablename = '{0}' and name = '{1}' and ruleid = '{2}'; ", tablename, msg.Name, handleType)
                            .AppendFormat("cachekey模板参数:{0}; ", string.Join(",", paras));

                        //上述参数根据查询条件可以定位到指定的row
                        //循环用cachekey模板去替代参数，同时将已经替代的lis去重返回
                        var cacheKeys = Templates.Select(string.Format(
                            "tablename = '{0}' and name = '{1}' and ruleid = '{2}'",
                            tablename == null ? null : tablename.Replace("'", "''"),
                            msg.Name == null ? null : msg.Name.Replace("'", "''"),
                            handleType))
                            .Select(r =>
                            {
                                // Single quotes were doubled above because the values are embedded
                                // in a DataTable.Select filter string. Each matching row yields
                                // one key, since cachekey is a composite format string:
                                // "Inv_{0}_{1}" with parameters ["A","7"] becomes "Inv_A_7". A
                                // placeholder index beyond the parameter count throws a
                                // FormatException.
                                string template = r["cachekey"].ToString();
                                return string.Format(template, paras);
                            });

                        // cacheKeys is a lazy query, so the keys are reformatted on this Join, on
                        // Count and again in each case below. When no template row matches, the
                        // message is skipped before the switch and clears nothing.
                        sb.AppendLine("cacheKeys:" + string.Join(",", cacheKeys) + "; ");

                        //清除缓存
                        //1.如果cacheKeys为空，不清除
                        if (cacheKeys == null || cacheKeys.Count() < 1)
                            continue;
                        //2.如果不为空：
                        // 1）两种情况，如果对象的CacheName等于cachekey，则可以直接调用CacheManager.RemoveRegionCache清除
                        // 2）如果对象的CacheName不等于cachekey，则需要进一步判断CacheName是否以cachekey为前缀，如果是则需要逐个对其进行清除
                        // 3）如果RemoveRegionCache方法参数中为dsName前缀，则要考虑clearORM参数是否为false，进而对结果产生影响。（跨库ORM对象的问题）

                        switch (handleType)
                        {
                            // Rule 1 removes the records listed in msg.Keys from each named cache.
                            // It logs both the cache's current keys and the ones actually removed.
                            case 1:
                                foreach (var key in cacheKeys)
                                {
                                    sb.AppendFormat("清除缓存记录, 缓存名:{0}; 要移除的记录:[{1}]; ", key, string.Join(",", msg.Keys));
                                    if (CacheManager.HasCache(key))
                                    {
                                        ICache cache = CacheManager.getMemoryCache((key));
                                        sb.Append("缓存中的所有记录：[");
                                        foreach (var k in cache.Keys)
                                        {
                                            sb.Append(k).Append(",");
                                        }
                                        sb.Append("], 成功清除的记录：");
                                        foreach (var k in msg.Keys)//移除记录
                                        {
                                            object toRemove = null;
                                            var keyType = msg.KeyType;
                                            // For numeric key types the int form is tried first
                                            // and the long form second, so a record stored under
                                            // either type can match. For example, "5000000000"
                                            // fails int.TryParse and is looked up as a long. A
                                            // non-numeric value makes Convert.ToInt64 throw, which
                                            // fails the whole message.
                                            if (keyType == "int" || keyType == "long")
                                            {
                                                int intKey;
                                                if (int.TryParse(k.ToString(), out intKey) && cache.Contains(intKey))
                                                {
                                                    toRemove = intKey;
                                                }
                                                else
                                                {
                                                    long longKey = Convert.ToInt64(k.ToString());
                                                    if (cache.Contains(longKey))
                                                    {
                                                        toRemove = longKey;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                var strKey = k.ToString();
                                                if (cache.Contains(strKey))
                                                {
                                                    toRemove = strKey;
                                                }
                                            }
                                            // toRemove stays null when no form of the key is in
                                            // the cache, so missing records are skipped without a
                                            // log entry.
                                            if (toRemove != null)
                                            {
                                                sb.AppendFormat("{0},", toRemove);
                                                cache.Remove(toRemove);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        sb.Append("缓存不存在");
                                    }
                                }
                                break;

                            // Rule 2 drops each named cache as a whole.
                            case 2:
                                sb.AppendFormat("清除整个缓存; 缓存名列表:[{0}]; ", string.Join(",", cacheKeys));
                                CacheManager.RemoveCaches(cacheKeys.ToList());
                                break;

                            case 3:
                                sb.AppendFormat("清除ORM以外的缓存; dsNames:[{0}]; ", string.Join(",", cacheKeys));
                                foreach (var key in cacheKeys)
                                {
                                    CacheManager.ClearAllExceptORM((key));//该语句可以同时清除标准缓存和“UFTextMyCacheWillBeCleared_”开头的自定义缓存。
                                }
                                break;

                            // Rule 4 clears every cache once, however many template rows matched;
                            // the key values themselves are not used.
                            case 4:
                                sb.Append("清除所有缓存;");
                                if (cacheKeys != null && cacheKeys.Any())
                                {
                                    CacheManager.ClearAll();
                                }
                                break;

                            // Rule 5 treats each key as a prefix. A failure is noted with its
                            // stack trace and rethrown, so the remaining prefixes for this message
                            // are not processed and the outer catch marks the run as failed.
                            case 5:
                                sb.AppendFormat("清除以下前缀的缓存; 前缀列表:{0}", string.Join(",", cacheKeys.ToArray()));
                                foreach (var key in cacheKeys)
                                {
                                    try
                                    {
                                        CacheManager.RemoveRegionCache((key));
                                    }
                                    catch (Exception ex)
                                    {
                                        sb.Append("错误堆栈：" + ex.StackTrace).Append("错误堆栈：" + ex.Message);
                                        throw;
                                    }
                                }
                                break;
                        }
                        // This line is also reached for rule ids with no case; those messages are
                        // only logged and clear nothing.
                        sb.AppendLine();
                    }
                    catch (Exception ex)
                    {
                        // The exception is kept in the batch text, and the loop moves on to the
                        // next message.
                        hasError = true;
                        sb.Append("清除缓存遇到异常：").AppendLine(ex.Message);
                    }
                }
            }
            else
            {
                // The reason text is built from every condition that holds. For example, a null
                // msgs with a null table logs both texts, while an empty list logs only the count
                // text.
                var templatesNull = Templates == null ? "Templates为空;" : string.Empty;
                var msgsNull = msgs == null ? "传递的参数msgs为空;" : string.Empty;
                var msgNoEmpty = (msgs != null && msgs.Count == 0) ? "传递的msgs集合的个数为0;" : string.Empty;

                sb.AppendLine("订阅的缓存没有执行因为" + templatesNull + msgsNull + msgNoEmpty);
            }

            sb.AppendLine("清除过程结束");

            //--------------------搜集日志-------------------
            if (hasError)
            {
                // Any failed message raises the whole batch to Error level and appends the current
                // call stack; otherwise the report is still written, at Warn level.
                sb.AppendLine(new StackTrace().ToString());
                log.Error(sb.ToString());
            }
            else
            {
                log.Warn(sb.ToString());
            }
            //--------------------搜集日志-------------------
        }

    }
}
