namespace Ufida.T.BAP.Base.Log
{
    /// <summary>The BAP log: the platform's log (Ufida.T.EAP.Logging).</summary>
    public static class LogManager
    {
        public static Ufida.T.EAP.Logging.ILog GetLogger() { return Ufida.T.EAP.Logging.LogManager.GetLogger(); }
    }
}
