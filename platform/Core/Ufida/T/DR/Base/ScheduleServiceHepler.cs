/*
 * Runs a job once for each account that the scheduled-account query returns, entering that
 * account's context around each run. It also serializes objects to JSON with settings chosen per
 * call. A failure in one account is logged under the job's name. When logError is set, the failure
 * is then swallowed so later accounts still run; otherwise it stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Logging;

namespace Ufida.T.DR.Base
{
    /// <summary>Runs a scheduled member job once per account, each in its account's context.</summary>
    public static class ScheduleServiceHepler
    {
        public static void ExecuteList(string name, List<string> classIdentList, Action<string> run, bool logError, bool inTransaction)
        {
            foreach (DataRow row in CommonFunctionHelper.GetDRScheduleAccount(classIdentList).DataTable.Rows)
            {
                string cAcc_num = row["cAcc_Num"].ToString();
                // The using block disposes the context at the end of each iteration, so the next
                // account's run starts in a fresh context.
                using (new ContextManager(int.Parse(cAcc_num), false, true))
                {
                    try
                    {
                        run(cAcc_num);
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger(name).Error(cAcc_num + ": " + ex.Message);
                        if (!logError) throw;
                    }
                }
            }
        }
    }

    /// <summary>Serializes DTOs for the POS and OpenAPI callers.</summary>
    public class JsonConvertHelper
    {
        public static JsonConvertHelper GetInstance() { return new JsonConvertHelper(); }

        public string SerializeObject(object value, bool ignoreNull, bool formatDate)
        {
            // With ignoreNull set, null properties are left out; reference loops are skipped
            // rather than raising an error, and formatDate writes dates as year-month-day with
            // 24-hour time.
            return Newtonsoft.Json.JsonConvert.SerializeObject(value, new Newtonsoft.Json.JsonSerializerSettings { NullValueHandling = ignoreNull ? Newtonsoft.Json.NullValueHandling.Ignore : Newtonsoft.Json.NullValueHandling.Include, ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore, DateFormatString = formatDate ? "yyyy-MM-dd HH:mm:ss" : null });
        }
    }
}
