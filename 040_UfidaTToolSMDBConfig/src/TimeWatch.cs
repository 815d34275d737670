/*
 * Two independent static stopwatches for console timing. StartNs, GetUseNs and GetUseAndPringNs
 * share a raw tick counter. Start, GetUse and GetUseAndPring share a millisecond counter. Reading
 * either one before its start method runs measures from the initial value of -1.
 */
using System;





namespace Ufida.T.Tool.SM.DBConfig

{
    public class TimeWatch

    {

        /// <summary>
        /// Holds DateTime ticks, which are 100-nanosecond units.
        /// </summary>
        private static long smallTimeStart = -1;

        private static long timeStart = -1;



        public static void StartNs()

        {

            smallTimeStart = DateTime.Now.Ticks;

        }



        /// <summary>
        /// The result is in ticks, not nanoseconds; for example, 1 ms elapsed returns 10,000.
        /// </summary>
        public static long GetUseNs()

        {

            return DateTime.Now.Ticks - smallTimeStart;

        }





        public static void GetUseAndPringNs(string dowhat)

        {

            long useTime = DateTime.Now.Ticks - smallTimeStart;



            // Dividing ticks by 10 gives microseconds; for example, 25,000 ticks prints 2500.
            System.Console.WriteLine((dowhat == null ? String.Empty : dowhat) + " user Time(微秒):" + (useTime / 10));





        }





        public static void Start()

        {

            // Milliseconds since 1970-01-01 in local time: ticks divided by 10,000. Only
            // differences between two readings matter.
            timeStart = (DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000;

        }



        public static long GetUse()

        {

            // For example, starting at 1,000,000 ms and reading at 1,001,500 ms returns 1500.
            return (DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000 - timeStart;

        }





        public static void GetUseAndPring(string dowhat)

        {

            long useTime = (DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks) / 10000 - timeStart;



            System.Console.WriteLine((dowhat == null ? String.Empty : dowhat) + " user Time(ms):" + useTime);





        }

    }

}
