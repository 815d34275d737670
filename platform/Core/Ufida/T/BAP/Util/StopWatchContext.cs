/*
 * Times named steps on each thread. Start adds a running stopwatch to the thread's list, Stop
 * stops it, and Write logs each step's elapsed milliseconds.
 */
using System.Diagnostics;
using Ufida.T.EAP.Logging;

namespace Ufida.T.BAP.Util
{
    /// <summary>The timing of one of a page's steps.</summary>
    public class StopWatchContext
    {
        public string Name { get; set; }
        public Stopwatch Watch { get; } = new Stopwatch();
    }

    /// <summary>Times a page's steps and writes them to the log.</summary>
    public static class StopWatchService
    {
        /// <summary>
        /// A field initializer on a ThreadStatic field would run only for the first thread, so
        /// Start creates the list when it is null.
        /// </summary>
        [System.ThreadStatic] private static System.Collections.Generic.List<StopWatchContext> steps;

        /// <summary>
        /// This discards every step recorded so far on the current thread.
        /// </summary>
        public static void Reset() { steps = new System.Collections.Generic.List<StopWatchContext>(); }

        public static StopWatchContext Start(string name)
        {
            StopWatchContext context = new StopWatchContext { Name = name };
            if (steps == null) Reset();
            steps.Add(context);
            context.Watch.Start();
            return context;
        }

        /// <summary>
        /// A null context is ignored.
        /// </summary>
        public static void Stop(StopWatchContext context) { if (context != null) context.Watch.Stop(); }

        public static void Write()
        {
            if (steps == null) return;
            // A step that is still running logs the time elapsed so far.
            foreach (StopWatchContext s in steps) LogManager.GetLogger("StopWatch").Info(s.Name + ": " + s.Watch.ElapsedMilliseconds + "ms");
        }
    }
}
