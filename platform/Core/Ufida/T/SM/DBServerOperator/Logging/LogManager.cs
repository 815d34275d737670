/*
 * Routes the DB server agent's logging into the platform logger. GetLogger asks the platform's
 * LogManager for a logger that writes to DBServer.log under the given name, then hands it back
 * behind the agent's own three-level ILog, which forwards each call unchanged.
 */
namespace Ufida.T.SM.DBServerOperator.Logging
{
    public interface ILog
    {
        void Info(object message);
        void Warn(object message);
        void Error(object message);
    }

    /// <summary>The DB server agent's log: DBServer.log in the platform's log folder.</summary>
    public static class LogManager
    {
        public static ILog GetLogger(string name)
        {
            return new Log(Ufida.T.EAP.Logging.LogManager.GetLogger("DBServer.log", name));
        }

        private class Log : ILog
        {
            private readonly Ufida.T.EAP.Logging.ILog log;

            public Log(Ufida.T.EAP.Logging.ILog log) { this.log = log; }

            public void Info(object message) { log.Info(message); }
            public void Warn(object message) { log.Warn(message); }
            public void Error(object message) { log.Error(message); }
        }
    }
}
