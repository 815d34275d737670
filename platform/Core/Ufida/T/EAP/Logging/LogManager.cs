/*
 * Appends formatted log lines to files under the LogFolder setting. Each GetLogger call returns a
 * new FileLog that holds only a file name and a logger name. Every level method funnels into the
 * static Write, so all loggers share one lock that serialises appends, whichever file they target.
 */
using System;
using System.IO;

namespace Ufida.T.EAP.Logging
{
    public interface ILog
    {
        void Debug(object message, object detail = null);
        void Info(object message, object detail = null);
        void Warn(object message, object detail = null);
        void Error(object message, object detail = null);
        void Fatal(object message, object detail = null);
    }

    /// <summary>Writes the log to files in the folder the LogFolder setting names (TPlus.log, or the file a logger names).</summary>
    public static class LogManager
    {
        private static readonly object Sync = new object();

        public static ILog GetLogger() { return new FileLog("TPlus.log", ""); }

        public static ILog GetLogger(string name) { return new FileLog("TPlus.log", name); }

        public static ILog GetLogger(Type type) { return new FileLog("TPlus.log", type.FullName); }

        public static ILog GetLogger(string fileName, string name) { return new FileLog(fileName, name); }

        public static void AddLog(string message) { Write("TPlus.log", "", "INFO", message, null); }

        internal static void Write(string file, string name, string level, object message, object detail)
        {
            // A line is the local time to milliseconds, the level, the bracketed name and the
            // message; the detail follows after a space only when it is non-null.
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1} [{2}] {3}{4}{5}", DateTime.Now, level, name, message,
                detail == null ? "" : " ", detail);
            try
            {
                // The folder is created inside the lock on every write, so a folder deleted
                // between writes is recreated by the next line.
                lock (Sync)
                {
                    string folder = Ufida.T.Platform.Settings.LogFolder;
                    Directory.CreateDirectory(folder);
                    // Only IO and access failures are swallowed, which drops that one line; other
                    // exception types reach the caller.
                    File.AppendAllText(Path.Combine(folder, file), line + Environment.NewLine);
                }
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        /// <summary>
        /// Holds no open file handle; each call goes back through Write, which opens and appends to
        /// the file.
        /// </summary>
        private class FileLog : ILog
        {
            private readonly string file;
            private readonly string name;

            public FileLog(string file, string name) { this.file = file; this.name = name; }

            public void Debug(object message, object detail = null) { Write(file, name, "DEBUG", message, detail); }
            public void Info(object message, object detail = null) { Write(file, name, "INFO", message, detail); }
            public void Warn(object message, object detail = null) { Write(file, name, "WARN", message, detail); }
            public void Error(object message, object detail = null) { Write(file, name, "ERROR", message, detail); }
            public void Fatal(object message, object detail = null) { Write(file, name, "FATAL", message, detail); }
        }
    }
}
