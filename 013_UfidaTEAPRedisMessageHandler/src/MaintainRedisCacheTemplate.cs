/*
 * Loads the cache-template rows (name, cachekey, tablename, ruleid) and shares them as one static
 * table for the message handler. If the first load at type initialization fails, Init returns
 * null. The background task started by the single private instance then retries every two minutes
 * until a table is loaded. Static fields initialize in textual order, so the logger exists before
 * Init can log a failure, and the first load is tried before the retry task checks for null.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.RedisMessage.Handler
{
    /// <summary>
    /// 维护缓存模板数据表，作为单例类提供一份缓存模板表给客户端程序使用
    /// </summary>
    class MaintainRedisCacheTemplate
    {
        private static Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger("MaintainRedisCacheTemplate");

        /// <summary>
        /// Stays null until a load succeeds, so readers such as the handler must check for null.
        /// </summary>
        private static DataTable templates = Init();

        private static MaintainRedisCacheTemplate INSTANCE = new MaintainRedisCacheTemplate();

        public static DataTable Templates
        {
            get
            {
                return templates;
            }
        }

        private MaintainRedisCacheTemplate()//Task对异常的处理是在wait阶段触发异常，但变相的开启了异步执行的线程
        {
            //2016-2-23将while循环和异常捕获放到线程内部方法处理，这样靠此机制同时实现了异步执行和不断重试同时保证数据库的网络或配置临时故障可以恢复
            //== 所以，当出现问题时，会将未完成的task继续放入线程池执行，不断重试。不会造成未捕获异常
            //== 如果想在发生错误时提供给用户(外部调用程序)一个异常，则不应使用此种方式
            Task.Factory.StartNew(() =>
              {
                  // Breaks at once when the type-initialization load already succeeded. Otherwise
                  // each pass that leaves the table null waits 120000 ms (two minutes) before
                  // trying again, so the task ends only after a successful load.
                  while (true)//解决问题：（放到线程自身触发）第一次启动的时候数据库是否可用,因为init方法自身不会触发异常，所以看init方法调用，如果为空则循环（但要确认调用时长不影响启动速度）
                  {
                      try
                      {
                          if (templates == null)
                              templates = Init();
                          if (templates != null)
                              break;
                      }
                      catch (Exception ex)
                      {
                          log.Warn("Init()初始化:" + ex.Message);
                      }
                      Thread.Sleep(120000);//休眠2分钟
                  }
              }).ContinueWith(t =>
              {
                  //上级try catch只能捕获一次 无用 Task的异常由task处理
                  AggregateException ae=t.Exception;
                  // This continuation runs only for a faulted task because of OnlyOnFaulted, so
                  // t.Exception is set here.
                  if (ae.InnerException != null)
                  {
                      Exception innerException = ae.InnerException;
                      log.Warn("MaintainRedisCacheTemplate()调用中未处理的异常： message=" + innerException.Message, innerException);
                  }
              }, TaskContinuationOptions.OnlyOnFaulted);/*如果方法执行期间产生异常，会捕获异常进行处理*/
        }

        private static DataTable Init()
        {
            try
            {
                DataTable dt;
                // Templates are read from the central CALVERIXCenter database, not from a tenant
                // database.
                DBSession sqlCtrlSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                var sql = string.Format(
                       "select name,cachekey,tablename,ruleid from EAP_CacheTemplate");
                try
                {
                    dt = sqlCtrlSession.findDataTable(sql);
                }
                finally
                {
                    //强制释放当前会话
                    if (sqlCtrlSession != null)
                    {
                        // This line also runs when findDataTable throws, so the session is
                        // closed on that path too.
                        sqlCtrlSession.close();
                    }
                }
                return dt;
            }
            catch (Exception ex)
            {
                log.Error("加载EAP_CacheTemplate失败！" + ex.Message);
            }

            // Any failure, whether opening the session or running the query, is logged and turned
            // into null, which is the signal the retry loop waits on.
            return null;
        }
    }
}
