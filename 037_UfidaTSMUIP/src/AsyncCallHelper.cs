/*
 * Runs a callback on a pool thread while keeping the request's HttpContext available to it.
 * GetAsyncCallHelper captures HttpContext.Current when the helper is built. BeginInvoke queues Run
 * through a delegate. Run restores the captured context and invokes the caller's AsyncCallback.
 * When the work finishes, AsyncOperationCallback collects any exception, logs it together with its
 * inner exception, and raises the Error event.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Ufida.T.BAP.Base.Log;


namespace Ufida.T.SM.UIP
{
    /// <summary>
	/// 异步调用的帮助类
	/// </summary>
	public class AsyncCallHelper : IReadOnlySessionState
    {
        public delegate void AsyncCallErrorHandler(object sender, AsyncCallErrorArgs e);
        /// <summary>
        /// 异步操作异常事件
        /// </summary>
        public event AsyncCallErrorHandler Error;
        public class AsyncCallErrorArgs : EventArgs
        {
            private Exception _ex;
            public AsyncCallErrorArgs(Exception e)
            {
                _ex = e;
            }
            public Exception Error
            {
                get
                {
                    return _ex;
                }
            }

        }

        /// <summary>
        /// Reads HttpContext.Current at construction, so the helper must be built on the request
        /// thread; built elsewhere it captures null, and Run then sets the worker's context to
        /// null.
        /// </summary>
        private AsyncCallHelper(AsyncCallback asyncCallback)
            : this(HttpContext.Current, asyncCallback)
        {
        }

        private HttpContext httpContext;
        private AsyncCallback asyncCallback;
        private AsyncCallback tmphandle;

        private Ufida.T.EAP.Logging.ILog logger = LogManager.GetLogger();

        private AsyncCallHelper(HttpContext context, AsyncCallback asyncCallback)
        {
            this.httpContext = context;
            this.asyncCallback = asyncCallback;
            // Wrapping Run in an AsyncCallback delegate lets BeginInvoke queue it on the thread
            // pool with the delegate asynchronous pattern.
            tmphandle = new AsyncCallback(Run);
        }


        //异步操作入口
        public void BeginInvoke(IAsyncResult ar)
        {
            // ar is handed unchanged to the caller's callback; AsyncCall(handle) passes null.
            // Completion always goes to AsyncOperationCallback, whether Run returned or threw.
            tmphandle.BeginInvoke(ar, new AsyncCallback(AsyncOperationCallback), tmphandle);
        }


        private void Run(IAsyncResult ar)
        {
            // Pool threads do not carry HttpContext.Current, so the captured context is put back
            // before the callback runs; without this, callback code that reads the request or
            // session would see null.
            HttpContext.Current = httpContext;
            asyncCallback(ar);
        }

        /// <summary>
        /// 异步操作完成回调方法
        /// </summary>
        /// <param name="iResult"></param>
        private void AsyncOperationCallback(IAsyncResult iResult)
        {
            try
            {
                // EndInvoke rethrows whatever Run threw, so worker failures surface here rather
                // than being lost on the pool thread.
                tmphandle.EndInvoke(iResult);
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message, ex);
                if (ex.InnerException != null)
                {
                    logger.Error(ex.InnerException.Message, ex.InnerException);
                }
                // A handler can be attached only on a helper from GetAsyncCallHelper, before
                // BeginInvoke is called; AsyncCall starts the work at once, so its failures are
                // only logged.
                if (Error != null)
                {
                    AsyncCallErrorArgs a = new AsyncCallErrorArgs(ex);
                    this.Error(this, a);
                }
            }
        }

        public static void AsyncCall(System.AsyncCallback handle)
        {
            AsyncCall(handle, null);
        }

        public static void AsyncCall(System.AsyncCallback handle, IAsyncResult ar)
        {
            AsyncCallHelper helper = AsyncCallHelper.GetAsyncCallHelper(handle);
            helper.BeginInvoke(ar);
        }

        /// <summary>
        /// 获得异步操作的帮助类
        /// </summary>
        /// <param name="handle">需要进行异步调用的方法</param>
        /// <returns></returns>
        public static AsyncCallHelper GetAsyncCallHelper(System.AsyncCallback handle)
        {
            return new AsyncCallHelper(handle);
        }

    }
}
